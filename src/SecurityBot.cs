/*
 * Drives a hovering security robot that wanders inside an area collider, follows the player once
 * given a position, and shocks a player who is not fully equipped after two spoken warnings. Awake
 * caches components, gives the bot three audio sources and hands a MonitorPlayerEvent for this bot
 * to the area's trigger. Start links the player's subsystems and, if the bot is alive, StartUp
 * launches three endless coroutines: HandleAcceleration sets currentSpeed, HandlePositioning picks
 * targets and runs the scan, warn and fire sequence, and HandleHovering refreshes travelDir.
 * Update turns the body and torso and computes the upright torque that FixedUpdate applies along
 * with the thrust. PickedUp stops every coroutine, and Released restarts the bot through
 * Reactivate after five seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SecurityBot : MonoBehaviour
{

	#region Public Variables
	
	public LayerMask ScanLayerMask;
	public LayerMask ScanLineLayerMask;
	public AudioClip HoverSound;
	public AudioClip AnalyzeSound;
	public AudioClip ElectricZapSound;
	public Light ScanLight;
	public Color ScanAlertColor;
	public Color ScanDefaultColor;
	public float ScanDirectionDistance = 15;
	/// <summary>
	/// Its bounds set the wander targets in GetRandomTarget, and its MonitorPlayerTrigger receives
	/// the player event; when null, targets fall within 5 units of the bot.
	/// </summary>
	public Collider SecurityBotArea = null;
	public bool DoDebug = false;

	public float Speed = 5;

	public LayerMask RaycastLayer;
	/// <summary>
	/// Fire compares the target's tag with this to choose between the player shock and a plain
	/// Health decrease.
	/// </summary>
	public string PlayerTagIdentity = "Player";	
	
	/// <summary>
	/// Start reads this renderer for the tint and for the visibility switched on and off by Scan;
	/// the plane that Scan rotates is found separately by path.
	/// </summary>
	public Renderer ScanPlane = null;

	#endregion

	#region Private Variables

	private ParticleSystem sparks;

	private AudioSource hoverAudio;
	private AudioSource analyzeAudio;
	private AudioSource lightningAudio;
	private LightningBolt lightningBolt;
	private PowerConsumer powerConsumer;
	private InteractiveRobot interactiveRobot;
	private RoboticVoice roboticVoice;
	private AudioFilterManager audioFilterManager;
	private Health health;

	private ParticleSystem thrust;
	private Transform _transform;
	private Rigidbody _rigidbody;
	private bool activated = false;
	private Headbob playerHeadbob;
	private PlayerAttributes playerAttributes;
	private PlayerManager playerManager;
	private PlayerVocalAudio playerVocalAudio;
	private PlayerInventory playerInventory;
	private PhysicsFPSWalker physicsFPSWalker;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private PlayerInteractiveRobot playerInteractiveRobot;
	private float powerLevel = 99;
	private PlayerHelmet playerHelmet;
	private GameDataManager gameDataManager;
	
	/// <summary>
	/// This value and uprightSpeed set predictedUpModifier in StartUp; uprightSpeed also scales the
	/// torque in FixedUpdate.
	/// </summary>
	private float uprightStability = 1.3f;
	private float uprightSpeed = 3.5f;
	private float predictedUpModifier;
	
	private Transform player;

	private float CenterOfMassZ = -1;

	private CullingManager cullingManager;
	
	private Transform torso;
	private Transform engine;
	private Transform scanPlane;
	private Renderer scanPlaneRenderer;
	private Transform electroCoupler;
	
	private Vector3 playerTarget;
	private Vector3 randomTarget;
	
	private AudioManager audioManager;
	
	/// <summary>
	/// Stops a repeated Start call from adding audio, coroutines and death handling a second time.
	/// </summary>
	private bool started = false;
	/// <summary>
	/// Hover correction from HandleHovering, refreshed once a second and added to the force on
	/// every physics step.
	/// </summary>
	private Vector3 travelDir; 
	public float HoverCorrectionForce = .4f;
	private bool isTargetingPlayer = false;
	private bool isMoving = false;
	
	/// <summary>
	/// The world direction the torque tries to line the bot's up axis with.
	/// </summary>
	private Vector3 forceDirection = Vector3.up;
	/// <summary>
	/// Seconds into the torso's sweep cycle while the bot is not targeting the player; reset after
	/// 11.1.
	/// </summary>
	private float rotateCounter = 0;
	private float raycastForwardCounter = 0;
	private float raycastDownCounter = 0;
	
	private Vector3 torqueVector;
	
	private float currentSpeed;
	
	private bool isCloseToPlayer = false;
	
	/// <summary>
	/// Vector3.zero means no special target, both here and in SetSpecialTarget.
	/// </summary>
	private Vector3 specialTarget = Vector3.zero;
	
	private bool isScanning = false;
	private bool isFiring = false;
	/// <summary>
	/// Set while a Reactivate wait is pending, so Released starts only one.
	/// </summary>
	private bool reactivating = false;
	private bool isPickedUp = false;
	private bool stabalizing = false;

	#endregion

	#region Class Methods
	
	public virtual void Awake()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));

		health = (Health)_transform.GetComponent(typeof(Health));
		// Health is required because Start, Update, FixedUpdate, Reactivate and SetSpecialTarget
		// all use it without checks.
		if(!(bool)health)
			throw new UnityException("Missing Health component!");
		
		interactiveRobot = (InteractiveRobot)_transform.GetComponent(typeof(InteractiveRobot));
		
		audioManager = AudioManager.GetInstance();
		
		// Three separate sources let the hover loop, the scan loop and the zap play at the same
		// time.
		hoverAudio = audioManager.AddAudioSource(gameObject, LowPassFilterLayer.Default, "_hover");
		analyzeAudio = audioManager.AddAudioSource(gameObject, LowPassFilterLayer.Default, "_analyze");
		lightningAudio = audioManager.AddAudioSource(gameObject, LowPassFilterLayer.Default, "_lightning");
		
		roboticVoice = (RoboticVoice)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice));
		audioFilterManager = (AudioFilterManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(AudioFilterManager));
		
		GameObject go = GameObject.Find("CullingManager");
		if((bool)go)
			cullingManager = (CullingManager)go.GetComponent(typeof(CullingManager));
			
		
		// The event wraps this bot; with no area set it is created but never registered.
		MonitorPlayerEvent mpe = new MonitorPlayerEvent( this );
		if( (bool)SecurityBotArea )
		{
			 MonitorPlayerTrigger mpt = (MonitorPlayerTrigger)SecurityBotArea.GetComponent(typeof(MonitorPlayerTrigger));
			 mpt.AddPlayerTriggerEvent( (PlayerTriggerEvent)mpe );
		}
		
		// The coupler child is hidden when the bot dies, and HandleDeath drops a loose copy in its
		// place.
		electroCoupler = (Transform)_transform.Find("Torso").Find("electrocoupler1").GetComponent(typeof(Transform));
	}
	
	public virtual void Start()
	{
		if(started == false)
		{
			if(!(bool)SecurityBotArea)
				DebugLogging.LogWarning("No SecurityBotArea area set!");
		
			torso = _transform.Find("Torso").transform;
			engine = _transform.Find("Engine").transform;
			
			gameDataManager = GameDataManager.GetInstance();
			gameDataManager.Monitor(_transform); 
	
			powerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));
		
			// Registers this bot with its Health for death handling.
			health.HandleDeathEvent(this);
		
			lightningBolt = (LightningBolt)_transform.GetComponentInChildren(typeof(LightningBolt));
		
			GameObject go = GameObject.FindWithTag("Player");
			if((bool)go)
			{
				player = (Transform)go.GetComponent(typeof(Transform));
				playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));

				playerHeadbob = playerManager.GetHeadbob();
				playerAttributes = playerManager.GetPlayerAttributes();
				physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
				playerInventory = playerManager.GetPlayerInventory();
				playerVocalAudio = playerManager.GetPlayerVocalAudio();
				playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
				playerHelmet = playerManager.GetPlayerHelmet();
				playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
			}
		
			hoverAudio.loop = true;
			hoverAudio.minDistance = 1.5f;
			hoverAudio.clip = HoverSound;
			hoverAudio.Play();
		
			analyzeAudio.loop = true;
			analyzeAudio.clip = AnalyzeSound;
		
			lightningAudio.minDistance = 2;
			lightningAudio.clip = ElectricZapSound;
		
			// The scan light and plane stay hidden until Scan turns them on.
			ScanLight.enabled = false;
			
			ScanLight.color = ScanDefaultColor;
			((Renderer)ScanPlane.GetComponent(typeof(Renderer))).material.SetColor("_TintColor", ScanDefaultColor);
			
			thrust = (ParticleSystem)_transform.Find("Engine/Thrust").GetComponent(typeof(ParticleSystem));
			sparks = (ParticleSystem)_transform.Find("Torso/Sparks").GetComponent(typeof(ParticleSystem));
			
			scanPlane = _transform.Find("Torso/scanplane1").transform;
			scanPlaneRenderer = (Renderer)ScanPlane.GetComponent(typeof(Renderer));
			scanPlaneRenderer.enabled = false;
			
			// Gives Update a heading before HandlePositioning first picks a target.
			randomTarget = GetRandomTarget();
			
			if(!health.IsDead())
				StartCoroutine(StartUp());
			else
			{
				// Hiding the coupler on a dead bot means HandleDeath's activeSelf check will not
				// spawn a dropped coupler.
				electroCoupler.gameObject.SetActive(false);
				activated = false;
			}
				
		
			started = true;
			
		}
		
	}
	
	//	----------------------------------------------
	//	FUNCTION: StartUp
	//	initializes the security bot
	//	----------------------------------------------	
	public virtual IEnumerator StartUp()
	{
		activated = true;
		// Degrees of predicted tilt per unit of angular speed: 57.29578 * 1.3 / 3.5 is about 21.3.
		predictedUpModifier = (57.29578f * uprightStability / uprightSpeed);
		
		// Offsets the start of the loops by a small random delay; Reactivate calls StartUp again
		// only after StopAllCoroutines has ended the old loops.
		yield return new WaitForSeconds( Random.Range(0.01f, 0.1f) );
	
		StartCoroutine(HandleAcceleration());
		StartCoroutine(HandlePositioning());
		StartCoroutine(HandleHovering());
		
	}
	
	public virtual void UpdatePlayerPosition(Vector3 pos)
	{
		playerTarget = pos;
		// A zero vector means no player target, so a player standing exactly at the world origin
		// is not targeted.
		if(playerTarget == Vector3.zero)
			isTargetingPlayer = false;
		else
			isTargetingPlayer = true;
		
	}
	
	public virtual bool IsTargetingPlayer()
	{
		return isTargetingPlayer;
	}
	
	public virtual IEnumerator HandleHovering()
	{
		while(true)
		{
			// While unpowered, travelDir keeps its last value and is polled again every half
			// second.
			if(this.enabled && activated && powerConsumer.HasPower())
			{
				travelDir = PhysicsUtility.GetHoverDirection( _rigidbody, _transform.position, 4.5f, HoverCorrectionForce, RaycastLayer);
				
				yield return new WaitForSeconds(1);
			}else{
				yield return new WaitForSeconds(0.5f);	
			}
		}
	}
	
	public virtual void FixedUpdate()
	{
		if(this.enabled && activated && powerConsumer.HasPower() && !health.IsDead())
		{
			// With uprightSpeed at 3.5 the torque is scaled by 7.
			_rigidbody.AddTorque( torqueVector * uprightSpeed * 2 );
			// Near the player, only the hover correction is applied and the forward thrust stops.
			if(!isCloseToPlayer)
				_rigidbody.AddRelativeForce( travelDir + Vector3.forward * currentSpeed );
			else
				_rigidbody.AddRelativeForce( (travelDir ) );

		}
	}
	
	public virtual void Update()
	{
		if(activated && this.enabled && powerConsumer.HasPower() )
		{
			Vector3 dir;
			
			isMoving = true;
			
			if(isTargetingPlayer)
				dir = playerTarget;
			else
				dir = randomTarget;
			
			Vector3 distance = dir - _transform.position;
			// Flattening the offset limits both turns to yaw.
			distance.y = 0;
			
			Quaternion targetRotation = Quaternion.LookRotation(distance);
			
				_transform.rotation = Quaternion.Slerp(_transform.rotation, targetRotation,Time.deltaTime * 2.0f);
			
			
			// While targeting, the torso turns to face the player; otherwise it sweeps about 134
			// degrees one way (5.3 s at 25.3 degrees/s) and about 113 degrees back (5.8 s at 19.4
			// degrees/s).
			if(isTargetingPlayer)
				torso.rotation = Quaternion.Slerp( torso.rotation, targetRotation, Time.deltaTime);
			else
			{
				if(rotateCounter < 5.3f) //every so often do our scanning action
					torso.Rotate( Vector3.up * Time.deltaTime * 25.3f);
				else
				{
					torso.Rotate( Vector3.down * Time.deltaTime * 19.4f);
					if(rotateCounter > 11.1f)
						rotateCounter = 0;
				}
			}
			
			rotateCounter += Time.deltaTime;
			
			// Tilts the current up axis by angular speed times predictedUpModifier degrees about
			// the spin axis, so the torque below acts on where the bot will lean rather than where
			// it leans now.
			Vector3 predictedUp = Quaternion.AngleAxis( _rigidbody.angularVelocity.magnitude * predictedUpModifier,  _rigidbody.angularVelocity ) * _transform.up;

			torqueVector = Vector3.Cross( predictedUp, forceDirection);
		
			if(health.IsDead())
			{
				// Clearing activated keeps this branch from running HandleDeath again on later
				// frames.
				activated = false;
				thrust.enableEmission = false;
				hoverAudio.Stop();
				analyzeAudio.Stop();
				HandleDeath();
			}
		}
		else
			isMoving = false;
	}

	/// <summary>
	/// Each step becomes null when the step before it is null, so the right shoe is returned only
	/// when the suit, helmet and left shoe are all present. For example, a suit with no helmet
	/// gives null at every later step, and the result is null.
	/// </summary>
	public virtual InventoryItem IsPlayerEquipped()
	{
		InventoryItem suit, helmet, shoes, shoes2;
	
		if( (suit = playerInventory.GetSuit()) != null )
			helmet = playerInventory.GetHelmet();
		else
			helmet = suit;
 
	 	if( helmet != null )
			shoes = playerInventory.GetLeftShoe();
		else
			shoes = helmet;
			
		if( shoes != null )
			shoes2 = playerInventory.GetRightShoe();
		else
			shoes2 = shoes;
		
		return shoes2;
	}
	
	public virtual IEnumerator HandleAcceleration(){
	
			
		float counter = 0;
		while(true)
		{
			if(this.enabled)
			{
				counter = 0;
				// For 2.5 seconds the speed is set every frame by priority: with Speed 5, near the
				// player 4.25, chasing 10, heading to a special target 20, otherwise 5.
				while(counter < 2.5f)
				{
				
					if(isCloseToPlayer)
						currentSpeed = Speed * 0.85f;
					else if(isTargetingPlayer)
						currentSpeed = Speed * 2;
					else if(specialTarget != Vector3.zero)
						currentSpeed = Speed * 4f;
					else
						currentSpeed = Speed;
					counter += Time.deltaTime;
					yield return null;
				}
			
			yield return new WaitForSeconds(0.5f);
			// Halves any spin after each burst before the next half-second pause.
			_rigidbody.angularVelocity = _rigidbody.angularVelocity * .5f;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	public virtual IEnumerator HandlePositioning()
	{
		int warningCount = 0;
		while(true)
		{
			if(this.enabled)
			{
				if(isTargetingPlayer)
				{
					// Compares squared distance with 220, a radius of about 14.8 units.
					isCloseToPlayer = (_transform.position - player.position).sqrMagnitude < 220; //close to 14*14
					if(isCloseToPlayer && IsPlayerEquipped() == null)
					{
					
						// The first two passes scan and give a warning. The third pass gives the
						// alert, waits 5 seconds, announces extraction, fires and resets the
						// count.
						warningCount++;
						
						if(warningCount < 3)
						{
							if(!isScanning)
								yield return StartCoroutine(Scan());
							yield return new WaitForSeconds(0.5f);
							
							// Each clip waits for this robot to stop speaking and for the player's
							// robot channel to be free, so the half-second loop stalls for the
							// whole sequence.
							while(interactiveRobot.IsPlaying()) //wait until no other robot is speaking
								yield return null;
							
							yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
							yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip("WarningYouAreNotProperlyEquipped", interactiveRobot));
							
						}else if(!isFiring)
						{
						
							while(interactiveRobot.IsPlaying()) //wait until no other robot is speaking
							yield return null;
						
							yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
							yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip("AlertYouWillExperienceASleepShock", interactiveRobot));
						
							yield return new WaitForSeconds(5);
							
							yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
							yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip("PrepareForImmediateSafetyExtraction", interactiveRobot));


							yield return StartCoroutine(Fire(player));
							warningCount = 0;
							yield return new WaitForSeconds(1);
					

						}
					}
				}else{
					// With no player target, a new wander target is picked every half second and
					// the warnings reset.
					randomTarget = GetRandomTarget();
					warningCount = 0;
					isCloseToPlayer = false;
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	public virtual Vector3 GetRandomTarget()
	{
	
		if( specialTarget != Vector3.zero ) //target is not zero let's use that
		{
			return specialTarget;
			
		}else if( (bool)SecurityBotArea )
		{
			// With a center of (10,2,10) and extents of (5,1,3), x falls in [5,15] and z in
			// [7,13], and y is forced to 0.
			Vector3 pos = SecurityBotArea.bounds.center;
			
			Vector3 extents = SecurityBotArea.bounds.extents;
			
 
		    pos += new Vector3(
		        Random.Range(-extents.x, extents.x), //x rnd
		        0,
		        Random.Range(-extents.z, extents.z) //z rnd
		        );
				
			pos.y = 0;
			return pos;
		}else{
			// This fallback keeps the bot's own height because it adds 0 to y.
			return _transform.position + new Vector3(Random.Range(-5f, 5f), 0, Random.Range(-5f, 5f));
		}
	}
	
	//	----------------------------------------
	//	FUNCTION: SetSpecialTarget
	//  Sets a target to go to first instead of random targets or player targets. Set ZERO to just do random
	//	----------------------------------------	
	public virtual void SetSpecialTarget( Vector3 pos )
	{
		specialTarget = pos;
		// The bot is invincible when no special target is set and can be damaged while it heads to
		// one.
		if(pos == Vector3.zero)
			health.SetInvincible(true);
		else
			health.SetInvincible(false);
	}
	
	private float GetTargetDistance(Vector3 v1, Vector3 v2)
	{
		Vector2 _v1 = new Vector2(v1.x, v1.z);
		Vector2 _v2 = new Vector2(v2.x, v2.z);
		
		// Squared distance in the XZ plane; for (0,5,0) and (3,0,4) it returns 25.
		return (_v1 - _v2).sqrMagnitude;
	}
	
	public virtual bool IsScanning()
	{
		return isScanning;
	}
	
	public virtual IEnumerator Scan()
	{
		// An unpowered or inactive bot ends at once, and isScanning stays false.
		if(activated && this.enabled && powerConsumer.HasPower() )
		{
			isScanning = true;
			ScanLight.enabled = true;
			scanPlaneRenderer.enabled = true;
		
			analyzeAudio.clip = AnalyzeSound;
			analyzeAudio.loop = true;
			analyzeAudio.Play();
							
			float counter = 0;
			while(counter < 2)
			{
				Vector3 dir = Vector3.right;
				// The first second tilts the plane at 14 degrees/s one way and the second second
				// tilts it back, so it ends near where it started.
				if(counter > 1)
					dir = Vector3.left;
						
				scanPlane.Rotate( dir * Time.deltaTime * 14);
				counter += Time.deltaTime;
				
				yield return null;
			}
			scanPlaneRenderer.enabled = false;
			ScanLight.enabled = false;
			analyzeAudio.Stop();
			isScanning = false;
		
		}
	}
	
	public virtual IEnumerator Fire(Transform target)
	{
		isFiring = true;
		
		// Fires only within a squared distance of 300, about 17.3 units; out of range, only
		// isFiring is set and then cleared.
		if((_transform.position - target.position).sqrMagnitude < 300)
		{
			ScanLight.enabled = true;
		
			lightningBolt.target = target;
		
			lightningAudio.clip = ElectricZapSound;
			lightningAudio.minDistance = 3;
			lightningAudio.loop = true;
			lightningAudio.Play();
		
			lightningBolt.Enable();
					
			if(target.CompareTag(PlayerTagIdentity))
			{
				StartCoroutine(playerHeadbob.Shake(0.75f, 0.25f));
				playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
				playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, _transform.position);
			
				// One arm, chosen at random with even odds, takes damage in addition to the head
				// and torso.
				if(Random.value <= 0.5f)
					playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm, _transform.position);
				else
					playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm, _transform.position);
					
					
				yield return new WaitForSeconds(.5f);
				StartCoroutine(playerAttributesFeedback.DoSleepShock());
				
				
			}else{
				Health targetHealth = (Health)target.GetComponent(typeof(Health));
				
				if((bool)targetHealth)
					targetHealth.Decrease(HealthDamageType.Electrocute);

			}
		
		// The bolt, zap loop and light stay on for half a second more in both branches.
		yield return new WaitForSeconds(0.5f);
		lightningBolt.Disable();
		lightningAudio.Stop();
		ScanLight.enabled = false;
		}
		
		isFiring = false;
	}
	
	public virtual void PickedUp()
	{
		activated = false;
		
		// Fetched here in case the bot is picked up before Start has cached it.
		if(!thrust)
			thrust = (ParticleSystem)_transform.Find("Engine/Thrust").GetComponent(typeof(ParticleSystem));
		thrust.enableEmission = false;
		isPickedUp = true;
		// This also stops any running Scan or Fire, so their visuals, audio and flags are reset by
		// hand below.
		StopAllCoroutines();
		if(isScanning)
		{
			scanPlaneRenderer.enabled = false;
			analyzeAudio.Stop();
			isScanning = false;
		}
		if(isFiring)
		{
			lightningBolt.Disable();
			lightningAudio.Stop();
			isFiring = false;
		}
		ScanLight.enabled = false;
		// A pending Reactivate was stopped too, so the flag is cleared to let Released start a new
		// one.
		reactivating = false;
	}
	
	public virtual void Released()
	{
		isPickedUp = false;
		if(!reactivating)
			StartCoroutine(Reactivate());
	}
	
	public virtual IEnumerator Reactivate()
	{
		if(!health.IsDead())
		{
			reactivating = true;
			// If the bot is held again when the wait ends, it stays inactive; a dead bot never
			// reactivates.
			yield return new WaitForSeconds(5);
			
			if(!isPickedUp)
			{
				activated = true;
				isTargetingPlayer = false;
				isFiring = false;
				isMoving = false;
				isCloseToPlayer = false;
				isScanning = false;
				stabalizing = false;
				
				thrust.enableEmission = true;
				_rigidbody.drag = 1;
				_rigidbody.angularDrag = 0.5f;
				
				reactivating = false;
				
				StartCoroutine(StartUp());
			}
		}
	}
	
	public virtual void HandleDeath()
	{
		if(electroCoupler.gameObject.activeSelf)
		{
			// Runs once per bot: the spawned copy takes the attached coupler's pose, and the
			// attached one is hidden, which fails the activeSelf check afterward.
			GameObject go = gameDataManager.CreateObjectFromResources("ElectroCoupler1");
			Cullee cullee = (Cullee)go.GetComponent(typeof(Cullee));
		
			go.transform.position = electroCoupler.position;
			go.transform.rotation = electroCoupler.rotation;
		
			electroCoupler.gameObject.SetActive(false);
		
			audioManager.RegisterTransform(go.transform);
			// Culling is optional, but the audio and filter managers are always updated.
			if((bool)cullingManager)
				cullingManager.RegisterCullee(cullee);
			audioFilterManager.UpdateAudioFiltering(cullee);
		
			
		}
		
		if(!sparks.isPlaying)
			sparks.Play();
		
		thrust.enableEmission = false;
		hoverAudio.Stop();
		analyzeAudio.Stop();
	}
	
	public virtual IEnumerator Stabalize()
	{
		yield return new WaitForSeconds(0.1f);
		stabalizing = true;
		
		// Each physics step lowers the speed by up to Time.deltaTime, so a speed of 2 units/s
		// takes about 2 seconds to reach exactly zero.
		while(_rigidbody.velocity != Vector3.zero)
		{
			_rigidbody.velocity = Vector3.MoveTowards(_rigidbody.velocity, Vector3.zero,  Time.deltaTime);
			yield return new WaitForFixedUpdate();
		}
		stabalizing = false;
	}
	
	public virtual void Main()
	{
	}
	#endregion

}
