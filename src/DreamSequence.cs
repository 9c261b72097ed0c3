/*
 * Runs a scripted dream scene. Awake caches the player's components and hides the mask decal and
 * rocket. Start is a coroutine that slows the player for four seconds and scrolls text on a
 * monitor. It then polls game data until the FinishedDreamPDK key exists, after which it blends
 * the skybox, spins the decal, blasts nearby rigidbodies and sets anti-gravity on each body in
 * turn before starting LoadNextScene. LoadNextScene silences audio, blacks out the screen,
 * restores player stats and loads the next scene. BlendSkybox and IncreaseVolume use the same
 * smootherstep easing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class DreamSequence : MonoBehaviour
{
	[Tooltip("Change to false for production game")]
	public bool IsDemo = true;
	[Tooltip("The point where the explosion will occur")]
	public Transform ExplosionCenter;
	[Tooltip("Explosion power")]
	public float ExplosionPower = 50f;
	[Tooltip("Sound effect to play while scene changes back to original place")]
	public SceneChangeAudio SceneAudioTransition;
	[Tooltip("Explosion audio")]
	public AudioSource ExplosionAudio;
	public AudioSource EndSceneAudio;
	[Tooltip("PDK used to determine when the dream should start the end process")]
	public string FinishedDreamPDK = "finished_dream";
	[Tooltip("The orb thing that follows the player from afar")]
	public Transform Orb;
	[Tooltip("Speed of the orb thing approaching the player")]
	public float OrbSpeed = 2f;
	[Tooltip("How much anti gravity force to apply to the player to send them skywards")]
	public float AntiGravityPlayerForce = 15f;
	/// <summary>
	/// Filled once in Start after the dream is finished and null before then; bodies created after
	/// that search are never affected.
	/// </summary>
	private AntiGravityRigidbody[] AntiGravityRigidbodies;
	[Tooltip("The text to side scroll on the room monitor")]
	public SideScrollText TextSideScroll;
	[Tooltip("How far up the player has to fall before we trigger the end scene stuff")]
	public float EndDreamSceneYTrigger = 100f;
	[Tooltip("The y position value when we should just go ahead and immediately load the next scene")]
	public float LoadNextSceneYTrigger = 1000f;
	[Tooltip("An oni mask decal that covers a ton of stuff and moves around")]
	public Transform OniMaskDecalTransform;
	[Tooltip("Bunch of explosions to trigger")]
	public ParticleSystem[] ExplosionParticles;
	public GameObject[] EnableGameObjectsOnEntry;
	public Transform RocketShip;
	public ParticleSystem[] ShowParticleSystemsOnDoorKnock;
	[Tooltip("The sound of the player falling")]
	public AudioSource PlayerFallWindAudio;
	[Tooltip("AudioSources to disable at end")]
	public AudioSource[] DisableExtraAudioSourcesAtLogo;
	[Tooltip("Alex's personal trunk")]
	public MonitorObjectsZone DreamMonitorObjectZone;
	private Transform _transform;
	private SceneManagerHelper sceneManagerHelper;
	private GameTask gameTask;
	private GameDataManager gameDataManager;
	private Transform player;
	private Camera playerCamera;
	private PlayerManager playerManager;
	private PlayerAttributes playerAttributes;
	private PlayerVocalAudio playerVocalAudio;
	private PlayerImageEffects playerImageEffects;
	private PlayerUI playerUI;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private RoboticVoice roboticVoice;
	private PhysicsFPSWalker physicsFPSWalker;
	private VisualTransition visualTransition;
	private Rigidbody playerRigidbody;
	private Material renderSettingsSkyboxMaterial;
	private PlayerAudio playerAudio;
	private PlayerHelmet playerHelmet;
	private PlayerInventory playerInventory;
	private AudioManager audioManager;
	private bool isPlayingMysteriousMusic;
	public AudioClip[] PrologueClips;
	private bool enabledGameObjects;
	private bool didTriggerEndScene;
	private bool didTriggerLoadNextScene;

	public virtual void Awake ()
	{
		_transform = transform;
		// Awake requires an object tagged "Player" with a PlayerManager and a "Neck/PlayerCamera"
		// child; if either is missing, a null reference is thrown here or just below.
		player = GameObject.FindWithTag ("Player").GetComponent (typeof(Transform)) as Transform;
		playerManager = player.GetComponent (typeof(PlayerManager)) as PlayerManager;
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback ();
		playerCamera = player.Find ("Neck/PlayerCamera").GetComponent (typeof(Camera)) as Camera;
		playerAttributes = playerManager.GetPlayerAttributes ();
		playerVocalAudio = playerManager.GetPlayerVocalAudio ();
		playerImageEffects = playerManager.GetPlayerImageEffects ();
		roboticVoice = GameObject.FindWithTag ("PlayerDataManager").GetComponent (typeof(RoboticVoice)) as RoboticVoice;
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker ();
		visualTransition = playerManager.GetVisualTransition ();
		playerRigidbody = playerManager.GetPlayerRigidbody ();
		playerAudio = playerManager.GetPlayerAudio ();
		playerHelmet = playerManager.GetPlayerHelmet ();
		playerInventory = playerManager.GetPlayerInventory ();
		playerUI = playerManager.GetPlayerUI ();
		audioManager = AudioManager.GetInstance ();
		// Kept hidden until RotateOniMask activates it; LoadNextScene hides it again.
		OniMaskDecalTransform.gameObject.SetActive (false);
		gameDataManager = GameDataManager.GetInstance ();
		// The cached material is the one BlendSkybox animates through its "_Blend" float.
		renderSettingsSkyboxMaterial = RenderSettings.skybox;
		RocketShip.gameObject.SetActive (false);
	}

	public virtual IEnumerator Start ()
	{
		Cursor.visible = false;
		// This flag is stored before any waiting, so it is set even if the scene is left early.
		gameDataManager.SetPlayerData ("starting_dream_scene", true);
		// Standing up is awaited, so the slowed phase always starts from an upright pose.
		if (physicsFPSWalker.IsCrouching () || physicsFPSWalker.IsProne ())
			yield return StartCoroutine (physicsFPSWalker.StandUp ());
		// In the editor the cursor stays unlocked, though it is still hidden.
		if (!Application.isEditor)
			Cursor.lockState = CursorLockMode.Locked;
		physicsFPSWalker.SetEventSpeedModifier (0.25f);
		playerAttributesFeedback.PlayHeartbeat (0.25f);
		playerManager.ForceShowReticule (true);
		playerVocalAudio.Mute ();
		int stopIndex = 0;
		// The door-knock particles stop here and are played again right after the explosion.
		ParticleSystem[] stopParticles = ShowParticleSystemsOnDoorKnock;
		for (int stopLength = stopParticles.Length; stopIndex < stopLength; stopIndex++)
			stopParticles[stopIndex].Stop ();
		// The two waits give four seconds of quarter-speed movement and heartbeat before the speed
		// modifier is reset.
		yield return new WaitForSeconds (1.5f);
		yield return new WaitForSeconds (2.5f);
		playerInventory.DisableHelmetRenderer ();
		if (playerHelmet.HasHelmet () && !playerHelmet.IsOpen ())
			StartCoroutine (playerHelmet.Open ());
		physicsFPSWalker.ResetEventSpeedModifier ();
		playerVocalAudio.Unmute ();
		HandleTextSideScrollMonitor ();
		sceneManagerHelper = player.GetComponent (typeof(SceneManagerHelper)) as SceneManagerHelper;
		gameTask = gameDataManager.GetTransform ().GetComponent (typeof(GameTask)) as GameTask;
		// Checks every 1.5 seconds with no timeout, so the rest of the sequence waits until other
		// code sets the key.
		while (!gameDataManager.HasPlayerDataValue (FinishedDreamPDK))
			yield return new WaitForSeconds (1.5f);
		AntiGravityRigidbodies = UnityEngine.Object.FindObjectsOfType<AntiGravityRigidbody> ();
		AntiGravityRigidbody agr = null;
		// Drag 5 damps the bodies while anti-gravity is off and the blast lands; drag returns to 0
		// once the fall begins.
		foreach (AntiGravityRigidbody item in AntiGravityRigidbodies) {
			agr = item;
			agr.SetDrag (5f);
		}
		// Runs in parallel: the skybox reaches blend 1 after 0.1 seconds.
		StartCoroutine (BlendSkybox (1f, 0.1f));
		StartCoroutine (RotateOniMask ());
		foreach (AntiGravityRigidbody item in AntiGravityRigidbodies) {
			agr = item;
			agr.DisableAntiGravity ();
		}
		if (playerManager.HasExamineObject ())
			playerManager.ReleaseExamineObject (false);
		StartCoroutine (playerImageEffects.HandlePreStartDreamModifications (playerCamera, 10f));
		ExplosionAudio.Play ();
		// Radius 50 is fixed and separate from ExplosionPower; every rigidbody in range is pushed,
		// and the upwards modifier 3 adds lift.
		Collider[] colliders = Physics.OverlapSphere (ExplosionCenter.position, 50f);
		int colliderIndex = 0;
		Collider[] hitColliders = colliders;
		int colliderCount = hitColliders.Length;
		while (colliderIndex < colliderCount) {
			Rigidbody rb = hitColliders[colliderIndex].GetComponent (typeof(Rigidbody)) as Rigidbody;
			if (rb != null)
				rb.AddExplosionForce (ExplosionPower, ExplosionCenter.position, 50f, 3f);
			colliderIndex++;
		}
		int objectIndex = 0;
		GameObject[] entryObjects = EnableGameObjectsOnEntry;
		for (int objectCount = entryObjects.Length; objectIndex < objectCount; objectIndex++)
			entryObjects[objectIndex].SetActive (false);
		int playIndex = 0;
		ParticleSystem[] playParticles = ShowParticleSystemsOnDoorKnock;
		for (int playLength = playParticles.Length; playIndex < playLength; playIndex++)
			playParticles[playIndex].Play ();
		yield return new WaitForSeconds (1.5f);
		EndSceneAudio.Play ();
		PlayerFallWindAudio.Play ();
		foreach (AntiGravityRigidbody item in AntiGravityRigidbodies) {
			agr = item;
			agr.SetDrag ((float)0);
		}
		RocketShip.gameObject.SetActive (true);
		int halfWay = (int)(AntiGravityRigidbodies.Length * 0.5f);
		int count;
		count = 0;
		foreach (AntiGravityRigidbody item in AntiGravityRigidbodies) {
			agr = item;
			// The music change fires on the third body (count 2), so with fewer than three bodies
			// it never happens.
			if (count == 2 && !isPlayingMysteriousMusic)
				StartPlayingMysteriousMusic ();
			// Each body gets a random modifier from 1.25 to 2.5. The loop then waits 10–20% of
			// that body's chain time before the next one, so a chain time of 5 gives 0.5–1 second
			// per body.
			agr.SetAntiGravityModifier (UnityEngine.Random.Range (1.25f, 2.5f));
			count++;
			yield return new WaitForSeconds (agr.AntiGravityChainWaitTime * UnityEngine.Random.Range (0.1f, 0.2f));
		}
		// LoadNextScene is started, not awaited, so Start finishes here.
		yield return new WaitForSeconds (4f);
		StartCoroutine (LoadNextScene ());
	}

	public virtual IEnumerator RotateOniMask ()
	{
		OniMaskDecalTransform.gameObject.SetActive (true);
		while (true) {
			// Turns 5 degrees per frame, so spin speed follows frame rate (300 degrees a second at
			// 60 fps); the loop never exits on its own.
			OniMaskDecalTransform.Rotate (Vector3.up * 5f);
			yield return null;
		}
	}

	public virtual void StartPlayingMysteriousMusic ()
	{
		playerAttributesFeedback.PlayHeartbeat (0.6f);
		playerVocalAudio.SetPanic ();
		isPlayingMysteriousMusic = true;
	}

	/// <summary>
	/// Eases the volume from its current level to maxVolume. Mathf.Lerp clamps its factor, so the
	/// last frame lands exactly on maxVolume. A duration of 0 or less skips the loop and leaves the
	/// volume unchanged.
	/// </summary>
	public virtual IEnumerator IncreaseVolume (AudioSource audioSource, float maxVolume, float duration)
	{
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		float start = audioSource.volume;
		float end = maxVolume;
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep 6t⁵−15t⁴+10t³ has zero slope at both ends; t=0.25 gives about 0.104 and
			// t=0.5 gives 0.5.
			amount = (amount * amount * amount * (amount * (6 * amount - 15) + 10));
			audioSource.volume = Mathf.Lerp (start, end, amount);
			yield return null;
		}
	}

	public virtual void HandleTextSideScrollMonitor ()
	{
		string text = "Congratulations on joining Nomoni! Your trip to Naic will begin on board the Ibis-9. It will take you into orbit to the Nomoni Space Station where you will journey to the Mahdis-5. There you will enter a hibernation state and make the long journey to a far off red star system where your hibernation unit will dock. From there you will be taken to the surface of Naic to begin your shift. The entire process is seemless and you won't even realize it has taken place after you've woken up! Be safe and thank you once again for joining the Nomoni family!";
		TextSideScroll.SetText (text);
		TextSideScroll.Begin ();
	}

	public virtual IEnumerator WaitToEnableGameObjects ()
	{
		// The flag is set when the coroutine starts, nine seconds before the objects actually turn
		// on.
		enabledGameObjects = true;
		yield return new WaitForSeconds (9f);
		int objectIndex = 0;
		GameObject[] entryObjects = EnableGameObjectsOnEntry;
		for (int objectCount = entryObjects.Length; objectIndex < objectCount; objectIndex++)
			entryObjects[objectIndex].SetActive (true);
	}

	public virtual IEnumerator LoadNextScene ()
	{
		SceneAudioTransition.PlayAudio ();
		playerVocalAudio.HardMute ();
		playerManager.SetBypassReticules (true);
		// A null or empty array skips this block.
		if (DisableExtraAudioSourcesAtLogo != null && DisableExtraAudioSourcesAtLogo.Length > 0) {
			int sourceIndex = 0;
			AudioSource[] sources = DisableExtraAudioSourcesAtLogo;
			for (int sourceCount = sources.Length; sourceIndex < sourceCount; sources[sourceIndex].Stop(), sourceIndex++)
				sources[sourceIndex].volume = (float)0;
		}
		yield return new WaitForSeconds (2f);
		playerAttributes.HideHUD ();
		playerUI.HideHUD ();
		PlayerFallWindAudio.Stop ();
		RocketShip.gameObject.SetActive (false);
		visualTransition.SetBlack ();
		playerVocalAudio.Mute ();
		OniMaskDecalTransform.gameObject.SetActive (false);
		playerAttributesFeedback.DisableHeartbeat = true;
		// Refills health, oxygen and stamina to 100 and applies −100 radiation before the scene
		// change.
		HealthModification hm = default(HealthModification);
		hm.health = 100f;
		hm.oxygen = 100f;
		hm.stamina = 100f;
		hm.radiation = -100f;
		playerAttributes.ApplyHealthModification (hm, true);
		// Awaited, so the player is moved and the level is loaded only after the 0.5-second
		// master-volume fade.
		yield return StartCoroutine (audioManager.FadeOutMasterVolume (0.5f));
		player.position = Vector3.zero;
		playerAttributesFeedback.DisableHeartbeat = false;
		physicsFPSWalker.SetAllowRecovery (true);
		playerImageEffects.StopPreStartDreamModifications ();
		SceneManagerHelper sceneManagerHelper = player.GetComponent (typeof(SceneManagerHelper)) as SceneManagerHelper;
		// Demo mode always loads "Death". Otherwise it records handled_dream and returns to the
		// stored last_scene_name, defaulting to "LandingSite", with the DreamLevel spawn type.
		if (IsDemo)
			sceneManagerHelper.LoadLevel ("Death");
		else {
			gameDataManager.SetPlayerData ("handled_dream", true);
			string nextSceneName = gameDataManager.GetPlayerData ("last_scene_name", "LandingSite");
			sceneManagerHelper.SetSpawnType (SpawnType.DreamLevel);
			sceneManagerHelper.LoadLevel (nextSceneName);
		}
	}

	public virtual IEnumerator MoveOrbTowardsPlayer ()
	{
		while (true) {
			// Each frame covers Time.deltaTime × OrbSpeed of the remaining distance (about 3.3% at
			// 60 fps with speed 2), so the orb slows as it closes in and never quite arrives.
			Orb.position = Vector3.Lerp (Orb.position, player.position, Time.deltaTime * OrbSpeed);
			yield return null;
		}
	}

	private IEnumerator BlendSkybox (float target, float duration)
	{
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		// Starts from the material's current blend value, so repeated calls continue from wherever
		// the last one left off.
		float start = renderSettingsSkyboxMaterial.GetFloat ("_Blend");
		float end = target;
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = (amount * amount * amount * (amount * (6 * amount - 15) + 10));
			renderSettingsSkyboxMaterial.SetFloat ("_Blend", Mathf.Lerp (start, end, amount));
			yield return null;
		}
	}
}
