/*
 * Drives a NavMeshAgent bot that wanders the nav mesh, looping a movement sound and spinning a
 * transform while it travels. Awake caches components, creates the bot's audio source through
 * AudioManager and registers the transform with GameDataManager. Start builds a NavMeshClient from
 * the optional destination transforms and registers it with NavigationMeshManager. Each Update
 * samples a position-based velocity, then asks NavigationMeshManager for the next destination. It
 * does so on a randomized timer when DestinationResetInSecs is above zero, and otherwise from
 * velocity and arrival checks. The same velocity check decides whether the sound plays and the
 * transform rotates.
 */
using UnityEngine;
using UnityEngine.AI;

[System.Serializable]
public class SimpleBotOnNavMesh : MonoBehaviour 
{
	[Header("Rotation")]
	[Tooltip("Rotation speed modifier on the X axis")]
	public float RotationSpeed = 3f;
	
	[Header("NavMeshRelated")]
	public float BaseOffset = 0.5f;
	public float MinVelocitySqrMagnitudeMovement = 0.01f;
	public Transform NavMeshTransform;
	public AudioClip MovementSound;
	[Tooltip("Restrict object to a specific navigation path.")]
	public int TraversableAreaMask = 0;

	[Header("Nav Style - Time and Distance")]
	[Tooltip("Only time based or destination nav style can be used, not both.  DestinationResetInSecs is ranged by up to half.")]
	public float DestinationResetInSecs = 8f;
	public float DestinationTravelRadius = 15f;
	
	[Header("Nav Style - Destinations")]
	[Tooltip("Only time based or destination nav style can be used, not both.")]
	public Transform[] NavDestinations;
	
	
	public bool DoDebug = false;
	
	//properties
	NavMeshAgent navAgent;
	
	GameDataManager 	gameDataManager;
	
	Transform 		_transform;
	Rigidbody 		_rigidbody;
	AudioSource		botAudio;
	NavMeshClient	navMeshClient;

	float counter 				= 0;
	Vector3 destination 		= Vector3.zero;
	float nextDestinationResetInSecs = 0;
	
	float notMovingCounter 		= 0;		
	
	//custom velocity system
	private Vector3 _velocity;
	private float velocityCounter = 0f;
	private Vector3 lastPosition;
	
	public void Awake() {
		_transform = transform;
		_rigidbody = _transform.GetComponent(typeof(Rigidbody)) as Rigidbody;

		if (!NavMeshTransform) 
			NavMeshTransform = _transform;
		
		// Setup our howler speaker source
		AudioManager audioManager = AudioManager.GetInstance();
		
		botAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_bot");
		botAudio.clip = MovementSound;
		botAudio.minDistance = 2f;
		botAudio.loop = true;
		
		//monitor
		gameDataManager = GameDataManager.GetInstance();
		gameDataManager.Monitor(_transform);
		
		navAgent = _transform.GetComponent(typeof(NavMeshAgent)) as NavMeshAgent;
		// With automatic traversal off, the agent does not cross off-mesh links on its own.
		navAgent.autoTraverseOffMeshLink = false;
		
	}
	
	public void Start() {
		
		// Stays null when no destination transforms are set. Their positions are copied once here,
		// so moving those transforms later does not change the route.
		Vector3[] destinations = null;
		
		if (NavDestinations != null && NavDestinations.Length > 0) {
			destinations = new Vector3[NavDestinations.Length];
			//copy vectors
			for (int i=0; i<NavDestinations.Length; i++) {
				destinations[i] = NavDestinations[i].position;
			}			
		}
		
		//register with navigation mgr
		navMeshClient = new NavMeshClient(navAgent, DestinationTravelRadius, false, 0, destinations, 0.5f);
		
		NavigationMeshManager.Register(navMeshClient);
		
		// When both styles are set, only this warning results; Update still follows the timer
		// branch because DestinationResetInSecs is above zero.
		if (NavDestinations != null && NavDestinations.Length > 0 && DestinationResetInSecs > 0)
			Debug.LogWarning("Either destination or time based navigation can be used, not both");
			
		nextDestinationResetInSecs = DestinationResetInSecs;
		
		//choose based on level rating
		if (GameDataManager.GetLevelComplexityRating() == LevelComplexityRating.VeryComplex)
			navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
		else
			navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.MedQualityObstacleAvoidance;
		
	}
	
	public void Update() {
	
		//custom velocity, sampled every half second
		_velocity = (_transform.position - lastPosition) / Time.deltaTime;
		if (velocityCounter > 0.5f) {
			velocityCounter = 0;
			lastPosition = _transform.position;
		}
		velocityCounter += Time.deltaTime;
		
		bool moving = NavigationMeshManager.IsCloseEnough(_velocity, Vector3.zero);
		
		if (DestinationResetInSecs <= 0) {
			//only basing on velocity
			
			if (moving) {
						
				// destination starts at Vector3.zero, so this XZ comparison with the origin lets
				// the first pass pick a destination.
				bool nearDestination = NavigationMeshManager.IsCloseEnough(new Vector2(destination.x, destination.z), Vector2.zero);
				bool nearDestination2 = NavigationMeshManager.IsCloseEnough(navMeshClient, destination);
				
				// A new destination is also forced once notMovingCounter passes 10 s; that counter
				// grows only in frames where moving is true and resets on each new pick.
				if (nearDestination
				    || nearDestination2 
				    || notMovingCounter > 10f
				    ) {
					
					notMovingCounter = 0;
					destination = NavigationMeshManager.GetNextDestination(navMeshClient);
					
					navAgent.SetDestination(destination);
				} 
				
				notMovingCounter += Time.deltaTime;
			}
			
		} else {
			//reset base on time, then distance
			
			if (counter >= nextDestinationResetInSecs) {
				counter = 0;
				// Random factor between 0.5 and 1: with the default 8 s, the next reset comes
				// after 4 to 8 s.
				nextDestinationResetInSecs = (DestinationResetInSecs * Random.Range(1f, 0.5f));
				destination = NavigationMeshManager.GetNextDestination(navMeshClient);
				if (navAgent.enabled && navAgent.isOnNavMesh) {
					navAgent.SetDestination(destination);
				}
			}
			
			counter += Time.deltaTime;
		}
		
		// Applied every frame, so inspector changes to BaseOffset take effect while running.
		navAgent.baseOffset = BaseOffset;
		
		if(moving) {
			
			//howler move - slow down/pause when we stop moving
			//gotta stop it, cant restart from position because it sounds jilted
			if (botAudio.isPlaying) 
				botAudio.Stop();
			
		} else {
			
			//only play if we're moving!
			if (!botAudio.isPlaying) {
				botAudio.Play();
			}
			
			//rotate X based on our speed
			if (RotationSpeed > 0) {
				// Transform.Rotate takes degrees, so RotationSpeed 3 turns NavMeshTransform 3
				// degrees per second about its local X axis.
				NavMeshTransform.Rotate(new Vector3(RotationSpeed * Time.deltaTime, 0, 0));
			}
			
		}
	}
}
