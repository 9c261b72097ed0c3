/*
 * A Unity trigger volume that runs a scripted earthquake when the player's own collider enters it,
 * gated by player-data keys and a cooldown. Awake finds the shared managers by tag or name. Start
 * restores one-shot state from saved data and, if the power is still cut, resumes the wait to
 * restore it. HandleEarthquake starts separate coroutines for the power cut, the tremor, falling
 * objects, disabling objects and setting a completion key, then records the trigger in game data.
 * The power-cut path zeroes the level's energy and plays sounds and lines, then refills the energy
 * after a set time or once a key appears.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class EarthquakeTrigger : MonoBehaviour
{
	[Tooltip("If provided, this event will only happen if this PDK is set to true")]
	public string PrerequisitePDK;

	[Tooltip("If provided, this event will not happen")]
	public string DisablePDK;

	[Tooltip("If true, this earthquake trigger can only be triggered once")]
	public bool OnlyOnce;

	[Tooltip("The duration between how often this earthquake trigger can be triggered")]
	public float DurationBetweenTriggers = 360f;

	[Tooltip("If true, the ResourceManager energy will be reduced to zero")]
	public bool ReduceEnergyResource;

	[Tooltip("A statement for MQ to say when the power goes out")]
	public string ReduceEnergyResourceStatement;

	[Tooltip("If provided, when this PDK is set the ReduceEnergyResource function will not fire")]
	public string IgnoreReduceEnergyResourcePDK;

	[Tooltip("A phrase to say when the power goes out")]
	public PlayerVocalAudioType ReduceEnergyPlayerVocal = PlayerVocalAudioType.Phrase_SarcasticGreat;

	[Tooltip("If greater than 0, the energy will be restored after a duration (game time, not system time)")]
	public float AutoRestoreEnergyResourceDuration;

	[Tooltip("A statement for MQ to say when the energy restores itself")]
	public string AutoRestoreEnergyResourceStatement;

	public string AutoRestoreEnergyOnPDK;

	[Tooltip("Do not produce an earthquake tremor effect")]
	public bool IgnoreEarthquake;

	[Tooltip("If reducing the energy resource, how long to wait until it kicks in after being triggered")]
	public float ReduceEnergyResourceWait = 4.5f;

	private FacilityPowerAudio facilityPowerSound;

	[Tooltip("The PDK to set once when this EarthquakeTrigger occurs")]
	public string OnTriggerPDK;

	[Tooltip("How long to wait after the event to set the OnTriggerPDK")]
	public float OnTriggerPDKDelay;

	[Tooltip("If anything needs to fall or break from this event")]
	public FallingObjectEvent[] FallingObjectEvents;

	[Tooltip("If > 0 there will be a delay before the FallingObjectEvents kick in")]
	public float FallingObjectEventDelay = 0.5f;

	[Tooltip("This will disable game objects. Can be used to disable a collider that supports a physics object that might fall.")]
	public GameObject[] DisableGameObjectsEvent;

	[Tooltip("How long should this way to trigger the DisableGameObjectsEvent")]
	public float DisableGameObjectsEventDelay = 0.5f;

	private Transform _transform;

	private Earthquake earthquake;

	private ResourceManager resourceManager;

	private bool triggered;

	private GameDataManager gameDataManager;

	private Collider playerCollider;

	private PlayerVocalAudio playerVocalAudio;

	private PlayerInteractiveRobot playerInteractiveRobot;

	/// <summary>
	/// A negative value means the trigger has never fired, and HandleEarthquake then skips the
	/// cooldown check.
	/// </summary>
	private float lastTrigger = -1f;

	/// <summary>
	/// True only while HandleEarthquake is past its cooldown check, including any wait for an
	/// earlier tremor to end, so repeated entries during that time are ignored.
	/// </summary>
	private bool busy;

	private Collider gizmosCollider;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		// The PlayerDataManager and Player lookups are used without a presence check. The
		// Earthquake and FacilityPowerAudio lookups below are optional.
		resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		PlayerManager playerManager = (PlayerManager)GameObject.FindWithTag("Player").GetComponent(typeof(PlayerManager));
		playerCollider = playerManager.GetPlayerCollider();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		GameObject gameObject = GameObject.FindWithTag("Earthquake");
		if ((bool)gameObject)
		{
			earthquake = (Earthquake)gameObject.GetComponent(typeof(Earthquake));
		}
		GameObject gameObject2 = GameObject.Find("FacilityPowerAudio");
		if ((bool)gameObject2)
		{
			facilityPowerSound = (FacilityPowerAudio)gameObject2.GetComponent(typeof(FacilityPowerAudio));
		}
	}

	public virtual IEnumerator Start()
	{
		if (OnlyOnce)
		{
			// Restores the saved per-object flag. If a one-shot trigger already fired, its objects
			// are disabled again so the loaded scene matches.
			triggered = gameDataManager.GetData(_transform.gameObject, false);
			if (triggered)
			{
				DoDisableGameObjectEvent();
			}
		}
		// Applies only when the power cut has an automatic restore. Energy of 0.2 or less at load
		// is treated as a cut in progress, and the restore wait starts again.
		if (ReduceEnergyResource && (AutoRestoreEnergyResourceDuration > 0f || !string.IsNullOrEmpty(AutoRestoreEnergyOnPDK)))
		{
			LevelResource lr = resourceManager.GetCurrentLevelResource();
			bool hasPower = lr.GetTotalEnergy() > 0.2f;
			if (!hasPower)
			{
				if (!string.IsNullOrEmpty(ReduceEnergyResourceStatement))
				{
					yield return StartCoroutine(playerInteractiveRobot.WaitPlayMQAudioClip(ReduceEnergyResourceStatement));
				}
				yield return StartCoroutine(WaitToRestoreEnergy(lr));
			}
		}
		// Because Start yields, this layer change happens only after any restore wait above has
		// finished.
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (busy)
		{
			return;
		}
		bool flag = true;
		if (!string.IsNullOrEmpty(DisablePDK) && gameDataManager.HasPlayerDataValue(DisablePDK))
		{
			flag = false;
		}
		if (!flag)
		{
			return;
		}
		if (OnlyOnce)
		{
			// Both branches need the exact collider taken from PlayerManager, not just any
			// collider tagged Player, and an Earthquake in the scene. The one-shot branch also
			// needs triggered to be false.
			if (!triggered && col.CompareTag("Player") && (bool)earthquake && (UnityEngine.Object)col == (UnityEngine.Object)playerCollider)
			{
				StartCoroutine(HandleEarthquake());
			}
		}
		else if (col.CompareTag("Player") && (bool)earthquake && (UnityEngine.Object)col == (UnityEngine.Object)playerCollider)
		{
			StartCoroutine(HandleEarthquake());
		}
	}

	public virtual IEnumerator HandleEarthquake()
	{
		// Runs if the trigger has never fired or the cooldown has passed. For example, with 360
		// and a last trigger at 100, an entry at 400 gives 300 <= 360 and is skipped, while an
		// entry at 461 runs.
		if (!(Time.time - lastTrigger <= DurationBetweenTriggers) || !(lastTrigger >= 0f))
		{
			busy = true;
			bool doEvent = true;
			if (!string.IsNullOrEmpty(PrerequisitePDK))
			{
				doEvent = gameDataManager.GetPlayerData(PrerequisitePDK, false);
			}
			if (doEvent)
			{
				if (ReduceEnergyResource)
				{
					bool doReduce = true;
					if (!string.IsNullOrEmpty(IgnoreReduceEnergyResourcePDK) && gameDataManager.HasPlayerDataValue(IgnoreReduceEnergyResourcePDK))
					{
						doReduce = false;
					}
					if (doReduce)
					{
						// Started without waiting, so the power cut runs alongside the tremor.
						StartCoroutine(DoReduceEnergyResource());
					}
				}
				if (!IgnoreEarthquake)
				{
					// Polls once a second until any current shake ends. busy stays true during
					// this wait.
					while (earthquake.IsShaking())
					{
						yield return new WaitForSeconds(1f);
					}
					StartCoroutine(earthquake.Tremor(true));
					if (FallingObjectEvents != null && FallingObjectEvents.Length > 0)
					{
						StartCoroutine(HandleFallingEvents(FallingObjectEventDelay));
					}
					if (DisableGameObjectsEvent != null && DisableGameObjectsEvent.Length > 0)
					{
						StartCoroutine(HandleDisableGameObjectEvent(DisableGameObjectsEventDelay));
					}
				}
				if (!string.IsNullOrEmpty(OnTriggerPDK))
				{
					StartCoroutine(HandleOnTriggerPDK());
				}
				// Recorded and saved even when IgnoreEarthquake skips the tremor, so Start sees it
				// on the next load.
				triggered = true;
				gameDataManager.SetData(_transform.gameObject, triggered);
				lastTrigger = Time.time;
			}
			// Also cleared when the prerequisite fails. lastTrigger is not updated in that case,
			// so the next entry is checked again.
			busy = false;
		}
	}

	private IEnumerator HandleOnTriggerPDK()
	{
		yield return new WaitForSeconds(OnTriggerPDKDelay);
		// Writes true only when the key is absent, so any value already stored is kept.
		if (!gameDataManager.HasPlayerDataKey(OnTriggerPDK))
		{
			gameDataManager.SetPlayerData(OnTriggerPDK, true);
		}
	}

	private IEnumerator HandleDisableGameObjectEvent(float delay)
	{
		yield return new WaitForSeconds(delay);
		DoDisableGameObjectEvent();
	}

	private void DoDisableGameObjectEvent()
	{
		if (DisableGameObjectsEvent != null && DisableGameObjectsEvent.Length > 0)
		{
			int i = 0;
			GameObject[] disableGameObjectsEvent = DisableGameObjectsEvent;
			for (int length = disableGameObjectsEvent.Length; i < length; i++)
			{
				disableGameObjectsEvent[i].SetActive(value: false);
			}
		}
	}

	private IEnumerator HandleFallingEvents(float delay)
	{
		yield return new WaitForSeconds(delay);
		int i = 0;
		FallingObjectEvent[] fallingObjectEvents = FallingObjectEvents;
		for (int length = fallingObjectEvents.Length; i < length; i++)
		{
			// Events that have already fallen are skipped, so a repeated trigger does not run them
			// again.
			if (!fallingObjectEvents[i].DidFall())
			{
				fallingObjectEvents[i].HandleFallingEvent();
			}
		}
	}

	private IEnumerator WaitToRestoreEnergy(LevelResource lr)
	{
		// A positive duration takes precedence over AutoRestoreEnergyOnPDK. The key is only
		// polled, once a second, when the duration is zero or less.
		if (AutoRestoreEnergyResourceDuration > 0f)
		{
			yield return new WaitForSeconds(AutoRestoreEnergyResourceDuration);
		}
		else if (!string.IsNullOrEmpty(AutoRestoreEnergyOnPDK))
		{
			while (!gameDataManager.HasPlayerDataValue(AutoRestoreEnergyOnPDK))
			{
				yield return new WaitForSeconds(1f);
			}
		}
		// Sets the energy to a fixed total and saves it before the power-up sound plays.
		lr.SetTotalEnergy(2832f);
		resourceManager.SaveLevelResources();
		yield return new WaitForSeconds(0.5f);
		if ((bool)facilityPowerSound)
		{
			facilityPowerSound.PlayPowerUpSound();
		}
		if (!string.IsNullOrEmpty(AutoRestoreEnergyResourceStatement))
		{
			// Leaves a four-second gap after the power-up sound before the statement.
			yield return new WaitForSeconds(4f);
			yield return StartCoroutine(playerInteractiveRobot.WaitPlayMQAudioClip(AutoRestoreEnergyResourceStatement));
		}
	}

	private IEnumerator DoReduceEnergyResource()
	{
		LevelResource lr = resourceManager.GetCurrentLevelResource();
		// With 0.2 or less energy there is nothing to cut, so neither the sounds nor the restore
		// run.
		bool hasEnergyToReduce = lr.GetTotalEnergy() > 0.2f;
		if (hasEnergyToReduce)
		{
			// The warning state stays on through the wait and is cleared only after the power-down
			// sound.
			gameDataManager.SetPlayerData("facility_warning_state", true);
			yield return new WaitForSeconds(ReduceEnergyResourceWait);
			lr.SetTotalEnergy(0f);
			resourceManager.SaveLevelResources();
			yield return new WaitForSeconds(0.5f);
			if ((bool)facilityPowerSound)
			{
				facilityPowerSound.PlayPowerDownSound();
			}
			gameDataManager.SetPlayerData("facility_warning_state", false);
			// With the defaults, the timeline after triggering is: cut at 4.5 s, power-down sound
			// at 5 s, vocal at 7.5 s.
			yield return new WaitForSeconds(2.5f);
			if (ReduceEnergyPlayerVocal != PlayerVocalAudioType.None)
			{
				playerVocalAudio.PlayVocalAudioType(ReduceEnergyPlayerVocal);
			}
			if (!string.IsNullOrEmpty(ReduceEnergyResourceStatement))
			{
				yield return StartCoroutine(playerInteractiveRobot.WaitPlayMQAudioClip(ReduceEnergyResourceStatement));
			}
			// The restore wait begins only after the statement finishes, so
			// AutoRestoreEnergyResourceDuration counts from the end of that clip.
			yield return StartCoroutine(WaitToRestoreEnergy(lr));
		}
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		float a = 0.4f;
		Color color = Gizmos.color;
		color.a = a;
		Gizmos.color = color;
		// Caches the collider so GetComponent runs only until one is found.
		if (!gizmosCollider)
		{
			gizmosCollider = (Collider)transform.GetComponent(typeof(Collider));
		}
		if ((bool)gizmosCollider)
		{
			// Doubling the extents gives the full bounds size. The box is world-aligned but
			// centred on the transform, not on the bounds centre.
			Gizmos.DrawWireCube(transform.position, new Vector3(gizmosCollider.bounds.extents.x * 2f, gizmosCollider.bounds.extents.y * 2f, gizmosCollider.bounds.extents.z * 2f));
		}
		Gizmos.DrawIcon(transform.position, "EarthquakeTrigger.png", true);
	}
}
