/*
 * Runs the outdoor sandstorm around the player: it alternates heavy and light phases on a saved
 * random timer, eases fog, particle and volume values toward the current phase's targets, drains
 * oxygen when the helmet is off or open, and pushes the player with wind while they stand still in
 * a force zone. Awake gathers player components through PlayerManager, Start restores timing and
 * launches the phase coroutine, Update drives easing and starts pushes, and FixedUpdate applies
 * the force.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public partial class OutdoorStorm : MonoBehaviour {

	public Vector3 StormWindForce = new Vector3(5, 0, 0);
	[Tooltip("Storm wind force for when RigidbodyAudio's are released")]
	public Vector3 StormWindForceRigidbodyAudio = new Vector3(30, 0, 0);
	public float SandstormGroundYPosition = default(float);
	public AudioClip PlayerPhysicsForceZoneSoundFX = default(AudioClip);
	public float WindVolumeModifier = 0.5f;
	public float StormVolumeModifier = 0.5f;
	public float DeltaRateModifier = 3;
	private Rigidbody playerRigidbody;
	private PlayerHelmet playerHelmet;
	private Transform _transform;
	private Transform player;
	private PlayerManager playerManager;
	private PhysicsFPSWalker physicsFPSWalker;
	private DynamicFogPresets dynamicFogPresets;
	private PlayerImageEffects playerImageEffects;
	private PlayerVocalAudio playerVocalAudio;
	private PlayerAttributes playerAttributes;
	private ParticleSystem dustGroundParticles;
	private ParticleSystem sandstormParticles;
	private ParticleSystem.VelocityOverLifetimeModule sandStormVelocity;
	private ParticleSystemRenderer sandstormParticleRenderer;
	private Transform sandstorm;
	private MenuUIHandler menuUIHandler;
	private GameTime gameTime;
	private PlayerPhysicsForceZone[] playerPhysicsForceZones;
	private AudioSource outdoorStormAudio;
	/// <summary>
	/// Starts Heavy, so the first flip switches to Light.
	/// </summary>
	private StormState stormState = StormState.Heavy;
	private float currentStormTime = 0.0f;
	/// <summary>
	/// Seconds between flips; replaced in Start by the saved value and by a random 120–300 after
	/// each flip.
	/// </summary>
	private float currentStormTimeLimit = 120f;
	private GameDataManager gameDataManager;
	/// <summary>
	/// Eased toward targetstormAlpha every frame, then drives fog alpha, particle alpha, sand
	/// turbulence and both volumes.
	/// </summary>
	[Tooltip("A value between 0.0 and 1.0")]
	private float stormAlpha = 0.5f;
	private float stormDistanceFalloff = 1.14f;
	private float stormDistance = 50.0f;
	private float cloudSpeed = 0f;
	private float targetCloudSpeed = -12f;
	private float targetstormAlpha = 0.5f;
	private float targetStormDistanceFalloff = 1.51f;
	private float targetStormDistance = 50.0f;
	private float stormCounter = 0;
	public float targetStormVolume;
	public float targetWindVolume;
	private float oxygenCounter = 0;
	/// <summary>
	/// Read by FixedUpdate to push the player; set true only inside ApplyPlayerForce's loop and
	/// cleared by Update's movement checks or a failed recheck.
	/// </summary>
	private bool applyStormForce = false;
	private Vector3 currentForce;
	/// <summary>
	/// Stays true through ApplyPlayerForce, including its 5–12 s cooldown, so Update starts no
	/// second push meanwhile.
	/// </summary>
	private bool isApplyingStormForce = false;
	
	public virtual void Awake() {
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		// Needs a GameObject tagged Player with a PlayerManager; the other player components all
		// come from that manager.
		player = (GameObject.FindWithTag("Player").GetComponent(typeof(Transform)) as Transform);
		playerManager = (player.GetComponent(typeof(PlayerManager)) as PlayerManager);
		playerRigidbody = playerManager.GetPlayerRigidbody();
		playerHelmet = playerManager.GetPlayerHelmet();
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		menuUIHandler = playerManager.GetMenuUIHandler();
		playerImageEffects = playerManager.GetPlayerImageEffects();
		dynamicFogPresets = playerManager.GetDynamicFogPresets();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerAttributes = playerManager.GetPlayerAttributes();
		gameTime = (((GameDataManager.GetInstance()).transform).GetComponent(typeof(GameTime)) as GameTime);
		sandstorm = ((_transform.Find("Sandstorm_Particles_Efficient")).GetComponent(typeof(Transform)) as Transform);
		dustGroundParticles = (_transform.GetComponent(typeof(ParticleSystem)) as ParticleSystem);
		sandstormParticles = (sandstorm.GetComponent(typeof(ParticleSystem)) as ParticleSystem);
		sandStormVelocity = sandstormParticles.velocityOverLifetime;
		sandstormParticleRenderer = (sandstormParticles.GetComponent(typeof(ParticleSystemRenderer)) as ParticleSystemRenderer);
		AudioManager audioManager = AudioManager.GetInstance();
		outdoorStormAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_outdoor_wind");
		outdoorStormAudio.clip = PlayerPhysicsForceZoneSoundFX;
		outdoorStormAudio.spatialBlend = 0;
	}
	
	public virtual void Start() {
		playerDirection = physicsFPSWalker.GetPlayerDirection();
		playerPhysicsForceZones = (FindObjectsOfType(typeof(PlayerPhysicsForceZone)) as PlayerPhysicsForceZone[]);
		// Restores storm timing from saved player data, passing 0 and 120 as fallbacks, so a
		// loaded game keeps its current phase length.
		currentStormTime = gameDataManager.GetPlayerData("current_storm_time", 0.0f);
		currentStormTimeLimit = gameDataManager.GetPlayerData("current_storm_time_limit", 120f);
		StartCoroutine(ModifyStormOverTime());
	}
	
	public virtual bool DoApplyStormWindForce() {
		// True only when the player is outdoors, not examining, no menu is shown, the walker is
		// controllable and the player is not stepping over an obstacle.
		return ((((((!(playerHelmet.IsIndoors()) && !(playerManager.IsShowingExamineCamera())) && !(menuUIHandler.IsMenuVisible())) && physicsFPSWalker.IsControllable()) && !(playerDirection.IsSteppingOverObstacle())) ? 1 : 0)) != 0;
	}
	
	public virtual System.Collections.IEnumerator ModifyStormOverTime() {
		// Pushes the starting fog values once, then flips phase after the restored limit and after
		// every new limit that each flip sets.
		dynamicFogPresets.SetStormTargetAlpha(stormAlpha);
		dynamicFogPresets.SetStormTargetDistanceFallOff(stormDistanceFalloff);
		dynamicFogPresets.SetStormTargetDistance(stormDistance);
		yield return new WaitForSeconds(currentStormTimeLimit);
		FlipStormState();
		for (;;)
{
			yield return new WaitForSeconds(currentStormTimeLimit);
			FlipStormState();
		}
	}
	
	/// <summary>
	/// Swaps Heavy and Light and sets that phase's easing targets; for example, Heavy to Light
	/// lowers the alpha target from 0.5 to 0.35 and moves fog distance from 50 to 72. The new
	/// random limit is saved so a reload resumes with it.
	/// </summary>
	public virtual void FlipStormState() {
		if (stormState == StormState.Heavy)
{
			stormState = StormState.Light;
			targetstormAlpha = 0.35f;
			targetStormDistanceFalloff = 1.24f;
			targetStormDistance = 72.0f;
			targetCloudSpeed = -5f;
		}
else if (stormState == StormState.Light) {
			stormState = StormState.Heavy;
			targetstormAlpha = 0.5f;
			targetStormDistanceFalloff = 1.51f;
			targetStormDistance = 50.0f;
			targetCloudSpeed = -15f;
		}
		currentStormTimeLimit = Random.Range(120f, 300f);
		gameDataManager.SetPlayerData("current_storm_time_limit", currentStormTimeLimit);
	}
	
	public virtual bool DoApplyStormWindForceRigidbodyAudio() {
		return !(playerHelmet.IsIndoors());
	}
	
	public virtual void HandleStorm(float deltaTime) {
		// t is deltaTime × DeltaRateModifier: at 60 fps and 3 it is 0.05, so alpha heading from
		// 0.5 to 0.35 becomes 0.4925 after one frame; Mathf.Lerp clamps t at 1 on long frames.
		stormAlpha = Mathf.Lerp(stormAlpha, targetstormAlpha, Time.deltaTime * DeltaRateModifier);
		stormDistanceFalloff = Mathf.Lerp(stormDistanceFalloff, targetStormDistanceFalloff, Time.deltaTime * DeltaRateModifier);
		stormDistance = Mathf.Lerp(stormDistance, targetStormDistance, Time.deltaTime * DeltaRateModifier);
		cloudSpeed = Mathf.Lerp(cloudSpeed, targetCloudSpeed, Time.deltaTime * DeltaRateModifier);
		// In the heavy phase 0.5 × 0.5 gives 0.25 volume, halved to 0.125 when the player's X
		// direction is blocked.
		targetStormVolume = stormAlpha * StormVolumeModifier;
		targetWindVolume = stormAlpha * WindVolumeModifier;
		if (physicsFPSWalker.GetPlayerDirection().IsXDirectionBlocked()) {
			targetStormVolume *= 0.5f;
			targetWindVolume *= 0.5f;
		}
		var sand = new ParticleSystem.MinMaxCurve();
		// Turbulence is ten times alpha with a 0.1 floor, e.g. 0.35 gives 3.5; assigning the
		// module's x writes straight through to the particle system.
		var sandturbulenceAmount = (stormAlpha * 10);
		sand.constantMax = Mathf.Clamp(sandturbulenceAmount, 0.1f, sandturbulenceAmount);
		var sandstormVelocity = sandstormParticles.velocityOverLifetime;
		sandstormVelocity.x = sand;
		var sandStormMain = sandstormParticles.main;
		var colorAlpha = sandStormMain.startColor;
		var alpha = stormAlpha;
		var color = colorAlpha.color;
		color.a = alpha;
		colorAlpha.color = color;
		sandStormMain.startColor = colorAlpha;
		dynamicFogPresets.SetStormTargetAlpha(stormAlpha);
		dynamicFogPresets.SetStormTargetDistanceFallOff(stormDistanceFalloff);
		dynamicFogPresets.SetStormTargetDistance(stormDistance);
	}
	
	public virtual void HandlePlayerOxygen(float deltaTime) {
		// The check runs about every 55 s; it costs 6 oxygen and a cough when there is no helmet
		// or it is open, and the counter resets even with a closed helmet.
		if (oxygenCounter > 55.0f)
{
			oxygenCounter = 0;
			if (!(playerHelmet.HasHelmet()) || (playerHelmet.HasHelmet() && !(playerHelmet.IsClosed())))
{
				var healthMod = new HealthModification();
				healthMod.oxygen = -6.0f;
				playerAttributes.ApplyHealthModification(healthMod);
				playerVocalAudio.SetCough();
			}
		}
		oxygenCounter += deltaTime;
	}
	
	public virtual void Update() {
		_transform.position = player.position;
		HandleStorm(Time.deltaTime);
		HandlePlayerOxygen(Time.deltaTime);
		// Stepping over an obstacle, running, walking or jumping switches the push off, and
		// jumping also stores a quarter-strength force. Only when none applies, no push is running
		// and the conditions hold does a 3.7 s push start.
		if (playerDirection.IsSteppingOverObstacle())
{
			applyStormForce = false;
		}
else if (physicsFPSWalker.IsRunning())
{
			applyStormForce = false;
		}
else if (physicsFPSWalker.IsWalking())
{
			applyStormForce = false;
		}
else if (physicsFPSWalker.IsJumping())
{
			currentForce = StormWindForce * 0.25f;
			applyStormForce = false;
		}
else if (!(isApplyingStormForce) && DoApplyStormWindForce()) {
			StartCoroutine(ApplyPlayerForce(3.7f));
		}
		// The recheck lets a menu, going indoors or the examine view cut the force at once.
		if (applyStormForce)
{
			applyStormForce = DoApplyStormWindForce();
		}
		// Indoors stops both particle systems' emission and hides the sandstorm renderer; outdoors
		// turns them back on.
		if (!(playerHelmet.IsIndoors()))
{
			dustGroundParticles.enableEmission = true;
			sandstormParticles.enableEmission = true;
			sandstormParticleRenderer.enabled = true;
		}
else
{
			dustGroundParticles.enableEmission = false;
			sandstormParticles.enableEmission = false;
			sandstormParticleRenderer.enabled = false;
		}
		sandstorm.position = new Vector3(_transform.position.x, SandstormGroundYPosition, _transform.position.z);
	}
	
	/// <summary>
	/// Pushes only when the player is inside some force zone: starts the wind sound, sets full
	/// force and keeps applyStormForce on for up to duration seconds while the conditions hold,
	/// then waits 5–12 s. Outside every zone the guard clears at once, so Update tries again next
	/// frame.
	/// </summary>
	public virtual System.Collections.IEnumerator ApplyPlayerForce(float duration) {
		isApplyingStormForce = true;
		if (((playerPhysicsForceZones != null && (playerPhysicsForceZones as System.Array).Length > 0))) {
			var inZone = default(bool);
			foreach (PlayerPhysicsForceZone zone in playerPhysicsForceZones) {
				if (zone.IsPlayerInZone())
				{
					inZone = true;
					break;
				}
			}
			if (inZone)
{
				if (!(outdoorStormAudio.isPlaying)) {
					outdoorStormAudio.Play();
				}
				currentForce = StormWindForce;
				float counter = default(float);
				while (!(counter >= duration) && DoApplyStormWindForce()) {
					applyStormForce = true;
					counter += Time.deltaTime;
					yield return null;
				}
				applyStormForce = false;
				yield return new WaitForSeconds(Random.Range(5f, 12f));
			}
		}
		isApplyingStormForce = false;
	}
	
	public virtual void FixedUpdate() {
		if (applyStormForce)
{
			playerRigidbody.AddForce(currentForce);
		}
	}
	
	public virtual void Main() {
	}
}
/// <summary>
/// Maps a half-open angle range [min, max) to a base temperature; for example, with (0, 90, 20), 90
/// is out of range and readings land between 18.9 and 21.7.
/// </summary>
[System.Serializable]
public class TemperaturePivotMap {

	private float pivotAngleRangeMin;
	private float pivotAngleRangeMax;
	private float temperature;
	
	public TemperaturePivotMap(float min, float max, float temp) {
		pivotAngleRangeMin = min;
		pivotAngleRangeMax = max;
		temperature = temp;
	}
	
	public virtual bool InRange(float angle) {
		return ((((((angle < pivotAngleRangeMin) || (angle >= pivotAngleRangeMax))) ? 0 : 1)) != 0);
	}
	
	public virtual float GetTemperature() {
		return temperature + Random.Range(-1.1f, 1.7f);
	}
}
/// <summary>
/// Holds a fixed outdoor temperature of 43.3 that GetTemperature returns; MonitorTemperature only
/// waits one second and ends.
/// </summary>
[System.Serializable]
public class OutdoorTemperature : MonoBehaviour {

	private Transform _transform;
	private float temperature = 43.3f;
	
	public virtual void Awake() {
		_transform = transform;
	}
	
	public virtual void Start() {
		StartCoroutine(MonitorTemperature());
	}
	
	public virtual float GetTemperature() {
		return temperature;
	}
	
	public virtual System.Collections.IEnumerator MonitorTemperature() {
		yield return new WaitForSeconds(1);
	}
	
	public virtual void Main() {
	}
}
/// <summary>
/// Plays this object's AudioSource while the player's helmet reports outdoors and stops it indoors,
/// polling every 0.1 s after a one-second delay at Start.
/// </summary>
[System.Serializable]
public class OutdoorWind : MonoBehaviour {

	private Transform _transform;
	private PlayerHelmet playerHelmet;
	private AudioSource _audio;
	
	public virtual void Awake() {
		_transform = transform;
		_audio = (_transform.GetComponent(typeof(AudioSource)) as AudioSource);
	}
	
	public virtual System.Collections.IEnumerator Start() {
		var player = (GameObject.FindWithTag("Player").GetComponent(typeof(Transform)) as Transform);
		var playerManager = (player.GetComponent(typeof(PlayerManager)) as PlayerManager);
		playerHelmet = playerManager.GetPlayerHelmet();
		yield return new WaitForSeconds(1);
		StartCoroutine(Monitor());
	}
	
	public virtual System.Collections.IEnumerator Monitor() {
		for (;;)
{
			if (playerHelmet.IsIndoors())
{
				if (_audio.isPlaying)
{
					_audio.Stop();
				}
			}
else if (!(_audio.isPlaying)) {
				_audio.Play();
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public virtual void Main() {
	}
}
