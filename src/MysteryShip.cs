/*
 * Moves a ship object every frame toward a target transform and runs two one-way sequences on top
 * of that motion: an emergency landing set off by a player-data flag, and a lift-off that carries
 * the player away and loads another scene. Awake caches components and audio sources and switches
 * the engine effects off, and Start finds the player and aims the ship at CyririxFacility. Update
 * moves through startedLanding, readyToLand and landed in that order, and starts lift-off once
 * when the player is inside behind a closed door. _fireUpEngines and _coolYourJets switch engine
 * particles, lights and jet audio on and off, partly through coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MysteryShip : MonoBehaviour
{
	public CullingArea InternalCullingArea;
	public AudioClip LiftOffSound;
	public AudioClip JetEngineSound;
	public float JetEngineSoundMinDistance = 20f;
	public string EmergencyLandPDK = "CommTowerRebooted";
	public Transform CyririxFacility;
	public ParticleSystem[] EngineParticleSystems;
	public ObjectInteractionTrigger PowerCouplerObjectInteractionTrigger;
	public Vector3 Rotation = new Vector3(0f, 0f, 1f);
	public float RotationRate = 2f;
	public Transform[] LandingPositions;
	public MonitorPlayerTrigger LucieMonitorPlayerTrigger;
	public Transform MysteryShipEmergencyPrepareLandingPosition;
	public Transform MysteryShipEmergencyPosition;
	public AudioClip EngineShutdownClip;
	public float TakeOffSpeed = 0.03f;
	private Transform _transform;
	private Transform player;
	private PlayerAttributes playerAttributes;
	private AudioManager audioManager;
	private PlayerHelmet playerHelmet;
	private GameDataManager gameDataManager;
	private CullingManager cullingManager;
	private AudioFilterManager audioFilterManager;
	private Transform playerCamera;
	private Headbob playerHeadbob;
	private List<Light> engineLights = new List<Light>();
	private Rigidbody _rigidbody;
	private AudioSource engineAudio;
	private AudioSource jetAudio;
	private AudioSource engineShutdownAudio;
	private ParticleSystem engineSmoke;
	private int collisionCounter;
	private float terrainMaxHeight = 120f;
	private bool enginesOn;
	private TriggerDamageZone engineTriggerDamageZone;
	private bool landed;
	private bool startedLanding;
	private bool readyToLand;
	private bool leaveLevel;
	private StandardDoor lucieDoor;
	private float waitToLoadCyririxLevel = 2f;
	private bool doWatchPlayer = true;
	private float lastCommunication;
	private Transform target;
	/// <summary>
	/// Multiplier for the Lerp step in Update; it starts at 0.05 and is overwritten by the lift-off
	/// ramp, which runs it from 0 up to TakeOffSpeed.
	/// </summary>
	private float speed = 0.05f;
	/// <summary>
	/// Seconds accumulated in Update; it is set back to zero after 25 only while the ship is in no
	/// landing or leaving state.
	/// </summary>
	private float watchCounter;
	private bool doFollowPlayer;
	/// <summary>
	/// Seconds since the last emergency check; Update reads the player-data flag only when this
	/// passes 5.35, then restarts it from zero.
	/// </summary>
	private float emergencyCounter;
	private bool isPlayerInside;
	/// <summary>
	/// Both listener objects are created with the ship, and Awake gives each one a reference back
	/// to this ship before registering it.
	/// </summary>
	private MysteryShipCollisionListener mysteryCollisionTrigger = new MysteryShipCollisionListener();
	private MysteryShipPlayerTriggerEvent mysteryShipPlayerTriggerEvent = new MysteryShipPlayerTriggerEvent();

    public virtual void Awake()
    {
        this._transform = this.transform;
        this.audioFilterManager = (AudioFilterManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(AudioFilterManager));
        this.lucieDoor = (StandardDoor)this._transform.Find("LucieDoor").GetComponent(typeof(StandardDoor));
        this.engineTriggerDamageZone = (TriggerDamageZone)this._transform.Find("EngineTriggerDamageZone").GetComponent(typeof(TriggerDamageZone));
        Terrain terrain = (Terrain)GameObject.Find("WorldCreatorTerrain").GetComponent(typeof(Terrain));
        this.terrainMaxHeight = terrain.terrainData.size.y;
        this.engineSmoke = (ParticleSystem)this._transform.Find("Lucie").Find("HeatEffect").GetComponent(typeof(ParticleSystem));
        this._rigidbody = (Rigidbody)this._transform.GetComponent(typeof(Rigidbody));
        CollisionTrigger collisionTrigger = (CollisionTrigger)this._transform.GetComponent(typeof(CollisionTrigger));
        // The back-reference is assigned before registration, so the listener already points at
        // this ship when it is added.
        this.mysteryCollisionTrigger.mysteryShip = this;
        collisionTrigger.AddCollisionListener(this.mysteryCollisionTrigger);
        if (this.LucieMonitorPlayerTrigger)
        {
            MonitorPlayerTrigger lucieMonitorPlayerTrigger = this.LucieMonitorPlayerTrigger;
            this.mysteryShipPlayerTriggerEvent.mysteryShip = this;
            lucieMonitorPlayerTrigger.AddPlayerTriggerEvent(this.mysteryShipPlayerTriggerEvent);
        }
        this.gameDataManager = GameDataManager.GetInstance();
        this.audioManager = AudioManager.GetInstance();
        this.cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
        // There are three separate sources, so the lift-off, looping jet and shutdown clips can
        // play at the same time with spatial blends of 0.8, 1 and 0.5.
        this.engineAudio = this.audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_engine");
        this.engineAudio.spatialBlend = 0.8f;
        this.engineAudio.clip = this.LiftOffSound;
        this.jetAudio = this.audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_jet_engine");
        this.jetAudio.spatialBlend = 1f;
        this.jetAudio.minDistance = this.JetEngineSoundMinDistance;
        this.jetAudio.clip = this.JetEngineSound;
        this.jetAudio.loop = true;
        this.engineShutdownAudio = this.audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_shutdown_engine");
        this.engineShutdownAudio.spatialBlend = 0.5f;
        this.engineShutdownAudio.clip = this.EngineShutdownClip;
        this.engineShutdownAudio.volume = 1f;
        // Engine effects start switched off: emission is disabled, and the first Light found in
        // each system's children (inactive objects included) is turned off and kept in
        // engineLights for _fireUpEngines and _fadeEngineLights.
        if (this.EngineParticleSystems != null)
        {
            int i = 0;
            ParticleSystem[] engineParticleSystems = this.EngineParticleSystems;
            for (int j = engineParticleSystems.Length; i < j; i++)
            {
                ParticleSystem.EmissionModule emission = engineParticleSystems[i].emission;
                emission.enabled = false;
                Light light = engineParticleSystems[i].gameObject.GetComponentInChildren(typeof(Light), true) as Light;
                if (light != null)
                {
                    light.enabled = false;
                    this.engineLights.Add(light);
                }
            }
        }
    }

    public virtual void Start()
    {
        this.player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        this.playerAttributes = (PlayerAttributes)this.player.GetComponent(typeof(PlayerAttributes));
        this.playerCamera = (Transform)this.player.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
        this.playerHelmet = (PlayerHelmet)this.player.Find("Neck/PlayerCamera/PlayerHelmet").GetComponent(typeof(PlayerHelmet));
        PlayerManager playerManager = (PlayerManager)GameObject.FindWithTag("Player").GetComponent(typeof(PlayerManager));
        this.playerHeadbob = playerManager.GetHeadbob();
        // CyririxFacility is the first target, so until a landing or a lift-off changes it, the
        // default branch of Update drifts the ship toward it.
        this.target = this.CyririxFacility;
        this.gameDataManager.Monitor(this._transform);
        if (this.InternalCullingArea)
        {
            // The interior culling area stays inactive until LoadCyririxFacility turns it on at
            // lift-off.
            this.InternalCullingArea.gameObject.SetActive(false);
        }
    }

	public virtual int GetPowerCouplerCount()
	{
		// Returns 2 when the power-coupler trigger reports that it holds an object, otherwise 1.
		return !PowerCouplerObjectInteractionTrigger.HasObject() ? 1 : 2;
	}

	/// <summary>
	/// Engines start without the damage zone. The speed ramp, a camera shake from the player's
	/// Headbob and the scene-load sequence then run as parallel coroutines.
	/// </summary>
	public virtual void LiftOff()
	{
		_fireUpEngines(enableTriggerDamage: false);
		StartCoroutine(IncreaseTakeOffSpeed());
		StartCoroutine(playerHeadbob.Shake(10f, 0.3f));
		StartCoroutine(LoadCyririxFacility());
	}

	/// <summary>
	/// Raises speed linearly from 0 to TakeOffSpeed, while pitch rises twice as fast and is clamped
	/// at 1. For example, halfway through the default 1-second ramp, speed is half of TakeOffSpeed
	/// and pitch has already reached 1.
	/// </summary>
	public virtual IEnumerator IncreaseTakeOffSpeed()
	{
		engineAudio.pitch = 0f;
		engineAudio.Play();
		// Uses half of waitToLoadCyririxLevel: with the default 2, the ramp lasts 1 second.
		float duration = waitToLoadCyririxLevel * 0.5f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		float start = 0f;
		float end = TakeOffSpeed;
		float startPitch = 0f;
		float endPitch = 1f;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			engineAudio.pitch = Mathf.Clamp(Mathf.Lerp(startPitch, endPitch, amount * 2f), 0f, endPitch);
			speed = Mathf.Lerp(start, end, amount);
			yield return null;
		}
	}

    public virtual IEnumerator LoadCyririxFacility()
    {
        if (this.InternalCullingArea)
        {
            this.InternalCullingArea.gameObject.SetActive(true);
        }
        this.audioFilterManager.HandleAudioFiltering();
        this.audioManager.Filter(LowPassFilterLayer.Default);
        // With the player parented to the ship, control off and the rigidbody kinematic, the
        // player rides along with the ship's transform instead of being moved by physics or input.
        this.player.parent = this._transform;
        PlayerManager playerManager = (PlayerManager)this.player.GetComponent(typeof(PlayerManager));
        PhysicsFPSWalker physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
        physicsFPSWalker.SetControllable(false);
        physicsFPSWalker.GetRigidbody().isKinematic = true;
        // The door must finish moving before the target is reset and the timed part begins.
        while (this.lucieDoor.IsBusy())
        {
            yield return null;
        }
        this.doFollowPlayer = false;
        this.doWatchPlayer = false;
        this.target = this.CyririxFacility;
        // Once the door settles, the ship flies toward CyririxFacility for 10 seconds, fades to
        // black, and waits waitToLoadCyririxLevel (2 seconds by default) before the scene loads.
        yield return new WaitForSeconds(10f);
        VisualTransition visualTransition = playerManager.GetVisualTransition();
        StartCoroutine(visualTransition.FadeOut(0.1f, true, VisualTransitionColor.Black));
        yield return new WaitForSeconds(this.waitToLoadCyririxLevel);
        // DontDestroyOnLoad applies only to root objects, so the player is unparented first in
        // order to survive the scene load.
        this.player.parent = null;
        UnityEngine.Object.DontDestroyOnLoad(this.player.gameObject);
        SceneManagerHelper sceneManagerHelper = playerManager.GetSceneManagerHelper();
        // The static spawn point name is assigned before LoadLevel, so it is already set when the
        // load call runs.
        SceneManagerHelper.CustomSceneSpawnPointName = "SpawnPointCanyon";
        sceneManagerHelper.LoadLevel("Cyririx Facility");
    }

	/// <summary>
	/// Component-wise dot product, giving the same result as Vector3.Dot.
	/// </summary>
	public virtual float Dot(Vector3 forward, Vector3 direction)
	{
		return forward.x * direction.x + forward.y * direction.y + forward.z * direction.z;
	}

	public virtual void SetWatchPlayer(bool watchPlayer)
	{
		doWatchPlayer = watchPlayer;
	}

	public virtual bool DoFollowPlayer()
	{
		// Returns false once an emergency position is assigned and the player data holds
		// EmergencyLandPDK, and true otherwise; it does not read the doFollowPlayer field.
		return !((bool)MysteryShipEmergencyPosition && gameDataManager.HasPlayerDataValue(EmergencyLandPDK));
	}

	public virtual void SetPlayerInside(bool ins)
	{
		isPlayerInside = ins;
	}

    public virtual void Update()
    {
        try
        {
            // Setting leaveLevel after LiftOff makes this run only once, and leaveLevel also
            // blocks every landing branch below.
            if (!this.leaveLevel && this.isPlayerInside && !this.lucieDoor.IsBusy() && this.lucieDoor.GetDoorState() == DoorState.Closed)
            {
                this.lucieDoor.Deactivate();
                this.LiftOff();
                this.leaveLevel = true;
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
        if (!this.leaveLevel && !this.startedLanding && !this.readyToLand && !this.landed && this.watchCounter > 25f)
        {
            this.watchCounter = 0f;
        }
        // The first branch starts the approach to the prepare position. The second branch is
        // reached only on a later tick after readyToLand and retargets to the final emergency
        // position, so the ship keeps heading to the prepare position for up to one 5.35-second
        // interval first.
        if (this.emergencyCounter > 5.35f)
        {
            this.emergencyCounter = 0f;
            if (this.MysteryShipEmergencyPrepareLandingPosition && !this.doFollowPlayer && !this.startedLanding && !this.leaveLevel && !this.readyToLand && !this.landed && this.gameDataManager.HasPlayerDataValue(this.EmergencyLandPDK))
            {
                this.target = this.MysteryShipEmergencyPrepareLandingPosition;
                this.startedLanding = true;
            }
            else if (this.MysteryShipEmergencyPrepareLandingPosition && !this.doFollowPlayer && !this.startedLanding && !this.leaveLevel && this.readyToLand && !this.landed)
            {
                this.target = this.MysteryShipEmergencyPosition;
            }
        }
        this.emergencyCounter += Time.deltaTime;
        // Motion is chosen here: with doFollowPlayer set the ship does not move in this method;
        // readyToLand lerps 2.5 times faster than the default and also turns toward the target;
        // startedLanding steps straight at it.
        if (this.doFollowPlayer)
        {
        }
        else if (this.readyToLand)
        {
            if (!this.enginesOn)
            {
                // Because enginesOn is checked, this happens once. The damage zone is enabled for
                // the landing, unlike at lift-off.
                this._fireUpEngines(true);
            }
            // For example, speed 0.05 and a 0.02-second frame give 0.02 × 0.05 × 2.5 = 0.0025, so
            // the ship covers 0.25% of the remaining distance per frame and slows as it nears.
            this._transform.position = Vector3.Lerp(this._transform.position, this.target.position, Time.deltaTime * speed * 2.5f);
            this._transform.rotation = Quaternion.Lerp(this._transform.rotation, this.target.rotation, Time.deltaTime);
        }
        else if (this.startedLanding)
        {
            // A fixed step of 5 units per frame, not scaled by deltaTime, so the approach rate
            // depends on frame rate.
            this._transform.position = Vector3.MoveTowards(this._transform.position, this.target.position, 5f);
        }
        else
        {
            // Default drift: 0.02 × 0.05 = 0.001, so the ship covers 0.1% of the remaining
            // distance per frame.
            this._transform.position = Vector3.Lerp(this._transform.position, this.target.position, Time.deltaTime * speed);
        }
        // startedLanding is only set when the prepare position exists, so reading its position
        // here has a target.
        if (this.startedLanding && IsCloseEnough(this._transform.position, this.MysteryShipEmergencyPrepareLandingPosition.position))
        {
            this.readyToLand = true;
            this.startedLanding = false;
        }
        if (this.readyToLand && !this.landed)
        {
            // Restarts the looping jet sound if it has stopped during the approach.
            if (this.JetEngineSound != null && !this.jetAudio.isPlaying)
            {
                this.jetAudio.Play();
            }
            if (IsCloseEnough(this._transform.position, this.MysteryShipEmergencyPosition.position) && !this.landed)
            {
                // The landing completes here; _coolYourJets sets landed, so this block does not
                // repeat.
                this._coolYourJets();
            }
        }
        this.watchCounter += Time.deltaTime;
    }

    public virtual void _fireUpEngines(bool enableTriggerDamage)
    {
        // Lift-off passes false and the emergency landing passes true.
        this.engineTriggerDamageZone.enabled = enableTriggerDamage;
        this.StartCoroutine(this._rampJetEngineSounds());
        if (this.EngineParticleSystems != null)
        {
            int i = 0;
            ParticleSystem[] engineParticleSystems = this.EngineParticleSystems;
            for (int j = engineParticleSystems.Length; i < j; i++)
            {
                ParticleSystem.EmissionModule emission = engineParticleSystems[i].emission;
                emission.enabled = true;
                engineParticleSystems[i].Play();
            }
        }
        if (this.engineSmoke)
        {
            this.engineSmoke.Play();
        }
        if (this.engineLights.Count > 0)
        {
            foreach (Light light in this.engineLights)
            {
                light.enabled = true;
                light.intensity = 1f;
            }
        }
        // Marks the engines as running, so the readyToLand branch in Update does not call this
        // again.
        this.enginesOn = true;
    }

    public virtual void _coolYourJets()
    {
        // landed is set first, so the last block of Update stops calling this from the next frame
        // on.
        this.landed = true;
        if (this.engineShutdownAudio != null && !this.engineShutdownAudio.isPlaying)
        {
            this.engineShutdownAudio.Play();
        }
        if (this.EngineParticleSystems != null)
        {
            int i = 0;
            ParticleSystem[] engineParticleSystems = this.EngineParticleSystems;
            for (int j = engineParticleSystems.Length; i < j; i++)
            {
                // Only systems still playing are stopped and have their emission disabled.
                if (engineParticleSystems[i].isPlaying)
                {
                    engineParticleSystems[i].Stop();
                    ParticleSystem.EmissionModule emission = engineParticleSystems[i].emission;
                    emission.enabled = false;
                }
            }
            // engineLights is filled only from this array in Awake, so it is empty whenever the
            // array is null.
            if (this.engineLights.Count > 0)
            {
                this.StartCoroutine(this._fadeEngineLights());
            }
        }
        if (this.engineSmoke)
        {
            this.engineSmoke.Stop();
        }
        this.StartCoroutine(this._rampDownJetEngineSounds());
        this.engineTriggerDamageZone.enabled = false;
    }

    /// <summary>
    /// Every light fades from the first light's starting range and intensity to zero over 2.5
    /// seconds, and Mathf.Lerp clamps its fraction so the values reach zero. The caller checks that
    /// at least one light exists.
    /// </summary>
    public virtual IEnumerator _fadeEngineLights()
    {
        float duration = 2.5f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        float startRange = this.engineLights[0].range;
        float startIntensity = this.engineLights[0].intensity;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            foreach (Light light in this.engineLights)
            {
                light.range = Mathf.Lerp(startRange, 0f, amount);
                light.intensity = Mathf.Lerp(startIntensity, 0f, amount);
            }
            yield return null;
        }
    }

    public virtual IEnumerator _rampJetEngineSounds()
    {
        if (this.JetEngineSound != null)
        {
            this.jetAudio.Play();
        }
        float duration = 1.5f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // On the first loop pass the volume is set to 0 in the same frame that Play starts,
            // then it rises linearly to 1 over 1.5 seconds.
            this.jetAudio.volume = Mathf.Clamp(amount, 0f, 1f);
            yield return null;
        }
    }

    public virtual IEnumerator _rampDownJetEngineSounds()
    {
        float duration = 1f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Subtracts the elapsed fraction each frame rather than lerping, so each drop is
            // larger than the one before; at fractions 0.1 and then 0.2, the volume falls by 0.1
            // and then by 0.2.
            this.jetAudio.volume -= Mathf.Clamp(amount, 0f, 1f);
            Debug.Log(this.jetAudio.volume);
            yield return null;
        }
        if (this.JetEngineSound != null)
        {
            this.jetAudio.Stop();
        }
    }

    /// <summary>
    /// Each axis matches if both values are equal when rounded to one decimal, or else when rounded
    /// to a whole number. So 3.2 and 3.4 count as close (both round to 3), but 3.4 and 3.6 do not
    /// (3 against 4). Math.Round with no mode rounds midpoints to even.
    /// </summary>
    public virtual bool IsCloseEnough(Vector3 v1, Vector3 v2)
    {
        bool a = Math.Round((double)v1.x, 1) == Math.Round((double)v2.x, 1);
        bool b = Math.Round((double)v1.y, 1) == Math.Round((double)v2.y, 1);
        bool c = Math.Round((double)v1.z, 1) == Math.Round((double)v2.z, 1);
        if (!a)
        {
            a = (Math.Round((double)v1.x) == Math.Round((double)v2.x));
        }
        if (!b)
        {
            b = (Math.Round((double)v1.y) == Math.Round((double)v2.y));
        }
        if (!c)
        {
            c = (Math.Round((double)v1.z) == Math.Round((double)v2.z));
        }
        return a && b && c;
    }
}
