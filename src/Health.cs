/*
 * Tracks how much health a creature, plant or object has, saves it through GameDataManager under a
 * key built from its GameDataSerializable GUID, and turns typed damage into health loss, sounds,
 * particles, shaking and a one-time death sequence. Awake caches player-side components and
 * managers and adds two audio sources. Start must run after Awake: it reads the saved Amount and
 * decides whether the object begins dead. Damage reaches Decrease from collisions, trigger damage
 * zones ticked in Update, the Stun coroutine and the KillOnPDK poll. Whether the object counts as
 * an enemy, boss, droid or slug is decided from substrings of its name.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

/* 
 * handles core game logic that any living thing can have (dying, being injured, etc)
 */
[System.Serializable]
public class Health : MonoBehaviour {
	/// <summary>
	/// Decrease and Increase clamp this to 0..100, and Start replaces it with the saved value,
	/// using this number only as the default. IsDead treats anything at or below 0.0001 as dead.
	/// </summary>
	[Tooltip("The total amount of health")]
	public float Amount = 100;


	/// <summary>
	/// PlayInjuredSound picks one clip at random per hit and plays at most one every 0.1 s.
	/// </summary>
	[Tooltip("Sounds when this thing takes damage. Should be generic to work with all damage types.")]
	public AudioClip[] InjuredSounds;
	
	/// <summary>
	/// Checked first during death handling, so when this is true InventoryExamineObjectOnDeath has
	/// no effect.
	/// </summary>
	[Space(5)]
	[Tooltip("Drops the player's current examine object on death. Prioritized over InventoryExamineObjectOnDeath")]
	public bool DropExamineObjectOnDeath;
	[Tooltip("Inventory the player's current examine object on death")]
	public bool InventoryExamineObjectOnDeath;
	[Tooltip("If a FollowTransform component exists, it will automatically stop following (for AlienSlugHanging or limb behavior)")]
	public bool UnfollowTransformOnDeath = true;
	
	/// <summary>
	/// Update polls this about once a second. It only acts when KillOnPDKHealthDamageType is not
	/// None.
	/// </summary>
	[Tooltip("A pdk to use to trigger instant, or neat instant, death")]
	[Space(5)]
 	public string KillOnPDK;
 	[Tooltip("A health damage type to use when killing by PDK")]
 	public HealthDamageType KillOnPDKHealthDamageType = HealthDamageType.None;
 	/// <summary>
 	/// Written to player data only when no value is already stored under this key.
 	/// </summary>
 	[Tooltip("Set a PDK once when a death happens")]
	public string OnDeathPDK;
	/// <summary>
	/// UpdateDeadMesh applies this on death, and in Start when the object is loaded already dead.
	/// </summary>
	[Tooltip("Replace the original mesh with a death mesh.  If not set, no replacement takes place.")]
	public Mesh DeadMesh;
	[Tooltip("An optional sound to trigger when death happens")]
	public AudioClip[] DeathSounds;
	[Tooltip("Play a vocal audio phrase when the critter dies")]
	public PlayerVocalAudioType OnDeathPlayerVocalAudio;
	[Tooltip("An optional custom death particle system to use on death, outside of the HealthDamageParticleManager")]
	public ParticleSystem OnDeathParticles;
	
	[Tooltip("An optional permanent death particle system to play on death on a loop. This is outside of the HealthDamageParticleManager")]
	public ParticleSystem OnDeathParticlesPermanent;
	
	/// <summary>
	/// Headbob shaking on death also needs the headbob to not already be shaking.
	/// </summary>
	[Tooltip("Duration to shake the player when this health dies, both intensity and duration have to be greater than zero")]
	public float OnDeathShakePlayerDuration = 0;
	[Tooltip ("THe default intensity to shake the player on death, both intensity and duration have to be greater than zero")]
	public float OnDeathShakePlayerIntensity = 0.8f;
	/// <summary>
	/// On the first Decrease that finds no data under this key, the key is set to true. Later hits
	/// leave it unchanged.
	/// </summary>
	public string OnDamagePDK;
	
	// keep track of the different types of dmg particle systems
	[Tooltip("Particle systems (could be nested) to use for electrocution")]
	[Space(5)]
	public ParticleSystem ElectrocuteParticleSystem;
	[Tooltip("Particles to play when blunt damage occurs")]
	public ParticleSystem CollisionParticleSystem;
	[Tooltip("Particles to play for fire")]
	public ParticleSystem FireParticleSystem;
	[Tooltip("Particles to play for cold")]
	public ParticleSystem ColdParticleSystem;
	[Tooltip("Particles to play for Ions")]
	public ParticleSystem IonParticleSystem;
	[Tooltip("Particles to play for sonic grenade and audible damage")]
	public ParticleSystem StunParticleSystem;
	[Tooltip("Particles for the min powersledge hit")]
	public ParticleSystem MinPowersledgeParticleSystem;
	[Tooltip("Particles for the med powersledge hit")]
	public ParticleSystem MedPowersledgeParticleSystem;
	[Tooltip("Particles for the max powersledge hit")]
	public ParticleSystem MaxPowersledgeParticleSystem;
	[Tooltip("Particles for the drill hit")]
	public ParticleSystem DrillParticleSystem;
	
	
	/// <summary>
	/// Every Decrease that gets past the invincibility check calls HandleDamage on each listener
	/// before Amount changes. This also happens on an object that is already dead.
	/// </summary>
	List<HealthListener> healthListeners = new List<HealthListener>();

	/// <summary>
	/// Both sources are created in Awake on this GameObject. Priority can be changed later through
	/// UpdateAudioPriorities.
	/// </summary>
	AudioSource healthAudio;
	AudioSource playerSoundEffects;
	PlayerAttributes playerAttributes;
	PlayerInventory playerInventory;
	PlayerManager playerManager;
	PlayerAudio playerAudio;
	PlayerAttributesFeedback playerAttributesFeedback;
	Transform playerCameraTransform;

  	Transform _transform;
  	
	bool inDamageZone;
	/// <summary>
	/// Receives a "HandleDeath" SendMessage once, in the guarded death block of Decrease.
	/// </summary>
	Component deathComponent;
	Component collisionComponent;

	GameDataManager gameDataManager;
	GameDataSerializable gameDataSerializable;
	PlayerVocalAudio playerVocalAudio;
	PlayerHelmet playerHelmet;
	PlayerHistory playerHistory;
	
	Rigidbody _rigidbody;
	
	Collider playerCollider;
	
	[Space(5)]
	[Tooltip("How much shake intensity should happen on damage")]
	public float ShakeIntensity = 0.025f;
	[Tooltip("How long should the shake happen for")]
	public float ShakeDuration = 0.1f;
	
	CullingManager cullingManager;
	FollowTransform followTransform;
	Headbob headbob;
	
	SkinnedMeshRenderer meshedRenderer;
	MeshFilter meshedFilter;
	
	 bool hasKeyOption;
	
	Transform player;
	NavMeshAgent navAgent;
	/// <summary>
	/// NameToLayer returns a layer index, not a bit mask, and returns -1 when the name is not
	/// defined.
	/// </summary>
	int navMeshLayerMask;
	int terrainLayerMaask;
	int concreteLayerMask;
	/// <summary>
	/// Stays -1 until Decrease handles a death. An object loaded already dead keeps -1 because its
	/// death block never runs.
	/// </summary>
	float deathTime = -1;

	EnemyCritterOnNavMesh critter;
	
	bool didStart;
	/// <summary>
	/// OnCollisionEnter ignores collisions that come within 0.3 s of the last handled one. Because
	/// the start value is -1, the first collision always passes.
	/// </summary>
	float lastCollisionTime = -1;

	HealthDamageType damageZoneType;

	bool inTriggerDamageZone;

	bool didAwake;
	/// <summary>
	/// Start sets its health reference and registers it with every TriggerDamageZone that exists at
	/// that moment.
	/// </summary>
	HealthDamageZoneListener healthDamageZoneListener = new HealthDamageZoneListener();

	HealthDamageParticleManager healthDamageParticleManager;
	
	bool isDroid;
	bool isAlienSlug;
	bool isSandBeetle;
	
	/// <summary>
	/// Set to "health_" plus the GUID. Both the saved Amount and every later save use this key.
	/// </summary>
	string healthKey;

	bool startedDead;
	
	[Tooltip("The HealthValues asset to determine how much damage should take place per HealthDamageType. If not provided, default_health_values will be used at runtime")]
	[Space(5)]
	public HealthValues HealthValue;

	/// <summary>
	/// The -1 start makes the first Update inside a zone deal damage at once.
	/// </summary>
	float triggerDamageZoneCounter = -1;
	/// <summary>
	/// The counter and its limit time the KillOnPDK poll. The limit is re-rolled between 0.9 and
	/// 1.1 s after each poll, so the first poll comes just after 1 s.
	/// </summary>
	float counter;

	float counterMax = 1;

	bool isPlant;
	/// <summary>
	/// Guards the death sequence so it runs once. Start sets it to startedDead, so objects loaded
	/// dead never log kills or grant resolve again.
	/// </summary>
	bool handledDeath;
	
	HealthDamageType lastDamageType;
	/// <summary>
	/// Time.time of the last Decrease. GetLastHealthDamageType uses it to let the stored type
	/// expire.
	/// </summary>
	float lastDamageTypeTime;
	
	public bool AllowDamageFromPlayer;
	/// <summary>
	/// Read only in the last branch of OnCollisionEnter.
	/// </summary>
	public bool AllowDamageFromDroid = true;
	
	bool isShaking;

	bool stunned;
	
	/// <summary>
	/// The -1 values let the first injured and death sounds play at once. lastDeathSoundMax becomes
	/// the length of the last death clip plus 0.2 s.
	/// </summary>
	float lastInjuredSoundTime = -1;
	float lastDeathSound = -1;
	float lastDeathSoundMax = 1.5f;
	
	/// <summary>
	/// While true, Decrease returns at once: no listeners are called, no shake, no sound and no
	/// save. Increase is unaffected.
	/// </summary>
	bool isInvincible;
	
	float lastCollision;
	
	bool wasReleased;

	/// <summary>
	/// Adding a listener that is already in the list does nothing.
	/// </summary>
	public virtual void AddHealthListener(HealthListener hl) {
		if (!healthListeners.Contains(hl))
			healthListeners.Add(hl);
	}

	/// <summary>
	/// Leaving a zone does not reset triggerDamageZoneCounter. If the player left at 0.6 and
	/// re-enters, the next zone damage comes after 0.4 s more inside the zone.
	/// </summary>
	public virtual void SetInTriggerDamageZone(bool b, HealthDamageType dt) {
		inTriggerDamageZone = b;
		damageZoneType = dt;
	}

	/// <summary>
	/// Fills the cached references used by Decrease and the death handling. When no object is
	/// tagged Player, every player-side field stays null.
	/// </summary>
	public virtual void Awake () {
		_transform = transform;
		  _rigidbody = (Rigidbody) _transform.GetComponent(typeof(Rigidbody));
		  
		GameObject p = GameObject.FindGameObjectWithTag("Player");
		
		if (p) {
			player = p.transform;   
	   		// Requires the player to have a child at the path Neck/PlayerCamera. Transform.Find
	   		// returns null when the path is missing.
	   		playerCameraTransform = (Transform) player.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
	   		playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
	   		
	   		playerAudio = playerManager.GetPlayerAudio();
	   		
	   		playerAttributes = playerManager.GetPlayerAttributes();
	   		playerInventory = playerManager.GetPlayerInventory();
	   		playerVocalAudio = playerManager.GetPlayerVocalAudio();
	   		playerHelmet = playerManager.GetPlayerHelmet();
	   		playerHistory = playerManager.GetPlayerHistory();
	   		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
	   		playerCollider = (Collider) player.GetComponent(typeof(Collider));
	   		headbob = playerManager.GetHeadbob();
		}
		
		// Contains is an ordinal, case-sensitive match, so only a lowercase "droid" in the name
		// sets isDroid.
		if (_transform.name.Contains("AlienSlug"))
			isAlienSlug = true;

		if (_transform.name.Contains("SandBeetle")) {
			isSandBeetle = true;
		}

		if (_transform.name.Contains("droid"))
			isDroid = true;
		
		// Requires an object tagged PlayerDataManager that carries a HealthDamageParticleManager,
		// which Decrease uses for every hit.
		Transform pdm = (Transform) GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(Transform));
		healthDamageParticleManager = (HealthDamageParticleManager) pdm.GetComponent(typeof(HealthDamageParticleManager));
		
		cullingManager = (CullingManager) GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
		critter = (EnemyCritterOnNavMesh) _transform.GetComponent(typeof(EnemyCritterOnNavMesh));
		followTransform = (FollowTransform) _transform.GetComponent(typeof(FollowTransform));
		
		navMeshLayerMask = LayerMask.NameToLayer("NavMesh");
		terrainLayerMaask = LayerMask.NameToLayer("TerrainLayer");
		concreteLayerMask = LayerMask.NameToLayer("Concrete");
			
		gameDataManager = GameDataManager.GetInstance();
		
		AudioManager am = AudioManager.GetInstance();
		// Fully 3D source for injured and death sounds. PlayDeathSound later lowers its
		// spatialBlend to 0.95.
		healthAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_health");
		healthAudio.priority = 5;
		healthAudio.volume = 1;
		healthAudio.spatialBlend = 1;
		
		// Quieter, lower-pitched 3D source. Apart from its priority, nothing else here plays
		// through or changes it.
		playerSoundEffects = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_player_fx");
		playerSoundEffects.priority = 5;
		playerSoundEffects.volume = 0.5f;
		playerSoundEffects.spatialBlend = 1;
		playerSoundEffects.pitch = 0.7f;
	
		meshedRenderer = (SkinnedMeshRenderer) _transform.GetComponentInChildren(typeof(SkinnedMeshRenderer));
		meshedFilter = (MeshFilter) _transform.GetComponentInChildren(typeof(MeshFilter));
		navAgent = (NavMeshAgent) _transform.GetComponent(typeof(NavMeshAgent));
		
		// Set before the collider check below, so a throw there still leaves didAwake true and the
		// sceneLoaded handler subscribed.
		didAwake = true;
		
		SceneManager.sceneLoaded += OnSceneLoaded;
		
		// Resources.Load returns null when there is no asset at that path.
		if (!HealthValue) {
			Debug.Log ("Health: loading a default HealthValue setting...");
			HealthValue = Resources.Load ("HealthValues/default_health_values") as HealthValues;
		}
		
		//has to have at least 1 non trigger, otherwise NPCs will fly through the mesh
		int cnt = 0;
		// Counts only colliders on the root object itself. Colliders on children do not meet the
		// requirement.
		foreach (Collider c in _transform.GetComponents(typeof(Collider)))
			if (!c.isTrigger)
				cnt++;
		
		if (cnt < 1)
			throw new UnityException("Health is missing a Collider on the root transform");
	}

	public virtual bool IsAlienSlug() {
		return isAlienSlug;
	}

	public virtual bool IsSandBeetle() {
		return isSandBeetle;
	}

	/// <summary>
	/// True when an EnemyCritterOnNavMesh is on the root, or the name marks it as an alien slug or
	/// a droid. Sand beetles only count through the critter component.
	/// </summary>
	public virtual bool IsEnemy() {
		return critter || IsAlienSlug() || isDroid;
	}

	public virtual void SetHasKeyOption(bool k) {
		hasKeyOption = k;
	}

	public virtual bool HasKeyOption() {
		return hasKeyOption;
	}

	public virtual bool DidAwake() {
		return didAwake;
	}

	public virtual Transform GetTransform() {
		return _transform;
	}

	public virtual void OnDestroy() {
		// Removes the handler added in Awake so it is not called for a destroyed object.
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
		// On Introduction the handler stays subscribed but keeps the earlier gameDataManager
		// reference.
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
			SceneManager.sceneLoaded -= OnSceneLoaded;
			
		
		//prevent garbage collection issue
		//if we null out gamedatamanager here, health will always be at 100 because 
		//it needs a chance to set the last healthamount first when the scene changes (if not null)
		if (loadedScene.name != "Death" && 
			loadedScene.name != "ExitGame" && 
			loadedScene.name != "Introduction") {
			gameDataManager = GameDataManager.GetInstance();
		}
	}

	public virtual GameDataManager GetGameDataManager() {
		return gameDataManager;
	}

	/// <summary>
	/// For each assigned per-type particle system, stops it, turns off emission and deactivates its
	/// GameObject. Unassigned entries are skipped.
	/// </summary>
	void InitializeParticleSystems() {
		foreach (ParticleSystem ps in new ParticleSystem[]{ElectrocuteParticleSystem, CollisionParticleSystem, FireParticleSystem, ColdParticleSystem, 
									  IonParticleSystem, StunParticleSystem, MinPowersledgeParticleSystem, MedPowersledgeParticleSystem, MaxPowersledgeParticleSystem, DrillParticleSystem} ) {
			if (ps) {
				ps.Stop();
				ps.enableEmission = false;
				ps.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Order matters: the GUID key must exist before GetData, and IsDead is read only after the
	/// saved Amount is loaded.
	/// </summary>
	public virtual void Start () {
		healthDamageZoneListener.health = this;
		// Zones created after this Start never receive this object's listener.
		var tdz = FindObjectsOfType(typeof(TriggerDamageZone)) as TriggerDamageZone[];
		if (tdz != null && tdz.Length > 0)
			foreach (TriggerDamageZone z in tdz)
				z.AddDamageZoneListener(healthDamageZoneListener);

		InitializeParticleSystems();
		
		UpdateCustomGUIDs();
		// Passing Amount as the default keeps the inspector value when nothing has been saved yet.
		Amount = gameDataManager.GetData(healthKey, Amount);
		startedDead = IsDead();
		handledDeath = startedDead;
		if (IsDead()) { 
			UpdateDeadMesh();
			
			if (followTransform && UnfollowTransformOnDeath)
			 	followTransform.DoFollow = false;
			 
			if (OnDeathParticlesPermanent)
				OnDeathParticlesPermanent.Play();
				
		} else {
			if (OnDeathParticlesPermanent)
				OnDeathParticlesPermanent.Stop();
		}
		
		didStart = true;
	}
	
	/// <summary>
	/// Yields once per frame while OnDeathParticles or any of its child systems is alive. With no
	/// OnDeathParticles it finishes at once.
	/// </summary>
	public virtual IEnumerator WaitToHandleDeath () {
		//wait for any death particles to end before destroying the GO
		if (OnDeathParticles) {
			while (OnDeathParticles.IsAlive(true)) { //EnemyCritterLib handles the DestroyGameObject call, do not double call
				yield return null;
			}
		}
	}

	public virtual bool DidStart() {
		return didStart;
	}

    public virtual void Update () {
		if (inTriggerDamageZone) {
			// Zone damage repeats whenever the counter passes 1. With a 0.02 s frame time, the
			// counter resets to 0 and exceeds 1 after 51 frames, about 1.02 s between hits.
			if (triggerDamageZoneCounter > 1 || triggerDamageZoneCounter < 0) {
				triggerDamageZoneCounter = 0;
				Decrease(damageZoneType);	
			}
			
			triggerDamageZoneCounter += Time.deltaTime;
		}
		
		
		//check if we kill this instantly by player data
		//this is also seenable by all the stukas, but could get a bit wonky if their GetDataKey was like player_death_x, so check for contains
		if (counter > counterMax) {
			counterMax = UnityEngine.Random.Range(0.9f, 1.1f);
			counter = 0;
			
			// Each poll applies one hit of the chosen type, so an instant kill depends on that
			// type's HealthValue amount. Weaker types repeat on each poll until the object is
			// dead.
			if (!string.IsNullOrEmpty(KillOnPDK) && 
				KillOnPDKHealthDamageType != HealthDamageType.None && 
				!IsDead() && gameDataManager.HasPlayerDataValue(KillOnPDK)) {
					//we do not want to save the player force kill, since it would then not happen on reload so skip SetPlayerData()
					Decrease(KillOnPDKHealthDamageType);
			}
		}
		
		counter += Time.deltaTime;
	}
	
	public virtual bool DidStartDead() {
		return startedDead;
	}

	/// <summary>
	/// Needs a GameDataSerializable on the same transform, because GetGameDataSerializable only
	/// looks there.
	/// </summary>
	void UpdateCustomGUIDs () {
		healthKey = "health_" + GetGameDataSerializable().GUID;
	}

	public virtual void SetInDamageZone(bool inZone) {
		inDamageZone = inZone;	
	}

	public virtual bool GetInDamageZone() {
		return inDamageZone;	
	}

	public virtual void SetIsPlant() {
		isPlant = true;	
	}

	public virtual IEnumerator Activate() {
		yield return null;
	}

	public virtual bool IsDead() {
		// Written as a negated greater-than, so a NaN Amount counts as dead. For example, 0.00005
		// is dead and 0.0002 is alive.
		return !(Amount > 0.0001f);
	}

	public virtual void HandleDeathEvent(Component c) {
		deathComponent = c;	
	}

	public virtual void HandleCollisionEvent(Component c) {
		collisionComponent = c;	
	}

	public virtual GameDataSerializable GetGameDataSerializable() {
		// Looks the component up on first use and reuses the cached reference after that.
		if (!gameDataSerializable)
			gameDataSerializable = (GameDataSerializable) _transform.GetComponent(typeof(GameDataSerializable));
		
		return gameDataSerializable;
	}

	public virtual string GetConsoleDescription() {
		// Checks are made in order, so a name containing both Critter and Plant reports "critter".
		return _transform.name.Contains("Critter") ? "critter" : _transform.name.Contains("Plant") ? "plant" : _transform.name.Contains("Bot") ? "bot" : "unknown";	
	}

	public virtual float GetHealthTotal() {
		return Amount; 	
	}

	public virtual HealthDamageType GetLastHealthDamageType() {
		//to prevent lingering types
		if (Time.time - lastDamageTypeTime >= 0.5f)
			return HealthDamageType.None;
		else	
			return lastDamageType;
	}
	
	public virtual float GetLastDamageTime() {
		return lastDamageTypeTime;	
	}

	public virtual bool IsShaking () {
		return isShaking;
	}

	/// <summary>
	/// Jitters the local rotation by adding random offsets to x, y and z, then restores the
	/// starting rotation. Any rotation set by other code during the shake is overwritten at the
	/// end.
	/// </summary>
	public virtual IEnumerator Shake() {
		isShaking = true;
		float intensity = ShakeIntensity;
		
	    float currentDuration = 0;
	    
	    Quaternion originRotation = _transform.localRotation;
             	
		// The <= test means at least one frame of jitter runs even when ShakeDuration is tiny.
		while (currentDuration <= ShakeDuration) {
	          	_transform.localRotation = new Quaternion(
	          		originRotation.x + UnityEngine.Random.Range(-intensity,intensity),
	          		originRotation.y + UnityEngine.Random.Range(-intensity,intensity),
	          		originRotation.z + UnityEngine.Random.Range(-intensity,intensity),
	          		originRotation.w);
	     		
	          	currentDuration += Time.deltaTime;
	          	
             	yield return null;
            }
        
        //set back to the original
        _transform.localRotation = originRotation;
	
		isShaking = false;
	}

	public virtual bool IsStunned() {
		return stunned;
	}

	/// <summary>
	/// Deals one Stun hit per second. The local counter hides the field of the same name and steps
	/// by 1, so a duration of 2.5 gives hits at 0, 1 and 2, three in total. A duration of 0 or less
	/// deals no damage.
	/// </summary>
	public virtual IEnumerator Stun(float duration) {
		stunned = true;
		
		for (float counter = 0; counter < duration; counter++) {
			//HealthDamageType.None has blip sound, so use that instead
			Decrease(HealthDamageType.Stun);
			yield return new WaitForSeconds(1);
		}
			
		stunned = false;
	}

	public virtual void Decrease(HealthDamageType healthDamageType) {
		 // Vector3.zero stands for "no hit point", so particles follow the transform. A real hit
		 // exactly at the world origin is treated the same way.
		 Decrease(healthDamageType, Vector3.zero);	
	}

	/// <summary>
	/// Notifies listeners, shakes, chooses a damage amount, saves the clamped Amount, plays the
	/// injured sound and particles, and then either runs the one-time death block or records combat
	/// for a live enemy.
	/// </summary>
	public virtual void Decrease(HealthDamageType healthDamageType, Vector3 worldPos) {
		if (isInvincible)
			return;
		
		if (!string.IsNullOrEmpty(OnDamagePDK) && !gameDataManager.HasData(OnDamagePDK, false))
			gameDataManager.SetData(OnDamagePDK, true);
			
		foreach (HealthListener hl in healthListeners)
			hl.HandleDamage(this);
		
		if (!isShaking && ShakeIntensity > 0 && ShakeDuration > 0)
			StartCoroutine(Shake());
		
		// Used for None, Death and any type without a case below: a random 1 to 2 points.
		float healthDamageAmount = UnityEngine.Random.Range(1.0f, 2.0f);
		    
		switch (healthDamageType) {
			case HealthDamageType.Electrocute:
				healthDamageAmount = HealthValue.ElectrocuteDamage;
				break;
			case HealthDamageType.Collision:
				healthDamageAmount = HealthValue.CollisionDamage;
				break;
			case HealthDamageType.Fire:
				healthDamageAmount = HealthValue.FireDamage;
				break;
			case HealthDamageType.Cold:
				healthDamageAmount = HealthValue.ColdDamage;
				break;
			case HealthDamageType.Ion:
				healthDamageAmount = HealthValue.IonDamage;
				break;
			case HealthDamageType.Stun:
				healthDamageAmount = HealthValue.StunDamage;
				break;
			case HealthDamageType.MinPowersledge:
				healthDamageAmount = HealthValue.MinPowersledgeDamage;
				break;
			case HealthDamageType.MedPowersledge:
				healthDamageAmount = HealthValue.MedPowersledgeDamage;
				break;
			case HealthDamageType.MaxPowersledge:
				healthDamageAmount = HealthValue.MaxPowersledgeDamage;
				break;
			case HealthDamageType.Drill:
				healthDamageAmount = HealthValue.DrillDamage;
				break;
			case HealthDamageType.Explosion:
				healthDamageAmount = HealthValue.ExplosionDamage;
				break;
			case HealthDamageType.Hack:
				healthDamageAmount = HealthValue.HackingDamage;
				break;
			default:
				break;
		}

		lastDamageType = healthDamageType;
		lastDamageTypeTime = Time.time;

		// this can happen on scene load
		if (string.IsNullOrEmpty(healthKey))
			UpdateCustomGUIDs();

		// Amount 5 with 12 damage gives 0. A negative HealthValue entry would heal, up to 100.
		Amount = Mathf.Clamp (Amount - healthDamageAmount, 0, 100);
		gameDataManager.SetData(healthKey, Amount); //ok to set whenever we change this
		PlayInjuredSound();
		
		//set any particles that might need to be played
		//vector3 variation for changing location of the particle system - only happens in a few circumstances 
		//so far limb shooting, since explicitly setting the particles to detached (no parent) would make them 
		//seem to play in the middle of nowhere
		Vector3 worldPosHit = _transform.position;
		
		// Tracks whether a hit point was supplied, which decides whether the particle calls below
		// receive the transform or the point.
		bool isVec3Zero = false;
		if (worldPos == Vector3.zero)
			isVec3Zero = true;
		else
			worldPosHit = worldPos;
		
		HealthDamageSize damageSize = GetHealthDamageSize();
		
		// Only enemies that are not droids count as organic. Everything else gets the non-organic
		// particles.
		if (IsOrganic()) { //determine whether the body is organic or not
			if (isVec3Zero)	
				StartCoroutine(healthDamageParticleManager.PlayOrganicDamageParticles(healthDamageType, damageSize, _transform));
			else	
				StartCoroutine(healthDamageParticleManager.PlayOrganicDamageParticles(healthDamageType, damageSize, worldPosHit));
		} else {
			if (isVec3Zero)
				StartCoroutine(healthDamageParticleManager.PlayNonOrganicDamageParticles(healthDamageType, damageSize, _transform));
			else
				StartCoroutine(healthDamageParticleManager.PlayNonOrganicDamageParticles(healthDamageType, damageSize, worldPosHit));
		}
		
		// Later hits on a dead object still notify listeners, play the injured sound and spawn
		// damage particles, but skip everything inside this block.
		if (IsDead()) {
			if (!handledDeath) {
				
				// Plants are logged first. Otherwise a name containing SecurityBot is logged as a
				// bot kill, and anything else as a critter kill.
				if (isPlant) 
					playerHistory.LogPlayerEvent(PlayerEvent.KillPlant);
				else if (_transform.name.Contains("SecurityBot"))
					playerHistory.LogPlayerEvent(PlayerEvent.KillSecurityBot);
				else
					playerHistory.LogPlayerEvent(PlayerEvent.KillCritter);
				
				//this used to be called in DecideToDie in EnemyCritterOnNavMesh, and we dont want to double fire in the logic
				gameDataManager.SetDead(_transform.gameObject);
							  
				if (deathComponent)	
					deathComponent.SendMessage("HandleDeath");
					
				if (!string.IsNullOrEmpty(OnDeathPDK) && !gameDataManager.HasPlayerDataValue (OnDeathPDK))
					gameDataManager.SetPlayerData(OnDeathPDK, true);
							  
				UpdateDeadMesh();
				PlayDeathSound(1f);
				
				//drop the last item the player was examing - we need to wait a bit because the slug takes a little
				//time to explode and we do not want it to fly in the way - also, in alien limb hanging, we need
				//to wait a bit for the body to be freed up.
				if (DropExamineObjectOnDeath)
					StartCoroutine(WaitDropExamineObject());
				else if (InventoryExamineObjectOnDeath)
					StartCoroutine(WaitInventoryExamineObject());
				
				playerVocalAudio.PlayVocalAudioType(OnDeathPlayerVocalAudio);
				
				if (followTransform && UnfollowTransformOnDeath)
				 	followTransform.DoFollow = false;
				
				// Increments the saved enemy death count and raises resolve by 20 for bosses and
				// by 8 for other enemies.
				if (IsEnemy()) {
					int deathCount = gameDataManager.GetPlayerData("health_death_count", 0);
					deathCount += 1;
					gameDataManager.SetPlayerData("health_death_count", deathCount);
			
					if (IsBossEnemy())
						playerAttributes.UpdateResolve(20);		
					else			
						playerAttributes.UpdateResolve(8);
				}
					
				//on death, play another particle system
				if (IsOrganic()) {
					if (isVec3Zero)	
						StartCoroutine(healthDamageParticleManager.PlayOrganicDamageParticles(HealthDamageType.Death, damageSize, _transform));
					else	
						StartCoroutine(healthDamageParticleManager.PlayOrganicDamageParticles(HealthDamageType.Death, damageSize, worldPosHit));
				} else {
					if (isVec3Zero)	
						StartCoroutine(healthDamageParticleManager.PlayNonOrganicDamageParticles(HealthDamageType.Death, damageSize, _transform));
					else	
						StartCoroutine(healthDamageParticleManager.PlayNonOrganicDamageParticles(HealthDamageType.Death, damageSize, worldPosHit));
				}
				
				//alien death particles
				if (OnDeathParticles)
					OnDeathParticles.Play();
				
				// Also started in Start for objects loaded dead, so this effect is the same after
				// a reload.
				if (OnDeathParticlesPermanent)
					OnDeathParticlesPermanent.Play();
					
				//shake the player on death (stuka pounce or alien limb hanging)
				if (OnDeathShakePlayerDuration > 0 && OnDeathShakePlayerIntensity > 0 && !headbob.IsShaking())
					StartCoroutine(headbob.Shake(OnDeathShakePlayerDuration, OnDeathShakePlayerIntensity));
					
				// Set last, after the whole death sequence has been started.
				deathTime = Time.time;
				handledDeath = true;
			}
			
		} else if (IsEnemy() 
			//the alien slugs and sand beetles need combat for their own custom behavior
			&& !IsAlienSlug()
			&& !IsSandBeetle()) {
			playerManager.SetLastCombatStartTime(GetGameDataSerializable().GUID);	
		}
	}

	public virtual bool IsOrganic() {
		return IsEnemy() && !isDroid;
	}

	/// <summary>
	/// Enemy droids give Small and slugs Medium; other enemies give Small. Non-enemies give Small
	/// when the name contains Rock and Medium otherwise.
	/// </summary>
	public virtual HealthDamageSize GetHealthDamageSize() {
		return IsEnemy() ? 
			isDroid ? HealthDamageSize.Small :
			IsAlienSlug() ? HealthDamageSize.Medium : HealthDamageSize.Small : _transform.name.Contains("Rock") ? HealthDamageSize.Small : HealthDamageSize.Medium;
	}

	/// <summary>
	/// Bosses are enemies whose name contains one of the three listed substrings. Their death adds
	/// 20 resolve instead of 8.
	/// </summary>
	public virtual bool IsBossEnemy() {
		return IsEnemy() && 
			(_transform.name.Contains("HornedBeetle") || 
			_transform.name.Contains("HoodBeetle4") ||
			_transform.name.Contains("MiningDroid"));
	}

	public virtual float GetDeathTime() {
		return deathTime;
	}

	IEnumerator WaitDropExamineObject () {
		// The delay only happens when the player is holding an examine object. The vocal audio
		// below plays either way.
		if (playerManager.HasExamineObject()) {
			//hardcoding the wait for forceful slug deaths
				yield return new WaitForSeconds(1.75f);
		
			playerManager.HandleDropExamineObject();
		}
		
		//if we drop the object, play the feedback for vocal audio
		playerVocalAudio.PlayVocalAudioType(OnDeathPlayerVocalAudio);
	}
	
	IEnumerator WaitInventoryExamineObject () {
		// The same flow as WaitDropExamineObject, but it waits 1 s and stores the object in the
		// inventory instead of dropping it.
		if (playerManager.HasExamineObject()) {
			//hardcoding the wait for forceful slug deaths
				yield return new WaitForSeconds(1f);
		
			playerManager.InventoryExamineObject();
			playerManager.ResetLastHeldExamineObject();
		}
		
		//if we inventory the object, play the feedback for vocal audio
		playerVocalAudio.PlayVocalAudioType(OnDeathPlayerVocalAudio);
	}

	void UpdateDeadMesh() {
		// A SkinnedMeshRenderer found in the children wins. The MeshFilter is used only when no
		// skinned renderer exists.
		if (meshedRenderer && DeadMesh) {
			if (meshedRenderer.sharedMesh != DeadMesh)
				meshedRenderer.sharedMesh = DeadMesh;
		} else if (meshedFilter && DeadMesh) {
			if (meshedFilter.sharedMesh != DeadMesh)
				meshedFilter.sharedMesh =DeadMesh;
		}
	}

	public virtual void PlayInjuredSound() {
		if (InjuredSounds != null && InjuredSounds.Length > 0) {
			// Throttled to at most one clip every 0.1 s. The pitch is re-rolled between 0.85 and 1
			// after each play.
			if (Time.time - lastInjuredSoundTime > 0.1f || lastInjuredSoundTime < 0) {
				healthAudio.PlayOneShot(InjuredSounds[UnityEngine.Random.Range(0,InjuredSounds.Length)]);
				healthAudio.pitch = UnityEngine.Random.Range(0.85f, 1f);
				lastInjuredSoundTime = Time.time;
			}
		}
	}

	public virtual void PlayDeathSound(float vol) {
		if (DeathSounds != null && DeathSounds.Length > 0) {
			// The next death sound waits for the last clip's length plus 0.2 s. A 1.3 s clip
			// blocks new death sounds for 1.5 s.
			if (Time.time - lastDeathSound > lastDeathSoundMax || lastDeathSound < 0) {
				AudioClip snd = DeathSounds[UnityEngine.Random.Range (0, DeathSounds.Length)];
				healthAudio.PlayOneShot(snd);
				lastDeathSoundMax = snd.length + 0.2f;
	    		// The pitch is drawn from 0.7 to 1 times vol. With vol 1 that range is 0.7 to 1.
	    		healthAudio.pitch = UnityEngine.Random.Range(vol * 0.7f, vol);
				healthAudio.spatialBlend = 0.95f;
				lastDeathSound = Time.time;
			}
		}
	}

	public virtual void Increase(float amount) {
		// Dead objects cannot be healed. A negative amount lowers health without running the death
		// block, since only Decrease handles death.
		if (!IsDead()) {
			Amount = Mathf.Clamp (Amount + amount, 0, 100);
			gameDataManager.SetData(healthKey, Amount); //ok to set whenever we change this
		}
	}

	public virtual void SetInvincible(bool v) {
		isInvincible = v;
	}

	public virtual void Released() {
		wasReleased = true;	
	}

	public virtual Transform GetRootTransform (Transform t) {
		// Walks up the parent chain. It stops at the top, or at the child directly under a parent
		// tagged PropsCuller.
		return t.parent && !t.parent.CompareTag("PropsCuller") ? GetRootTransform(t.parent) : t;
	}

	 // This is not guarenteed to be called, handle all events with a TriggerDamageZone for critter
	 // This is also called for the gun, which other classes deal with as well
	 public virtual void OnCollisionEnter (Collision col) {
        //non-violent way of killing enemies
        if (!IsDead() && col.collider != playerCollider && Time.time - lastCollisionTime > 0.3f) {
	        // Reached only while alive, for colliders other than the player's, and at least 0.3 s
	        // after the last handled collision. Names starting with EmergencyFlare or Ion deal Ion
	        // damage and names starting with FireBullet deal Drill damage. Names starting with
	        // PowerSledge deal Med damage when a contact point exists and Min damage when none
	        // does.
	        if (col.gameObject.name.StartsWith("EmergencyFlare") || col.gameObject.name.StartsWith("Ion")) {
	        	//we are in PowerSledge CollideHandling
	        	//or emergency flare colliding with enemy - still need to handle here for 'emergancy flare'
				if (col.contacts != null && col.contacts.Length > 0)
					Decrease(HealthDamageType.Ion, col.contacts[0].point);
				else
					Decrease(HealthDamageType.Ion);
			} else if (col != null && col.gameObject.name.StartsWith("FireBullet")) {
				//the drilling fire powersledge hit
				if (col.contacts != null && col.contacts.Length > 0)
					Decrease(HealthDamageType.Drill, col.contacts[0].point);
				else
					Decrease(HealthDamageType.Drill);
			} else if (col != null && col.gameObject.name.StartsWith("PowerSledge")) {
				//the power sledge
				if (col.contacts != null && col.contacts.Length > 0)
					Decrease(HealthDamageType.MedPowersledge, col.contacts[0].point);
				else
					Decrease(HealthDamageType.MinPowersledge);

			} else { //added check for ion/electric damage so mining droid can be damage/killed by securityBot

                if (AllowDamageFromPlayer && col.gameObject.name.StartsWith("FireBullet"))
                    Decrease(HealthDamageType.Collision);
                
                // Objects whose name starts with Droid deal Explosion damage only while
                // AllowDamageFromDroid is set.
                if (AllowDamageFromDroid && col.gameObject.name.StartsWith("Droid"))
                    Decrease(HealthDamageType.Explosion);
			}
			// Updated for every collision that passed the gate, even one that dealt no damage, so
			// any such collision starts a new 0.3 s window.
			lastCollisionTime = Time.time;
    	}
	}

	public virtual void UpdateAudioPriorities (int priority) {
		// Assigns a priority only when it differs from the current value.
		if (healthAudio.priority != priority)
			healthAudio.priority = priority;	
				
		if (playerSoundEffects.priority != priority)
			playerSoundEffects.priority = priority;
	}

	public virtual void OnDrawGizmos () {
    	// Unity looks for the Health.png icon in the project's Gizmos folder.
    	Gizmos.DrawIcon(transform.position, "Health.png", true);
    }
}
