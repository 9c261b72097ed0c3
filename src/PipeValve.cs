/*
 * Drives a turnable pipe valve: each activation rotates it with sounds and particles, flips a
 * saved on/off flag and, if set, toggles an external water transfer handle between send and
 * receive. Activate turns the valve only after the Health component reports dead and while no turn
 * is running; otherwise it plays the stop-water clip. Start restores the saved flag and, for a
 * positive transfer rate, starts MonitorPipeWater, which draws water from the level resource each
 * cycle while the valve is on. A turn-off can start DrainWaterPlane, which lowers the water plane
 * and murky particles over 6 to 8.5 seconds and records that in player data so Start can re-apply
 * the lowered height.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class PipeValve : MonoBehaviour
{
	private WaterResource waterResource;

	private Health health;

	[Tooltip("If set, this gets set to true after the valve is turned")]
	public string PlayerDataKeyName;

	[Space(2f)]
	public AudioClip TurnValveSound;

	public AudioClip PipeWaterSound;

	public AudioClip PipeStopWaterSound;

	public ParticleSystem TurnValveParticles;

	[Tooltip("An alternative to the PipeWaterSound - essentially play an audio source while the valve is turning to work with the particle system")]
	public AudioClip TurnValveParticleSound;

	[Space(5f)]
	[Tooltip("Rate at which water should be transferred. If less than 0, no water related stuff happens - it's just a useful valve")]
	public float WaterTransferRate;

	public string WaterPlaneScenePDK;

	public Transform WaterPlane;

	public Transform WaterPlaneMurkyParticles;

	public float WaterPlaneDrainSpeed;

	public Transform WaterPlaneDrainSoundTransform;

	public Transform AmbientWaterSoundTransform;

	[Tooltip("Used for draining water progress meter")]
	public PowerMeter WaterPowerMeter;

	[Tooltip("Decrease the water height with this value (if negative)")]
	public float WaterDrainAdjustedHeight;

	[Tooltip("Decrease the murky particle system with this height (if negative)")]
	public float WaterDrainMurkyAdjustedHeight;

	[Tooltip("If provided, then this PipeValve acts as a Send/Receive module with no water consumption")]
	public WaterTransferHandle ExternalWaterTransferHandle;

	private Transform _transform;

	private GameDataManager gameDataManager;

	private AudioSource valveSound;

	private AudioSource pipeSound;

	private LevelResource levelResource;

	private bool isOn;

	private GameDataSerializable gameDataSerializable;

	private bool busy;

	private bool isMonitoringPipeWater;

	public PipeValve()
	{
		WaterTransferRate = 33f;
		WaterPlaneDrainSpeed = 20f;
		// Defaults to on, so a valve with no saved state starts running water.
		isOn = true;
		WaterDrainAdjustedHeight = -0.5f;
		WaterDrainMurkyAdjustedHeight = -0.6f;
	}

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		health = (Health)_transform.GetComponent(typeof(Health));
		// Activate depends on Health, so a missing component stops setup at Awake.
		if (!(bool)health)
		{
			throw new UnityException("Valve is missing Health component");
		}
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		waterResource = (WaterResource)GameObject.Find("WaterTower1").GetComponent(typeof(WaterResource));
		AudioManager instance = AudioManager.GetInstance();
		valveSound = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_valve");
		pipeSound = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_pipe");
		valveSound.priority = 100;
		pipeSound.priority = 100;
		valveSound.clip = TurnValveSound;
		pipeSound.clip = PipeWaterSound;
		// The level resource comes from the object tagged PlayerDataManager; MonitorPipeWater
		// reads and consumes its water.
		ResourceManager resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		levelResource = resourceManager.GetCurrentLevelResource();
	}

	public virtual void Start()
	{
		// Saved under GUID + "_pipe_on"; the current field value, true by default, is the fallback
		// when nothing is stored.
		isOn = gameDataManager.GetData(gameDataSerializable.GUID + "_pipe_on", isOn);
		if (isOn)
		{
			pipeSound.Play();
		}
		// Once the drain has been recorded, the plane and particles start 0.5 lower and the meter
		// at 0.5, without replaying the animation.
		if (!string.IsNullOrEmpty(WaterPlaneScenePDK) && (bool)WaterPlane && gameDataManager.HasPlayerDataValue(WaterPlaneScenePDK))
		{
			float num = WaterPlane.position.y - 0.5f;
			Vector3 position = WaterPlane.position;
			position.y = num;
			WaterPlane.position = position;
			float num2 = WaterPlaneMurkyParticles.position.y - 0.5f;
			Vector3 position2 = WaterPlaneMurkyParticles.position;
			position2.y = num2;
			WaterPlaneMurkyParticles.position = position2;
			if ((bool)WaterPowerMeter)
			{
				WaterPowerMeter.Value = 0.5f;
			}
		}
		// A rate of zero or below skips water monitoring entirely.
		if (!(WaterTransferRate <= 0f))
		{
			StartCoroutine(MonitorPipeWater());
		}
		if ((bool)TurnValveParticles)
		{
			TurnValveParticles.Stop();
		}
	}

	public virtual IEnumerator Activate()
	{
		if (health.IsDead())
		{
			// The busy flag blocks a second turn while a TurnOn or TurnOff coroutine is still
			// rotating.
			if (!busy)
			{
				if (isOn)
				{
					yield return StartCoroutine(TurnOff());
				}
				else
				{
					// Analytics are posted only when turning the valve on.
					StartCoroutine(GameDataManager.PostAnalytics(EventCategory.Interaction, "pipe_valve", "true"));
					yield return StartCoroutine(TurnOn());
				}
			}
		}
		else if (!pipeSound.isPlaying)
		{
			pipeSound.clip = PipeStopWaterSound;
			pipeSound.loop = false;
			pipeSound.Play();
		}
	}

	public virtual IEnumerator MonitorPipeWater()
	{
		// Guards against a second monitoring loop; with an external handle the flag is set but no
		// water is ever consumed.
		if (isMonitoringPipeWater)
		{
			yield break;
		}
		isMonitoringPipeWater = true;
		if ((bool)ExternalWaterTransferHandle)
		{
			yield break;
		}
		while (true)
		{
			// Cycle length: with water, a 0.25 s wait plus the clip length (1 s if no clip), e.g.
			// a 2 s clip gives 2.25 s per cycle, each using WaterTransferRate while on.
			float dur = 1f;
			if (levelResource.HasWater())
			{
				if (isOn)
				{
					levelResource.UseWater(WaterTransferRate);
				}
				yield return new WaitForSeconds(0.25f);
			}
			else if (pipeSound.isPlaying)
			{
				// When water runs out the looping sound is swapped once for the stop clip, one
				// frame after stopping; that clip does not loop, so isPlaying turns false and the
				// swap does not repeat.
				pipeSound.Stop();
				yield return null;
				pipeSound.clip = PipeStopWaterSound;
				pipeSound.loop = false;
				pipeSound.Play();
			}
			if ((bool)pipeSound.clip)
			{
				dur = pipeSound.clip.length;
			}
			yield return new WaitForSeconds(dur);
		}
	}

	public virtual bool IsOn()
	{
		return isOn;
	}

	public virtual IEnumerator TurnOn()
	{
		busy = true;
		valveSound.Play();
		if ((bool)PipeWaterSound)
		{
			pipeSound.loop = true;
			pipeSound.clip = PipeWaterSound;
			StartCoroutine(FadeIn(pipeSound));
		}
		else if ((bool)TurnValveParticleSound)
		{
			pipeSound.loop = false;
			pipeSound.clip = TurnValveParticleSound;
			pipeSound.Play();
		}
		float counter = 0f;
		if ((bool)TurnValveParticles)
		{
			TurnValveParticles.Play();
		}
		// Rotation is per frame, not per second: a 1 s valve clip at 60 fps turns about 132
		// degrees. TurnOff rotates the opposite way by the same step.
		while (counter < valveSound.clip.length)
		{
			_transform.Rotate(new Vector3(0f, 0f, -2.2f));
			counter += Time.deltaTime;
			yield return null;
		}
		if ((bool)TurnValveParticles)
		{
			TurnValveParticles.Stop();
		}
		isOn = true;
		gameDataManager.SetData(gameDataSerializable.GUID + "_pipe_on", isOn);
		// Called after every turn, so each turn flips the handle between send and receive,
		// whichever way the valve went.
		UpdateExternalWaterTransferHandle();
		busy = false;
	}

	public virtual void UpdateExternalWaterTransferHandle()
	{
		if ((bool)ExternalWaterTransferHandle)
		{
			if (ExternalWaterTransferHandle.FlowState == WaterFlowState.Receive)
			{
				ExternalWaterTransferHandle.FlowState = WaterFlowState.Send;
			}
			else
			{
				ExternalWaterTransferHandle.FlowState = WaterFlowState.Receive;
			}
			ExternalWaterTransferHandle.UpdateAutoText();
		}
	}

	public virtual IEnumerator FadeIn(AudioSource auds)
	{
		auds.Play();
		// Volume ramps linearly from 0 to 1 over the pipe clip's length; on the last pass the
		// ratio reaches 1 or more, and Lerp clamps it, so the loop ends at full volume.
		float duration = pipeSound.clip.length;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		float start = 0f;
		float end = 1f;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			auds.volume = Mathf.Lerp(start, end, amount);
			yield return null;
		}
	}

	public virtual IEnumerator TurnOff()
	{
		busy = true;
		valveSound.Play();
		if ((bool)TurnValveParticles)
		{
			TurnValveParticles.Play();
		}
		if ((bool)TurnValveParticleSound)
		{
			pipeSound.loop = false;
			pipeSound.clip = TurnValveParticleSound;
			pipeSound.Play();
		}
		float counter = 0f;
		while (counter < valveSound.clip.length)
		{
			_transform.Rotate(new Vector3(0f, 0f, 2.2f));
			counter += Time.deltaTime;
			yield return null;
		}
		if ((bool)TurnValveParticles)
		{
			TurnValveParticles.Stop();
		}
		if (pipeSound.isPlaying)
		{
			pipeSound.Stop();
		}
		// Waits one frame between stopping the pipe sound and starting the stop clip.
		yield return null;
		if ((bool)PipeStopWaterSound)
		{
			pipeSound.clip = PipeStopWaterSound;
			pipeSound.loop = false;
			pipeSound.Play();
		}
		// The optional player-data key is written only once, on the first turn-off.
		if (!string.IsNullOrEmpty(PlayerDataKeyName) && !gameDataManager.HasPlayerDataKey(PlayerDataKeyName))
		{
			gameDataManager.SetPlayerData(PlayerDataKeyName, true);
		}
		isOn = false;
		gameDataManager.SetData(gameDataSerializable.GUID + "_pipe_on", isOn);
		UpdateExternalWaterTransferHandle();
		// The drain runs only if it has not already been recorded for this save.
		if ((bool)WaterPlane && !string.IsNullOrEmpty(WaterPlaneScenePDK) && !gameDataManager.HasPlayerDataValue(WaterPlaneScenePDK))
		{
			StartCoroutine(DrainWaterPlane());
		}
		busy = false;
	}

	public virtual IEnumerator DrainWaterPlane()
	{
		Debug.Log("DrainWaterPlane called");
		AudioSource drainAudioSource = null;
		if ((bool)WaterPlaneDrainSoundTransform)
		{
			drainAudioSource = (AudioSource)WaterPlaneDrainSoundTransform.GetComponent(typeof(AudioSource));
			drainAudioSource.loop = true;
			drainAudioSource.mute = false;
			drainAudioSource.Play();
		}
		// Each drain takes a random 6 to 8.5 seconds.
		float duration = UnityEngine.Random.Range(6f, 8.5f);
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		float start = WaterPlane.position.y;
		float end = start + WaterDrainAdjustedHeight;
		float startP = WaterPlaneMurkyParticles.position.y;
		float endP = startP + WaterDrainMurkyAdjustedHeight;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep 6t^5 - 15t^4 + 10t^3 eases in and out: t = 0.25 gives about 0.104, t =
			// 0.5 gives 0.5.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			float num = Mathf.Lerp(start, end, amount);
			Vector3 position = WaterPlane.position;
			position.y = num;
			WaterPlane.position = position;
			float num2 = Mathf.Lerp(startP, endP, amount);
			Vector3 position2 = WaterPlaneMurkyParticles.position;
			position2.y = num2;
			WaterPlaneMurkyParticles.position = position2;
			if ((bool)WaterPowerMeter)
			{
				// The meter falls from 100 to 5 over the drain.
				WaterPowerMeter.Value = Mathf.Lerp(100f, 5f, amount);
			}
			yield return null;
		}
		// Recording the key makes Start place the plane at its lowered height on later loads and
		// keeps TurnOff from draining again.
		if (!string.IsNullOrEmpty(WaterPlaneScenePDK) && !gameDataManager.HasPlayerDataValue(WaterPlaneScenePDK))
		{
			gameDataManager.SetPlayerData(WaterPlaneScenePDK, true);
		}
		// After draining, the stop clip plays once and the drain and ambient water sources are
		// muted and stopped.
		pipeSound.clip = PipeStopWaterSound;
		pipeSound.loop = false;
		pipeSound.Play();
		if ((bool)drainAudioSource)
		{
			drainAudioSource.loop = false;
			drainAudioSource.mute = true;
			drainAudioSource.Stop();
		}
		if ((bool)AmbientWaterSoundTransform)
		{
			AudioSource audioSource = (AudioSource)AmbientWaterSoundTransform.GetComponent(typeof(AudioSource));
			audioSource.loop = false;
			audioSource.mute = true;
			audioSource.Stop();
		}
	}
}
