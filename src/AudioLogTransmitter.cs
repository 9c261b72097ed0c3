/*
 * Drives an animated transmitter prop that opens while a linked trigger zone's player talk is in
 * progress and closes once that talk completes. Update polls the zones at randomized intervals,
 * and when one has started but not finished its talk, HandleActiveLocalTriggerZone runs the whole
 * sequence: helmet message, open animation, wait for the talk, reset message, close animation. The
 * fields activeLocalTriggerZone and isPlaying are shared between Update and that coroutine, and
 * only one sequence runs at a time. Awake must run first because it finds the named child parts
 * and records the closed pose that both animations return to.
 */
using UnityEngine;
using System.Collections;

public class AudioLogTransmitter : MonoBehaviour {

	[Tooltip("All the local trigger zones that need to finish before this transmitter becomes inactive")]
	public LocalTriggerZone[] LocalTriggerZones;

	public AudioClip TransmitterSoundFX;

	public Vector3 TransmitAntennaRotation = new Vector3(0f, 0f, 1f);
	/// <summary>
	/// Child parts found by name in Awake; the two End transforms mark the fully open pose of the
	/// base and the antenna.
	/// </summary>
	Transform antenna, _base, antennaEnd, baseEnd;
	Transform _transform, player;
	PlayerHelmet playerHelmet;
	GameDataManager gameDataManager;
	GameDataSerializable gameDataSerializable;
	AudioManager audioManager;
	RoboticVoice roboticVoice;
	PlayerInteractiveRobot playerInteractiveRobot;
	/// <summary>
	/// The closed pose captured in Awake, so opening always starts from it and closing always
	/// returns to it.
	/// </summary>
	Vector3 _baseStartPos, _antennaStartPos;
	Quaternion _baseStartRot, _antennaStartRot;
	AudioSource transmitterAudio;
	bool hasLocalTriggerZones = false;
	float counter = 0;
	/// <summary>
	/// The first poll happens after about 1.031 seconds, and later polls after a random 1.011 to
	/// 1.493 seconds.
	/// </summary>
	float counterMax = 1.031f;
	LocalTriggerZone activeLocalTriggerZone = null;
	bool isTransmitterOpen = false;
	bool isPlaying = false;

	public virtual void Awake() {
		_transform = this.transform;
		// Awake needs a Player-tagged object with a PlayerManager and a PlayerDataManager-tagged
		// object, or these lookups throw.
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerHelmet = playerManager.GetPlayerHelmet();
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		GameObject pdm = GameObject.FindWithTag("PlayerDataManager");
		roboticVoice = (RoboticVoice)pdm.GetComponent(typeof(RoboticVoice));
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		antenna = _transform.Find("AudioLogTransmitter1Antenna");
		_base = _transform.Find("AudioLogTransmitter1Base");
		antennaEnd = _transform.Find("AudioLogTransmitter1AntennaEnd");
		baseEnd = _transform.Find("AudioLogTransmitter1BaseEnd");
		_baseStartRot = _base.rotation;
		_baseStartPos = _base.position;
		_antennaStartRot = antenna.rotation;
		_antennaStartPos = antenna.position;
		audioManager = AudioManager.GetInstance();
		transmitterAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_transmitter");
	}

	public virtual void Initialize () {
		_transform = this.transform;
	}

	public virtual void Start () {
		_transform.gameObject.layer = LayerMask.NameToLayer("Concrete");
		// Evaluated once in Start, so Update never polls zones that are assigned later.
		hasLocalTriggerZones = (LocalTriggerZones != null && LocalTriggerZones.Length > 0) ? true : false;
	}

	public virtual Transform GetTransform() {
		return _transform;
	}

	public virtual void Update() {
		if(hasLocalTriggerZones) {
			// The counter resets only when a poll actually runs, so it keeps growing during a
			// sequence and the next poll happens on the first frame after the sequence ends.
			if(counter > counterMax) {
				if(activeLocalTriggerZone == null && isPlaying == false) {
					counter = 0;
					counterMax = Random.Range(1.011f, 1.493f);
					activeLocalTriggerZone = GetNextActiveLocalTriggerZone();
					if(activeLocalTriggerZone != null)
						StartCoroutine(HandleActiveLocalTriggerZone());
				}
			}
			counter += Time.deltaTime;
			// While open, the antenna spins by TransmitAntennaRotation Euler degrees per second;
			// the default (0, 0, 1) gives one degree per second about z.
			if(isTransmitterOpen)
				antenna.Rotate(TransmitAntennaRotation * Time.deltaTime);
		}
	}

	/// <summary>
	/// Returns the first zone in array order whose talk has started but is not completed, or null
	/// if there is none.
	/// </summary>
	LocalTriggerZone GetNextActiveLocalTriggerZone() {
		for(int i = 0, iMax = LocalTriggerZones.Length;i < iMax; i++)  {
			if(LocalTriggerZones[i].HasPlayerTalkStarted() && !LocalTriggerZones[i].IsPlayerTalkCompleted()) {
				return LocalTriggerZones[i];
			}
		}
		return null;
	}

	public virtual IEnumerator OpenTransmitter() {
		isTransmitterOpen = true;
		transmitterAudio.clip = TransmitterSoundFX;
		transmitterAudio.Play();
		// The motion lasts exactly as long as the clip, so TransmitterSoundFX must be assigned.
		float duration = TransmitterSoundFX.length;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		Vector3 startBase = _baseStartPos;
		Vector3 endBase = baseEnd.position;
		Quaternion startBaseRot = _baseStartRot;
		Quaternion endBaseRot = baseEnd.rotation;
		Vector3 startAnt = _antennaStartPos;
		Vector3 endAnt = antennaEnd.position;
		Quaternion startAntRot = _antennaStartRot;
		Quaternion endAntRot = antennaEnd.rotation;
		while(timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep easing 6t^5 - 15t^4 + 10t^3; for example t = 0.5 gives 0.5. On the last
			// frame t can pass 1, and the Lerp calls clamp it so the parts land exactly on the end
			// pose.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			_base.position = Vector3.Lerp (startBase, endBase, amount);
			antenna.position = Vector3.Lerp (startAnt, endAnt, amount);
			_base.rotation = Quaternion.Lerp (startBaseRot, endBaseRot, amount);
			antenna.rotation = Quaternion.Lerp (startAntRot, endAntRot, amount);
			yield return null;
		}
	}

	public virtual IEnumerator CloseTransmitter() {
		isTransmitterOpen = false;
		float duration = 1.5f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		// Before retracting, the spinning antenna is eased back to the open-pose rotation over 1.5
		// seconds, so the retract starts from a known orientation.
		Quaternion currAntRot = antenna.rotation;
		Quaternion fixAntRot = antennaEnd.rotation;
		while(timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			antenna.rotation = Quaternion.Lerp (currAntRot, fixAntRot, amount);
			yield return null;
		}
		transmitterAudio.clip = TransmitterSoundFX;
		transmitterAudio.Play();
		duration = TransmitterSoundFX.length;
		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0;
		Vector3 startBase = _baseStartPos;
		Vector3 endBase = baseEnd.position;
		Quaternion startBaseRot = _baseStartRot;
		Quaternion endBaseRot = baseEnd.rotation;
		Vector3 startAnt = _antennaStartPos;
		Vector3 endAnt = antennaEnd.position;
		Quaternion startAntRot = _antennaStartRot;
		Quaternion endAntRot = antennaEnd.rotation;
		// The retract replays the same clip and moves linearly, without the easing used for
		// opening.
		while(timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			_base.position = Vector3.Lerp (endBase, startBase, amount);
			antenna.position = Vector3.Lerp (endAnt, startAnt, amount);
			_base.rotation = Quaternion.Lerp (endBaseRot, startBaseRot, amount);
			antenna.rotation = Quaternion.Lerp (endAntRot, startAntRot, amount);
			yield return null;
		}
	}

	public virtual IEnumerator Activate() {
		yield return null;

	}

	/// <summary>
	/// Maps two robot keys to rich-text sprite tags. Any other robot, or no robot, yields null, and
	/// the message is then sent without an icon.
	/// </summary>
	public virtual string GetMessaageSpriteTag(InteractiveRobot interactiveRobot) {
		if(interactiveRobot) {
			if(interactiveRobot.JSONKeyName == "EdnaJannicke") {
				return ("<size=200%><sprite=\"Icon_Atlas\" name=\"edna\"></size>");
			} else if(interactiveRobot.JSONKeyName == "MainQuartersRobot") {
				return ("<size=200%><sprite=\"Icon_Atlas\" name=\"mq\"></size>");
			}
		}
		return null;
	}

	public virtual IEnumerator HandleActiveLocalTriggerZone() {
		isPlaying = true;
		string sprite = GetMessaageSpriteTag(activeLocalTriggerZone.InteractiveBot);
		string msg = null;
		if(!string.IsNullOrEmpty(sprite))
			msg = sprite + " Audio Transmission\n<size=80%>sending key.seq.alt:" + Random.Range(1000f, 9999f) + "</size>";
		else
			msg = "Audio Transmission\n<size=80%>sending key.seq.alt:" + Random.Range(1000f, 9999f) + "</size>";
		playerHelmet.SetMessageText(msg, 300);
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(transmitterAudio));
		yield return StartCoroutine(OpenTransmitter());
		// The talk is polled every 1.5 seconds, so the close can begin up to 1.5 seconds after the
		// talk ends.
		while(!activeLocalTriggerZone.IsPlayerTalkCompleted())
			yield return new WaitForSeconds(1.5f);
		playerHelmet.ResetMessage();
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(transmitterAudio));
		yield return StartCoroutine(CloseTransmitter());
		// These are cleared only after the close animation, so Update cannot start the next zone
		// while the prop is still moving.
		activeLocalTriggerZone = null;
		isPlaying = false;
	}
}
