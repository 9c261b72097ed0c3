/*
 * Runs a sleep spot: the first activation shows a confirmation prompt, and confirming within four
 * seconds starts the rest sequence in Activate. Confirmed sleep either focuses the player on
 * FocusTransform like a terminal, or freezes input, plays the sleep effect, advances game time and
 * draws down stored power and water. Afterwards it either fades out and loads LoadSceneOnSleep, or
 * wakes the player and returns control. The isResting flag blocks re-entry and keeps
 * HoldOrientationUntilEndGame pinning the player.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(Activatable))]
[System.Serializable]
public class RestArea : MonoBehaviour {

	[Tooltip("Orient the player to how they should be positioned when they sleep - facing a certain way")]
	public Transform SleepOrientation;
	[Tooltip("Set a PDK when the player starts to sleep - before closing their eyes. This is only set once.")]
	public string OnStartSleepPDK;
	[Tooltip("A PDK to set after the SleepOrientation is set")]
	public string OnEndSleepOrientationPDK;
	[Tooltip("How long should we wait until the screen starts fading out")]
	public float WaitToSleepDuration;
	[Tooltip("If this should load a scene - for use ending the game")]
	public string LoadSceneOnSleep;
	[Tooltip("Play a sound effect to end the game")]
	public SceneChangeAudio EndGameAudio;

	[Tooltip ("If provided, the player will Focus on this transform like a terminal")]
	public Transform FocusTransform;
	[Tooltip ("Disable these lights on the FocusTransform FOV focus")]
	public Light[] FocusDisableLights;
	[Tooltip ("Wait after doing the focus on the apparition")]
	public float WaitPostFocusTransform = 7.5f;
	[Tooltip ("For the FocusTransform functionality, close the door to the rest pod at the end of the game")]
	public StandardDoor CloseStandardDoor;

	public AudioClip BedSound;

	private Transform _transform;
	private Transform player;
	private PhysicsFPSWalker physicsFPSWalker;
	private PlayerAttributes playerAttributes;
	private GameTime gameTime;
	private PlayerManager playerManager;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private AudioSource restAudio;
	private AudioManager audioManager;
	private PlayerHistory playerHistory;
	private VisualTransition visualTransition;
	private Rewired.Player replayer;
	private GameDataManager gameDataManager;
	private PlayerHelmet playerHelmet;

	private Vector3 center;
	private bool isResting = false;
	private bool isShowingPrompt = false;

	/// <summary>
	/// Expects a tagged Player with a PlayerManager, a GameTime on the GameDataManager object and a
	/// Collider on this object, and attaches the bed sound source that Activate plays later.
	/// </summary>
	public virtual void Awake() {
		_transform = transform;

		player = GameObject.FindGameObjectWithTag ("Player").transform;
		playerManager = (PlayerManager)player.GetComponent (typeof(PlayerManager));
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker ();
		playerAttributes = playerManager.GetPlayerAttributes();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback ();
		playerHistory = playerManager.GetPlayerHistory ();
		visualTransition = playerManager.GetVisualTransition ();
		playerHelmet = playerManager.GetPlayerHelmet ();
		audioManager = AudioManager.GetInstance ();
		gameDataManager = GameDataManager.GetInstance ();

		replayer = Rewired.ReInput.players.GetPlayer (0);

		gameTime = (GameTime)gameDataManager.transform.GetComponent (typeof(GameTime));

		restAudio = audioManager.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_rest");
		restAudio.clip = BedSound;
		restAudio.minDistance = 1.5f;

		center = ((Collider)_transform.GetComponent (typeof(Collider))).bounds.center;
	}

	/// <summary>
	/// Copies SleepOrientation onto the player every frame while isResting stays true; Activate
	/// clears the flag when the sequence ends, which stops the loop.
	/// </summary>
	public virtual IEnumerator HoldOrientationUntilEndGame() {

		while (isResting) {

			player.position = SleepOrientation.position;
			player.rotation = SleepOrientation.rotation;
			yield return null;
		}
	}

	private IEnumerator ShowPrompt() {

		// Set for the prompt's four-second display so that repeated activations during it don't
		// stack a second prompt.
		isShowingPrompt = true;
		ConsoleText ct = new ConsoleText ("Activate again to confirm sleep", "rest_area_handler_prompt", ConsoleTextSound.None);
		yield return StartCoroutine( playerHelmet.SetLeftConsoleText (ct, 4.0F));
		isShowingPrompt = false;
	}
	public virtual IEnumerator Activate () {
		if (!isResting) {

			bool confirmSleep = false;

			if (!isShowingPrompt) {
				StartCoroutine (ShowPrompt ());
			}

			// The short wait lets the frame of the activating press pass before confirmation input
			// is polled.
			yield return new WaitForSeconds (0.1F);

			// Polls for up to four seconds of frame time, matching the prompt: one button
			// confirms, either of two others cancels, and timing out leaves confirmSleep false so
			// nothing happens.
			for (float counter = 0; counter < 4.0F; ) {
				if (replayer.GetButtonDown (1)) {
					confirmSleep = true;
					break;
				}

				else if (replayer.GetButtonDown (8) || replayer.GetButtonDown (18)) {
					break;
				}

				counter += Time.deltaTime;
				yield return null;
			}

			if (confirmSleep) {
				isResting = true;
				restAudio.Play ();

				// The start-sleep key is written only if absent, and the lights are switched off
				// only when that key is configured.
				if (!string.IsNullOrEmpty (OnStartSleepPDK)) {
					if (!gameDataManager.HasPlayerDataValue (OnStartSleepPDK))
						gameDataManager.SetPlayerData (OnStartSleepPDK, true);

					if (FocusDisableLights != null && FocusDisableLights.Length > 0) {
						for (int i = 0; i < FocusDisableLights.Length; i++)
							FocusDisableLights [i].enabled = false;
					}
				}

				// With a FocusTransform the door closes alongside the focus, and the time passing,
				// resource drain and sleep logging below are skipped.
				if (FocusTransform) {

					if(CloseStandardDoor) StartCoroutine(CloseStandardDoor.CloseDoor());

					yield return StartCoroutine (playerManager.FocusOnTerminal (FocusTransform, null));
					yield return new WaitForSeconds (WaitPostFocusTransform);
				}
				else {
					
					yield return null;

                    // All four kinds of input are locked before the sleep effect; each ending path
                    // below unlocks them in its own order.
                    playerManager.FreezeKeyboard(); 
					playerManager.FreezeMouse(); 
					playerManager.EnableUIActions (false);
					playerManager.SetAllowInput (false);

					yield return new WaitForSeconds (1.5F);

					yield return StartCoroutine (playerAttributesFeedback.Sleep ());

					gameTime.PassTime ();

					// Missing resources read as 0 and only positive amounts are reduced: 500 watts
					// becomes 400 to 425, and 300 water becomes 130 to 195.
					float watts = gameDataManager.GetData("BatteryPack1_batterycell", 0F);
					float water = gameDataManager.GetData("WaterResource_waterresource", 0F);

					if (watts > 0) {
						gameDataManager.SetData("BatteryPack1_batterycell", watts - Random.Range(75F, 100F));
					}
					if (water > 0) {
						gameDataManager.SetData("WaterResource_waterresource", water - Random.Range(105F, 170F));
					}

					if (!gameDataManager.HasPlayerDataKey("slept"))
						gameDataManager.SetPlayerData("slept", true);

					playerHistory.LogPlayerEvent(PlayerEvent.FallAsleep);
					yield return new WaitForSeconds (5F);
				}

				if (EndGameAudio) EndGameAudio.PlayAudio ();

                // The screen fades to black over three seconds, then focus or lying down is undone
                // and input, UI and default gravity are restored before LoadLevel runs.
                if (!string.IsNullOrEmpty (LoadSceneOnSleep)) {
                    SceneManagerHelper sceneManagerHelper = player.GetComponent(typeof(SceneManagerHelper)) as SceneManagerHelper;

                    playerAttributesFeedback.StopSovitenState ();
                    yield return StartCoroutine (visualTransition.FadeOut (3.0F, true, VisualTransitionColor.Black));

                    if (FocusTransform && playerManager.IsFocussedOnTerminal ())
                        yield return StartCoroutine (playerManager.UnfocusOnTerminal ());

                    if (!FocusTransform) {
                        yield return StartCoroutine (physicsFPSWalker.StandUp ());
                        playerManager.UnfreezeKeyboard ();
                        playerManager.UnfreezeMouse ();
                    }

                    playerAttributesFeedback.StopSovitenState ();
                    playerManager.EnableUIActions (true);
                    playerManager.SetAllowInput (true);
                    physicsFPSWalker.UpdatePlayerAndGravity (physicsFPSWalker.GetDefaultGravity ());
                    sceneManagerHelper.LoadLevel (LoadSceneOnSleep);
                } else {

					// In the focus case unfocusing is started without waiting, so it overlaps the
					// 3.4-second wake-up; input returns only after that wake-up ends.
					playerManager.EnableUIActions (true); 
					if (FocusTransform) {
						if (playerManager.IsFocussedOnTerminal ())
							StartCoroutine (playerManager.UnfocusOnTerminal ());
					} else {
						yield return StartCoroutine (physicsFPSWalker.StandUp ());
						playerManager.UnfreezeKeyboard(); 
						playerManager.UnfreezeMouse(); 
					}

					yield return StartCoroutine (playerAttributesFeedback.WakeUp (3.4F));

					playerManager.SetAllowInput (true);
				}

				// Clearing the flag ends the orientation loop and allows the next activation; the
				// key below is set once after any completed sleep on either path.
				isResting = false;

				if (!gameDataManager.HasPlayerDataKey ("settled_in_talking_to_mikasa"))
					gameDataManager.SetPlayerData ("settled_in_talking_to_mikasa", true);
			}
		}
	}

	public virtual void Main () {

	}
}
