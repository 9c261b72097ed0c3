/*
 * Runs a four-character PIN-cracking mini-game for a held tool. Activation raycasts from the
 * player to a ComputerInterface and PinEntry, checks their required game-data keys, then builds
 * for each PIN position a short looping list of random decoys plus the real character.
 * WatchForHackInput cycles through that list on screen and moves to the next position on each
 * press of the left activate button made while the real character is showing. Wrong presses are
 * counted by HandleInvalidEntry, and ResetHackingDevice returns everything to Inactive after
 * success, four misses, or losing sight of the panel. All sounds go through one AudioSource, so
 * each new clip cuts off the previous one.
 */
using System;
using UnityEngine;
using TMPro;
using System.Text;
using Rewired;

[Serializable]
public class HackingDevice : MonoBehaviour {
	
	[Tooltip("A constant beep type sound while hacking")]
	public AudioClip HackingSound;
	[Tooltip("Sound if you try to hack something not hackable")]
	public AudioClip ErrorSound;
	[Tooltip("Successful hack sound")]
	public AudioClip HackedSound;
	[Tooltip("Sound when picking it up")]
	public AudioClip PickedUpSound;
	[Tooltip("Sound to play when initially pressing trigger to start hacking")]
	public AudioClip StartHackingSound;

	protected Transform _transform;
	protected Player replayer;
	protected TextMeshProUGUI textLabel;
	protected TextMeshProUGUI errorLabel;
	protected DoorStatusLight statusLight;

	protected AudioSource hackingAudio;
	protected PlayerManager playerManager;
	protected PlayerHelmet playerHelmet;
	protected PlayerVocalAudio playerVocalAudio;
	
	/// <summary>
	/// Holds the raycast target's interface, if it has one; ResetHackingDevice logs it out.
	/// </summary>
	protected float hackingCounter = 0f;
	protected float hackingCounterMax = 2f;
	
	protected GameDataManager gameDataManager;
	protected GameDataSerializable gameDataSerializable;
	protected bool deactivated = false;
	protected ItemTool itemTool;
	protected string pincode = string.Empty;
	protected bool playedHackingDeviceSound;
	protected float defaultHackingAudioVolume = 0.7f;
	protected HackingDeviceState hackingDeviceState = HackingDeviceState.Inactive;

	/// <summary>
	/// The real PIN characters, copied from PinEntry.PassCode when a hack starts and compared
	/// against the cycling candidates each tick.
	/// </summary>
	protected char pin1stChar;
	protected char pin2ndChar;
	protected char pin3rdChar;
	protected char pin4thChar;
	/// <summary>
	/// Candidate lists from GetRandomCharacterSet, one per PIN position, each holding the real
	/// character once among random decoys.
	/// </summary>
	protected char[] hack1stCharSet;
	protected char[] hack2ndCharSet;
	protected char[] hack3rdCharSet;
	protected char[] hack4thCharSet;
	/// <summary>
	/// Positions in the candidate lists; each wraps to 0 past the end and is zeroed by
	/// ResetHackingDevice.
	/// </summary>
	protected int hack1stCharIndex = 0;
	protected int hack2ndCharIndex = 0;
	protected int hack3rdCharIndex = 0;
	protected int hack4thCharIndex = 0;
	protected PinEntry pinEntry;
	protected Health pinEntryHealth;
	protected ComputerInterface computerInterface;
	/// <summary>
	/// Misses in the current hack; the fourth miss triggers a reset, which sets it back to 0.
	/// </summary>
	protected int errorCount = 0;
	/// <summary>
	/// Seconds each candidate stays on screen; a correct press re-rolls it, so later positions
	/// cycle at a different speed.
	/// </summary>
	protected float charSelectionDuration = 0.41f;
	/// <summary>
	/// Guard that stops a second reset coroutine from starting while one is still running; every
	/// caller checks it first.
	/// </summary>
	protected bool isResettingHackingDevice = false;

	private void Awake() {
		_transform = gameObject.transform;
		replayer = ReInput.players.GetPlayer(0);
		itemTool = (ItemTool)_transform.GetComponent(typeof(ItemTool));
		Transform playerTransform = GameObject.FindWithTag("Player").transform;

		playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));
		playerHelmet = playerManager.GetPlayerHelmet();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();

		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		gameDataManager = GameDataManager.GetInstance();
		textLabel = _transform.Find("Canvas/HackingLabel").GetComponent<TextMeshProUGUI>();
		errorLabel = _transform.Find("Canvas/HackingAttemptsLabel").GetComponent<TextMeshProUGUI>();
		statusLight = GetComponentInChildren<DoorStatusLight>();
		Cullee cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		AudioManager audioManager = AudioManager.GetInstance();
		// The single AudioSource shared by every sound here; each Play call first swaps the clip
		// and volume.
		hackingAudio = audioManager.AddAudioSource (gameObject, LowPassFilterLayer.Default, "_hacked", cullee);
		hackingAudio.volume = defaultHackingAudioVolume;
		hackingAudio.clip = HackingSound;
		deactivated = true;
	}
	
	void Start () {
		textLabel.text = "----";
		errorLabel.text = "\u2022\u2022\u2022\u2022";
		// Keeps the tool from firing on a swing, so hacking starts only through Activate.
		itemTool.SetActivateWithSwing(false);
	}

	/// <summary>
	/// Plays the pickup sound only on the first pickup, then clears any hack left in progress.
	/// </summary>
	public void PickedUp() {
		if (!playedHackingDeviceSound) {
			hackingAudio.clip = PickedUpSound;
			hackingAudio.volume = defaultHackingAudioVolume;
			hackingAudio.Play();
			playedHackingDeviceSound = true;
		}
		if (!isResettingHackingDevice) StartCoroutine(ResetHackingDevice(false));
	}
	public void Enable() {
		if (!isResettingHackingDevice) StartCoroutine(ResetHackingDevice(false));
	}

	/// <summary>
	/// Starts a hack only when idle; presses during a hack are read by WatchForHackInput instead.
	/// </summary>
	public System.Collections.IEnumerator Activate() {
		if (enabled && hackingDeviceState == HackingDeviceState.Inactive) HandleSetPinCode();
		yield return null;
	}
	
	/// <summary>
	/// The hit must be a PinEntry or have one among its children. The interface and the PinEntry's
	/// own interface are both checked for a NetworkPDK key that the player must already hold in
	/// game data. A missing key plays the error sound and stops.
	/// </summary>
	public void HandleSetPinCode() {
		RaycastHit hit = playerManager.GetActivateRaycastHit();
		if (hit.collider){
			computerInterface = hit.transform.GetComponent<ComputerInterface>();
			if (computerInterface) {
				// if requires PDK / Item requirement(s)
				if (!string.IsNullOrEmpty(computerInterface.NetworkPDK) && !gameDataManager.HasPlayerDataValue(computerInterface.NetworkPDK)){
					hackingAudio.clip = ErrorSound;
					hackingAudio.volume = defaultHackingAudioVolume;
					hackingAudio.Play();
					return;
				}
				else {
					// Puts a locked interface that needs a PIN into entry mode before the hack
					// begins.
					if (computerInterface.RequiresSecurityPin() && !computerInterface.IsUnlocked()) computerInterface.SetForPinEntry();
				}
			}
			pinEntry = (PinEntry)hit.transform.GetComponentInChildren(typeof(PinEntry));
			if (pinEntry) {
				if (pinEntry.GetComputerInterface() && !string.IsNullOrEmpty(pinEntry.GetComputerInterface().NetworkPDK) && !gameDataManager.HasPlayerDataValue(pinEntry.GetComputerInterface().NetworkPDK)){
					hackingAudio.clip = ErrorSound;
					hackingAudio.volume = defaultHackingAudioVolume;
					hackingAudio.Play();
					return;
				}
				
				pinEntryHealth = (Health)pinEntry.transform.GetComponent<Health>();
				hackingAudio.clip = StartHackingSound;
				hackingAudio.volume = defaultHackingAudioVolume * 0.5f;
				hackingAudio.Play();
				// A missing prerequisite key plays the error sound over the start sound, and no
				// hack begins.
				if (!string.IsNullOrEmpty(pinEntry.PrerequsitePDK) && !gameDataManager.HasPlayerDataValue(pinEntry.PrerequsitePDK)){
					hackingAudio.clip = ErrorSound;
					hackingAudio.volume = defaultHackingAudioVolume;
					hackingAudio.Play();
				}
				else {
					// Wakes a hidden or disabled pad so its hacking animation and later Exit can
					// run.
					if (!pinEntry.transform.gameObject.activeInHierarchy || !pinEntry.enabled){
						pinEntry.transform.gameObject.SetActive(true);
						pinEntry.enabled = true;
					}
					
					// PassCode needs at least four characters, because indexes 0 to 3 are read.
					// Any characters after the fourth are ignored.
					pincode = pinEntry.PassCode;
					pin1stChar = pincode[0];
					pin2ndChar = pincode[1];
					pin3rdChar = pincode[2];
					pin4thChar = pincode[3];
				
					hack1stCharSet = GetRandomCharacterSet(pin1stChar);
					hack2ndCharSet = GetRandomCharacterSet(pin2ndChar);
					hack3rdCharSet = GetRandomCharacterSet(pin3rdChar);
					hack4thCharSet = GetRandomCharacterSet(pin4thChar);

					StartCoroutine(pinEntry.DoHackingAnimation());
					if (statusLight) statusLight.SetWaiting();
					StartCoroutine(WatchForHackInput());
					// The state is set after the watcher coroutine starts. The watcher first waits
					// 0.25 to 0.5 seconds, so it sees FirstCharChoosing when its loop begins.
					hackingDeviceState = HackingDeviceState.FirstCharChoosing;
				}
			}
			else if (!hackingAudio.isPlaying){
				hackingAudio.clip = ErrorSound;
				hackingAudio.volume = defaultHackingAudioVolume;
				hackingAudio.Play();
			}
		}
		else if (!hackingAudio.isPlaying){
			hackingAudio.clip = ErrorSound;
			hackingAudio.volume = defaultHackingAudioVolume;
			hackingAudio.Play();
		}
	}

	/// <summary>
	/// errorCount is incremented before the switch, so a first miss takes case 1 and turns one
	/// marker red. Each later miss colours one more, and the fourth resets the device with the pad
	/// exited.
	/// </summary>
	public void HandleInvalidEntry() {
		errorCount++;
		hackingAudio.clip = ErrorSound;
		hackingAudio.volume = defaultHackingAudioVolume;
		hackingAudio.Play();
		switch (errorCount){
			case 0:
				errorLabel.text = "\u2022\u2022\u2022\u2022";
				break;
			case 1:
				errorLabel.text = "<color=red>\u2022</color>\u2022\u2022\u2022";
				playerVocalAudio.SetCrap();
				break;
			case 2:
				errorLabel.text = "<color=red>\u2022\u2022</color>\u2022\u2022";
				playerVocalAudio.SetNo();
				break;
			case 3:
				errorLabel.text = "<color=red>\u2022\u2022\u2022</color>\u2022";
				playerVocalAudio.SetDamn();
				break;
			case 4:
				errorLabel.text = "<color=red>\u2022\u2022\u2022\u2022</color>";
				playerVocalAudio.SetDamn();
				if (!isResettingHackingDevice) StartCoroutine(ResetHackingDevice(true));
				break;
			default:
				errorLabel.text = "<color=red>\u2022\u2022\u2022\u2022</color>";
				if (!isResettingHackingDevice) StartCoroutine(ResetHackingDevice(true));
				break;
		}
	}

	public void SetCharSelectionDuration(float dur) {
		charSelectionDuration = dur;
	}

	/// <summary>
	/// Loops until the state becomes Inactive. On each tick it redraws the label with solved
	/// characters in green and the current candidate, then advances that position's index. Between
	/// ticks it polls the button every frame.
	/// </summary>
	public System.Collections.IEnumerator WatchForHackInput() {
		textLabel.text = "?---";
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.25f, 0.5f));
		// Starting below zero forces a redraw on the first frame, before any time has passed.
		float elapsed = -1f;
		bool isHackedChar_1 = false;
		bool isHackedChar_2 = false;
		bool isHackedChar_3 = false;
		bool isHackedChar_4 = false;
		while (hackingDeviceState != HackingDeviceState.Inactive){
			// A tick happens once elapsed reaches charSelectionDuration. For example, at the
			// default 0.41 s an 8-entry list takes about 3.3 s to show the real character again.
			if (elapsed >= charSelectionDuration || elapsed < 0) {
				elapsed = 0;
				StringBuilder sb = new StringBuilder();
				switch (hackingDeviceState){
				case HackingDeviceState.Inactive:
					PlayHackingSound();
					sb.Append("?---");
					break;
				case HackingDeviceState.FirstCharChoosing:
					PlayHackingSound();
					if (hack1stCharSet[hack1stCharIndex] == pin1stChar){
						sb.Append("<color=green>");
						sb.Append(pin1stChar);
						sb.Append("</color>");
						sb.Append("---");
						// The flag records whether the candidate showing now is the real one, so a
						// press is judged against what the player sees on screen.
						isHackedChar_1 = true;
					}
					else {
						sb.Append(hack1stCharSet[hack1stCharIndex]);
						sb.Append("---");
						isHackedChar_1 = false;
					}
					hack1stCharIndex++;
					if (hack1stCharIndex > hack1stCharSet.Length - 1) hack1stCharIndex = 0;
					break;
				case HackingDeviceState.SecondCharChoosing:
					PlayHackingSound();
					sb.Append("<color=green>");
					sb.Append(pin1stChar);
					sb.Append("</color>");
					if (hack2ndCharSet[hack2ndCharIndex] == pin2ndChar){
						sb.Append("<color=green>");
						sb.Append(pin2ndChar);
						sb.Append("</color>");
						sb.Append("--");
						isHackedChar_2 = true;
					}
					else {
						sb.Append(hack2ndCharSet[hack2ndCharIndex]);
						sb.Append("--");
						isHackedChar_2 = false;
					}
					hack2ndCharIndex++;
					if (hack2ndCharIndex > hack2ndCharSet.Length - 1) hack2ndCharIndex = 0;
					break;
				case HackingDeviceState.ThirdCharChoosing:
					PlayHackingSound();
					sb.Append("<color=green>");
					sb.Append(pin1stChar);
					sb.Append("</color>");
					sb.Append("<color=green>");
					sb.Append(pin2ndChar);
					sb.Append("</color>");
					if (hack3rdCharSet[hack3rdCharIndex] == pin3rdChar){
						sb.Append("<color=green>");
						sb.Append(pin3rdChar);
						sb.Append("</color>");
						sb.Append("-");
						isHackedChar_3 = true;
					}
					else {
						sb.Append(hack3rdCharSet[hack3rdCharIndex]);
						sb.Append("-");
						isHackedChar_3 = false;
					}
					hack3rdCharIndex++;
					if (hack3rdCharIndex > hack3rdCharSet.Length - 1) hack3rdCharIndex = 0;
					break;
				case HackingDeviceState.FourthCharChoosing:
					PlayHackingSound();
					sb.Append("<color=green>");
					sb.Append(pin1stChar);
					sb.Append("</color>");
					sb.Append("<color=green>");
					sb.Append(pin2ndChar);
					sb.Append("</color>");
					sb.Append("<color=green>");
					sb.Append(pin3rdChar);
					sb.Append("</color>");
					if (hack4thCharSet[hack4thCharIndex] == pin4thChar){
						sb.Append("<color=green>");
						sb.Append(pin4thChar);
						sb.Append("</color>");
						isHackedChar_4 = true;
					}
					else {
						sb.Append(hack4thCharSet[hack4thCharIndex]);
						isHackedChar_4 = false;
					}
					hack4thCharIndex++;
					if (hack4thCharIndex > hack4thCharSet.Length - 1) hack4thCharIndex = 0;
					break;
				// Shows the full code in green, waits half a second, then resets the device.
				case HackingDeviceState.Hacked:
					sb.Append("<color=green>");
					sb.Append(pin1stChar);
					sb.Append("</color>");
					sb.Append("<color=green>");
					sb.Append(pin2ndChar);
					sb.Append("</color>");
					sb.Append("<color=green>");
					sb.Append(pin3rdChar);
					sb.Append("</color>");
					sb.Append("<color=green>");
					sb.Append(pin4thChar);
					sb.Append("</color>");
					yield return new WaitForSeconds(0.5f);
					if (!isResettingHackingDevice) StartCoroutine(ResetHackingDevice(false));
					break;
				}
				textLabel.text = sb.ToString();

				if (pinEntry){
					// Cancels with the pad exited if the pad leaves the camera view or is more
					// than about 12.2 units away. A squared distance of 150 gives a distance of
					// √150 ≈ 12.25.
					if (!PhysicsUtility.IsPositionInView(playerManager.GetTransform(), pinEntry.GetTransform().position, playerManager.GetPlayerGameCamera().fieldOfView) || (pinEntry.GetTransform().position - playerManager.GetTransform().position).sqrMagnitude > 150f){
						if (!isResettingHackingDevice) StartCoroutine(ResetHackingDevice(true));
					}
				}
			}

			elapsed += Time.deltaTime;

			if (replayer.GetButtonDown((int)RewiredConsts.Action.Activate_Left)){
				switch(hackingDeviceState){
				case HackingDeviceState.FirstCharChoosing:
					if (isHackedChar_1){
						charSelectionDuration = UnityEngine.Random.Range(0.3f, 0.5f);
						PlayHackedSound();
						hackingDeviceState = HackingDeviceState.SecondCharChoosing;
						// Pushing elapsed past the duration makes the next frame redraw at once
						// with the new position.
						elapsed = charSelectionDuration + 0.1f;
						// Each solved character damages the pad's Health with the hack damage
						// type.
						if (pinEntryHealth) pinEntryHealth.Decrease(HealthDamageType.Hack);
					}
					else HandleInvalidEntry();
					break;
				case HackingDeviceState.SecondCharChoosing:
					if (isHackedChar_2){
						charSelectionDuration = UnityEngine.Random.Range(0.3f, 0.5f);
						PlayHackedSound();
						hackingDeviceState = HackingDeviceState.ThirdCharChoosing;
						elapsed = charSelectionDuration + 0.1f;
						if (pinEntryHealth) pinEntryHealth.Decrease(HealthDamageType.Hack);
					}
					else HandleInvalidEntry();
					break;
				case HackingDeviceState.ThirdCharChoosing:
					if (isHackedChar_3){
						charSelectionDuration = UnityEngine.Random.Range(0.3f, 0.5f);
						PlayHackedSound();
						hackingDeviceState = HackingDeviceState.FourthCharChoosing;
						elapsed = charSelectionDuration + 0.1f;
						if (pinEntryHealth) pinEntryHealth.Decrease(HealthDamageType.Hack);
					}
					else HandleInvalidEntry();
					break;
				case HackingDeviceState.FourthCharChoosing:
					if (isHackedChar_4){
						charSelectionDuration = UnityEngine.Random.Range(0.26f, 0.45f);
						textLabel.text = "<color=green>" + pincode + "</color>";
						PlayHackedSound();
						if (pinEntryHealth) pinEntryHealth.Decrease(HealthDamageType.Hack);
						elapsed = charSelectionDuration + 0.1f;
						if (pinEntry) playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Phrase_Yes);
						// Holds the full green code for 1.55 s before logging out, lighting the
						// status light and resetting. Button polling pauses during the wait.
						yield return new WaitForSeconds(1.55f);
						if (computerInterface) StartCoroutine(computerInterface.LogOut(false, false));
						if (statusLight) statusLight.SetActive();
						hackingDeviceState = HackingDeviceState.Hacked;
						if (!isResettingHackingDevice) StartCoroutine(ResetHackingDevice(false));
					}
					else HandleInvalidEntry();
					break;
				}
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Clears the labels and sets state to Inactive, which ends WatchForHackInput at its next loop
	/// check. With exitPinEntry it waits for the pad's Exit before cancelling its hack. Indexes and
	/// errorCount are zeroed last, and then the guard is released.
	/// </summary>
	public System.Collections.IEnumerator ResetHackingDevice(bool exitPinEntry) {
		isResettingHackingDevice = true;
		textLabel.text = "----";
		errorLabel.text = "\u2022\u2022\u2022\u2022";
		hackingDeviceState = HackingDeviceState.Inactive;
		if (statusLight) statusLight.SetWaiting();
		if (pinEntry) {
			if (exitPinEntry) yield return StartCoroutine(pinEntry.Exit(false));
			pinEntry.CancelHacking();
		}
		if (computerInterface) StartCoroutine(computerInterface.LogOut(false, false));
		hack1stCharIndex = 0;
		hack2ndCharIndex = 0;
		hack3rdCharIndex = 0;
		hack4thCharIndex = 0;
		errorCount = 0;
		isResettingHackingDevice = false;
	}

	/// <summary>
	/// Starts the looping beep only when the source is idle, so it never cuts off a hacked or error
	/// clip.
	/// </summary>
	public void PlayHackingSound(){
		if (!hackingAudio.isPlaying){
			hackingAudio.clip = HackingSound;
			hackingAudio.volume = defaultHackingAudioVolume;
			hackingAudio.Play();
		}
	}
	
	public void PlayHackedSound(){
		hackingAudio.clip = HackedSound;
		hackingAudio.volume = defaultHackingAudioVolume * 0.5f;
		hackingAudio.Play();
	}

	/// <summary>
	/// Stores the deactivated flag in game data under this object's GUID plus "_deactivated", stops
	/// audio, and resets with the pad exited.
	/// </summary>
	public void Deactivate(){
		deactivated = true;
		gameDataManager.SetData(gameDataSerializable.GUID + "_deactivated", deactivated);
		hackingAudio.loop = false;
		hackingAudio.Stop();
		textLabel.text = string.Empty;
		if (!isResettingHackingDevice) StartCoroutine(ResetHackingDevice(true));
	}
    
	/// <summary>
	/// Replaces the real character in the pool with '#', so no decoy pick can equal it and the real
	/// character appears exactly once. The random value selects the layout: at 0.4 or below the
	/// list has 8 entries with the real one at index 6. Above 0.4 and up to 0.7 it has 5 entries
	/// with the real one last. Above 0.7 it has 6 entries with the real one at index 3.
	/// </summary>
	public char[] GetRandomCharacterSet(char correctChar){
		string validChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789*@%^";
		string tempValidChars = validChars.Replace(correctChar.ToString(), "#");
		float rand = UnityEngine.Random.value;
		if (rand <= 0.7f){
			if (rand <= 0.4f){
				return new char[]{
						tempValidChars[UnityEngine.Random.Range(0, 7)],
						tempValidChars[UnityEngine.Random.Range(7, 14)],
						tempValidChars[UnityEngine.Random.Range(14, 20)],
						tempValidChars[UnityEngine.Random.Range(20, 25)],
						tempValidChars[UnityEngine.Random.Range(25, 30)],
						tempValidChars[UnityEngine.Random.Range(30, 40)],
						correctChar,
						tempValidChars[UnityEngine.Random.Range(40, tempValidChars.Length)]};
			}
			return new char[]{
				tempValidChars[UnityEngine.Random.Range(0, 20)],
				tempValidChars[UnityEngine.Random.Range(20, 30)],
				tempValidChars[UnityEngine.Random.Range(30, 40)],
				tempValidChars[UnityEngine.Random.Range(40, tempValidChars.Length)],
				correctChar};
		}
		return new char[]{
			tempValidChars[UnityEngine.Random.Range(0, 10)],
			tempValidChars[UnityEngine.Random.Range(10, 20)],
			tempValidChars[UnityEngine.Random.Range(20, 30)],
			correctChar,
			tempValidChars[UnityEngine.Random.Range(30, 40)],
			tempValidChars[UnityEngine.Random.Range(40, tempValidChars.Length)]};
	}

	/// <summary>
	/// Returns the PassCode of the first overlapping collider on the named layer whose object name
	/// starts with "PinEntry". If none is found it returns an empty string.
	/// </summary>
	public string PinEntryInProximity(Vector3 center, float radius, string layerName){
		int layer = LayerMask.NameToLayer(layerName);
		int mask = 1 << layer;
		Collider[] colliders = Physics.OverlapSphere(center, radius, mask);
		if (colliders != null && colliders.Length > 0){
			foreach(Collider c in colliders){
				if (c.gameObject.name.StartsWith("PinEntry")){
					//get the script
					PinEntry pinEntry = (PinEntry)c.gameObject.GetComponent(typeof(PinEntry));
					return pinEntry.PassCode;
				}
			}
		}
		return string.Empty;
	}
}
