/*
 * Drives a hand-held powered tool that the player equips and fires, such as the extinguisher,
 * mining tool or defibrillator, which it tells apart by object name. Awake and Start cache the
 * player, camera, audio sources and child particle systems. StartFiring turns on audio and
 * particles and starts coroutines that poll shared stop flags. StopFiring, Reset and HandleAmmo
 * set those flags to end the coroutines. A positive EmitDurationRate switches to a single timed
 * burst in WaitToFire, which damages and knocks back what lies ahead; otherwise emission loops and
 * HandleForce can push bodies. While the item is held, Update tilts and jitters it, and
 * MonitorForwardCollision measures how close the camera is to whatever lies ahead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class ItemShooter : MonoBehaviour
{
	/// <summary>
	/// Cached transform, taken again in OnSceneLoaded for scenes other than Death, ExitGame and
	/// Introduction.
	/// </summary>
	private Transform _transform;
	/// <summary>
	/// Counts successful StartFiring calls since the last StopFiring; only the first call starts
	/// HandleAmmo and HandleForce, and StopFiring resets it to zero.
	/// </summary>
	private int fireCount;
	public AudioClip FireClickOn;
	public AudioClip FireClickOff;
	public float FireShakeIntensity;

	[Tooltip("The type of damage this should do to the critter or thing")]
	public HealthDamageType HealthDamage;
	/// <summary>
	/// Awake copies this with every component made positive, so (0,0,-1) becomes (0,0,1) for
	/// GetAbsoluteLocalForward.
	/// </summary>
	public Vector3 LocalForward;
	public float ForwardCollisionRate;

	[Tooltip("The distance modifier of how far the object should move when the player moves")]
	public float PlayerMovementDistance;

	[Space(5.0f)]
	[Tooltip("The amount of rotation to apply for each bob")]
	public float WeaponBobModifier;

	[Tooltip("The rate at which the weapon can move from one rotation to another")]
	public float WeeaponBobRateModifier;

	[Tooltip("How much should the bob move positionally")]
	public float WeaponBobPosModifier;
	/// <summary>
	/// Length of the forward and burst sphere casts: 3 by default and 2.5 for a Defibrillator;
	/// GetMaxForwardRaycastHitDistance scales it by 6.5.
	/// </summary>
	private float forwardRaycastDistance;
	private Vector3 absLocalForward;
	public Collider[] DisableCollidersEquipped;
	/// <summary>
	/// Any value above zero makes Start switch to burst mode, and WaitToFire then waits this many
	/// seconds before the burst; the default of -1 keeps continuous emission.
	/// </summary>
	public float EmitDurationRate;
	/// <summary>
	/// Passed to UsePowerPerSecond once per burst in WaitToFire and on every half-second HandleAmmo
	/// tick for an extinguisher.
	/// </summary>
	public float UsePowerPerFire;
	/// <summary>
	/// True for continuous emission while firing; false when WaitToFire fires a single delayed
	/// burst.
	/// </summary>
	private bool loopParticleEmitter;
	private ParticleSystem lightningBolt;
	private Light lightningBoltLight;
	private ParticleSystem lightningExplosion;
	private MiningTool miningTool;
	private PlayerManager playerManager;
	/// <summary>
	/// Rewired player 0, read by DoEnableAutoAssist.
	/// </summary>
	private Rewired.Player replayer;
	public bool EmitLightningBolt;
	public bool ForcePushObjects;
	/// <summary>
	/// Layer filter shared by the forward, burst and force sphere casts.
	/// </summary>
	public LayerMask ForceLayerMask;
	public float ForcePushDistance;
	public float ForcePushMinDamage;
	public float ForcePushMaxDamage;
	public AudioClip FireSound;
	public bool LoopFireSound;
	public float FireSoundPitch;
	public float FireSoundMinDistance;
	public string AmmoDescription;

	[Tooltip("A modifier used when nearing a wall or enemy and the weapon retracts back to the player's body")]
	public float PreventCollisionModifier;

	[Tooltip("A modifier used for the forward hit distance, to help move the item towards the player when hitting something")]
	public float ForwardHitDistanceModifier;
	public AudioSource SecondaryFireSound;
	private Transform player;
	private Transform playerCamera;
	private AudioSource fireAudio;
	private AudioSource fireClickAudio;
	private ParticleSystem ammoSystem;
	private Renderer ammoSystemRenderer;
	private bool isFireExtinguisher;
	private PlayerHistory playerHistory;
	private PlayerHelmet playerHelmet;
	private bool shakeOnFire;
	private CullingManager cullingManager;
	private PhysicsFPSWalker physicsFPSWalker;
	private Headbob headbob;
	private bool isMiningTool;
	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;
	private Vector3 defaultLocalPosition;
	private PowerConsumer powerConsumer;
	private Rigidbody _rigidbody;
	private Vector3 equippedLocalPosition;
	private Quaternion equippedLocalRotation;
	private MeshRenderer[] meshRenderers;
	private bool isDefibrillator;
	/// <summary>
	/// Built from "isammo" and the GameDataSerializable GUID, so each item gets its own key.
	/// </summary>
	private string isAmmoKey;
	/// <summary>
	/// Set by HandleColliders; Update moves the item only while this is true.
	/// </summary>
	private bool isHeld;
	private RaycastHit forwardHit;
	/// <summary>
	/// Squared distance from the camera to the last forward hit, or -1 when nothing was hit.
	/// </summary>
	private float forwardHitDistance;
	private float forwardHitDistancePercentage;
	private bool monitoringCollision;
	/// <summary>
	/// Set to ask a running WaitToFire to end; WaitToFire clears it again when it exits.
	/// </summary>
	private bool stopWaitToFire;
	private bool stopHandleAmmo;
	/// <summary>
	/// Generation counter: each HandleAmmo takes the next value, and an older loop exits once its
	/// value no longer matches.
	/// </summary>
	private int ammoLoopCount;
	private bool stopHandleForce;
	private int forceLoopCount;
	/// <summary>
	/// True while StopParticleRenderer runs, and preset by Reset, so StopFiring does not start a
	/// second copy.
	/// </summary>
	private bool stopParticleRenderer;
	public Transform[] VisualFeedbackIndicators; //index 0 = 1 seconds, index 1 = 2 seconds, index 2 = 3 seconds
	/// <summary>
	/// Index 0 is the idle look and index 1 the lit look; WaitToFire and StopFiring read both
	/// indices whenever indicators exist.
	/// </summary>
	public Material[] VisualFeedbackMaterials;
	/// <summary>
	/// Hit buffer for the burst cast; hits beyond 30 are not reported.
	/// </summary>
	private RaycastHit[] waitToFireHits = new RaycastHit[30];
	/// <summary>
	/// Seconds counted by WaitToFire; StopFiring and the end of WaitToFire stop fire audio only
	/// when this is under 3.
	/// </summary>
	private float waitToFireSeconds;
	private bool isShaking;
	private bool doShake;
	private bool isFiring;
	private Quaternion defaultLocalRotation;
	private Quaternion targetLocalRotation;
	private Vector3 targetLocalPosition;
	private float movementDistanceMod = 0.025f;
	/// <summary>
	/// Caches the Health found under each hit transform, so later bursts skip the child search;
	/// only transforms where a Health was found are stored.
	/// </summary>
	private Dictionary<Transform, Health> healths = new Dictionary<Transform, Health>();
	/// <summary>
	/// Hit buffer for HandleForce; hits beyond 9 are not reported.
	/// </summary>
	private RaycastHit[] forceHits = new RaycastHit[9];

	/// <summary>
	/// Sets the defaults for inspector fields; Unity's serialized values replace them on prefabs
	/// and scene objects.
	/// </summary>
	public ItemShooter()
	{
		this.FireShakeIntensity = 0.08f;
		this.LocalForward = new Vector3(0, 0, 1);
		this.ForwardCollisionRate = 0.25f;
		this.PlayerMovementDistance = 0.03f;
		this.WeaponBobModifier = 1.5f;
		this.WeeaponBobRateModifier = 6.0f;
		this.WeaponBobPosModifier = 0.05f;
		this.forwardRaycastDistance = 3.0f;
		this.EmitDurationRate = -1.0f;
		this.UsePowerPerFire = 20.0f;
		this.loopParticleEmitter = true;
		this.ForcePushDistance = 3.0f;
		this.ForcePushMinDamage = 0.1f;
		this.ForcePushMaxDamage = 1.0f;
		this.LoopFireSound = true;
		this.FireSoundPitch = 1.0f;
		this.FireSoundMinDistance = 1.0f;
		this.AmmoDescription = "Energy";
		this.PreventCollisionModifier = 0.25f;
	}

	/// <summary>
	/// Stores the current local pose as the default pose and looks up everything firing needs: a
	/// "Player"-tagged object with a Neck/PlayerCamera child, a CullingManager object, a
	/// GameDataSerializable, and a "Particle System" child on this item. It throws if the
	/// PowerConsumer is absent. The emitter is stopped and hidden so nothing shows until
	/// StartFiring.
	/// </summary>
	public virtual void Awake()
	{
		_transform = this.transform;
		this.defaultLocalRotation = this._transform.localRotation;
		this.defaultLocalPosition = this._transform.localPosition;
		this._rigidbody = ((Rigidbody)_transform.GetComponent(typeof(Rigidbody)));
		this.meshRenderers = this._transform.GetComponentsInChildren<MeshRenderer>();
		this.player = GameObject.FindWithTag("Player").transform;
		this.playerManager = ((PlayerManager)player.GetComponent(typeof(PlayerManager)));
		this.replayer = ReInput.players.GetPlayer(0);
		this.playerHistory = playerManager.GetPlayerHistory();
		this.playerCamera = player.Find("Neck/PlayerCamera").transform;
		this.playerHelmet = playerManager.GetPlayerHelmet();
		this.physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		this.headbob = playerManager.GetHeadbob();
		this.miningTool = ((MiningTool)_transform.GetComponent(typeof(MiningTool)));
		this.cullingManager = ((CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager)));

		if (this.miningTool)
		{
			this.isMiningTool = true;
		}

		this.shakeOnFire = true;
		Cullee cullee = ((Cullee)_transform.GetComponent(typeof(Cullee)));
		AudioManager audioManager = AudioManager.GetInstance();
		// Both audio sources come from AudioManager with the low-pass layer and this item's
		// Cullee; Start assigns their clips.
		this.fireClickAudio = audioManager.
			AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_fireclick", cullee);
		this.fireAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_fire", cullee);
		this.fireClickAudio.priority = 20;
		this.fireAudio.priority = 20;
		this.powerConsumer = ((PowerConsumer)_transform.GetComponent(typeof(PowerConsumer)));
		// Item kind comes from the object name; LogFiring uses the same name checks.
		this.isFireExtinguisher = _transform.name.Contains("Extinguisher");
		this.absLocalForward = new Vector3(Math.Abs(LocalForward.x), Math.Abs(LocalForward.y), Math.Abs(LocalForward.z));

		// Defibrillators use a shorter reach, and their LightningExplosion child drives
		// ShowLightningPosition.
		if (_transform.name.Contains("Defibrillator"))
		{
			this.forwardRaycastDistance = 2.5f;
			this.lightningExplosion = ((ParticleSystem)_transform.Find("LightningExplosion").GetComponent(typeof(ParticleSystem)));
			this.isDefibrillator = true;
		}

		if (!powerConsumer)
			throw new UnityException(_transform.name + " is missing a PowerConsumer component");

		this.gameDataSerializable = ((GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable)));
		this.isAmmoKey = "isammo" + gameDataSerializable.GUID;
		this.gameDataManager = GameDataManager.GetInstance();
		this.ammoSystem = ((ParticleSystem)_transform.Find("Particle System").GetComponent(typeof(ParticleSystem)));
		ammoSystem.Stop();
		if (!ammoSystem)
			throw new UnityException("Missing ammoSystem");

		this.ammoSystemRenderer = ((Renderer)ammoSystem.GetComponent(typeof(Renderer)));
		this.ammoSystem.enableEmission = false;
		this.ammoSystemRenderer.enabled = false;

		// The lightning emitter and its light are looked up only when enabled, and the light stays
		// off until ShowLightningBolt.
		if (EmitLightningBolt)
		{
			this.lightningBolt = ((ParticleSystem)_transform.Find("LightningEmitter").GetComponent(typeof(ParticleSystem)));
			this.lightningBoltLight = ((Light)_transform.Find("LightningEmitter/LightningEmitterLight").GetComponent(typeof(Light)));
			lightningBoltLight.enabled = false;
		}

		// OnDestroy removes this handler, and OnSceneLoaded also removes it on Death or ExitGame.
		SceneManager.sceneLoaded += this.OnSceneLoaded;
	}

	public virtual bool IsDefibrillator() { return this.isDefibrillator; }

	public virtual void OnDestroy()
	{
		SceneManager.sceneLoaded -= this.OnSceneLoaded;
	}
	// Use this for initialization
	public virtual void Start()
	{
		// Start runs after Awake, so the audio sources it sets up here already exist.
		if (EmitDurationRate > 0)
			this.loopParticleEmitter = false;

		this.fireClickAudio.clip = FireClickOn;
		this.fireClickAudio.volume = 0.8f;
		this.fireAudio.loop = LoopFireSound;
		this.fireAudio.volume = 0.9f;
		this.fireAudio.pitch = FireSoundPitch;
		this.fireAudio.minDistance = FireSoundMinDistance;
		this.fireAudio.clip = FireSound;
	}

	public virtual bool IsMiningTool() { return this.isMiningTool; }

	public virtual void SetEquippedLocalPosition(Vector3 p) { this.equippedLocalPosition = p; }
	public virtual void SetEquippedLocalRotation(Quaternion r) { this.equippedLocalRotation = r; }
	public virtual Transform GetTransform() { return _transform; }
	public virtual RaycastHit GetLastForwardRaycastHit() { return this.forwardHit; }
	public virtual float GetLastForwardRaycastHitDistance() { return this.forwardHitDistance; }
	/// <summary>
	/// With the default reach of 3 this gives 19.5; MonitorForwardCollision divides a squared
	/// distance by it.
	/// </summary>
	public virtual float GetMaxForwardRaycastHitDistance() { return this.forwardRaycastDistance * 6.5f; }
	public virtual Vector3 GetLocalForward() { return this.LocalForward; }
	public virtual Vector3 GetAbsoluteLocalForward() { return this.absLocalForward; }

	/// <summary>
	/// Casts a 0.1-radius sphere along the camera's forward direction for forwardRaycastDistance on
	/// ForceLayerMask. On a miss the returned hit has no collider, which callers test. The empty
	/// block means only the out value matters.
	/// </summary>
	public virtual RaycastHit GetForwardRaycastHit()
	{
		RaycastHit forwardHit = new RaycastHit();

		if (Physics.SphereCast(this.playerCamera.position, 0.1f, this.playerCamera.forward, out forwardHit, this.forwardRaycastDistance, (int)ForceLayerMask))
		{
		}

		return forwardHit;
	}

	public virtual MiningTool GetMiningTool() { return this.miningTool; }

	/// <summary>
	/// Pass false when equipping: the item counts as held, its meshes stop casting shadows, and the
	/// listed colliders turn off. Pass true to undo this. Either way the current local pose becomes
	/// the rest pose that Update returns to.
	/// </summary>
	public virtual void HandleColliders(bool en)
	{
		this.defaultLocalRotation = this._transform.localRotation;
		this.defaultLocalPosition = this._transform.localPosition;
		this.isHeld = !en;

		if (this.meshRenderers != null && this.meshRenderers.Length > 0)
		{
			for (int i = 0, c = this.meshRenderers.Length; i < c; i++)
				if (en)
					this.meshRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
				else
					this.meshRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}

		if (this.DisableCollidersEquipped != null && this.DisableCollidersEquipped.Length > 0)
		{
			for (int i = 0, c = this.DisableCollidersEquipped.Length; i < c; i++)
				this.DisableCollidersEquipped[i].enabled = en;
		}
	}

	/// <summary>
	/// MonitorForwardCollision exits on its next 0.1 second tick after the flag clears.
	/// </summary>
	public virtual void StopHandlingCollision()
	{
		this.monitoringCollision = false;

		if (this.miningTool)
		{
			this.miningTool.StopHandlingMiningRaycasts();
		}
	}

	/// <summary>
	/// The flag check keeps a second monitor loop from starting; mining raycasts start only if the
	/// tool is not already running them.
	/// </summary>
	public virtual void StartHandlingCollision()
	{
		if (!this.monitoringCollision)
		{
			this.monitoringCollision = true;
			this.StartCoroutine(this.MonitorForwardCollision());

			if (this.miningTool && !this.miningTool.IsHandlingMiningRaycasts())
			{
				this.StartCoroutine(this.miningTool.HandleMiningRaycast());
			}
		}
	}

	public virtual float GetForwardHitDistancePercentage() { return this.forwardHitDistancePercentage; }

	// Monitors to see if our arm is stuck into things
	public virtual IEnumerator MonitorForwardCollision()
	{
		while (this.monitoringCollision)
		{
			this.forwardHit = this.GetForwardRaycastHit();

			if (this.forwardHit.collider)
			{
				forwardHitDistance = (this.playerCamera.transform.position - this.forwardHit.point).sqrMagnitude;
				forwardHitDistancePercentage = 1f - Mathf.Clamp(forwardHitDistance / this.GetMaxForwardRaycastHitDistance(), 0, 1) + this.ForwardHitDistanceModifier;
			}
			else
			{
				forwardHitDistance = -1;
				forwardHitDistancePercentage = 1;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	public virtual void Released()
	{
		this.Reset();
	}
	public virtual bool IsFireExtinguisher() { return this.isFireExtinguisher; }

	/// <summary>
	/// On Death or ExitGame the handler unsubscribes itself. For other scenes except Introduction
	/// it rebuilds the data key and manager references. In every case the CullingManager is
	/// re-found when present.
	/// </summary>
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{

		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
			SceneManager.sceneLoaded -= this.OnSceneLoaded;

		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
		{
			this._transform = this.transform;
			this.gameDataSerializable = (GameDataSerializable)this._transform.GetComponent(typeof(GameDataSerializable));
			this.isAmmoKey = "isammo" + gameDataSerializable.GUID;
			this.gameDataManager = GameDataManager.GetInstance();
		}

		GameObject cullingManagerGO = GameObject.Find("CullingManager");

		if (cullingManagerGO)
			this.cullingManager = ((CullingManager)cullingManagerGO.GetComponent(typeof(CullingManager)));
	}

	/// <summary>
	/// All stop flags are set before StopFiring. Running coroutines then exit on their next tick.
	/// Presetting stopParticleRenderer also keeps StopFiring from starting a renderer fade.
	/// </summary>
	public virtual void Reset()
	{
		DebugLogging.Log("ItemShooter: Reset item " + _transform.name, DebugLevel.VERBOSE);
		this.isFiring = false;
		this.stopParticleRenderer = true;
		this.stopWaitToFire = true;
		this.stopHandleAmmo = true;
		this.stopHandleForce = true;
		this.doShake = false;
		this.StopFiring();
		this.StopShaking();
		this.StopHandlingCollision();
	}

	public virtual void TightenGrip() { this._rigidbody.isKinematic = true; }
	public virtual void LoosenGrip() { this._rigidbody.isKinematic = false; }

	/// <summary>
	/// Combines AmmoDescription, " Level: " and the remaining power formatted to one decimal place.
	/// </summary>
	public virtual string GetDescription()
	{
		System.Text.StringBuilder sb = StringUtility.GetStringBuilder(this.AmmoDescription, " Level: ", powerConsumer.GetRemainingPower().ToString("f1"));

		return sb.ToString();
	}

	public virtual bool IsFiring() { return this.isFiring; }

	/// <summary>
	/// Runs every half second until StopFiring or Reset sets stopHandleAmmo, or a newer HandleAmmo
	/// replaces it. When power runs out it hides the emitter and calls StopFiring, which sets the
	/// stop flag that ends this loop on the next tick. Extinguishers also drain UsePowerPerFire on
	/// each tick while powered.
	/// </summary>
	public virtual IEnumerator HandleAmmo()
	{
		DebugLogging.Log("ItemShooter: handling ammo...", DebugLevel.VERBOSE);
		int ammoLoop = ++this.ammoLoopCount;

		while (true)
		{
			// A newer HandleAmmo replaces this one.
			if (ammoLoop != this.ammoLoopCount)
				yield break;
			if (this.stopHandleAmmo)
			{
				this.stopHandleAmmo = false;
				yield break;
			}

			if (!HasAmmo())
			{
				this.ammoSystem.enableEmission = false;
				this.ammoSystemRenderer.enabled = false;
				this.StopFiring();
			}
			else if (IsFireExtinguisher() && powerConsumer.HasPower())
			{
				powerConsumer.UsePowerPerSecond(this.UsePowerPerFire);
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	public virtual IEnumerator Activate() { yield return null; }
	/// <summary>
	/// Ammo here is power: an item has ammo whenever its PowerConsumer has power.
	/// </summary>
	public virtual bool HasAmmo() { return powerConsumer.HasPower(); }

	/// <summary>
	/// The off click plays only if fire audio was playing. Fire audio and particles are stopped
	/// only when under 3 seconds have built up in WaitToFire. Indicators go back to the idle
	/// material. In burst mode WaitToFire is told to end. The renderer fade starts unless one is
	/// already running. HandleAmmo always stops, HandleForce only in continuous force mode.
	/// fireCount returns to zero so the next StartFiring restarts the loops.
	/// </summary>
	public virtual void StopFiring()
	{
		this.isFiring = false;

		if (fireAudio.isPlaying)
		{
			this.fireClickAudio.clip = FireClickOff;
			this.fireClickAudio.Play();

			if (waitToFireSeconds < 3)
			{
				if (fireAudio.isPlaying)
				{
					Debug.Log("ItemShooter: fireAudio stop");
					fireAudio.Stop();
				}

				if (ammoSystem.isPlaying)
					ammoSystem.Stop();
			}
		}



		if (this.VisualFeedbackIndicators != null)
		{
			for (int j = 0; j < this.VisualFeedbackIndicators.Length; j++)
				((Renderer)this.VisualFeedbackIndicators[j].GetComponent(typeof(Renderer))).material = this.VisualFeedbackMaterials[0];
		}

		if (!loopParticleEmitter)
			stopWaitToFire = true;

		if (this.ammoSystem)
			this.ammoSystem.enableEmission = false;

		if (!stopParticleRenderer)
			this.StartCoroutine(this.StopParticleRenderer());

		this.stopHandleAmmo = true;

		if (ForcePushObjects && loopParticleEmitter)
			stopHandleForce = true;

		this.StopShaking();
		this.fireCount = 0;
	}

	/// <summary>
	/// Keeps the renderer visible until every live particle has died, then hides it and clears the
	/// guard flag.
	/// </summary>
	IEnumerator StopParticleRenderer()
	{
		this.stopParticleRenderer = true;

		while (ammoSystem.particleCount > 0)
			yield return null;

		ammoSystemRenderer.enabled = false;
		this.stopParticleRenderer = false;
	}

	/// <summary>
	/// Runs once per frame until the player's UI key input is disabled, stopWaitToFire is set, or
	/// the burst fires; each run fires at most one burst. Indicators light by elapsed time: under 1
	/// second index 0, 1 to 2 seconds index 1, 2 to 3 seconds index 2, and at 3 or more all reset.
	/// The fire clip must be set, since its length is the wrap time.
	/// </summary>
	public virtual IEnumerator WaitToFire()
	{
		DebugLogging.Log("ItemShooter: waiting to fire....", DebugLevel.VERBOSE);
		this.LogFiring();
		this.waitToFireSeconds = 0;
		this.ammoSystem.enableEmission = true;
		this.ammoSystemRenderer.enabled = true;
		this.ammoSystem.Stop();
		bool emitted = false;
		float waitRate = fireAudio.clip.length;
		int indicatorCount = 0;
		Health health = null;

		while (!playerManager.DisabledPlayerUIKeyInput())
		{
			if (stopWaitToFire)
			{
				this.stopWaitToFire = false;
				break;
			}

			if (this.VisualFeedbackIndicators != null)
			{
				if (this.waitToFireSeconds >= 3)
					indicatorCount = -1;
				else if (this.waitToFireSeconds >= 2)
					indicatorCount = 2;
				else if (this.waitToFireSeconds >= 1)
					indicatorCount = 1;
				else if (this.waitToFireSeconds >= 0)
					indicatorCount = 0;

				if (indicatorCount >= 0)
					((Renderer)this.VisualFeedbackIndicators[indicatorCount].GetComponent(typeof(Renderer))).material = this.VisualFeedbackMaterials[1];
				else
				{
					for (int ic = 0; ic < this.VisualFeedbackIndicators.Length; ic++)
						((Renderer)this.VisualFeedbackIndicators[ic].GetComponent(typeof(Renderer))).material = this.VisualFeedbackMaterials[0];
				}
			}

			// Burst: emit 10 particles and drain power, then sphere-cast with radius 1.5 from one
			// unit in front of the camera. Each distinct rigidbody is counted once even when
			// several of its colliders are hit. It gets an explosion force of 250 from one unit
			// below it, and its cached Health is decreased at the hit point.
			if (waitToFireSeconds >= EmitDurationRate && !emitted)
			{
				this.ammoSystem.Emit(10);
				emitted = true;
				powerConsumer.UsePowerPerSecond(this.UsePowerPerFire);

				if (EmitLightningBolt)
				{
					this.StartCoroutine(this.ShowLightningBolt());
				}

				int count = Physics.SphereCastNonAlloc(playerCamera.position + playerCamera.forward, 1.5f, playerCamera.forward, waitToFireHits, forwardRaycastDistance, (int)ForceLayerMask);
				DebugLogging.Log("ItemShooter: hit count " + count, DebugLevel.VERBOSE);

				if (lightningExplosion)
					this.StartCoroutine(this.ShowLightningPosition());

				List<Rigidbody> uniqueRigidbodies = new List<Rigidbody> { };

				for (int i = 0; i < count; i++)
				{
					RaycastHit rh = waitToFireHits[i];
					DebugLogging.Log("ItemShooter: hit collider " + rh.transform, rh.transform.gameObject, DebugLevel.VERBOSE);
					Rigidbody hr = ((Rigidbody)rh.transform.GetComponent(typeof(Rigidbody)));

					if (hr && !uniqueRigidbodies.Contains(hr))
					{
						uniqueRigidbodies.Add(hr);
						Debug.Log("ItemShooter: hit rigidbody " + rh.transform, rh.transform.gameObject);

						hr.AddExplosionForce(250, hr.transform.position + Vector3.down, 3);

						if (!healths.ContainsKey(rh.transform))
						{
							health = ((Health)rh.transform.GetComponentInChildren(typeof(Health)));

							if (health)
							{
								Debug.Log("ItemShooter: found health " + rh.transform, rh.transform.gameObject);
								healths.Add(rh.transform, health);
							}
						}

						if (healths.ContainsKey(rh.transform))
						{
							health = healths[rh.transform];
							health.Decrease(this.HealthDamage, rh.point);
						}
					}
				}

				break;
			}

			// If the fire clip's length is reached before the burst, the timer restarts at zero
			// and the burst threshold has to be met again.
			if (waitToFireSeconds >= waitRate)
			{
				emitted = false;
				this.waitToFireSeconds = 0;
			}

			this.waitToFireSeconds += Time.deltaTime;
			yield return null;
		}

		// After a burst the timer equals at least EmitDurationRate, so with a rate of 3 or more
		// the fire audio is left playing here.
		if (this.waitToFireSeconds < 3)
		{
			if (this.fireAudio.isPlaying)
			{
				Debug.Log("ItemShooter: fireAudio stop");
				this.fireAudio.Stop();
			}
		}

		DebugLogging.Log("ItemShooter: wait to fire ended....", DebugLevel.VERBOSE);
	}

	/// <summary>
	/// Pins the explosion each frame to the point one unit in front of the camera at fire time, so
	/// it stays put if the item moves. One frame passes before isPlaying is checked.
	/// </summary>
	IEnumerator ShowLightningPosition()
	{
		Transform leTransform = ((Transform)lightningExplosion.GetComponent(typeof(Transform)));
		Vector3 holdPos = playerCamera.position + playerCamera.forward;
		lightningExplosion.Play();

		yield return null;

		while (lightningExplosion.isPlaying)
		{
			leTransform.position = holdPos;
			yield return null;
		}
	}

	public virtual IEnumerator HandleReload()
	{
		yield return null;
	}

	/// <summary>
	/// An intensity of zero or less becomes 0.09. Controller vibration starts only if it is not
	/// already running. Each frame random offsets in ±intensity go onto the x, y and z parts of the
	/// starting rotation. When StopShaking clears doShake, vibration stops and the starting
	/// rotation is restored.
	/// </summary>
	public virtual IEnumerator StartShaking(float intensity)
	{
		isShaking = true;
		doShake = true;

		if (intensity <= 0)
		{
			intensity = 0.09f;
		}

		if (!playerManager.IsJoystickVibrating())
			this.StartCoroutine(playerManager.StartJoystickVibration(60f, UnityEngine.Random.Range(0.08f, 0.13f)));

		Quaternion originRotation = _transform.localRotation;

		while (doShake)
		{
			_transform.localRotation = new Quaternion(
				originRotation.x + UnityEngine.Random.Range(-intensity, intensity),
				originRotation.y + UnityEngine.Random.Range(-intensity, intensity),
				originRotation.z + UnityEngine.Random.Range(-intensity, intensity),
				originRotation.w);

			yield return null;
		}

		if (playerManager.IsJoystickVibrating())
			playerManager.StopJoystickVibration();

		_transform.localRotation = originRotation;
		isShaking = false;
	}

	public virtual void StopShaking() { doShake = false; }

	/// <summary>
	/// Changes the light every 0.05 seconds until counter reaches duration; for a duration of 1
	/// that is 20 changes.
	/// </summary>
	public virtual IEnumerator FlickerLight(float duration)
	{
		float counter = 0;

		while (counter < duration)
		{
			lightningBoltLight.range = UnityEngine.Random.Range(10f, 25f);
			lightningBoltLight.intensity = UnityEngine.Random.Range(0.4f, 1.0f);
			counter += 0.05f;
			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// Waits one frame so isPlaying reflects Play, then keeps the light on until the bolt finishes.
	/// FlickerLight runs on its own timer alongside.
	/// </summary>
	public virtual IEnumerator ShowLightningBolt()
	{
		if (this.SecondaryFireSound)
			this.SecondaryFireSound.Play();

		this.lightningBolt.Play();
		this.lightningBoltLight.enabled = true;
		this.StartCoroutine(this.FlickerLight(1f));

		yield return null;

		while (this.lightningBolt.isPlaying)
			yield return null;

		this.lightningBoltLight.enabled = false;
		this.StopShaking();
	}

	/// <summary>
	/// The first matching name wins; other names log no event.
	/// </summary>
	public virtual void LogFiring()
	{
		if (_transform.name.Contains("Extinguisher"))
			this.playerHistory.LogPlayerEvent(PlayerEvent.UseFireExtinguisher);
		else if (_transform.name.Contains("Mining"))
			this.playerHistory.LogPlayerEvent(PlayerEvent.UseMiningTool);
		else if (_transform.name.Contains("Defibrillator"))
			this.playerHistory.LogPlayerEvent(PlayerEvent.UseDefibrillator);
	}

	/// <summary>
	/// Counts as powered when there is no PowerConsumer; Awake throws before that can happen.
	/// </summary>
	public virtual bool HasPower() { return !this.powerConsumer || this.powerConsumer.HasPower(); }

	/// <summary>
	/// Firing needs power and enabled UI key input. Click and fire audio start only when fire audio
	/// is not already playing, so repeated calls do not restart them; in burst mode WaitToFire
	/// starts with them. Continuous mode turns the emitter on at every call. The ammo and force
	/// loops start only on the first call since the last StopFiring. On failure, audio and
	/// particles stop but no stop flags are set.
	/// </summary>
	public virtual void StartFiring()
	{
		if (this.HasAmmo() && this.HasPower() && !playerManager.DisabledPlayerUIKeyInput())
		{
			this.LogFiring();
			this.isFiring = true;
			this.stopWaitToFire = false;

			if (!fireAudio.isPlaying)
			{
				this.fireClickAudio.clip = FireClickOn;
				this.fireClickAudio.Play();
				this.fireAudio.volume = 1.0f;
				this.fireAudio.Play();

				if (!loopParticleEmitter)
					this.StartCoroutine(this.WaitToFire());
			}

			if (loopParticleEmitter)
			{
				this.ammoSystem.enableEmission = true;
				this.ammoSystemRenderer.enabled = true;
				this.ammoSystem.Play();
			}

			if (this.fireCount == 0)
			{
				this.stopHandleAmmo = false;
				this.StartCoroutine(this.HandleAmmo());

				if (ForcePushObjects && loopParticleEmitter)
				{
					this.stopHandleForce = false;
					this.StartCoroutine(this.HandleForce());
				}
			}

			this.fireCount++;
		}
		else
		{
			this.isFiring = false;

			if (fireAudio.isPlaying)
			{
				Debug.Log("ItemShooter: fireAudio stop");
				fireAudio.Stop();
			}

			if (this.ammoSystem.isPlaying)
				this.ammoSystem.Stop();
		}
	}

	public virtual Vector3 GetTargetLocalPositionModification() { return this.targetLocalPosition; }

	/// <summary>
	/// Reads a different Rewired button for keyboard than for other controller types.
	/// </summary>
	public virtual bool DoEnableAutoAssist()
	{
		return InputHandler.GetControllerType() != Rewired.ControllerType.Keyboard ?
			this.replayer.GetButton(29) :
			this.replayer.GetButton(12);
	}

	// Update is called once per frame
	public virtual void Update()
	{
		if (isHeld)
		{
			//Update based on softlock
			if (playerManager.HasSoftLockTarget() && this.DoEnableAutoAssist())
			{
				Vector3 targetPosition = playerManager.GetSoftLockTargetPosition();
				Vector3 relativePos = targetPosition - this._transform.position;
				Quaternion rotation = Quaternion.LookRotation(relativePos);
				_transform.rotation = Quaternion.Slerp(this._transform.rotation, rotation, Time.deltaTime * this.WeeaponBobRateModifier);
			}
			else
			{
				// targetLocalPosition is reset every non-locked frame and exposed through
				// GetTargetLocalPositionModification; it is not applied to the transform here.
				this.targetLocalPosition = Vector3.zero;

				if (physicsFPSWalker.IsJumping())
				{
					this.targetLocalRotation = this.defaultLocalRotation * Quaternion.Euler(Vector3.right * WeaponBobModifier);
				}
				else if (physicsFPSWalker.GetPlayerDirection().IsFalling())
				{
					Vector3 value = Vector3.right * -1f * WeaponBobModifier;
					this.targetLocalRotation = this.defaultLocalRotation * Quaternion.Euler(value);
				}
				else
				{
					//default
					this.targetLocalRotation = this.defaultLocalRotation;

					//update to match player's camera bob and movement slightly.
					//if coming to a stop when moving to the left, move the weapon downward and inward to simulate the player's momentum
					if (physicsFPSWalker.GetVertical() > 0 || physicsFPSWalker.GetVertical() < 0 || physicsFPSWalker.GetHorizontal() > 0 || physicsFPSWalker.GetHorizontal() < 0)
					{
						if (physicsFPSWalker.GetHorizontal() > 0)
							this.targetLocalRotation *= Quaternion.Euler(Vector3.forward * -1f * WeaponBobModifier);
						else if (physicsFPSWalker.GetHorizontal() < 0)
							this.targetLocalRotation *= Quaternion.Euler(Vector3.forward * WeaponBobModifier);

						//if coming to a stop when movingi n the forward z axis, move the weapon down and into the player slightly to simulte the momentum.
						if (headbob.IsHandlingHeadbob())
						{
							if (headbob.DoBobForward())
							{
								this.targetLocalRotation *= Quaternion.Euler(Vector3.right * WeaponBobModifier);
								this.targetLocalPosition = Vector3.up * WeaponBobPosModifier;
							}
							else
							{
								this.targetLocalRotation *= Quaternion.Euler(Vector3.right * -1f * WeaponBobModifier);
								this.targetLocalPosition = Vector3.up * WeaponBobPosModifier * -1;
							}
						}
					}
				}

				this._transform.localRotation = Quaternion.Slerp(this._transform.localRotation, this.targetLocalRotation, Time.deltaTime * 5.0f);
			}

			//An little bit of movement to the localrotation in the last update to add some pseudo realism to the firing.
			if (this.IsFiring())
				this._transform.localRotation = new Quaternion(
				this._transform.localRotation.x + UnityEngine.Random.Range(-0.004f, 0.004f),
				this._transform.localRotation.y + UnityEngine.Random.Range(-0.004f, 0.004f),
				this._transform.localRotation.z + UnityEngine.Random.Range(-0.004f, 0.004f),
				this._transform.localRotation.w);
		}
	}

	/// <summary>
	/// Every 0.25 seconds while emission is on, this plays a lightning bolt if enabled and casts a
	/// sphere of radius 3 from one unit in front of the camera for ForcePushDistance. Each hit
	/// collider's rigidbody is pushed 100 along the player's forward, so a body with several hit
	/// colliders is pushed once per collider. It ends through stopHandleForce or when a newer
	/// HandleForce takes over the counter.
	/// </summary>
	public virtual IEnumerator HandleForce()
	{
		int forceLoop = ++this.forceLoopCount;

		while (true)
		{
			// A newer HandleForce replaces this one.
			if (forceLoop != this.forceLoopCount)
				yield break;
			if (stopHandleForce)
			{
				this.stopHandleForce = false;
				break;
			}

			if (ammoSystem.enableEmission)
			{
				if (EmitLightningBolt)
					this.StartCoroutine(this.ShowLightningBolt());

				int count = Physics.SphereCastNonAlloc(playerCamera.position + playerCamera.forward, 3f, playerCamera.forward, forceHits, ForcePushDistance, (int)ForceLayerMask);

				for (int i = 0; i < count; i++)
				{
					RaycastHit hit = forceHits[i];
					Rigidbody hr = ((Rigidbody)hit.transform.GetComponent(typeof(Rigidbody)));

					if (hr)
					{
						hr.AddForce(player.forward * 100);
					}
				}
			}

			yield return new WaitForSeconds(0.25f);
		}
	}
}
