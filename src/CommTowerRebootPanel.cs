/*
 * Runs a comm-tower reboot panel: it watches four dials and a set of radio-board sockets, and
 * drives a display, sound, a power meter, a particle beam and a one-time reboot sequence. Dial
 * changes arrive through updateDialState, which marks player data once all four dials are dialed
 * in. Update polls that player data and the socket contents on a throttled timer and starts the
 * HandleReboot coroutine, plus SimulateExplosion on one branch. HandleAudioFX runs every frame
 * from Update and picks the board sound and meter level. The rebooted, exploded and broadcast
 * flags are persisted per object GUID, restored in Start and set by the coroutines.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using TMPro;
using UnityScript.Lang;
[Serializable]
public class CommTowerRebootPanel : MonoBehaviour
{
	public TextMeshPro DisplayPanel;

	/// <summary>
	/// Player-data key whose presence Update checks before it evaluates any inserted board.
	/// </summary>
	public string RebootUniquePDK;

	/// <summary>
	/// Set only by updateDialState; all four must be true at once for the panel to count as dialed
	/// in.
	/// </summary>
	public bool Right1DialedIn;

	public bool Left1DialedIn;

	public bool Right2DialedIn;

	public bool Left2DialedIn;

	public AudioClip CommBoardLoadSound;

	public AudioClip HackedCommBoardLoadSound;

	public AudioClip HackCompleteSound;

	public PowerMeter BoardPowerMeter;

	/// <summary>
	/// Divisor in the power-meter formula in HandleAudioFX; a zero here would divide by zero there.
	/// </summary>
	[Tooltip("How many slots are showing on the panel")]
	public int BoardPowerMeterTotalSlotCount;

	/// <summary>
	/// Starting count added to the sockets' board count in both the meter formula and
	/// MainMotherboardInserted.
	/// </summary>
	[Tooltip("How many slots already have a board in them to start with")]
	public int BoardPowerMeterTotalSlotActiveCount;

	[Tooltip("All of the PDKs that must be set for this zone to dials to work")]
	public string[] PrerequisitePDKs;

	public ObjectInteractionTrigger[] objectInteractionTriggerObjs;

	/// <summary>
	/// Player-data key set true when all four dials are in, and cleared when they are not.
	/// </summary>
	public string RebootedPDK;

	public string VirusInjectedPDK;

	public GameObject HackedImage;

	public Color HackColor;

	public Color DonColor;

	public Color VirusColor;

	public AudioClip RebootedSound;

	public LaboratoryExplosion LabExplosion;

	public CommRadioSocket[] CommRadioSockets;

	public PuzzleCamera PuzzleCameraFX;

	public ParticleSystem MacroBeamParticleSystem;

	public bool DoDebug;

	private Transform _transform;

	private BlinkingLightGroup blinkingLightGroup;

	private GameDataManager gameDataManager;

	private PlayerManager playerManager;

	private PlayerAttributesFeedback playerAttributesFeedback;

	private PlayerEventManager playerEventManager;

	private TextMeshProUGUI textLabelL1;

	private TextMeshProUGUI textLabelL2;

	private TextMeshProUGUI textLabelR1;

	private TextMeshProUGUI textLabelR2;

	private TextMeshProUGUI instructionLabel;

	private Material hackedImageMaterial;

	private CommTowerRebootDial leftDial1;

	private CommTowerRebootDial leftDial2;

	private CommTowerRebootDial rightDial1;

	private CommTowerRebootDial rightDial2;

	private CommRadioSocket commRadioSocket;

	private GameDataSerializable gameDataSerializable;

	private bool busy;

	/// <summary>
	/// Throttle accumulator for Update; it grows by ten times the frame time, so the main body runs
	/// about every 0.15 s of game time.
	/// </summary>
	private float displayCounter;

	private AudioSource commAudio;

	/// <summary>
	/// Persisted under GUID + "_rebooted"; once true it blocks any further HandleReboot and pins
	/// the meter at 100.
	/// </summary>
	private bool rebooted;

	private bool isSimulating;

	private bool simulatedExplosion;

	private bool broadcastedMessage;

	private bool isShowingPuzzleCamera;

	/// <summary>
	/// Guards HandleReboot against a second start from Update and keeps HandleAudioFX from swapping
	/// clips while the reboot audio plays.
	/// </summary>
	private bool isHandlingReboot;

	/// <summary>
	/// Stays false until Start has read the persisted flags, so Update cannot begin a reboot from
	/// default values.
	/// </summary>
	private bool stateLoaded;

	/// <summary>
	/// Accumulator that limits HandleAudioFX's work to about once every 0.423 s.
	/// </summary>
	private float audioFXCounter;

	private CommTowerRebootPanelObjectInteractionTriggerListener commTowerRebootPanelListener;

	public CommTowerRebootPanel()
	{
		RebootUniquePDK = "CommTowerRebooted";
		BoardPowerMeterTotalSlotCount = 4;
		BoardPowerMeterTotalSlotActiveCount = 2;
		VirusInjectedPDK = "oger_virus_injected";
		HackColor = Color.green;
		DonColor = Color.blue;
		VirusColor = Color.red;
		commTowerRebootPanelListener = new CommTowerRebootPanelObjectInteractionTriggerListener();
	}

	/// <summary>
	/// Caches references by fixed child paths ("Canvas/...", "Left1Dial", etc.) and the object
	/// tagged "Player"; a missing child or player makes the matching Find or GetComponent call fail
	/// here.
	/// </summary>
	public virtual void Awake()
	{
		_transform = base.transform;
		Transform transform = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)transform.GetComponent(typeof(PlayerManager));
		playerEventManager = playerManager.GetPlayerEventManager();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		blinkingLightGroup = (BlinkingLightGroup)_transform.GetComponentInChildren(typeof(BlinkingLightGroup));
		textLabelL1 = (TextMeshProUGUI)_transform.Find("Canvas/DialOutputLabelLeft1").GetComponent(typeof(TextMeshProUGUI));
		textLabelL2 = (TextMeshProUGUI)_transform.Find("Canvas/DialOutputLabelLeft2").GetComponent(typeof(TextMeshProUGUI));
		textLabelR1 = (TextMeshProUGUI)_transform.Find("Canvas/DialOutputLabelRight1").GetComponent(typeof(TextMeshProUGUI));
		textLabelR2 = (TextMeshProUGUI)_transform.Find("Canvas/DialOutputLabelRight2").GetComponent(typeof(TextMeshProUGUI));
		instructionLabel = (TextMeshProUGUI)_transform.Find("Canvas/InstructionLabel").GetComponent(typeof(TextMeshProUGUI));
		// The meter starts at 50 until HandleAudioFX's first pass recomputes it.
		BoardPowerMeter.Value = 50f;
		if ((bool)HackedImage)
		{
			hackedImageMaterial = HackedImage.GetComponent<Renderer>().material;
			hackedImageMaterial.SetColor("_EmissionColor", HackColor);
		}
		leftDial1 = (CommTowerRebootDial)_transform.Find("Left1Dial").GetComponent(typeof(CommTowerRebootDial));
		leftDial2 = (CommTowerRebootDial)_transform.Find("Left2Dial").GetComponent(typeof(CommTowerRebootDial));
		rightDial1 = (CommTowerRebootDial)_transform.Find("Right1Dial").GetComponent(typeof(CommTowerRebootDial));
		rightDial2 = (CommTowerRebootDial)_transform.Find("Right2Dial").GetComponent(typeof(CommTowerRebootDial));
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		gameDataManager = GameDataManager.GetInstance();
		AudioManager audioManager = AudioManager.GetInstance();
		// The source kept after these calls is the one tagged "_commload"; it carries every board,
		// hack and reboot sound for this panel.
		commAudio = audioManager.AddAudioSource(base.gameObject, LowPassFilterLayer.Default, "_comm");
		commAudio = audioManager.AddAudioSource(base.gameObject, LowPassFilterLayer.Default, "_commload");
		commAudio.priority = 8;
		commAudio.clip = CommBoardLoadSound;
		commAudio.volume = 0.3f;
	}

	/// <summary>
	/// Resets the four dial labels to white asterisks, routes every interaction trigger to the
	/// shared listener, then waits 0.2 s before reading persisted state.
	/// </summary>
	public virtual IEnumerator Start()
	{
		((TMP_Text)textLabelL1).text = "<color=white>*</color>";
		((TMP_Text)textLabelL2).text = "<color=white>*</color>";
		((TMP_Text)textLabelR1).text = "<color=white>*</color>";
		((TMP_Text)textLabelR2).text = "<color=white>*</color>";
		commTowerRebootPanelListener.commTowerRebootPanel = this;
		if (objectInteractionTriggerObjs != null && objectInteractionTriggerObjs.Length > 0)
		{
			int num = 0;
			ObjectInteractionTrigger[] array = objectInteractionTriggerObjs;
			int num2 = array.Length;
			while (num < num2)
			{
				array[num].SetObjectInteractionTriggerListener(commTowerRebootPanelListener);
				num++;
			}
		}
		if ((bool)HackedImage)
		{
			HackedImage.SetActive(true);
		}
		yield return new WaitForSeconds(0.2f);
		// Keys are the object's GUID plus a suffix, so each panel instance keeps separate
		// exploded, broadcast and rebooted flags.
		simulatedExplosion = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_exploded"), false);
		broadcastedMessage = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_broadcasted"), false);
		rebooted = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_rebooted"), false);
		stateLoaded = true;
		// Restores the beam on load from player data alone, without the dial or board checks
		// Update uses.
		if ((bool)MacroBeamParticleSystem)
		{
			if (gameDataManager.HasPlayerDataValue("inserted_removable_backup_drive"))
			{
				ParticleSystem.EmissionModule emission = MacroBeamParticleSystem.emission;
				emission.enabled = true;
				((Component)MacroBeamParticleSystem).gameObject.SetActive(true);
				if (!MacroBeamParticleSystem.isPlaying)
				{
					MacroBeamParticleSystem.Play();
				}
			}
			else
			{
				ParticleSystem.EmissionModule emission2 = MacroBeamParticleSystem.emission;
				emission2.enabled = false;
				MacroBeamParticleSystem.Stop();
				((Component)MacroBeamParticleSystem).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Plays the lab explosion twice with 6 s and 3.6 s lead-ins. The exploded flag is persisted
	/// between the two, and isSimulating keeps Update from starting a second run meanwhile.
	/// </summary>
	public virtual IEnumerator SimulateExplosion()
	{
		isSimulating = true;
		yield return new WaitForSeconds(6f);
		yield return StartCoroutine(LabExplosion.SimulateExplosion());
		simulatedExplosion = true;
		gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_exploded"), simulatedExplosion);
		yield return new WaitForSeconds(3.6f);
		yield return StartCoroutine(LabExplosion.SimulateExplosion());
		isSimulating = false;
	}

	/// <summary>
	/// Sends at most one facility message. The first check wins, so when both kinds of board are
	/// present only "VirusDetected" is broadcast, and with neither present none is sent. The lights
	/// still flicker and the broadcast flag is still persisted in every case.
	/// </summary>
	public virtual void BroadcastMessage()
	{
		if (DoDebug)
		{
			Debug.Log((object)"CommTowerRebootPanel: broadcasting message...");
		}
		if (OGERMotherboardInserted())
		{
			ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage("VirusDetected", FacilityBroadcastMessageType.Speakers));
		}
		else if (DONMotherboardInserted())
		{
			ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage("InvalidCommunicationsBoard", FacilityBroadcastMessageType.Speakers));
		}
		playerEventManager.FlickerNearbyLights(6f);
		broadcastedMessage = true;
		gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_broadcasted"), broadcastedMessage);
		if (!isShowingPuzzleCamera && (bool)PuzzleCameraFX)
		{
			// The player-data key makes the puzzle camera a once-per-player event, even across
			// panels that share a GUID.
			bool flag = gameDataManager.HasPlayerDataValue(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_comm_radio_puzzle_cam"));
			if (DoDebug)
			{
				Debug.Log((object)RuntimeServices.op_Addition("CommTowerRebootPanel: did already show puzzle camera ", (object)flag));
			}
			if (!flag)
			{
				StartCoroutine(ShowPuzzleCamera());
			}
		}
	}

	/// <summary>
	/// Freezes keyboard input for the 5 s camera show, then records the show in player data so
	/// BroadcastMessage does not repeat it.
	/// </summary>
	public virtual IEnumerator ShowPuzzleCamera()
	{
		playerManager.FreezeKeyboard();
		isShowingPuzzleCamera = true;
		((Component)((Component)PuzzleCameraFX).transform).gameObject.SetActive(true);
		yield return StartCoroutine(PuzzleCameraFX.Show(5f));
		((Component)((Component)PuzzleCameraFX).transform).gameObject.SetActive(false);
		isShowingPuzzleCamera = false;
		gameDataManager.SetPlayerData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_comm_radio_puzzle_cam"), true);
		playerManager.UnfreezeKeyboard();
	}

	/// <summary>
	/// Sequence: wait for the current board sound to end, pause 0.2 s, play RebootedSound to the
	/// end, broadcast if that has not happened yet, disable every interaction trigger, and only
	/// then persist rebooted.
	/// </summary>
	private IEnumerator HandleReboot()
	{
		isHandlingReboot = true;
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(commAudio));
		yield return new WaitForSeconds(0.2f);
		commAudio.clip = RebootedSound;
		commAudio.volume = 0.5f;
		commAudio.Play();
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(commAudio));
		if (!broadcastedMessage)
		{
			BroadcastMessage();
		}
		if (objectInteractionTriggerObjs != null && objectInteractionTriggerObjs.Length > 0)
		{
			int num = 0;
			ObjectInteractionTrigger[] array = objectInteractionTriggerObjs;
			int num2 = array.Length;
			while (num < num2)
			{
				array[num].Disable();
				num++;
			}
		}
		rebooted = true;
		gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_rebooted"), rebooted);
		isHandlingReboot = false;
	}

	public virtual void Update()
	{
		HandleAudioFX(Time.deltaTime);
		// Example: at 60 fps each frame adds about 0.167, so roughly ten frames pass before the
		// counter exceeds 1.5.
		if (!(displayCounter > 1.5f))
		{
			displayCounter += Time.deltaTime * 10;
			return;
		}
		if (gameDataManager.HasPlayerDataValue(RebootUniquePDK))
		{
			// This branch is checked first, so it wins over MainMotherboardInserted when both
			// hold. The reboot and explosion start here only once the backup drive has been
			// inserted.
			if (DONMotherboardInserted())
			{
				bool flag = false;
				if (!gameDataManager.HasPlayerDataValue("inserted_removable_backup_drive"))
				{
					((TMP_Text)DisplayPanel).text = "ATTEMPTING SECURITY BYPASS\nMISSING BACKUP DRIVE";
				}
				else
				{
					((TMP_Text)DisplayPanel).text = "SECURITY BYPASSED\nMACROBEAM ENABLED\nUPLOAD READY\nREBOOT WILL EXECUTE";
					flag = true;
				}
				HackedImage.SetActive(true);
				CommRadioSocket[] commRadioSockets = CommRadioSockets;
				int num = commRadioSockets.Length;
				// Runs on every throttled pass while this branch holds, not just once.
				for (int i = 0; i < num; i++)
				{
					commRadioSockets[i].PlayHackCompleteAudio();
				}
				hackedImageMaterial.SetColor("_EmissionColor", DonColor);
				if (flag && stateLoaded && !isHandlingReboot && !rebooted)
				{
					StartCoroutine(HandleReboot());
					if (!simulatedExplosion && !isSimulating)
					{
						StartCoroutine(SimulateExplosion());
					}
				}
				if (flag && (bool)MacroBeamParticleSystem)
				{
					ParticleSystem.EmissionModule emission = MacroBeamParticleSystem.emission;
					emission.enabled = true;
					((Component)MacroBeamParticleSystem).gameObject.SetActive(true);
					if (!MacroBeamParticleSystem.isPlaying)
					{
						MacroBeamParticleSystem.Play();
					}
				}
			}
			else if (MainMotherboardInserted())
			{
				((TMP_Text)DisplayPanel).text = "Quantum Radio Operating:\nConnection successful";
				// The alternate path: enough main boards start the reboot without any explosion or
				// beam.
				if (stateLoaded && !isHandlingReboot && !rebooted)
				{
					StartCoroutine(HandleReboot());
				}
			}
		}
		else if ((bool)MacroBeamParticleSystem && MacroBeamParticleSystem.isPlaying)
		{
			MacroBeamParticleSystem.Stop();
			ParticleSystem.EmissionModule emission2 = MacroBeamParticleSystem.emission;
			emission2.enabled = false;
			((Component)MacroBeamParticleSystem).gameObject.SetActive(false);
		}
		// Runs after the branches above, so the image's final state each pass follows
		// OGERMotherboardInserted alone, overriding the activation in the first branch.
		if ((bool)HackedImage)
		{
			if (!OGERMotherboardInserted())
			{
				HackedImage.SetActive(false);
			}
			else
			{
				HackedImage.SetActive(true);
			}
		}
		// Resetting to zero and then adding the current frame restarts the throttle from this
		// frame.
		displayCounter = 0f;
		displayCounter += Time.deltaTime * 10;
	}

	/// <summary>
	/// Tallies the socket states with a priority order of any Virus, then any Invalid, then good
	/// boards. With no sockets the state stays Invalid. Main, MainAlt and DON all count toward one
	/// good-board total.
	/// </summary>
	public virtual void HandleAudioFX(float deltaTime)
	{
		if (audioFXCounter > 0.423f)
		{
			audioFXCounter = 0f;
			CommRadioBoardState commRadioBoardState = CommRadioBoardState.Invalid;
			int num = default(int);
			int num2 = default(int);
			int num3 = default(int);
			CommRadioSocket[] commRadioSockets = CommRadioSockets;
			int num4 = commRadioSockets.Length;
			for (int i = 0; i < num4; i++)
			{
				switch (commRadioSockets[i].GetCommRadioBoardState())
				{
				case CommRadioBoardState.Main:
				case CommRadioBoardState.MainAlt:
				case CommRadioBoardState.DON:
					num++;
					break;
				case CommRadioBoardState.Virus:
					num2++;
					break;
				case CommRadioBoardState.Invalid:
					num3++;
					break;
				}
			}
			if (num2 > 0)
			{
				commRadioBoardState = CommRadioBoardState.Virus;
			}
			else if (num3 > 0)
			{
				commRadioBoardState = CommRadioBoardState.Invalid;
			}
			else if (num > 0)
			{
				commRadioBoardState = CommRadioBoardState.Main;
			}
			// PlayEffect skips a clip already assigned, so a sound plays once per change of state
			// rather than looping.
			if (!commAudio.isPlaying && !isHandlingReboot)
			{
				if (rebooted)
				{
					PlayEffect(commAudio, RebootedSound);
				}
				else
				{
					switch (commRadioBoardState)
					{
					case CommRadioBoardState.Virus:
						PlayEffect(commAudio, HackCompleteSound);
						break;
					case CommRadioBoardState.Main:
						PlayEffect(commAudio, CommBoardLoadSound);
						break;
					case CommRadioBoardState.MainAlt:
						PlayEffect(commAudio, CommBoardLoadSound);
						break;
					case CommRadioBoardState.DON:
						PlayEffect(commAudio, CommBoardLoadSound);
						break;
					case CommRadioBoardState.Invalid:
						PlayEffect(commAudio, HackedCommBoardLoadSound);
						break;
					default:
						PlayEffect(commAudio, HackedCommBoardLoadSound);
						break;
					}
				}
			}
			if (rebooted)
			{
				BoardPowerMeter.Value = 100f;
			}
			else
			{
				// Example with the defaults: 2 active + 1 good board over 4 slots = 0.75, giving
				// 75. Two good boards give 100, clamped to 90, so only a completed reboot shows
				// 100.
				float num5 = (UnityBuiltins.parseFloat(BoardPowerMeterTotalSlotActiveCount) + UnityBuiltins.parseFloat(num)) / UnityBuiltins.parseFloat(BoardPowerMeterTotalSlotCount);
				BoardPowerMeter.Value = Mathf.Clamp(num5 * 100f, 0f, 90f);
			}
		}
		audioFXCounter += deltaTime;
	}

	/// <summary>
	/// Only swaps and plays when the source is idle and already holds some clip. A null clip on the
	/// source blocks all playback here.
	/// </summary>
	private void PlayEffect(AudioSource aud, AudioClip clip)
	{
		if ((bool)aud && !aud.isPlaying && (bool)aud.clip && aud.clip != clip)
		{
			aud.clip = clip;
			aud.volume = 0.5f;
			aud.Play();
		}
	}

	/// <summary>
	/// Null or empty requirements pass. Otherwise it stops at the first key missing from player
	/// data.
	/// </summary>
	public virtual bool HasPrerequisitePDKs()
	{
		if (PrerequisitePDKs != null && PrerequisitePDKs.Length > 0)
		{
			for (int i = 0; i < PrerequisitePDKs.Length; i++)
			{
				if (!gameDataManager.HasPlayerDataValue(PrerequisitePDKs[i]))
				{
					return false;
				}
			}
		}
		return true;
	}

	public virtual ObjectInteractionTrigger[] GetObjectInteractionTriggers()
	{
		return objectInteractionTriggerObjs;
	}

	public virtual ObjectInteractionTrigger HandleCommBoardPut(Transform cTransform)
	{
		return null;
	}

	public virtual ObjectInteractionTrigger HandleCommBoardGrab(Transform cTransform)
	{
		return null;
	}

	/// <summary>
	/// Matching is a case-insensitive substring test, so one name can update several flags. The
	/// all-four check runs on every call, whatever the name.
	/// </summary>
	public virtual void updateDialState(string dialName, bool state)
	{
		if (dialName.ToLower().Contains("left1"))
		{
			Left1DialedIn = state;
		}
		if (dialName.ToLower().Contains("right1"))
		{
			Right1DialedIn = state;
		}
		if (dialName.ToLower().Contains("left2"))
		{
			Left2DialedIn = state;
		}
		if (dialName.ToLower().Contains("right2"))
		{
			Right2DialedIn = state;
		}
		if (Left1DialedIn && Right1DialedIn && Left2DialedIn && Right2DialedIn)
		{
			gameDataManager.SetPlayerData(RebootedPDK, true);
			((TMP_Text)textLabelL1).text = ((TMP_Text)textLabelL1).text.Replace("white", "green");
			((TMP_Text)textLabelL2).text = ((TMP_Text)textLabelL2).text.Replace("white", "green");
			((TMP_Text)textLabelR1).text = ((TMP_Text)textLabelR1).text.Replace("white", "green");
			((TMP_Text)textLabelR2).text = ((TMP_Text)textLabelR2).text.Replace("white", "green");
			if (OGERMotherboardInserted())
			{
				gameDataManager.SetPlayerData(VirusInjectedPDK, true);
			}
			// Stops every socket from refreshing its own display once the dials are complete.
			CommRadioSocket[] commRadioSockets = CommRadioSockets;
			int num = 0;
			int num2 = commRadioSockets.Length;
			while (num < num2)
			{
				commRadioSockets[num].DoUpdateDisplay = false;
				num++;
			}
		}
		else
		{
			// Only a key set before is cleared: its presence alone reads as rebooted (HasPlayerDataValue).
			if (gameDataManager.HasPlayerDataValue(RebootedPDK))
				gameDataManager.SetPlayerData(RebootedPDK, false);
			((TMP_Text)textLabelL1).text = ((TMP_Text)textLabelL1).text.Replace("green", "white");
			((TMP_Text)textLabelL2).text = ((TMP_Text)textLabelL2).text.Replace("green", "white");
			((TMP_Text)textLabelR1).text = ((TMP_Text)textLabelR1).text.Replace("green", "white");
			((TMP_Text)textLabelR2).text = ((TMP_Text)textLabelR2).text.Replace("green", "white");
		}
	}

	/// <summary>
	/// Stops at the first socket that holds a "DONM" board; an empty socket array gives false.
	/// </summary>
	public virtual bool DONMotherboardInserted()
	{
		CommRadioSocket[] commRadioSockets = CommRadioSockets;
		int num = 0;
		int num2 = commRadioSockets.Length;
		while (true)
		{
			if (num < num2)
			{
				CommRadioSocket commRadioSocket = commRadioSockets[num];
				if (commRadioSocket.IsBoardInSlot("DONM"))
				{
					break;
				}
				num++;
				continue;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same scan as DONMotherboardInserted, but for an "Ogre" board.
	/// </summary>
	public virtual bool OGERMotherboardInserted()
	{
		CommRadioSocket[] commRadioSockets = CommRadioSockets;
		int num = 0;
		int num2 = commRadioSockets.Length;
		while (true)
		{
			if (num < num2)
			{
				CommRadioSocket commRadioSocket = commRadioSockets[num];
				if (commRadioSocket.IsBoardInSlot("Ogre"))
				{
					break;
				}
				num++;
				continue;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Counts from BoardPowerMeterTotalSlotActiveCount and adds one per matching board name per
	/// socket. It is true only at exactly 4: with the default 2, two matches give true, and a third
	/// gives 5 and false.
	/// </summary>
	public virtual bool MainMotherboardInserted()
	{
		int num = BoardPowerMeterTotalSlotActiveCount;
		CommRadioSocket[] commRadioSockets = CommRadioSockets;
		int num2 = 0;
		int num3 = commRadioSockets.Length;
		while (true)
		{
			if (num2 < num3)
			{
				CommRadioSocket commRadioSocket = commRadioSockets[num2];
				if (commRadioSocket.IsBoardInSlot("OldL"))
				{
					num++;
				}
				if (commRadioSocket.IsBoardInSlot("Main"))
				{
					num++;
				}
				if (commRadioSocket.IsBoardInSlot("Alt"))
				{
					num++;
				}
				num2++;
				continue;
			}
			break;
		}
		if (num == 4)
		{
			return true;
		}
		return false;
	}

	public virtual void Main()
	{
	}
}
