/*
 * Drives a world-space text screen whose content depends on the MonitorDisplay mode chosen in the
 * inspector. Start launches one coroutine for that mode, and that coroutine rewrites screenText on
 * a fixed timer, either once or in an endless loop. Awake caches the power consumer, game time,
 * resource manager and game data manager that the coroutines read, so Awake has to run before any
 * of them start. Most loops check enabled on each tick and skip the redraw while the component is
 * disabled, but keep waiting, so they resume when it is re-enabled. The intro mode also moves and
 * unlocks the player once, then records a player-data flag so that step does not repeat.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using System;
using System.Text;   // this is required for StringBuilder
using System.Collections.Generic;

public class MonitorPanel : MonoBehaviour
{
	public MonitorDisplayType MonitorDisplay = MonitorDisplayType.FacilityState; // sets default
	public TextMeshPro screenText;
	public CullingArea SpawnCullingArea;
	public AudioClip[] CommonStateAmbientSounds;
	public string OrientationStateEnablePDK;
	public AudioClip LunarfungiosisSoundFX;
	[Tooltip("The amount of health the player should start with before the hibernation pod moves upright and restores the player (for image effects)")]
	public HealthModification GameIntoHealthModificationMin;
	public HealthModification GameIntoHealthModificationMax;
	[Header("Player Game Spawn")]
	public Transform PlayerSpawnParent;
	public CryoPlatformTrigger PlatformTrigger;
	public float SpawnYModifier = -1f; // allow using a position different than exact spawn point

	private Transform _transform;
	private PowerConsumer powerConsumer;
	private GameTime gameTime;
	private ResourceManager resourceManager;
	private GameDataManager gameDataManager;

	private bool showingStatusText = false;
	public Vector3 StartMouseEulerAngles = new Vector3();

	/// <summary>
	/// Holds the last reported surface temperature. GetApproximateTemperature walks it randomly
	/// from this starting value on each call, so it carries state between readings.
	/// </summary>
	private float temperature = 45.8f; // Initial temperature of the shaft

	public virtual void Awake ()
	{
		_transform = transform;
		powerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));
		gameDataManager = GameDataManager.GetInstance ();
		gameTime = (GameTime)gameDataManager.transform.GetComponent(typeof(GameTime));
		GameObject tempGo = GameObject.FindWithTag("PlayerDataManager");
		// The resource manager is set only when an object tagged PlayerDataManager exists.
		// ShowFacilityState tests it before use and otherwise shows just its heading.
		if (tempGo) resourceManager = (ResourceManager)tempGo.GetComponent(typeof(ResourceManager));
	}

	public virtual void Start ()
	{
		// One display coroutine is chosen per panel. A mode that no branch here matches starts
		// nothing and leaves the text as authored.
		if (MonitorDisplay == MonitorDisplayType.FacilityState)
			StartCoroutine (ShowFacilityState ());
		else if (MonitorDisplay == MonitorDisplayType.AtmosphereState)
			StartCoroutine (ShowAtmosphereReadings ());
		else if (MonitorDisplay == MonitorDisplayType.GameIntroState)
			StartCoroutine (ShowGameIntroState ());
		else if (MonitorDisplay == MonitorDisplayType.CommonAreaState)
			StartCoroutine (ShowCommonAreaState ());
		else if (MonitorDisplay == MonitorDisplayType.SurveillanceState)
			StartCoroutine (ShowSurveillanceState ());
		else if (MonitorDisplay == MonitorDisplayType.LabConferenceState)
			StartCoroutine (ShowLabConferenceState ());
		else if (MonitorDisplay == MonitorDisplayType.OrientationState)
			StartCoroutine (ShowOrientationState ());
		else if (MonitorDisplay == MonitorDisplayType.MonitorEmployees)
			StartCoroutine (MonitorEmployeeStatus ());
		else if (MonitorDisplay == MonitorDisplayType.QuadrantStatuses)
			StartCoroutine (MonitorQuadrantStatuses ());
	}
	
	public virtual IEnumerator MonitorQuadrantStatuses ()
	{
		StringBuilder sb = new StringBuilder ();
		
		while (true)
		{
			if (enabled)
			{
				// Clearing the length reuses the builder's buffer instead of allocating a new
				// builder for each redraw.
				sb.Length = 0; 	
				sb.Append ("<b><color=orange>Facility Quadrant Overview</color></b>:\n\n");
				sb.Append ("Quadrant 7..................OK\n");
				sb.Append ("Quadrant 7 Storage..........OK\n");
				sb.Append ("Quadrant 7 Cave.............Obstruction Detected\n");
				sb.Append ("Quadrant 7 Bioreserve.......Ventilation Malfunction\n");
				sb.Append ("\n\n");
				sb.Append ("Quadrant 8..................OK\n");
				sb.Append ("Quadrant 8 Storage..........Abnormal Water Levels\n");
				sb.Append ("Quadrant 8 Cave.............OK\n");
				sb.Append ("Quadrant 8 Bioreserve.......Under Construction\n");
				screenText.text = sb.ToString ();
				yield return new WaitForSeconds (1f);
				
				// The second frame repeats the same rows but wraps each fault in yellow, so
				// alternating the two frames every second makes the faults blink on a two-second
				// cycle.
				sb.Length = 0; 	
				sb.Append ("<b><color=orange>Facility Quadrant Overview</color></b>:\n\n");
				sb.Append ("Quadrant 7..................OK\n");
				sb.Append ("Quadrant 7 Storage..........OK\n");
				sb.Append ("Quadrant 7 Cave.............<color=yellow>Obstruction Detected</color>\n");
				sb.Append ("Quadrant 7 Bioreserve.......<color=yellow>Ventilation Malfunction</color>\n");
				sb.Append ("\n\n");
				sb.Append ("Quadrant 8..................OK\n");
				sb.Append ("Quadrant 8 Storage..........<color=yellow>Abnormal Water Levels</color>\n");
				sb.Append ("Quadrant 8 Cave.............OK\n");
				sb.Append ("Quadrant 8 Bioreserve.......<color=yellow>Under Construction</color>\n");
				screenText.text = sb.ToString ();
				yield return new WaitForSeconds (1f);
			}
			else yield return new WaitForSeconds (1f);
		}
	}
	
	public virtual IEnumerator ShowOrientationState ()
	{
		AudioManager am = AudioManager.GetInstance ();
		// The audio source is created and given its clip before the wait, so it is ready to play
		// the moment the alert line appears.
		AudioSource orientationAudio = am.AddAudioSource (gameObject, LowPassFilterLayer.Default, "_orientation");
		orientationAudio.clip = LunarfungiosisSoundFX; 
		yield return new WaitForSeconds(1f);
	
		// Polls once per second until the player-data key named by OrientationStateEnablePDK
		// exists. Nothing is written to the screen before that.
		while (!gameDataManager.HasPlayerDataValue (OrientationStateEnablePDK)) 	
			yield return new WaitForSeconds(1f);

		StringBuilder sb = new StringBuilder ();
		sb.Append ("Health Check for <color=orange>Sebastian Mar</color> - EN122\n");
		screenText.text = sb.ToString();
		yield return new WaitForSeconds(1f);
		int i = 0;
		string[] diagnostics = new string[] { "Cardiovascular system...", "Endocrine system...", "Lymphatic system...", 
												"Muscular system...", "Nervous system...", "Brain scan..."};
		int len = diagnostics.Length;
		
		// Each entry appears, then gets OK half a second later, so the six checks take six seconds
		// in total before the alert.
		while (i < len)
		{
			sb.Append (diagnostics [i]);
			screenText.text = sb.ToString();
			yield return new WaitForSeconds(0.5f); 
			sb.Append ("OK\n");
			screenText.text = sb.ToString();
			yield return new WaitForSeconds(0.5f);
			++i;
		}
		yield return new WaitForSeconds (0.5f); 
		orientationAudio.Play ();
		sb.Append ("<color=red>Lunarfungiosis detected! Stage 1.</color>\n");
		screenText.text = sb.ToString();
		yield return new WaitForSeconds(0.5f);
		sb.Append ("Health check complete. <b>You are approved for duty.</b>");
		screenText.text = sb.ToString();
	}
	
	public virtual IEnumerator ShowCommonAreaState ()
	{
		yield return new WaitForSeconds (1f);
		
		// With no ambient clips assigned, the loop is skipped and the coroutine ends, leaving the
		// screen text untouched.
		if (CommonStateAmbientSounds != null && CommonStateAmbientSounds.Length > 0)
		{
			string[] relax = new string[] { "Take a seat and relax for awhile.", "Time is your best friend.",
				 "Walls cannot contain your imagination.", "You'll find what you're looking for when you're not looking for it." };

			AudioManager am = AudioManager.GetInstance ();
			AudioSource commonAudio = am.AddAudioSource (gameObject, LowPassFilterLayer.Default, "_common");
			commonAudio.priority = 10; 
			commonAudio.minDistance = 3f;
			int count = 0;
			screenText.text = relax [UnityEngine.Random.Range (0, relax.Length)] + "\n\nBest of luck on your discoveries!\n\n - <color=orange>Nomoni Administration</color>";
			
			while (true)
			{ 
				if (enabled)
				{ 
					// A new random clip is chosen only after the previous one finishes. Because
					// this is polled every two seconds, there can be up to a two-second gap
					// between clips.
					if (!commonAudio.isPlaying)
					{
						commonAudio.clip = CommonStateAmbientSounds [UnityEngine.Random.Range (0, CommonStateAmbientSounds.Length)];
						commonAudio.Play ();
					}
					
					// count starts at 0 and is incremented after this check. The message therefore
					// first changes on the fourth tick, 6 s after the loop starts, and then on
					// every third tick, every 6 s while enabled. The random pick can repeat the
					// current message.
					if (count >= 3)
					{
						screenText.text = relax [UnityEngine.Random.Range (0, relax.Length)] + "\n\nBest of luck on your discoveries!\n\n - <color=orange>Nomoni Administration</color>";
						count = 0;
					}
					count++;
				}
				yield return new WaitForSeconds (2f);
			} 
		}
		yield return null;
	}
	
	public virtual IEnumerator ShowLabConferenceState ()
	{
		// Sets fixed text once, and the coroutine ends after a single frame.
		screenText.text = "Learn about Soviten:\nSoviten particle radiation ionizes certain molecules that adversely effect certain Ligand-gated ion " +
		"channels in human synaptic receptors. Ionized patients experience a disruption in brain activity, especially in the dorsal thalamus. <color=red>Radioactive " +
			"individuals must be isolated.</color>";
		yield return null;
	}
	
	public virtual IEnumerator ShowGameIntroState ()
	{
		// Requires an object tagged Player that carries a PlayerManager.
		Transform player = (Transform)GameObject.FindWithTag ("Player").GetComponent (typeof(Transform));
		PlayerManager playerManager = (PlayerManager)player.GetComponent (typeof(PlayerManager));
		PlayerAttributes playerAttributes = playerManager.GetPlayerAttributes ();
		SceneManagerHelper sceneManagerHelper = playerManager.GetSceneManagerHelper ();
		sceneManagerHelper.DisableStatusBar ();
		// The crew status loop is started here as well, so once the intro finishes, this panel's
		// text is driven by that loop.
		StartCoroutine (MonitorEmployeeStatus ());
		yield return new WaitForSeconds (1f);
	
		// The intro runs only when the did_game_intro flag is unset and the player stands inside
		// SpawnCullingArea. The flag is set at the end of the block, so later visits go straight
		// to fading in the status bar.
		if (!gameDataManager.GetPlayerData ("did_game_intro", false) && SpawnCullingArea.IsInBounds(player.position))
		{
			PlayerAttributesFeedback playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback ();
			PlayerAudio playerAudio = playerManager.GetPlayerAudio ();
			PlayerVocalAudio playerVocalAudio = playerManager.GetPlayerVocalAudio ();
			PhysicsFPSWalker physicsFPSWalker = playerManager.GetPhysicsFPSWalker ();
			Headbob headbob = playerManager.GetHeadbob ();
			PlayerHelmet playerHelmet = playerManager.GetPlayerHelmet ();
			playerVocalAudio.SetDeepBreaths ();
			MouseController cameraMouseController = playerManager.GetMouseController ();
			Transform gameStartSpawn = (Transform)GameObject.Find ("SpawnPointIntroduction").GetComponent (typeof(Transform));
			playerAttributesFeedback.PlayHeartbeat ();
			StartCoroutine (HandleExercisingBreath (player));
			// UI, mouse look and movement are frozen, and the rigidbody is made kinematic, before
			// the position write below, so neither player input nor physics moves the body during
			// the teleport.
			playerManager.DisablePlayerUI ();
			playerManager.SetHoldMouseControls (true);
			cameraMouseController.SetCanControl (false);
			physicsFPSWalker.GetRigidbody().isKinematic = true;
			physicsFPSWalker.SetControllable (false);
			player.position = gameStartSpawn.position;
			player.rotation = gameStartSpawn.rotation;

			DebugLogging.Log("MonitorPanel: setting player spawn position to " + player.position + ", rotation=" + player.rotation, DebugLevel.Info);
			// Zeroing the camera's local rotation and aligning the look target with the new body
			// rotation makes the view face the spawn point's direction.
			cameraMouseController.GetTransform().localEulerAngles = Vector3.zero;
			cameraMouseController.SetTargetCharacterDirection(player.localRotation.eulerAngles);
			// Keeps the player object alive across later scene loads.
			UnityEngine.Object.DontDestroyOnLoad(player.gameObject);
			// Controls are restored in roughly the reverse order of the freeze. Nothing in this
			// block yields, so the freeze and the restore happen within one frame.
			playerManager.EnablePlayerUI ();
			cameraMouseController.SetTargetCharacterDirection(player.localRotation.eulerAngles);
			cameraMouseController.ResetTargets();
			playerManager.SetHoldMouseControls (false);
			physicsFPSWalker.SetControllable(true);
			physicsFPSWalker.GetRigidbody().isKinematic = false;
			playerAudio.PlayFootstep ();
			cameraMouseController.SetCanControl (true);
			playerManager.UnfreezeMouse ();
			gameDataManager.SetPlayerData ("did_game_intro", true);
		}

		// Runs on every path, undoing the DisableStatusBar call above.
		sceneManagerHelper.FadeInStatusBar ();
	}
	
	/// <summary>
	/// Rolls the player's local z angle to 0 over half a second, updating once per frame.
	/// </summary>
	public virtual IEnumerator SetPlayerUpright (Transform player)
	{
		float duration = 0.5f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0; 
		float start = player.localEulerAngles.z;
		float dest = 0;
	
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// With t = timeDiff / duration, this evaluates 6t^5 - 15t^4 + 10t^3. For example, t =
			// 0.25 gives about 0.10 and t = 0.5 gives 0.5, so the roll starts and ends slowly.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f); // perlin smootherstep easing
			// Mathf.Lerp clamps amount to the range 0 to 1, so a final frame that runs past the
			// duration lands exactly on dest.
			float val = Mathf.Lerp (start, dest, amount);
			Vector3 euler = player.localEulerAngles;
			euler.z = val;
			player.localEulerAngles = euler;
			yield return null;
		}
	}
	
	/// <summary>
	/// After a 2 s delay, calls SetExercising once a second for the first 9 ticks. It then waits 9
	/// more seconds without calling it and ends about 20 s after starting.
	/// </summary>
	public virtual IEnumerator HandleExercisingBreath (Transform player)
	{
		PlayerVocalAudio playerVocalAudio = (PlayerVocalAudio)player.Find("PlayerVocals").GetComponent(typeof(PlayerVocalAudio));
		yield return new WaitForSeconds(2f);
		
		for (int counter = 0; counter < 18; ++counter)
		{
			if (counter < 9)
				playerVocalAudio.SetExercising ();
			yield return new WaitForSeconds (1f);
		}
	}

	public virtual IEnumerator MonitorEmployeeStatus ()
	{
		// All five texts are built once, up front, and the loop below only picks between them.
		string assignedText = GetAssignedText("white");
		string assignedTextHighlight = GetAssignedText("yellow");
		string workingText = GetWorkingText("white");
		string workingTextHighlight = GetWorkingText("yellow");
		string evacuatedText = GetEvacuationText();

		bool alt = false;

		while (true)
		{
			if (enabled)
			{
				// Both flags are re-read on every tick, so the display changes as soon as the
				// player data changes. The evacuation flag takes priority over the mining flag,
				// which takes priority over the assigned default.
				bool minedRocks = gameDataManager.HasPlayerDataValue ("mined_rocks_count");
				bool watchedEvacuation = gameDataManager.HasPlayerDataValue("watched_laboratory_evacuation_video");

				if (watchedEvacuation)
					screenText.text = evacuatedText;
				else if (minedRocks)
				{
					if (alt)
						screenText.text = workingText;
					else screenText.text = workingTextHighlight;
				}
				else
				{
					if (alt)
						screenText.text = assignedText;
					else screenText.text = assignedTextHighlight;
				}

				// Flipping alt swaps the last crew row between white and yellow every second,
				// which makes that row blink.
				alt = !alt;
			}
			yield return new WaitForSeconds (1f);
		}
	}
	
	/// <summary>
	/// A fixed list with every pod marked evacuated. It takes no colour argument because this state
	/// has no blinking variant.
	/// </summary>
	public virtual string GetEvacuationText()
	{
		StringBuilder sb = new StringBuilder ();
		sb.Append ("<color=red>Extraction protocol executed!</color>\n");
		sb.Append ("Pod 1 - Gemma Hopkins | <color=orange>Evacuated</color> | Status: <color=#D3D3D3>N/A</color>\n"); 
		sb.Append ("Pod 2 - Nasr Hamdi    | <color=orange>Evacuated</color> | Stauts: <color=#D3D3D3>N/A</color>\n"); 
		sb.Append ("Pod 3 - Edna Jannicke | <color=orange>Evacuated</color> | Status: <color=#D3D3D3>N/A</color>\n"); 
		sb.Append ("Pod 4 - Sebastian Mar | <color=orange>Evacuated</color> | Status: <color=#D3D3D3>N/A</color>\n");
		return sb.ToString ();
	}
	
	/// <summary>
	/// color is spliced into a rich-text tag, so it must be a colour name or hex value that
	/// TextMeshPro accepts. For example, "yellow" yields &lt;color=yellow&gt;Assigned to Quadrant
	/// 7&lt;/color&gt; on the last row.
	/// </summary>
	public virtual string GetAssignedText(string color)
	{
		StringBuilder sb = new StringBuilder ();
		sb.Append (TextManager.Char_Sanity);
		sb.Append ("<color=yellow><b>NAIC-31 Crew Status</b>:</color>\n");
		sb.Append ("Gemma Hopkins | Work Shift Complete | Status: <color=#D3D3D3>Stasis</color>\n"); 
		sb.Append ("Nasr Hamdi    | Work Shift Complete | Stauts: <color=#D3D3D3>Stasis</color>\n"); 
		sb.Append ("Edna Jannicke | Assigned to Quadrant 8 | Status: <color=red>Missing</color>\n"); 
		sb.Append ("Sebastian Mar | <color="); sb.Append(color); sb.Append(">Assigned to Quadrant 7</color> | Status: <color=orange>Active</color>\n");
		return sb.ToString ();
	}

	/// <summary>
	/// Same layout as GetAssignedText, differing only in the last row's task wording.
	/// </summary>
	public virtual string GetWorkingText(string color)
	{
		StringBuilder sb = new StringBuilder ();
		sb.Append (TextManager.Char_Sanity);
		sb.Append ("<color=yellow><b>NAIC-31 Crew Status</b>:</color>\n");
		sb.Append ("Gemma Hopkins | Work Shift Complete | Status: <color=#D3D3D3>Stasis</color>\n"); 
		sb.Append ("Nasr Hamdi    | Work Shift Complete | Stauts: <color=#D3D3D3>Stasis</color>\n"); 
		sb.Append ("Edna Jannicke | Assigned to Quadrant 8 | Status: <color=red>Missing</color>\n"); 
		sb.Append ("Sebastian Mar | <color="); sb.Append(color); sb.Append(">Working in Quadrant 7</color> | Status: <color=orange>Active</color>\n");
		return sb.ToString ();
	}
	
	public virtual IEnumerator ShowSurveillanceState ()
	{	
		// The two variants differ only in the colour of the x marks on the last two rows.
		StringBuilder red = new StringBuilder ();
		red.Append ("Surveillance - Current Mining Engineers Status:\n\n");
		red.Append ("EN119 Status - Hibernation <color=green>√</color>\n");
		red.Append ("EN120 Status - Hibernation <color=green>√</color>\n");
		red.Append ("EN121 Status - Unknown <color=red>x</color>\n");
		red.Append ("EN122 Status - Unknown <color=red>x</color>");
		red.Append ("\n\n<color=red>Warning:</color> Last surveillance data backup failed.");
		
		StringBuilder grey = new StringBuilder ();
		grey.Append ("Surveillance - Current Mining Engineers Status:\n\n");
		grey.Append ("EN119 Status - Hibernation <color=green>√</color>\n");
		grey.Append ("EN120 Status - Hibernation <color=green>√</color>\n");
		grey.Append ("EN121 Status - Unknown <color=#D3D3D3>x</color>\n");
		grey.Append ("EN122 Status - Unknown <color=#D3D3D3>x</color>");
		grey.Append ("\n\n<color=red>Warning:</color> Last surveillance data backup failed.");
		
		bool t = false;
		
		while (true)
		{
			if (enabled)
			{
				if (t)
					screenText.text = red.ToString();
				else screenText.text = grey.ToString();
				t = !t;
			}
			// Swapping every half second gives a one-second blink. Each tick converts the chosen
			// builder to a string again.
			yield return new WaitForSeconds(.5f);
		}
	}
	
	public virtual IEnumerator ShowAtmosphereReadings ()
	{
		StringBuilder sb  = new StringBuilder();

		while (true)
		{
			if (enabled)
			{
				sb.Length = 0; 
				// Power is checked on every tick, so the error line appears as soon as power is
				// lost. The temperature walk advances only while the panel is powered.
				if (powerConsumer.HasPower())
				{
					sb.Append("Surface temperature is ");
					// The f1 format gives one decimal place, for example 45.8.
					sb.Append(GetApproximateTemperature().ToString("f1"));
					sb.Append("\n");
					sb.Append("Weather is fair.\n");
					sb.Append("Surface Boundary Filter Vents are operational.\n");
					sb.Append("Comm link packet sent to Cyririx.\n");
				}
				else sb.Append("Error: No Power for Display");
				screenText.text = sb.ToString();
			}
			yield return new WaitForSeconds (2f);
		}
	}
	
	public virtual IEnumerator ShowFacilityState ()
	{
		BatteryCells[] batteryCells = (BatteryCells[])FindObjectsOfType (typeof(BatteryCells));
		WaterResource[] waterResources = (WaterResource[])FindObjectsOfType (typeof(WaterResource));
		StringBuilder sb = new StringBuilder();

		while (true)
		{
			if (enabled)
			{
				// The text is rebuilt from a fresh sbp on every tick, so it always shows the
				// current resource values.
				sb.Length = 0; 
				StringBuilder sbp = new StringBuilder ();
				sbp.Append ("<size=120%>Quadrant Resource Levels:</size>\n\n");

				if (resourceManager)
				{
					foreach (LevelResource lr in resourceManager.GetLevelResources ().Values)
					{
						sbp.Append ("<color=yellow>");
						sbp.Append (lr.GetMenuName ());
						sbp.Append (":</color> ");
						// Power is shown as a percentage with two decimal places. For example, a
						// total of 250 out of a maximum of 1000 gives 25.00.
						sbp.Append ((lr.GetTotalEnergy () / lr.GetMaxEnergy () * 100f).ToString ("f2"));
						sbp.Append ("% Power");
						sbp.Append (" - ");
						sbp.Append (lr.GetTotalWater ().ToString("f2"));
						sbp.Append (" H20\n");
					}
				}
				sb.Append (sbp.ToString ());
				screenText.text = sb.ToString();
			}	
			
			yield return new WaitForSeconds(2f);
		}
	}
	
	// outside is from 26.5 - 67.3
	public virtual float GetApproximateTemperature ()
	{
		// Each call moves the stored reading by a random step in [-1.1, 1.7). The step is
		// subtracted at night and added by day, so the average drift is 0.3 per call, downward at
		// night and upward by day. For example, 45.8 at night with a step of 1.0 becomes 44.8. The
		// result is then clamped into the range given above.
		if (gameTime.IsNight ())
			temperature = Mathf.Clamp(temperature - UnityEngine.Random.Range(-1.1f, 1.7f), 26.5f, 67.3f);
		else temperature = Mathf.Clamp(temperature + UnityEngine.Random.Range(-1.1f, 1.7f), 26.5f, 67.4f);
		return temperature;
	}
}
