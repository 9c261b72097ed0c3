/*
 * Flies a creature in circles around a fixed point, then visits its landing spots in turn, each
 * with an approach, a landing, a pause and a take-off, before it circles again. DoWork runs this
 * loop as a chain of coroutines. ApproachTarget steers forward while turning more sharply over
 * time, and OrientationToTarget moves and rotates onto a target transform. The spot index, the
 * current phase and the spot progress are saved in GameDataManager under keys built from the
 * object's GUID, so Start can read them back and finish an interrupted landing before the loop
 * begins.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class FlyingCritter : MonoBehaviour
{
	public Transform RotationPoint;
	public float RotationDistance = 5f;

	public float MaxSpeed = 15f;
	public float MinSpeed = 10;
	
	public float FlyInCircleDuration = 12f;	
	public float LandDuration = 8f; 

	public LandingSpot[] LandingSpots;

	public float WingFlapVolume = 1f;
	public float WingFlapMinDistance = 2f;
	public float WingFlapPitch = 0.9f;

	public float BatSoundVolume = 1f;
	public float BatSoundMinDistance = 2f;
	public float BatSoundPitch = 0.9f;

	public AudioClip[] WingFlapSound;
	public AudioClip[] BatSound;
	public AudioClip[] WingFlapTakeOffSound;

	private Transform _transform;
	private Rigidbody _rigidbody;
	private Animator _animator;	

	/// <summary>
	/// Captured once in Awake, so circling stays centred where RotationPoint was at startup even if
	/// that object later moves.
	/// </summary>
	private Vector3 rotationPosition;
	private Quaternion flyingRotation;
	private float startAltitude;
	private Transform startTransform;
	
	private AudioSource wingFlapAudio;
	private AudioSource batAudio;
	
	/// <summary>
	/// Forward speed shared by the movement coroutines: circling raises it toward MaxSpeed and
	/// approaching lowers it toward MinSpeed, at one unit per second.
	/// </summary>
	private float currentSpeed;

	private GameDataManager gameDataManager;
	/// <summary>
	/// Each key is the GUID plus a suffix. They hold the spot index (-1 while circling), the phase
	/// (0 circling, 1 approaching, 2 orienting) and the spot progress (0 landing, 1 taking off, 2
	/// done).
	/// </summary>
	private string landingKey;
	private string stateKey;
	private string landingSpotStateKey;
	
	private string guid;

	/// <summary>
	/// Not restored from saved data, so after a reload the loop starts again from the first spot.
	/// </summary>
	private int landingSpotCounter;

	public void Awake ()
	{
		_transform = transform;
		_rigidbody = (Rigidbody) _transform.GetComponent(typeof(Rigidbody));
		
		rotationPosition = RotationPoint.position;
		flyingRotation = _transform.rotation;
		startAltitude = _transform.position.y;
		startTransform = new GameObject().transform;		
		startTransform.position = _transform.position;
		startTransform.rotation = _transform.rotation;		

		// Separate sources on this object, so a bat call and a wing flap can sound at the same
		// time.
		var audioManager = AudioManager.GetInstance();
		wingFlapAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_wingflap");
		batAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_bat");
	}

	public IEnumerator Start ()
	{
		gameDataManager = GameDataManager.GetInstance();
		gameDataManager.Monitor(_transform);
		// The saved pose is applied before any coroutine starts moving the creature.
		_transform.position = gameDataManager.GetPosition(_transform);
		_transform.eulerAngles = gameDataManager.GetEulerAngles(_transform);

		_animator = (Animator) _transform.GetComponent(typeof(Animator));

		wingFlapAudio.volume = WingFlapVolume;
		wingFlapAudio.minDistance = WingFlapMinDistance;
		wingFlapAudio.pitch = WingFlapPitch;

		batAudio.volume = BatSoundVolume;
		batAudio.minDistance = BatSoundMinDistance;
		batAudio.pitch = BatSoundPitch;

		// GetGUID reads gameDataManager, so these keys can only be built after it is assigned
		// above.
		landingKey = RuntimeServices.op_Addition(GetGUID(), "_landing");
		stateKey = RuntimeServices.op_Addition(GetGUID(), "_state");
		landingSpotStateKey = RuntimeServices.op_Addition(GetGUID(), "_landing_spot_state");
		
		// A value of -1 means the creature was circling or nothing was stored, so the normal loop
		// starts directly.
		var ls = (int) gameDataManager.GetData(landingKey, -1);
		if(ls >= 0) // Make sure we got something here
		{
			currentSpeed = MinSpeed;
			
			var landingSpot = LandingSpots[ls];
			
			var state = (int) gameDataManager.GetData(stateKey, -1);
			var landingSpotState = (int) gameDataManager.GetData(landingSpotStateKey, -1);

			// Progress 0 means the landing was unfinished. A stop mid-approach (phase 1) resumes
			// the approach; otherwise it goes straight to the final orientation. Any other
			// progress, including 2 or a missing value, replays only the take-off.
			if(landingSpotState == 0)
			{ 
				if(state == 1)
					yield return StartCoroutine(ApproachTarget(landingSpot.landing));
				
				// Not awaited, so the half-second animation pulse runs alongside the orientation.
				StartCoroutine(UpdateFlyingStateAnimation(1));
				yield return StartCoroutine(OrientationToTarget(landingSpot.landing, 1f, 0.1f));
				yield return new WaitForSeconds(1.0f);				
			}
			 			
			StartCoroutine(UpdateFlyingStateAnimation(2));
			
			gameDataManager.SetData(landingSpotStateKey, 1);
			yield return StartCoroutine(ApproachTarget(landingSpot.takeOff));
			yield return StartCoroutine(OrientationToTarget(landingSpot.takeOff, 6f, 10f));

			gameDataManager.SetData(landingSpotStateKey, 2);
		}
		
		StartCoroutine(DoWork());
		StartCoroutine(PlayBatSounds());
	}
	
	private string GetGUID()
	{		
		// Looked up once and cached for the later key builds.
		if(String.IsNullOrEmpty(guid))
			guid = gameDataManager.GetGUID(_transform.gameObject);
		
		return guid;
	}
	
	public IEnumerator PlayBatSounds()
	{
		while(true)
		{
			if(!batAudio.isPlaying)
			{
				// The integer Range excludes its upper bound, so any index from 0 to Length-1 can
				// be chosen.
				batAudio.clip = BatSound[UnityEngine.Random.Range(0, BatSound.Length)];
				batAudio.Play();
			}
			
			// A new clip is chosen only after the previous one has finished, and this is checked
			// every five seconds.
			yield return new WaitForSeconds(5f);
		}
	}
	
	/// <summary>
	/// Each animation event replaces whatever wing clip is currently playing.
	/// </summary>
	public void HandleAnimationEventWingFlap()
	{
		wingFlapAudio.clip = WingFlapSound[UnityEngine.Random.Range(0, WingFlapSound.Length)];
		wingFlapAudio.Play();
	}
	
	public void HandleAnimationEventWingFlapTakeOff()
	{
		wingFlapAudio.clip = WingFlapTakeOffSound[UnityEngine.Random.Range(0, WingFlapTakeOffSound.Length)];
		wingFlapAudio.Play();
	}
	
	public void HandleAnimationEventTakeOff()
	{
		
	}

	public IEnumerator FlyInCircle(float duration)
	{
		gameDataManager.SetData(stateKey, 0);
		// Clearing the spot index means a reload during circling skips the landing restore in
		// Start.
		gameDataManager.SetData(landingKey, -1);

		var counter = 0f;
		while(counter < duration)
		{
			// The angle is in degrees per frame. At speed 15 that is 7.5 degrees per second, so
			// one full circle takes 48 seconds.
			_transform.RotateAround(rotationPosition, Vector3.up * RotationDistance, currentSpeed * Time.deltaTime * 0.5f);			
			currentSpeed = Mathf.Clamp(currentSpeed + Time.deltaTime, MinSpeed, MaxSpeed);

			counter += Time.deltaTime;

			yield return null;
		}
	}

	public IEnumerator UpdateFlyingStateAnimation(int state)
	{
		// Callers pass 1 before landing and 2 before take-off. The parameter is reset to 0 after
		// half a second, so the Animator sees a short pulse.
		_animator.SetInteger("FlyingState", state);
		yield return new WaitForSeconds(0.5f);
		_animator.SetInteger("FlyingState", 0);
	}

	public IEnumerator ApproachTarget(Transform target)
	{
		gameDataManager.SetData(stateKey, 1);

		Vector3 targetDir = target.position - _transform.position;
		var rotationSpeed = 0.1f;
		Quaternion rotation = new Quaternion();

		// Stops once the squared distance is 60 or less, about 7.75 units. Movement always follows
		// the creature's own forward axis, so it closes in only by turning.
		while(targetDir.sqrMagnitude > 60) 
		{			
			_transform.position = Vector3.MoveTowards(_transform.position, _transform.position + _transform.forward, Time.deltaTime * currentSpeed);			
			currentSpeed = Mathf.Clamp(currentSpeed - Time.deltaTime, MinSpeed, MaxSpeed);

			targetDir = target.position - _transform.position;
			rotation = Quaternion.LookRotation(targetDir);
			_transform.rotation = Quaternion.Slerp(_transform.rotation, rotation, Time.deltaTime * rotationSpeed);
			// Turn rate starts at 0.1 and grows by one per second up to 6. Early frames barely
			// turn, which makes the path an arc rather than a sharp swing.
			rotationSpeed = Mathf.Clamp(rotationSpeed + Time.deltaTime, 0.1f, 6f);

			yield return null;
		}
	}
	
	/// <summary>
	/// Each axis matches if the values agree after rounding to one decimal, or failing that after
	/// rounding to whole numbers. For example, 2.6 and 2.9 differ at one decimal but both round to
	/// 3, so the gap tolerated can approach one unit.
	/// </summary>
	public bool Equals(Vector3 v1, Vector3 v2)
	{		
		var x = Math.Round(v1.x, 1) == Math.Round(v2.x, 1);
		var y = Math.Round(v1.y, 1) == Math.Round(v2.y, 1);
		var z = Math.Round(v1.z, 1) == Math.Round(v2.z, 1);

		if(!x)
			x = Math.Round(v1.x) == Math.Round(v2.x);
		if(!y)
			y = Math.Round(v1.y) == Math.Round(v2.y);
		if(!z)
			z = Math.Round(v1.z) == Math.Round(v2.z);
	    
		return x && y && z;
	}

	public IEnumerator OrientationToTarget(Transform target, float rotationSpeed, float minRotation)
	{
		gameDataManager.SetData(stateKey, 2);

		var counter = 0f;
		// When time runs out the creature simply stays where it has got to, even if it has not
		// matched the target.
		while(counter < 10f) //10f is the max time of this routine
		{
			_transform.position = Vector3.MoveTowards(_transform.position, target.position, Time.deltaTime * currentSpeed);			
			// Landing uses rate 1 with a 0.1 degree tolerance, and take-off uses rate 6 with 10
			// degrees.
			_transform.rotation = Quaternion.Lerp(_transform.rotation, target.rotation, Time.deltaTime * rotationSpeed);
			
			if(Equals(_transform.position, target.position) && Quaternion.Angle(_transform.rotation, target.rotation) < minRotation)
				break;

			counter += Time.deltaTime;
			yield return null;
		}
	}
	
	private LandingSpot GetNextLandingSpot()
	{
		// Wraps to the first spot after the last, so the spots are visited in order again and
		// again.
		if(landingSpotCounter > LandingSpots.Length - 1)
			landingSpotCounter = 0;
		
		var result = LandingSpots[landingSpotCounter];
		// Saved before the approach, so a reload knows which spot was in progress.
		gameDataManager.SetData(landingKey, landingSpotCounter);
		landingSpotCounter++;

		return result;
	}

	public IEnumerator DoWork()
	{
		currentSpeed = MaxSpeed;

		// The float Range includes both ends, so with a duration of 12 the circling lasts between
		// 10 and 12 seconds.
		yield return StartCoroutine(FlyInCircle(UnityEngine.Random.Range(FlyInCircleDuration - 2, FlyInCircleDuration)));
		
		while(true)
		{
			var ls = GetNextLandingSpot();
			
			gameDataManager.SetData(landingSpotStateKey, 0);			
			yield return StartCoroutine(ApproachTarget(ls.landing));
			
			StartCoroutine(UpdateFlyingStateAnimation(1));
			yield return StartCoroutine(OrientationToTarget(ls.landing, 1f, 0.1f));
			yield return new WaitForSeconds(1.0f);

			// Awaited here, so the take-off waits for the pulse to end, unlike the resume path in
			// Start.
			yield return StartCoroutine(UpdateFlyingStateAnimation(2));

			gameDataManager.SetData(landingSpotStateKey, 1);
			yield return StartCoroutine(ApproachTarget(ls.takeOff));
			yield return StartCoroutine(OrientationToTarget(ls.takeOff, 6f, 10f));
		
			gameDataManager.SetData(landingSpotStateKey, 2);
			yield return StartCoroutine(FlyInCircle(UnityEngine.Random.Range(FlyInCircleDuration - 2, FlyInCircleDuration)));
		}
	}
}
