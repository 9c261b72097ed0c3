/*
 * Moves a first-person player whose body is a Rigidbody with a CapsuleCollider, splitting the work
 * between input, a PlayerDirection helper and the physics engine. Each frame Update reads the
 * input, works out a speed multiplier, hands the target direction and speed to PlayerDirection,
 * then writes PlayerDirection's smoothed velocity back into the Rigidbody, eases the camera height
 * and clamps every velocity axis. FixedUpdate adds forces for zero gravity, falling and steep
 * ground, and skips them while a Stop, an examine camera, a terminal focus or a kinematic body is
 * active. Crouch and StandUp run as coroutines that ease the collider or position with a
 * smootherstep curve, and the isBusy flag keeps two posture changes from running at once. Other
 * player components are fetched lazily from PlayerManager, so Awake (which sets _transform) must
 * run before AttemptToLoadPlayer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


[System.Serializable]
public partial class PhysicsFPSWalker : MonoBehaviour
{
	[System.NonSerialized]
	private static Vector3 Gravity60FPS = new Vector3(0f, -15f, 0f);

	[Tooltip ("Max velocity moving on the x and z axes")]
	public float MaxMovementVelocity = 5f;

	[Tooltip ("Max velocity the player can move upwards")]
	public float MaxUpwardsVelocity = 5f;

	[Tooltip ("Max velocity the player can experience while falling")]
	public float MaxDownwardsVelocity = 10f;

	[Tooltip ("All of the layer masks for surfaces that the player can walk on (otherwise the player will be stuck)")]
	[Space (5f)]
	public LayerMask GroundedLayerMask;

	[Tooltip ("The amount of time to accelerate and decelerate when movement is applied")]
	public float MovementModifierDuration = 0.25f;

	[Tooltip ("The speed modifier at which the player can walk")]
	public float Speed = 12f;

	private float defaultForceCorrectionSpeed;

	[Tooltip ("Adjust the speed of running")]
	public float RunningModifier = 2.35f;

	[Tooltip ("How fast should a crouch action be")]
	public float CrouchSpeed = 3.4f;

	/// <summary>
	/// Base height for fall damage: falls of more than 1x, 1.25x, 1.5x and 2x this value take
	/// increasing damage, and more than 2.5x counts as terminal velocity.
	/// </summary>
	private float fallInjuryDistance = 10f;

	[Tooltip ("Modify the movement in the air when jumping")]
	public float JumpInAirForceModifier = 10.5f;

	[Tooltip ("A modifier to add to the regular jump velocity to help scale the jump boost")]
	public float JumpForceModifier = 1.0f;

	[Tooltip ("Smoothly stop the player after velocities have been applied")]
	public float StopSmoothDampDuration = 0.1f;

	[Tooltip ("The distance to check in front of the player if something is there, for the feet, knees, and chest")]
	[Space (5f)]
	public float StepOverObstacleDistanceCheck = 1.5f;

	[Tooltip ("The force to correct the player's downward velocity immediately after stepping over an obstacle")]
	public float StepOverObstacleDownwardForce = 20f;

	[Tooltip ("Adjust the speed of running over an obstacle")]
	public float DoStepOverObstacleRunningModifier = 10f;

	[Tooltip ("Adjust the speed of walking over an obstacle")]
	public float DoStepOverObstacleWalkingModifier = 8f;

	[Tooltip ("When stepping over an obstacle we want to help keep the player on the ground as much as possible right after")]
	public float DoStepOverObstaclePostDuration = 1f;

	[Tooltip ("The slope in degrees where the step over obstacle kicks in (for instance if slope is greater than this value, we step over otherwise walk normally)")]
	public float DoStepOverObstacleMinSlope = 50f;

	[Tooltip ("Make falling happen a bit faster than jumping up, so no hanging around")]
	public float FallingModifier = 50f;

	[Tooltip ("How fast the camera should move while crouching, prone, using a terminal, etc")]
	[Space (5f)]
	public float PlayerCameraTransformMoveDuration = 0.5f;

	[Tooltip ("Percentage of the colliders height to reduce the height of the collider by")]
	public float CrouchHeightModifier = 0.5f;

	[Tooltip ("Percentage of the colliders height to reduce the height of the collider by")]
	public float ProneHeightModifier = 0.2f;

	[Tooltip ("Reduce the camera height by this amount when crouching")]
	public float CrouchHeightCameraAdjustment = -0.45f;

	[Tooltip ("Reduce the camera height by this amount when prone (closer to the ground)")]
	public float ProneHeightCameraAdjustment = -0.75f;

	[Tooltip ("How high above the ground should the player position be adjusted to to ensure the collider doesn't end up in the ground")]
	public float StandUpCrouchHeightModifier = 0.3f;

	[Tooltip ("How high above the ground should the player position be adjusted to to ensure the collider doesn't end up in the ground")]
	public float StandUpProneHeightModifier = 0.3f;

	private float defaultSpeed;

	private float speedModifier = 1f;

	public bool ShowDebug;

	[Tooltip ("The amount of force to apply when the character moves in a zero g environment")]
	public float ZeroGForceModifier = 7.5f;

	private float defaultZeroGForceModifier;

	private float jumpDuration;

	private Rewired.Player replayer;

	/// <summary>
	/// The gravity last applied by UpdatePlayerAndGravity; OnSceneLoaded applies it again so a
	/// scene change keeps the current gravity mode.
	/// </summary>
	private Vector3 gravity = new Vector3( 0f, -10f, 0f );

	/// <summary>
	/// Base walking speed before posture, running and event multipliers. It holds its default of
	/// zero until ApplyFrameRateAdjustments runs about 0.1 s after Start, and
	/// HandleInventoryItemUpgrades raises it by 15% per speed upgrade.
	/// </summary>
	private float thresholdSpeed;

	private bool canControl = true;

	private Transform _transform;

	private Rigidbody _rigidbody;

	private CapsuleCollider _collider;

	private float maxHeight;

	private float maxRadius;

	private bool isCrouching;

	private bool isProne;

	private float currentPlayerHeight;

	private float forwardSpeed;

	private PlayerAudio playerAudio;

	private PlayerAttributes playerAttributes;

	private PlayerAttributesFeedback playerAttributesFeedback;

	private PlayerManager playerManager;

	private PlayerVocalAudio playerVocalAudio;

	private PlayerInventory playerInventory;

	private SceneManagerHelper sceneManagerHelper;

	private PlayerHelmet playerHelmet;

	private Camera playerCamera;

	private Transform playerCameraTransform;

	private Headbob headbob;

	private GameTask gameTask;

	private PhysicsSettingsHandlerListener settingsListener;

	private MouseController mouseController;

	private PlayerInteractiveRobot playerInteractiveRobot;

	private GameDataManager gameDataManager;

	private float defaultCameraHeight;

	private float defaultHeight;

	/// <summary>
	/// At a 30 fps target, ApplyFrameRateAdjustments doubles these, so 0.01666666 becomes about
	/// 0.0333 per physics step.
	/// </summary>
	public float FixedDeltaTime = 0.01666666f;

	public float MaximumDeltaTime = 0.01666666f;

	private GravityType gravityType = GravityType.Normal;

	private bool isBusy;

	private bool allowRecovery = true;

	private bool doWalkWithLimp;

	private bool isHoldingProneMessage;

	private bool isClimbingLadder;

	private RaycastHit groundHit;

	private float inventoryModifier = 1f; // modify the player's speed based on the inventory items in their hands and inventory

	private float playerAttributeModifier = 1f; // modify the player's speed based on their health, radiation, and stamina levels

	private Vector3 direction;

	private bool isRunningController;

	private float horizontal;

	private float vertical;

	private float targetVertical;

	private float targetHorizontal;

	private bool ignoreMovement;

	private bool isStopping;

	private float playerAttributeCounter;

	private float jumpCounter;

	private float directionCounter;

	/// <summary>
	/// The y position where the current fall began. Any value below -500 is the marker for "no fall
	/// being tracked", and it is set back to -1000 after each landing and on scene load.
	/// </summary>
	private float fallHeightStart = -1000f;

	private bool reachedTerminalVelocity;

	private Vector3 slowVelocity = Vector3.zero;

	private float inventoryItemUpgradeCounter;

	/// <summary>
	/// Values above zero replace the posture multipliers in Update; -1 or any value at or below
	/// zero means no override.
	/// </summary>
	private float eventSpeedModifier = -1f;

	private float crouchCounter;

	private float stillCounter;

	private bool _isRunning;

	private Vector2 originalAxisValues;

	private bool doJump;

	private bool superMode;

	private Vector3 stopVelocity;

	/// <summary>
	/// Counts FixedUpdate calls since the last Update, which resets it to zero.
	/// </summary>
	private int fixedUpdatesPerFrame;

	private float playerJumpVelocity;

	private bool performingJump;

	/// <summary>
	/// Time of the last jump press that was refused in mid-air, or -1 when there is none; a second
	/// press more than one second later forces a jump.
	/// </summary>
	private float lastEmergencyJumpTime = -1f;

	private Vector3 cameraTransformModifier;

	private Vector3 targetPlayerCameraPosition;

	/// <summary>
	/// SmoothDamp keeps separate velocity state for air and ground on each axis, so switching
	/// between the two does not carry smoothing momentum across.
	/// </summary>
	private float airXVelocity;

	private float airZVelocity;

	private float groundXVelocity;

	private float groundZVelocity;

	private float fallingVelocity;

	private float slidingDuration;

	private int terrainLayer;

	private bool lockCrouchControls;


	/// <summary>
	/// Fills the component references only on the first call, keyed on playerManager being unset.
	/// It also records the camera's starting local height, which the posture camera offsets in
	/// Update are added to.
	/// </summary>
	public virtual void AttemptToLoadPlayer()
	{
		if (!playerManager)
		{
			playerManager = (PlayerManager)_transform.GetComponent( typeof( PlayerManager ) );
			playerAttributes = playerManager.GetPlayerAttributes();
			playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
			playerVocalAudio = playerManager.GetPlayerVocalAudio();
			playerAudio = playerManager.GetPlayerAudio();
			sceneManagerHelper = playerManager.GetSceneManagerHelper();
			playerInventory = playerManager.GetPlayerInventory();
			playerHelmet = playerManager.GetPlayerHelmet();
			playerCameraTransform = playerManager.GetPlayerCameraTransform();
			playerCamera = playerManager.GetPlayerGameCamera();
			headbob = playerManager.GetHeadbob();
			mouseController = playerManager.GetMouseController();
			playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
			defaultCameraHeight = playerCameraTransform.localPosition.y;
		}
	}


	public virtual PlayerVocalAudio GetPlayerVocalAudio()
	{
		return playerVocalAudio;
	}


	public virtual PlayerAudio GetPlayerAudio()
	{
		return playerAudio;
	}


	/// <summary>
	/// A val of exactly 30 doubles the physics and maximum frame steps; every other value,
	/// including an unset target frame rate, uses the inspector values. The particle step is always
	/// half the maximum step. Both branches choose gravity the same way, then reset thresholdSpeed
	/// to Speed, which drops any upgrade bonus until the next upgrade pass.
	/// </summary>
	public virtual void ApplyFrameRateAdjustments( int val )
	{
		AttemptToLoadPlayer();
		playerManager.ApplyFrameRateAdjustments( val );
		mouseController.ApplyFrameRateAdjustments( val );
		if (val == 30)
		{
			Time.fixedDeltaTime = FixedDeltaTime * 2f;
			Time.maximumDeltaTime = MaximumDeltaTime * 2f;
			Time.maximumParticleDeltaTime = MaximumDeltaTime * 0.5f * 2f;
			if (SceneManager.GetActiveScene().name == "Cyririx Facility" || SceneManager.GetActiveScene().name == "Credits")
				UpdatePlayerAndGravity(Vector3.zero);
			else
				UpdatePlayerAndGravity(Gravity60FPS);
			defaultSpeed = Speed;
			defaultZeroGForceModifier = ZeroGForceModifier;
		}
		else
		{
			Time.fixedDeltaTime = FixedDeltaTime;
			Time.maximumDeltaTime = MaximumDeltaTime;
			Time.maximumParticleDeltaTime = MaximumDeltaTime * 0.5f;
			if (SceneManager.GetActiveScene().name == "Cyririx Facility" || SceneManager.GetActiveScene().name == "Credits")
				UpdatePlayerAndGravity(Vector3.zero);
			else
				UpdatePlayerAndGravity(Gravity60FPS);
			defaultSpeed = Speed;
			defaultZeroGForceModifier = ZeroGForceModifier;
		}

		thresholdSpeed = defaultSpeed;
	}


	/// <summary>
	/// The collider cast assumes the first Collider on the object is a CapsuleCollider; any other
	/// type makes the cast throw. defaultHeight is read here, before any crouch can shrink it, so
	/// crouch heights are always fractions of the standing height.
	/// </summary>
	public virtual void Awake ()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)_transform.GetComponent( typeof( Rigidbody ) );
		_collider = (CapsuleCollider)_transform.GetComponent( typeof( Collider ) );

		defaultHeight = _collider.height;

		replayer = Rewired.ReInput.players.GetPlayer( 0 );

		terrainLayer = LayerMask.NameToLayer( "TerrainLayer" );
		
		gameDataManager = GameDataManager.GetInstance();
		gameTask = (GameTask)gameDataManager.gameObject.GetComponent( typeof( GameTask ) );
		// Registers a listener so changes to game settings can reach this walker through its
		// physicsFPSWalker reference.
		settingsListener = new PhysicsSettingsHandlerListener();
		settingsListener.physicsFPSWalker = this;
		gameDataManager.AddGameSettingsListener( settingsListener );

		SceneManager.sceneLoaded += OnSceneLoaded;
	}


	/// <summary>
	/// Called for every loaded scene until one of three scenes unsubscribes it. Scenes other than
	/// those and "Introduction" fetch the input player again and reapply the stored gravity.
	/// </summary>
	public virtual void OnSceneLoaded( UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode )
	{
		// Clears any fall in progress so a height recorded in the old scene cannot cause damage
		// after loading.
		fallHeightStart = -1000f;

		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame")
		{
			replayer = Rewired.ReInput.players.GetPlayer( 0 );
			UpdatePlayerAndGravity(gravity);
		}

		lockCrouchControls = false;
	}


	public virtual Vector3 GetDefaultGravity()
	{
		return Gravity60FPS;
	}

	public virtual GravityType GetGravityType()
	{
		return gravityType;
	}


	/// <summary>
	/// The sign of grav.y picks the gravity type: positive means anti, negative means normal, and
	/// exactly zero means zero gravity. It then sets the global Physics.gravity, so the change
	/// affects every Rigidbody in the scene, not only the player.
	/// </summary>
	public virtual void UpdatePlayerAndGravity( Vector3 grav )
	{
		AttemptToLoadPlayer();

		if (grav.y > 0) // anti gravity
			gravityType = GravityType.Anti;
		else if (grav.y < 0) // regular gravity
			gravityType = GravityType.Normal;
		else // zero g
			gravityType = GravityType.Zero;
		
		Physics.gravity = grav;

		// In zero gravity a linear drag of 1.5 damps the thrust forces that FixedUpdate adds;
		// otherwise drag is removed so falling and jumping are not slowed.
		if (gravityType == GravityType.Zero)
		{
			_rigidbody.drag = 1.5f;
			_rigidbody.angularDrag = 1f;
		}
		else
		{
			_rigidbody.drag = 0f;
			_rigidbody.angularDrag = 0.05f;
		}

		gravity = Physics.gravity;

		// Builds PlayerDirection on demand because this can run from Start before Start's own
		// check, then tells it whether gravity is zero and resets its state.
		if (playerDirection == null)
			playerDirection = new PlayerDirection(_transform, this);
		playerDirection.UpdateGravity(gravityType == GravityType.Zero);
		playerDirection.Reset();
	}


	public virtual Transform GetTransform()
	{
		return _transform;
	}


	/// <summary>
	/// Runs as a coroutine: the code before the first yield runs before the first Update, so
	/// gravity, collider limits and PlayerDirection are ready when input handling starts.
	/// freezeRotation keeps physics from tipping the capsule over.
	/// </summary>
	public virtual IEnumerator Start()
	{
		UpdatePlayerAndGravity(GetDefaultGravity());

		_rigidbody.freezeRotation = true;
		maxHeight = _collider.height;
		maxRadius = _collider.radius;
		currentPlayerHeight = maxHeight;

		if (playerDirection == null)
			playerDirection = new PlayerDirection(_transform, this);

		// small delay, then load the frame rate adjustments from settings
		yield return new WaitForSeconds( 0.1f );
		ApplyFrameRateAdjustments(Application.targetFrameRate);
	}

	public virtual Vector3 GetGravity()
	{
		return gravity;
	}


	public virtual Rigidbody GetRigidbody()
	{
		return _rigidbody;
	}

	/// <summary>
	/// Damages a held item, starts a limp between 0.8 and 0.6 speed, then after half a second
	/// crouches unless the player is already crouching or another posture change is running.
	/// </summary>
	public virtual IEnumerator Stumble()
	{
		playerInventory.DecreaseInventoryItemCondition();
		StartCoroutine(WalkWithLimp(0.8f, 0.6f));
		yield return new WaitForSeconds(0.5f);
		if (!IsCrouching() && !IsBusy())
			StartCoroutine( Crouch(CrouchSpeed, CrouchHeightModifier) );
		yield return new WaitForSeconds(0.4f);
	}


	public virtual void RecoverFromStumble()
	{
		doWalkWithLimp = false;
	}

	public virtual PlayerManager GetPlayerManager()
	{
		return playerManager;
	}


	public virtual PlayerDirection GetPlayerDirection()
	{
		return playerDirection;
	}

	public virtual void SetAllowRecovery( bool rec )
	{
		allowRecovery = rec;
	}


	/// <summary>
	/// Every half second it damages an item and swaps playerAttributeModifier between the two
	/// values, so speed pulses like a limp. The first pass sets minModifier, because the value is
	/// then not equal to it. The loop ends at the next check after doWalkWithLimp is cleared by
	/// RecoverFromStumble or by the attribute check.
	/// </summary>
	public virtual IEnumerator WalkWithLimp(float maxModifier, float minModifier)
	{
		doWalkWithLimp = true;
		while (doWalkWithLimp)
		{
			playerInventory.DecreaseInventoryItemCondition();
			if (playerAttributeModifier == minModifier)
				playerAttributeModifier = maxModifier;
			else
				playerAttributeModifier = minModifier;
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Refuses to start while another posture change holds isBusy or while recovery is disallowed.
	/// Otherwise it eases the collider height from its current value to defaultHeight times the
	/// modifier over crouchSpeed seconds; for example, a height of 2 with modifier 0.5 ends at 1.
	/// </summary>
	public virtual IEnumerator Crouch( float crouchSpeed, float crouchHeightModifier )
	{
		if (!allowRecovery || isBusy)
			yield break;
		
		isBusy = true;

		playerAudio.PlayCrouch();

		if (playerAttributes.IsInjured())
			playerVocalAudio.SetInjuredLong();

		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float duration = crouchSpeed;
		float amount = 0;

		float currentHeight = _collider.height;
		float minHeight = defaultHeight * crouchHeightModifier;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep curve 6t^5 - 15t^4 + 10t^3: t = 0.25 gives about 0.10 and t = 0.5 gives
			// 0.5. The last pass can have t above 1, but Lerp clamps, so the height ends exactly
			// at the target.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			_collider.height = Mathf.Lerp( currentHeight, minHeight, amount );
			yield return null;
		}

		currentPlayerHeight = _collider.height;

		// The modifier picks the posture: at or below ProneHeightModifier the player is prone,
		// otherwise at or below CrouchHeightModifier crouching. Going prone from a crouch leaves
		// isCrouching true, so both flags are set until StandUp or Stand clears them.
		if (crouchHeightModifier <= ProneHeightModifier)
		{
			isProne = true;
			_collider.radius = maxRadius * 0.8f;
		}
		else if (crouchHeightModifier <= CrouchHeightModifier)
		{
			isCrouching = true;
			_collider.radius = maxRadius * 0.9f;
		}

		playerInventory.DecreaseInventoryItemCondition();

		// isBusy stays set for one more frame after the height is final, so input in that same
		// frame cannot start another posture change.
		yield return null;
		isBusy = false;

	}


	public virtual bool IsClimbingLadder()
	{
		return isClimbingLadder;
	}


	public virtual void SetClimbingLadder( bool climbing )
	{
		isClimbingLadder = climbing;
	}


	/// <summary>
	/// Hands the force to PlayerDirection as its target velocity rather than adding it to the
	/// Rigidbody, so the throw goes through PlayerDirection's velocity handling in Update.
	/// </summary>
	public virtual void ThrowPlayer(Vector3 force)
	{
		headbob.HandlePlayerThrow();
		playerInventory.DecreaseInventoryItemCondition();
		playerDirection.SetVelocity(force);
	}


	public virtual void SetIsKinematic( bool kin )
	{
		_rigidbody.isKinematic = kin;
	}

	/// <summary>
	/// Lifts the body smoothly by a small offset while the Rigidbody is kinematic, so gravity and
	/// collisions cannot fight the lift. The collider returns to full height and radius only after
	/// the lift ends. With CrouchSpeed 3.4 the lift takes 6.8 s from prone and 4.25 s from
	/// crouching.
	/// </summary>
	public virtual IEnumerator StandUp()
	{

		if (isBusy)
			yield break;

		if (lockCrouchControls)
			yield break;
		
		playerAudio.PlayCrouch();
		isBusy = true;

		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float duration;
		float amount = 0;
		
		float currentHeight = _collider.height;
		Vector3 startPos = _transform.position;
		Vector3 endPos;
		if (IsProne())
		{
			endPos = _transform.position + (Vector3.up * StandUpProneHeightModifier);
			duration = CrouchSpeed * 2f;
		}
		else
		{
			endPos = _transform.position + (Vector3.up * StandUpCrouchHeightModifier);
			duration = CrouchSpeed * 1.25f;
		}

		_rigidbody.isKinematic = true;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			_transform.position = Vector3.Lerp( startPos, endPos, amount );

			yield return null;
		}

		_rigidbody.isKinematic = false;

		_collider.height = maxHeight;
		_collider.radius = maxRadius;
		currentPlayerHeight = _collider.height;

		playerManager.SetIsVisible(true);

		isBusy = false;
		isCrouching = false;
		isProne = false;
	}


	public virtual bool IsBusy()
	{
		return isBusy;
	}


	/// <summary>
	/// Instant form of StandUp: it lifts the position and restores the collider in the same call,
	/// with no isBusy or lockCrouchControls check and without making the body kinematic.
	/// </summary>
	public virtual void Stand()
	{
		playerAudio.PlayCrouch();
		Vector3 pos = new Vector3();
		if (IsProne())
			pos =  Vector3.up * StandUpProneHeightModifier;
		else if (IsCrouching())
			pos =  Vector3.up * StandUpCrouchHeightModifier;
		
		_transform.position = _transform.position + pos;

		_collider.height = maxHeight;
		_collider.radius = maxRadius;
		currentPlayerHeight = _collider.height;

		playerManager.SetIsVisible(true);

		isCrouching = false;
		isProne = false;
	}


	public virtual bool IsGrounded()
	{
		return playerDirection.IsGrounded();
	}


	public virtual RaycastHit GetGroundRaycastHit()
	{
		return groundHit;
	}


	public virtual bool IsWalking()
	{
		return playerDirection.IsWalking();
	}


	/// <summary>
	/// Running needs all three conditions: grounded, a run multiplier chosen in Update, and walking
	/// movement reported by PlayerDirection.
	/// </summary>
	public virtual bool IsRunning()
	{
		return playerDirection.IsGrounded() && isRunningController && playerDirection.IsWalking();
	}

	public virtual Vector3 GetDirection()
	{
		return direction;
	}


	public virtual void IncreaseInventoryModifier(InventoryItem it) // add inventory based modifier values
	{
		// Adds the item's modifier and clamps the result to the range 1 to 2.
		inventoryModifier = Mathf.Clamp( inventoryModifier + it.GetPhysicsFPSWalkerModifier(), 1f, 2f ); // make sure it doesn't top out at too big a speed
	}


	public virtual void DecreaseInventoryModifier(InventoryItem it)
	{
		inventoryModifier = Mathf.Clamp( inventoryModifier + it.GetPhysicsFPSWalkerModifier(), 1f, 2f ); // make sure it isn't too small
	}

	public virtual bool IgnoreMovement()
	{
		return ignoreMovement;
	}


	public virtual float GetHorizontal()
	{
		return horizontal;
	}


	public virtual float GetVertical()
	{
		return vertical;
	}


	/// <summary>
	/// Zeroing the axes when control is turned off makes the input getters report no movement right
	/// away; Update then stops reading input while canControl is false.
	/// </summary>
	public virtual void SetControllable( bool c )
	{
		if (!c)
		{
			horizontal = 0;
			vertical = 0;
		}
		canControl = c;
	}


	public virtual bool IsControllable()
	{
		return canControl;
	}


	/// <summary>
	/// PlayerDirection handles the contact first, then PlayerManager gets the same collision.
	/// </summary>
	public virtual void OnCollisionEnter( Collision col )
	{
		// let the playerDirection handle the collision
		playerDirection.HandleOnCollisionEnter(col);
		playerManager.HandleCollision(col);
	}


	public virtual bool IsStopping()
	{
		return isStopping;
	}


	/// <summary>
	/// While isStopping is set, FixedUpdate adds no forces and Update writes no velocity, so this
	/// coroutine is the only thing changing the Rigidbody velocity during its 0.3 s.
	/// </summary>
	public virtual IEnumerator Stop()
	{
		isStopping = true;

		float duration = 0.3f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;

		Vector3 start = _rigidbody.velocity;
		Vector3 end = Vector3.zero;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			// Lerp moves the fraction 'amount' of the way from the start velocity, so the loop
			// ends at zero whatever the start speed.
			_rigidbody.velocity = Vector3.Lerp( start, end, amount );
			yield return null;
		}

		isStopping = false;
	}


	public virtual string GetDebugSummary()
	{

		string str = "";

		str += "vertical = " + GetVertical().ToString("f1");
		str += "\nhorizontal = " + GetHorizontal().ToString("f1");
		str += "\nis jumping = " + IsJumping().ToString();
		str += "\nis falling = " + playerDirection.IsFalling().ToString();
		str += "\nis running = " + IsRunning().ToString();
		str += "\nis chest blocked = " + playerDirection.IsChestBlocked().ToString();
		str += "\nis knee blocked = " + playerDirection.IsKneeBlocked().ToString();
		str += "\nis feet blocked = " + playerDirection.IsFeetBlocked().ToString();
		str += "\nis x direction blocked = " + playerDirection.IsXDirectionBlocked().ToString();
		str += "\nis grounded = " + IsGrounded().ToString( );
		str += "\nbottom to foot angle = " + playerDirection.GetBottomToFootAngle().ToString();
		str += "\nis stepping over obstacle = " + playerDirection.IsSteppingOverObstacle().ToString();
		str += "\nstep over state = " + playerDirection.GetStepOverState().ToString();

		// A RaycastHit that struck nothing has no transform, so the feet-hit line is added only
		// when the feet ray found something.
		if (playerDirection.GetFeetHit().transform)
		{
			str += "\nfeet hit transform =" + playerDirection.GetFeetHit().transform;
		}

		str += "\nplayer rigidbody velocity = " + _rigidbody.velocity;
		str += "\ncurrent velocity = " + playerDirection.GetCurrentVelocity();
		str += "\ntarget velocity = " + playerDirection.GetTargetVelocity();

		return str;
	}


	public virtual bool IsJumping()
	{
		return playerDirection.IsJumping();
	}


	public virtual bool IsCrouching()
	{
		return isCrouching;
	}


	public virtual bool IsProne()
	{
		return isProne;
	}


	/// <summary>
	/// Waits for a half-speed crouch to finish before starting StandUp without waiting for it. If
	/// the crouch is refused because the player is busy, StandUp still starts and then exits early
	/// if isBusy is still set.
	/// </summary>
	public virtual IEnumerator HandleLandingFromFall()
	{
		playerVocalAudio.SetLanding();
		StartCoroutine(headbob.Shake(0.75f, 0.4f));
		yield return StartCoroutine(Crouch(CrouchSpeed * 0.5f, CrouchHeightModifier));
		StartCoroutine(StandUp());
	}


	public virtual void UpdateDirectionAndPlayerState( float deltaTime )
	{
		// The averaged movement direction is refreshed only every 0.15 s, so GetDirection can lag
		// that long behind the input.
		if (directionCounter >= 0.15f)
		{
			direction = playerDirection.GetAverageDirection();
			directionCounter = 0;
		}

		directionCounter += deltaTime;

		

		// The start height is recorded on the first frame of a fall and kept until landing. The
		// terminal-velocity check only runs for falls that started above y = 0; more than 25 units
		// below the start (2.5 times 10) sets the flag and plays the scream only once per fall.
		if (playerDirection.IsFalling() && !playerDirection.IsGrounded() && !IsClimbingLadder() )
		{
			if (fallHeightStart < -500f)
				fallHeightStart = _transform.position.y;

			if (fallHeightStart > 0)
			{
				if (fallHeightStart - _transform.position.y > fallInjuryDistance * 2.5f) // also covers exhausted or passing out height
				{
					Debug.Log("PhysicsFPSWalker: reached terminal velocity - " + _rigidbody.velocity);
					if (!reachedTerminalVelocity)
						playerVocalAudio.SetPhrase(PlayerVocalAudioType.Phrase_HugeNo);
					reachedTerminalVelocity = true;
				}
			}
		}

		// Landing needs a recorded start height and ground contact outside zero gravity. Damage is
		// skipped in the Soviten zone, but the landing sound and the reset still happen.
		if (fallHeightStart > -500f && playerDirection.IsGrounded() && !playerManager.InZeroG())
		{

			playerAudio.PlayLand();
			headbob.HandleJumpLand();

			reachedTerminalVelocity = false;
			
			// Falls are measured from start height to current height. For example, a start at 30
			// landing at 14 gives ch = 16, which is above 15 (1.5 times 10) but not above 20, so
			// the player takes the heavy-damage branch and the landing crouch.
			if (fallHeightStart - _transform.position.y > fallInjuryDistance && !playerManager.InSovitenZone() )
			{
				HealthModification mod = new HealthModification();
				// Every damaging fall costs at least 3 stamina; the tiers below replace this where
				// they set stamina.
				mod.stamina = -3;

				float ch = fallHeightStart - _transform.position.y;

				if (ch > fallInjuryDistance)
				{
					Debug.Log("PhysicsFPSWalker: last fall height diff is " + ch + " vs injury height " + fallInjuryDistance);

					if (ch > fallInjuryDistance * 2f)
					{
						mod.leftLegHealth = -500f;
						mod.rightLegHealth = -500f;
						mod.torsoHealth = -500f;
						mod.headHealth = -500f;
						mod.leftArmHealth = -500f;
						mod.rightArmHealth = -500f;
						mod.stamina = -500f;
						playerAttributesFeedback.HandleDecreaseHealthMax();
						playerAudio.PlayFallSound();
						if (!isCrouching)
							StartCoroutine(HandleLandingFromFall());
					}
					else if (ch > fallInjuryDistance * 1.5f)
					{
						mod.leftLegHealth = -80f;
						mod.rightLegHealth = -80f;
						mod.torsoHealth = -50f;
						mod.headHealth = -20f;
						mod.stamina = -50f;
						playerAttributesFeedback.HandleDecreaseHealth();
						if (!isCrouching)
							StartCoroutine(HandleLandingFromFall());
						playerAudio.PlayFallSound();
					}
					else if (ch > fallInjuryDistance * 1.25f)
					{
						StartCoroutine(headbob.Shake(0.2f, 0.4f));
						mod.leftLegHealth = -4f;
						mod.rightLegHealth = -4f;
						mod.torsoHealth = -2f;
					}
					else // fallInjuryDistance
					{
						StartCoroutine(headbob.Shake(0.15f, 0.2f));
						mod.leftLegHealth = -2f;
						mod.rightLegHealth = -2f;
					}
				}

				playerAttributes.ApplyHealthModification(mod, true ); // always force it so that there isn't a delay in the injury to the leg
				if (ShowDebug)
					Debug.Log(Time.time + " PhysicsFPSWalker: <color=blue>landed from fall</color> - height diff " + ch + ", fall height start " + fallHeightStart );
			}

			// Clearing the start height here means each fall is judged only once.
			fallHeightStart = -1000f;
		}

		// Player condition is checked once per second, in priority order: passing out or
		// collapsing, then leg injuries (which start a limp), then the other conditions. Only a
		// player with none of them returns to full speed, and only while recovery is allowed.
		if (playerAttributeCounter >= 1f)
		{
			if (playerAttributes.IsPassingOut() || playerAttributes.IsCollapsing())
				playerAttributeModifier = 0.25f;
			else if (playerAttributes.IsLeftLegInjured())
			{
				// walk with a limp
				if (!doWalkWithLimp)
					StartCoroutine(WalkWithLimp(0.85f, 0.65f));
			}
			else if (playerAttributes.IsRightLegInjured())
			{
				// walk with a limp
				if (!doWalkWithLimp)
					StartCoroutine(WalkWithLimp(0.85f, 0.65f));
			}
			else if (playerAttributes.IsInjured())
				playerAttributeModifier = 0.8f;
			else if (playerAttributes.IsExhausted())
				playerAttributeModifier = 0.8f;
			else if (playerAttributes.IsChoking())
				playerAttributeModifier = 0.8f;
			else if (playerAttributes.IsTired())
				playerAttributeModifier = 0.8f;
			else // reset it, don't need to apply modifier since they're all within these checks above
			{
				if (allowRecovery)
				{
					playerAttributeModifier = 1f;
					doWalkWithLimp = false;
				}
			}


			playerAttributeCounter = 0;
		}

		playerAttributeCounter += deltaTime;

	}


	public virtual float GetPlayerAttributeModifier()
	{
		return playerAttributeModifier;
	}


	public virtual Vector3 GetPosition()
	{
		return _transform.position;
	}

	public virtual float GetHorizontalInput()
	{
		return horizontal;
	}


	public virtual float GetVerticalInput()
	{
		return vertical;
	}


	// handle keyboard input in editor
	public virtual void HandleTestEditorInputs( float deltaTime )
	{
		// The test keys work only when PlayerManager reports the editor.
		if (PlayerManager.IsEditor)
		{
			
			if(Input.GetKeyDown(KeyCode.O)) {

				HealthModification h = new HealthModification();
				h.radiation = 10;
				playerAttributes.ApplyHealthModification( h, true );

			}
			
			if(Input.GetKeyDown(KeyCode.Y))
			{
				HealthModification h = new HealthModification();
				h.health = -10;
				playerAttributes.ApplyHealthModification( h, true );
			}
			
			if(Input.GetKeyDown(KeyCode.P))
			{
				HealthModification h = new HealthModification();
				h.health = 50f;
				h.oxygen = 50f;
				h.stamina = 50f;
				h.radiation = -50f;
				playerAttributes.ApplyHealthModification( h, true );

				Person p = (Person)_transform.GetComponent( typeof( Person ) );
				p.AddLocalCurrency( 200000 );

				playerAttributes.UpdateResolve( 20 );

				playerInventory.AddAmmo(AmmoType.Energy, 60);
				playerInventory.AddAmmo(AmmoType.Fuel, 60);
				playerInventory.AddAmmo(AmmoType.Battery, 60);
				playerInventory.AddAmmo(AmmoType.Chemicals, 60);
				gameDataManager.SetPlayerData( "purchased_cargo_insurance", true );
			}
		}
	}


	/// <summary>
	/// Recounts the equipped upgrades about every 2 s. Only ShoeSpeed changes speed: each one adds
	/// 15% of defaultSpeed, so two of them with defaultSpeed 12 give 12 + 12 * 0.3 = 15.6.
	/// </summary>
	public virtual void HandleInventoryItemUpgrades( float deltaTime )
	{
		if (inventoryItemUpgradeCounter > 2f)
		{

			inventoryItemUpgradeCounter = 0;
			
			int speed = 0;
			int traction = 0;

			foreach (InventoryItemUpgrade item in playerInventory.GetInventoryItemUpgrades())
			{
				switch(item)
				{
				case InventoryItemUpgrade.HelmetBattery:
					break;
				case InventoryItemUpgrade.HelmetFilter:
					break;
				case InventoryItemUpgrade.SuitAltitude:
					break;
				case InventoryItemUpgrade.SuitSubsurface:
					break;
				case InventoryItemUpgrade.SuitRadiation:
					break;
				case InventoryItemUpgrade.ShoeSpeed:
					speed++;
					break;
				case InventoryItemUpgrade.ShoeTraction:
					traction++;
					break;
				default:
					
					break;
				}
			}
		
			float t = defaultSpeed + (defaultSpeed * (0.15f * speed));

			thresholdSpeed = t; // the current movement speed according to items
		}
		
		inventoryItemUpgradeCounter += deltaTime;
	}


	public virtual void SetEventSpeedModifier( float esm )
	{
		eventSpeedModifier = esm; // override the player speed with some value - -1 for none
	}


	public virtual void ResetEventSpeedModifier()
	{
		eventSpeedModifier = -1f;
	}


	public virtual Vector2 GetOriginalInput()
	{
		return originalAxisValues;
	}


	public virtual bool IsSuperMode()
	{
		return superMode;
	}




	/// <summary>
	/// Adds forces only while the player is controllable and no Stop, examine camera, terminal
	/// focus or kinematic state is active. Horizontal velocity itself is set in Update, so this
	/// method only adds thrust and extra gravity.
	/// </summary>
	public virtual void FixedUpdate()
	{
	
		fixedUpdatesPerFrame++;
		
		if (canControl && !IsStopping() && !playerManager.IsShowingExamineCamera() && !playerManager.IsFocussedOnTerminal() && !_rigidbody.isKinematic)
		{
			if (playerManager.InZeroG())
			{
				// The push is turned into the camera's frame, so pressing forward while looking up
				// thrusts upward in zero gravity.
				_rigidbody.AddForce( playerCameraTransform.TransformDirection( new Vector3 ( horizontal, 0f, vertical ) ) * ZeroGForceModifier );
			}
			else if (!playerManager.InSovitenZone())
			{
				
				// While falling, the extra downward push is FallingModifier, or a quarter of it
				// when running forward. The push is also rotated by the camera, so a tilted view
				// tilts the push. After terminal velocity, 5 units of upward force offset part of
				// it.
				if (playerDirection.IsFalling() && !playerDirection.IsGrounded() )
				{ // add falling velocity since the player isnt controlling it

					if (ShowDebug)
						Debug.Log(Time.time + " PhysicsFPSWalker: adding falling forces");

					Vector3 velocity = new Vector3();

					if (IsRunning() && playerDirection.IsMovingInDirection())
						velocity = playerCameraTransform.TransformDirection( new Vector3 ( horizontal * 0.6f, -1f * FallingModifier * 0.25f, vertical * 0.6f ) );
					else
						velocity = playerCameraTransform.TransformDirection( new Vector3 ( horizontal * 0.5f, -1f * FallingModifier, vertical * 0.5f ) );
					
					if (reachedTerminalVelocity)
						velocity += new Vector3(0f, 5f, 0f);

					_rigidbody.AddForce(velocity);
				}
				else if (playerDirection.GetBottomToFootAngle() > DoStepOverObstacleMinSlope )
				{
					if (playerDirection.IsGrounded())
						_rigidbody.AddForce(Vector3.down * FallingModifier);
				}
			}
		}
	}


	/// <summary>
	/// The velocity from PlayerDirection is clamped to zero or more, so a negative value gives no
	/// jump. Super mode multiplies it by 5 and running by 1.15, then the result times
	/// JumpForceModifier is applied once as a default-mode force. A crouching or prone player also
	/// starts StandUp.
	/// </summary>
	public virtual void PerformJump()
	{
		performingJump = true;

		float velocity = playerDirection.GetJumpVelocity();
		velocity = Mathf.Clamp(velocity, 0f, Mathf.Abs( velocity ));

		if (IsCrouching() || IsProne()) // stand up early to apply force
			StartCoroutine(StandUp());

		playerDirection.PrepareJump();
		
		playerJumpVelocity = velocity;

		if (IsSuperMode())
			playerJumpVelocity *= 5f;

		if (ShowDebug)
			Debug.Log(Time.time + " PhysicsFPSWalker: jumping" );

		// slightly modify it while running so that you can jump farther
		if (IsRunning())
		{
			playerJumpVelocity *= 1.15f;
		}

		_rigidbody.AddForce( new Vector3 ( 0f, playerJumpVelocity * JumpForceModifier, 0f ) );

		performingJump = false;
		lastEmergencyJumpTime = -1f;

	}


	// regular update is used to get player input for movement
	public virtual void Update()
	{

		// Order matters here: the raycasts run before any grounded or blocked query in this frame,
		// so the input handling below sees fresh contact data.
		fixedUpdatesPerFrame = 0;
		HandleTestEditorInputs(Time.deltaTime);
		HandleInventoryItemUpgrades(Time.deltaTime);

		playerDirection.PerformRaycasts(GroundedLayerMask, StepOverObstacleDistanceCheck);


		if (canControl && !playerManager.IsShowingExamineCamera() && !playerManager.IsPlayerInEscapeMenu())
		{
			
			vertical = replayer.GetAxis( 2 );
			horizontal = replayer.GetAxis( 3 );

			
			originalAxisValues.x = horizontal;
			originalAxisValues.y = vertical;
			
			if (ignoreMovement)
			{
				vertical = 0;
				horizontal = 0;
			}
			else
			{
					
				// Diagonal input above 1.1 in total is scaled down. The multiply by 10000, square
				// root and divide by 100 together equal a plain square root. For full diagonal
				// input, t = 1, tt = 0.25, and both axes drop from 1 to 0.75.
				float t = (Mathf.Abs( horizontal ) + Mathf.Abs( vertical )) - 1f;
				
				// slow down strafing
				if (t > 0.1f)
				{
					
					t *= 10000;
					t = Mathf.Sqrt (t);
					t /= 100;
					
					float tt = t * 0.25f;
					
					horizontal -= (horizontal * tt);
					vertical -= (vertical * tt);
					
				}
			}

			// always do headbob based on actual movement for forward/backward, left/right, running
			
			// update the vertical and horizontal headbob
			headbob.HandleMovement(vertical, horizontal, IsRunning(), isCrouching, isProne);

			Vector3 target = new Vector3(horizontal, 0f, vertical); // this is the x & z force or speed at which the character should walk

			
			// On keyboard the run button (id 12) must be held; on other controllers each press
			// toggles running. The toggle is cleared whenever the stick is idle or the robot talk
			// view is showing.
			if (InputHandler.GetControllerType() == Rewired.ControllerType.Keyboard)
			{
				if (replayer.GetButton( 12 ))
					_isRunning = true;
				else
					_isRunning = false;
			}
			else
			{
				if (replayer.GetButtonDown( 12 ))
					_isRunning = !_isRunning;
			}
				

			if (playerInteractiveRobot.IsPlayerTalkShowing())
				_isRunning = false;
			
			if (InputHandler.GetControllerType() != Rewired.ControllerType.Keyboard )
			{
				if (Mathf.Approximately(horizontal, 0f) && Mathf.Approximately(vertical, 0f))
					_isRunning = false;
			}

			// Speed multiplier table, checked in order. With thresholdSpeed 12, a normal run gives
			// 12 * 2.35 = 28.2 and a crouched walk gives 12 * 0.6 = 7.2. An event modifier above
			// zero takes priority over posture and exhaustion in both tables.
			if (_isRunning)
			{
				
				if (eventSpeedModifier > 0)
				{
					isRunningController = false;
					speedModifier = thresholdSpeed * eventSpeedModifier;
				}
				else if (IsProne())
				{
					isRunningController = false;
					speedModifier = thresholdSpeed * 0.33f;
				}
				else if (IsCrouching())
				{
					isRunningController = false;
					speedModifier = thresholdSpeed * 0.5f;
				}
				else if (playerAttributes.IsExhausted())
				{
					isRunningController = false;
					speedModifier = thresholdSpeed * 0.9f;
				}
				else
				{
					isRunningController = true;
					speedModifier = thresholdSpeed * RunningModifier;		
				}
			}
			else
			{
				isRunningController = false;
				speedModifier = thresholdSpeed;
				
				if (eventSpeedModifier > 0)
					speedModifier *= eventSpeedModifier;
				else if (IsProne())
					speedModifier *= 0.3f;
				else if (IsCrouching())
					speedModifier *= 0.6f;
				else if (playerAttributes.IsExhausted())
					speedModifier *= 0.9f;
			}

			if (!playerAttributes.HasBionicArm())
			{
				if (playerInventory.HasMiningDevice() && playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItemShooter() && playerManager.GetExamineObject().GetItemShooter().IsMiningTool())
					speedModifier *= 0.75f; // a quarter less speed if bionic arm is not installed and the device is a mining tool
			}

			if (!isBusy && !IsJumping())
			{

				// A jump press (id 10) jumps at once when grounded or still. In mid-air a press
				// only records its time, and a later mid-air press more than one second after that
				// record forces a jump; the recorded time is then refreshed either way.
				if (replayer.GetButtonDown( 10 ) )
				{
					if (playerDirection.IsGrounded() || playerDirection.IsStill())
					{
						PerformJump();
					}
					else
					{
						if (lastEmergencyJumpTime > 0)
						{
							if (Time.time - lastEmergencyJumpTime > 1f)
							{
								if (ShowDebug)
									Debug.Log(Time.time + " PhysicsFPSWalker: performing emergency jump");
								PerformJump();
							}
						}

						lastEmergencyJumpTime = Time.time;
						
						if (ShowDebug)
							Debug.Log(Time.time + " PhysicsFPSWalker: player is not grounded or still, can't jump");
					}
					
				}

				if (!lockCrouchControls)
				{
					// Pressing crouch (id 11) toggles between crouching and standing, and standing
					// up needs headroom from CanStandUp. Holding it for more than a second while
					// crouched goes prone and resets the hold timer.
					if (replayer.GetButtonDown( 11 ) )
					{
						if (!isCrouching)
							StartCoroutine(Crouch(CrouchSpeed, CrouchHeightModifier));
						else if (CanStandUp())
						{
							StartCoroutine(StandUp());
							crouchCounter = 0;
						}
					}
					else if (replayer.GetButton( 11 ) )
					{
						crouchCounter += Time.deltaTime;
						if (isCrouching && crouchCounter > 1f && !isProne)
						{
							StartCoroutine(Crouch(CrouchSpeed, ProneHeightModifier));
							crouchCounter = 0;
						}
					}
				}
			}

			if (PlayerManager.IsEditor)
			{
				if (Input.GetKeyDown( KeyCode.LeftBracket ) )
					superMode = !superMode;
			}

			// PlayerDirection gets the speed and the raw target before its own Update below blends
			// them into the current velocity that is used next.
			playerDirection.SetMovementSpeed(speedModifier);
			playerDirection.SetVelocity(target);

			UpdateDirectionAndPlayerState(Time.deltaTime); // for animation and audio updates
		}
		else
		{
			playerDirection.SetVelocity(Vector3.zero);
			headbob.HandleMovement(0f, 0f, false, isCrouching, isProne);
		}

		// let the player direction handle directions and movement interpolation
		playerDirection.Update(Time.deltaTime, playerAudio.GetGroundFrictionModifier(), IsRunning());

		if (canControl && !IsStopping())
		{
			if (!playerManager.IsShowingExamineCamera() && !playerManager.IsFocussedOnTerminal())
			{
				if (!_rigidbody.isKinematic && !playerManager.InZeroG() && !playerManager.InSovitenZone())
				{
					// When PlayerDirection asks for an x/z change, each axis is eased toward its
					// current velocity while y is left alone, so gravity and jumps keep working.
					// Air movement targets JumpInAirForceModifier times that velocity, and an axis
					// whose value is NaN is skipped.
					if (playerDirection.DoFixedUpdateXZVelocityChange())
					{
						if (playerDirection.IsGrounded() && !playerDirection.IsJumping())
						{
							
							if (!float.IsNaN( playerDirection.GetCurrentVelocity().x ) )
							{
								
								float x = Mathf.SmoothDamp(_rigidbody.velocity.x, playerDirection.GetCurrentVelocity().x, ref groundXVelocity, MovementModifierDuration);
								Vector3 vel = _rigidbody.velocity;
								vel.x = x;
								_rigidbody.velocity = vel;
							}
							
							if (!float.IsNaN( playerDirection.GetCurrentVelocity().z ) )
							{
								float z = Mathf.SmoothDamp(_rigidbody.velocity.z, playerDirection.GetCurrentVelocity().z, ref groundZVelocity, MovementModifierDuration);
								Vector3 vel = _rigidbody.velocity;
								vel.z = z;
								_rigidbody.velocity = vel;
							}
						}
						else
						{
							if (!float.IsNaN(playerDirection.GetCurrentVelocity().x ) )
							{
								float x = Mathf.SmoothDamp(_rigidbody.velocity.x, playerDirection.GetCurrentVelocity().x * JumpInAirForceModifier, ref airXVelocity, MovementModifierDuration);
								Vector3 vel = _rigidbody.velocity;
								vel.x = x;
								_rigidbody.velocity = vel;
							}
							
							if (!float.IsNaN(playerDirection.GetCurrentVelocity().z ) )
							{
								float z = Mathf.SmoothDamp(_rigidbody.velocity.z, playerDirection.GetCurrentVelocity().z * JumpInAirForceModifier, ref airZVelocity, MovementModifierDuration);
								Vector3 vel = _rigidbody.velocity;
								vel.z = z;
								_rigidbody.velocity = vel;
							}
						}
					}
					else if (playerDirection.IsSteppingOverObstacle())
					{
						float y = playerDirection.GetCurrentVelocity().y;
						Vector3 vel = _rigidbody.velocity;
						vel.y = y;
						_rigidbody.velocity = vel;
						
						if (ShowDebug)
							Debug.Log(Time.time + " PhysicsFPSWalker: adding step mantle velocity to y axis - " + _rigidbody.velocity.y );
					}
					else if (!playerDirection.IsJumping() 
					    && !playerDirection.IsFalling() 
					    && !performingJump 
					    )
					{
						_rigidbody.velocity = playerDirection.GetCurrentVelocity();
						if (ShowDebug)
							Debug.Log(Time.time + " PhysicsFPSWalker: resetting player velocity " + _rigidbody.velocity);
					}

				}
			}
			else if (playerManager.IsFocussedOnTerminal() || playerManager.IsBusyFocussingOnTerminal())
			{
				if (ShowDebug)
					Debug.Log(Time.time + " PhysicsFPSWalker: slowing player for terminal");
				// Eases the body to a stop over StopSmoothDampDuration while a terminal is
				// focused, instead of cutting the velocity at once.
				_rigidbody.velocity = Vector3.SmoothDamp( _rigidbody.velocity, Vector3.zero, ref stopVelocity, StopSmoothDampDuration );
			}
		}


		// Terminal focus keeps the camera at standing height even when prone or crouching;
		// otherwise the posture offsets are added to the camera height recorded at load.
		if (playerManager.IsFocussedOnTerminal() || playerManager.IsBusyFocussingOnTerminal())
			targetPlayerCameraPosition = new Vector3( 0f, defaultCameraHeight, 0f );
		else if (IsProne())
			targetPlayerCameraPosition = new Vector3( 0f, defaultCameraHeight + ProneHeightCameraAdjustment, 0f );
		else if (IsCrouching())
			targetPlayerCameraPosition = new Vector3( 0f, defaultCameraHeight + CrouchHeightCameraAdjustment, 0f );
		else
			targetPlayerCameraPosition = new Vector3( 0f, defaultCameraHeight, 0f );

		playerCameraTransform.localPosition = Vector3.SmoothDamp( playerCameraTransform.localPosition, targetPlayerCameraPosition, ref cameraTransformModifier, PlayerCameraTransformMoveDuration );


		// Clamping last means the limits hold after every velocity write made in this frame.
		ConstrainVelocities();

	}


	// if movement velocities are too high, it might cause issues with player movement
	public virtual void ConstrainVelocities()
	{
			// Each axis is clamped on its own rather than by total length, so diagonal ground
			// speed can reach about 1.41 times the limit. Running raises the limit to 5 * 2.35 =
			// 11.75 with the default values.
			float maxMovementVelocity = MaxMovementVelocity;
			
			if (IsRunning())
				maxMovementVelocity *= RunningModifier;
			
			// maximum velocity check, constrain the velocity in the direction the player is going
			if (_rigidbody.velocity.x < 0f && _rigidbody.velocity.x < maxMovementVelocity * -1f)
			{
				if (ShowDebug)
					Debug.Log(Time.time + " PhysicsFPSWalker: reached MaxMovementVelocity x < 0.0 = " + _rigidbody.velocity.x);
				_rigidbody.velocity = new Vector3(maxMovementVelocity * -1f, _rigidbody.velocity.y, _rigidbody.velocity.z);
			}
			
			if (_rigidbody.velocity.x > 0f && _rigidbody.velocity.x > maxMovementVelocity)
			{
				if (ShowDebug)
					Debug.Log(Time.time + " PhysicsFPSWalker: reached MaxMovementVelocity x > 0.0 = " + _rigidbody.velocity.x);
				_rigidbody.velocity = new Vector3(maxMovementVelocity, _rigidbody.velocity.y, _rigidbody.velocity.z);
			}
			if (_rigidbody.velocity.z < 0f && _rigidbody.velocity.z < maxMovementVelocity * -1f)
			{
				if (ShowDebug)
					Debug.Log(Time.time + " PhysicsFPSWalker: reached MaxMovementVelocity z < 0.0 = " + _rigidbody.velocity.z);
				_rigidbody.velocity = new Vector3(_rigidbody.velocity.x, _rigidbody.velocity.y, maxMovementVelocity * -1f);
			}
			if (_rigidbody.velocity.z > 0f && _rigidbody.velocity.z > maxMovementVelocity)
			{
				if (ShowDebug)
					Debug.Log(Time.time + " PhysicsFPSWalker: reached MaxMovementVelocity z > 0.0 = " + _rigidbody.velocity.z);
				_rigidbody.velocity = new Vector3(_rigidbody.velocity.x, _rigidbody.velocity.y, maxMovementVelocity);
			}
			
			// MaxDownwardsVelocity is a positive speed, so it is negated to compare against a
			// downward y.
			if (_rigidbody.velocity.y < 0f && _rigidbody.velocity.y < MaxDownwardsVelocity * -1f)
			{
				if (ShowDebug)
					Debug.Log(Time.time + " PhysicsFPSWalker: reached MaxDownwardsVelocity y < 0.0 = " + _rigidbody.velocity.y);
				// Any downward velocity faster than MaxDownwardsVelocity is capped to that speed,
				// still pointing downward.
				_rigidbody.velocity = new Vector3(_rigidbody.velocity.x, MaxDownwardsVelocity * -1f, _rigidbody.velocity.z);
			}
			
			// Upward speed is capped by the same per-axis rule, so strong jump forces or throws
			// are cut to MaxUpwardsVelocity.
			if (_rigidbody.velocity.y > 0f && _rigidbody.velocity.y > MaxUpwardsVelocity)
			{
				if (ShowDebug)
					Debug.Log(Time.time + " PhysicsFPSWalker: reached MaxUpwardsVelocity y > 0.0 = " + _rigidbody.velocity.y);
				_rigidbody.velocity = new Vector3(_rigidbody.velocity.x, MaxUpwardsVelocity, _rigidbody.velocity.z);
			}

	}


	// so that before you stand up you dont get stuck
	public virtual bool CanStandUp()
	{
		// Headroom is checked with a 3.5-unit ray straight up from the camera against the walkable
		// layers. Any hit on those layers blocks standing and plays a frustrated voice line.
		RaycastHit hit = new RaycastHit();

		if (Physics.Raycast (playerCameraTransform.position, Vector3.up, out hit, 3.5f, GroundedLayerMask))
		{
			if (ShowDebug)
				Debug.Log(Time.time + " PhysicsFPSWalker: can't stand up " + hit.transform.name );
			playerVocalAudio.SetFrustrated();
			return false;
		}

		return true;

	}


	/// <summary>
	/// While set, crouch input is ignored and StandUp exits at once; OnSceneLoaded clears it on
	/// every scene load.
	/// </summary>
	public virtual void SetLockCrouchControls( bool c )
	{
		lockCrouchControls = c;
	}


	public virtual bool IsLockingCrouchControls()
	{
		return lockCrouchControls;
	}

}
