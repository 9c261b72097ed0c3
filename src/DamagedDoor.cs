/*
 * Drives a damaged door that can jerk between its start position and DamagePositionTransform. When
 * RandomOpenClose is set and the saved flag allows it, Start launches HandleRandomOpenClose, which
 * repeats move, wait, return, wait. The loop runs until StopHandleRandomClose is called, as
 * DamageDoorTrigger does, or until Health reports death. It then sparks, returns the door unless
 * dead, calls SetNo on the player's vocal audio and stores the PlayerDataKeyName flag. Separately,
 * Update checks about once a second whether the camera is near and facing the door, and
 * MonitorHealth moves the door once when Health dies.
 */
using UnityEngine;
using System;
using System.Collections;
using SimpleJSON;
using Random = UnityEngine.Random;

[Serializable]
public class DamagedDoor : MonoBehaviour {

	public	String PlayerDataKeyName = "noticed_";
	public	float TriggerDistance = 200;
	public	float DirectionAccuracy = 0.9f;
	public	bool RequireBlacklightHelmet;
	public	Transform DamagePositionTransform;
	public	bool RandomOpenClose;
	public	ElectricalSpark Sparks;
	public	AudioClip[] CollisionAudio;
	private	Transform _transform;
	private	AudioSource doorAudio;
	private	Vector3 startGlobalPosition;
	/// <summary>
	/// Seconds ResetDoor spends moving toward the start; HandleRandomOpenClose rerolls it before
	/// each cycle.
	/// </summary>
	private	float maxMoveTime = 0.1f;
	private	Transform playerCamera;
	private	PlayerHelmet playerHelmet;
	private	PlayerInteractiveRobot playerInteractiveRobot;
	private	PlayerVocalAudio playerVocalAudio;
	private	GameDataManager gameDataManager;
	private	Health health;
	private	float counterLimit = 2.0f;
	private	float counter = 0;
	private String handleRandomKey;
	private	bool doHandleRandomClose = false;
	private bool isMovingDoor = false;
	private	bool openedDoorFromHealth = false;
	private	float healthCounter;

    public DamagedDoor () {
    	// public
    	PlayerDataKeyName = "noticed_";
    	TriggerDistance = 200;
    	DirectionAccuracy = 0.9f;

    	// private
    	maxMoveTime = 0.1f;
    	counterLimit = 2.0f;
    }

    /// DamagedDoor...Awake:
	public virtual void Awake() {

		_transform = transform;
		// Captured before Start applies any saved position, so this is the scene placement the
		// door returns to.
		startGlobalPosition = _transform.position;
		gameDataManager = GameDataManager.GetInstance ();

		// audio
		AudioManager audioManager =  AudioManager.GetInstance();
		doorAudio = audioManager.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_door");
		doorAudio.minDistance = 1.5f;
		doorAudio.priority = 100;

		// health
		health = (Health)_transform.GetComponent(typeof(Health));
		// The random cycle and MonitorHealth both query Health, so the door cannot work without
		// one.
		if(!health) {
			throw new UnityException("Missing Health componenet!");
		}
	}

	/// DamagedDoor...Start:
	public virtual void Start() {

		// set position first
		_transform.position = gameDataManager.GetPosition(_transform);

		// variable for handling damaged door collision
		handleRandomKey = gameDataManager.GetGUID(_transform.gameObject) + "_handle_random";

		// grab health status
		openedDoorFromHealth = gameDataManager.GetPlayerData(gameDataManager.GetGUID(_transform.gameObject) + "_opened_door_from_health", false);

		if(RandomOpenClose) {
			// Passes true as the default, so the cycle starts unless a false flag has been stored,
			// which StopHandleRandomClose does.
			if(gameDataManager.GetData(handleRandomKey, true)) {
				doHandleRandomClose = true;
				StartCoroutine(HandleRandomOpenClose());
			}
			else {
				if(Sparks) StartCoroutine(Sparks.Activate());
			}
		}

		// check to see if player is using health to handle door event
		if(openedDoorFromHealth) _transform.position = DamagePositionTransform.position;

		GameObject playerGameObject = GameObject.FindWithTag("Player");
		PlayerManager playerManager = (PlayerManager)playerGameObject.transform.GetComponent(typeof(PlayerManager));
		// Requires a Player-tagged object with a PlayerManager and a Neck/PlayerCamera child.
		playerCamera = (Transform)playerGameObject.transform.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
		playerHelmet = playerManager.GetPlayerHelmet();
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		counterLimit = Random.Range(1.0f, 1.1f);
	}

	public virtual bool IsHandlingRandomClose() {
		return doHandleRandomClose;
	}

	public virtual bool DidHandlingRandomClose() {
		return gameDataManager.GetData(handleRandomKey, false);
	}

	public virtual void StopHandleRandomClose() {
		doHandleRandomClose = false;
		gameDataManager.SetData(handleRandomKey, doHandleRandomClose);
	}

	public virtual IEnumerator HandleRandomOpenClose() {

		while(doHandleRandomClose) {

			if(health.IsDead()) {
				break;
			}

			// While the component is disabled, the loop just waits a frame at a time.
			if(enabled) {
				maxMoveTime = Random.Range(0.2f, 1.1f);
				yield return StartCoroutine(MoveDoor(Random.Range(0.7f, 1.0f)));

				// Stopping and death are checked after every yield, so the cycle ends at the next
				// step rather than after a full pass.
				if(!doHandleRandomClose) {
					break;
				}

				if(health.IsDead()) {
					break;
				}

				yield return new WaitForSeconds(5.0f);

				if(!doHandleRandomClose) {
					break;
				}

				if(health.IsDead()) {
					break;
				}

				yield return StartCoroutine(ResetDoor(Random.Range(4.0f, 9.0f)));

				if(!doHandleRandomClose) {
					break;
				}

				if(health.IsDead()) {
					break;
				}

				yield return new WaitForSeconds(2.0f);

				if(!doHandleRandomClose) {
					break;
				}

				if(health.IsDead()) {
					break;
				}
			}
			yield return null;
		}

		// Reached once the cycle stops, whether through StopHandleRandomClose or death.
		if(Sparks) StartCoroutine(Sparks.Activate());
		maxMoveTime = 0.5f;

		// if the player is dead, leave it open
		if(!health.IsDead()) StartCoroutine(ResetDoor(Random.Range(8.0f, 10.0f)));

		yield return new WaitForSeconds(0.5f);
		playerVocalAudio.SetNo();

		if(!String.IsNullOrEmpty(PlayerDataKeyName) && !gameDataManager.HasPlayerDataKey(PlayerDataKeyName)) {
			gameDataManager.SetPlayerData(PlayerDataKeyName, true);
		}
	}

	public virtual IEnumerator ResetDoor(float multiplier) {

		float counter = 0;

		doorAudio.clip = CollisionAudio[Random.Range(0, CollisionAudio.Length)];
		doorAudio.Play();

		// Each frame covers deltaTime times multiplier of the remaining gap, so the door
		// approaches the start but may not reach it; with multiplier 8 at 60 frames a second, 0.5
		// seconds closes about 98 percent.
		while(counter < maxMoveTime) {
			_transform.position = Vector3.Lerp(_transform.position, startGlobalPosition, Time.deltaTime * multiplier);
			counter += Time.deltaTime;
        	yield return null;
		}

		gameDataManager.SetPositionAndEulerAngles(_transform, false);
	}

	public virtual IEnumerator MoveDoor(float multiplier) {

		// global var for door moving
		isMovingDoor = true;

		// set audio
		float counter = 0;
		doorAudio.clip = CollisionAudio[Random.Range(0, CollisionAudio.Length)];
		doorAudio.Play();

		// Duration in seconds is the clip count times multiplier; three clips at 0.8 give 2.4
		// seconds.
		float aDuration = CollisionAudio.Length * multiplier;
		var aStart = Time.time;
		float aTimer = Time.time - aStart;
		float aRate = 0; 


		while (aTimer < aDuration) {
			aTimer = Time.time - aStart;
			aRate = aTimer / aDuration;
			// Smootherstep, 6t^5 minus 15t^4 plus 10t^3, eases the lerp factor from 0 to 1.
			aRate = aRate*aRate*aRate * (aRate * (6f*aRate - 15f) + 10f);

			// The lerp runs from the current position, so movement compounds; the last frame has a
			// factor of at least 1, which Vector3.Lerp clamps, leaving the door exactly on the
			// target.
			_transform.position = Vector3.Lerp(_transform.position, DamagePositionTransform.position, aRate);
			yield return null;
		}

		gameDataManager.SetPositionAndEulerAngles(_transform, false);

		isMovingDoor = false;
	}

	public virtual float Dot(Vector3 forward, Vector3 direction) {
		return forward.x * direction.x + forward.y * direction.y + forward.z * direction.z;
	}

    public virtual void MonitorHealth(float deltaTime) {

    	// The death check runs only after more than 1.021 seconds of accumulated time, then the
    	// counter restarts.
    	if(healthCounter > 1.021f) {
    		healthCounter = 0;

    		if(!openedDoorFromHealth && health.IsDead() && !isMovingDoor) {
    			StartCoroutine(MoveDoor(1.0f));
    			openedDoorFromHealth = true;
    			gameDataManager.SetData(gameDataManager.GetGUID(_transform.gameObject) + "_opened_door_from_health", openedDoorFromHealth);
    		}
	    }
		healthCounter += deltaTime;
    }

	public virtual void Update() {

		if(!doHandleRandomClose) {
		    // The facing check happens every 1 to 1.1 seconds and stops once the player data flag
		    // is true.
		    if(counter > counterLimit) {
		        counter = 0;
		        counterLimit = Random.Range(1, 1.1f);

		        if(!gameDataManager.GetPlayerData(PlayerDataKeyName, false)) {
		        	WatchPlayerDirection();
		        }
		    }
			counter += Time.deltaTime;
		}

		MonitorHealth(Time.deltaTime);
	} 

	public virtual void WatchPlayerDirection() {

		Vector3 directionVector = _transform.position - playerCamera.position;
		// Squared length is compared with TriggerDistance, so the default 200 means a reach of
		// about 14.1 units.
		var distance = directionVector.sqrMagnitude;

		// check distance
		if(distance < TriggerDistance) {

			// normalize
			Vector3 normalizedDirection = directionVector.normalized;
			float dotProduct = Dot(normalizedDirection, playerCamera.forward);

			// Both vectors are unit length, so the dot is the cosine of the angle; above 0.9 means
			// the camera looks within about 26 degrees of the door.
			if(dotProduct > DirectionAccuracy) {
				if(!gameDataManager.HasPlayerDataKey(PlayerDataKeyName)) {
					gameDataManager.SetPlayerData(PlayerDataKeyName, true);
				}
			}
		}
	}
}
