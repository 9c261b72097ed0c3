/*
 * Drives a creature whose bones hang under UpTransform: it rises to a raised position when hurt or
 * dead, lowers again, and damages the player on contact. Up/down progress is saved in
 * GameDataManager under keys built from the GameDataSerializable GUID, so a reloaded scene
 * restores it in Start. Update polls on a randomized interval and starts the Up and Down
 * coroutines. Those coroutines share the isMoving and isUp flags, and every caller checks isMoving
 * before starting another move. ShowPain runs a rise-wait-lower reaction after damage, guarded by
 * isShowingPain.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AlienSlug : MonoBehaviour {
	
	[Tooltip("The parent transform to move all bones upwards")]
	public Transform UpTransform;
	
	[Tooltip("If checked, slug starts up and is triggered down")]
	public bool StartUp;
	
	[Tooltip("PDK to set to cause a slug that is up to travel down")]
	public string StartUpReleasePDK;
	
	public AudioClip MovingSound;
	
	public AudioClip[] CollisionDamageSounds;
	
	public bool DoDebug;
	
	[Tooltip("Apply some force and torque at startup so they have movement")]
	public float ForceDurationAtStartup = 2.1f;
	public Vector3 ForceAmount = new Vector3(0, 0, 5.0f);
	public Vector3 ForceTorque = new Vector3(0, 0, 0);
	
	private Transform _transform;
	private Animator _animator;

	private Vector3 downPosition;
	private Vector3 upPosition;
	
	private bool movedDown;
	
	private Health health;
	private GameDataSerializable gameDataSerializable;
	private GameDataManager gameDataManager;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private Collider playerCollider;
	
	private AudioSource slugAudio;
	
	private Rigidbody _rigidbody;
	
	private bool startedUp;
	private bool isMoving;
	private bool isUp;
	
	private float lastCollisionTime = -1;
	
	private float counter;
	/// <summary>
	/// Initial polling interval for Update; after the first trigger it is re-rolled between 0.9 and
	/// 1.21 seconds.
	/// </summary>
	private float counterMax = 0.983f;
	private bool isShowingPain;
	
	public virtual void Awake () {
		
		_transform = transform;
		
		gameDataManager = GameDataManager.GetInstance();
		
		_animator = (Animator)_transform.GetComponent(typeof(Animator));
		health = (Health)_transform.GetComponent(typeof(Health));
		
		// The scene position is the lowered pose; the raised pose is 2.5 to 3 units above it,
		// rolled once per instance so slugs differ in height.
		downPosition = UpTransform.position;
		upPosition = UpTransform.position + (Vector3.up * Random.Range(2.5f, 3.0f));
		
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		
		Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		
		playerCollider = playerManager.GetPlayerCollider();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		
		AudioManager am = AudioManager.GetInstance();
		slugAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_slug_audio");
		slugAudio.clip = MovingSound;
		
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		
	}
	
	public virtual IEnumerator Start () {
		
		_animator.speed = Random.Range(0.6f, 1.1f);
		
		// Saved state is read before the StartUp logic, so a StartUp slug is forced up only on its
		// first run; the _started_up key stops this from repeating after a reload.
		isUp = gameDataManager.GetData(gameDataSerializable.GUID + "_is_up", false);
		movedDown = gameDataManager.GetData(gameDataSerializable.GUID + "_moved_down", false);
		if (isUp) UpTransform.position = upPosition;
		
		if (StartUp) {
			
			startedUp = gameDataManager.GetData(gameDataSerializable.GUID + "_started_up", false);
			
			if (!startedUp) {
				
				isUp = true;
				gameDataManager.SetData(gameDataSerializable.GUID + "_is_up", isUp);
				
				UpTransform.position = upPosition;
				startedUp = true;
				gameDataManager.SetData(gameDataSerializable.GUID + "_started_up", startedUp);
				
			}
			
		}
		
		if (health.IsDead()) {
			
			// A dead slug is snapped to the raised pose without animating.
			UpTransform.position = upPosition;	//	Past the wall
			
		} else {
			
			yield return new WaitForSeconds(Random.Range(0.1f, 1.5f));
			
			// Local counter, separate from the field that Update uses for polling.
			float counter = 0;
			
			// Force and torque are applied once per physics step until the accumulated time
			// reaches ForceDurationAtStartup.
			while (counter < ForceDurationAtStartup) {
				
				_rigidbody.AddForce(ForceAmount);
				_rigidbody.AddTorque(ForceTorque);
				
				counter += Time.deltaTime;
				
				yield return new WaitForFixedUpdate();
				
			}
			
		}
		
	}
	
	public virtual IEnumerator Up () {
		
		isMoving = true;
		slugAudio.clip = MovingSound;
		slugAudio.Play();
		
		// The rise lasts exactly as long as the moving sound clip, so sound and motion end
		// together.
		float duration = slugAudio.clip.length;
		float startTime = Time.time;
		float timeDiff = (Time.time - startTime);
		float amount = 0;
		
		Vector3 start = UpTransform.position;
		Vector3 end = upPosition;
		
		while (timeDiff < duration) {
			
			timeDiff = Time.time - startTime;
			
			amount = (timeDiff / duration);
			
			// Smootherstep easing 6t^5 - 15t^4 + 10t^3, e.g. t = 0.5 gives 0.125 * (0.5 * (3 - 15)
			// + 10) = 0.5. On the last frame t can exceed 1, but Vector3.Lerp clamps it, so the
			// end pose is reached exactly.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			
			UpTransform.position = Vector3.Lerp(start, end, amount);
			
			yield return null;
			
		}
		
		// State is saved only after the motion completes.
		isUp = true;
		gameDataManager.SetData(gameDataSerializable.GUID + "_is_up", isUp);
		isMoving = false;
		
	}
	
	public virtual IEnumerator Down () {
		
		isMoving = true;
		
		slugAudio.clip = MovingSound;
		slugAudio.Play();
		slugAudio.pitch = Random.Range(0.85f, 1f);
		
		// pitch + (1 - pitch) is always 1 (e.g. 0.9 + 0.1), so the duration equals the clip length
		// whatever pitch was rolled.
		float duration = slugAudio.clip.length * (slugAudio.pitch + (1f - slugAudio.pitch));

		float startTime = Time.time;
		float timeDiff = (Time.time - startTime);
		float amount = 0;
		
		Vector3 start = UpTransform.position;
		Vector3 end = downPosition;
		
		while (timeDiff < duration) {
			
			timeDiff = Time.time - startTime;
			
			amount = (timeDiff / duration);
			
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			
			UpTransform.position = Vector3.Lerp(start, end, amount);
			
			yield return null;
			
		}
		
		isUp = false;
		gameDataManager.SetData(gameDataSerializable.GUID + "_is_up", isUp);
		
		isMoving = false;

	}
	
	public virtual void OnCollisionEnter (Collision col) {
		
		// The 0.75-second gate is checked once per collision event; every player contact inside
		// that event still deals damage, because lastCollisionTime is only compared before the
		// loop.
		if (col.collider == playerCollider && Time.time - lastCollisionTime > 0.75f) {	//	Small buffer to try to ensure all contacts are counted on collision
			
			foreach (ContactPoint cp in col.contacts) {
				
				if (cp.otherCollider == playerCollider) {
					
					// The hit sound waits for any current clip, such as the moving sound, instead
					// of cutting it off.
					if (!slugAudio.isPlaying) {
						
						slugAudio.clip = CollisionDamageSounds[Random.Range(0, CollisionDamageSounds.Length)];
						slugAudio.Play();
						
					}
					
					// Each contact damages Head and Torso, plus one arm picked 50/50.
					playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
					playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, _transform.position);
					
					if (Random.value > 0.5f) playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm, _transform.position);
					else playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm, _transform.position);
					
					lastCollisionTime = Time.time;
					
				}
				
			}
			
		}
		
	}
	
	public virtual void Update () {
		
		if (counter > counterMax) {
			
			counter = 0;
			counterMax = Random.Range(0.9f, 1.21f);
			
			// A dead slug freezes its animation and rises once; isUp keeps later polls from
			// repeating it.
			if (health.IsDead()) {
				
				_animator.speed = 0;
				
				if (!isUp && !isMoving) StartCoroutine(Up());
				
			} else if (StartUp && startedUp && gameDataManager.HasData(StartUpReleasePDK) && isUp && !isMoving && !movedDown) {
				
				// Lowers a StartUp slug only after the StartUpReleasePDK key exists; movedDown is
				// saved so this happens once even across reloads.
				StartCoroutine(Down());
				
				movedDown = true;
				gameDataManager.SetData(gameDataSerializable.GUID + "_moved_down", movedDown);
				
			}
			
		}
		
		counter += Time.deltaTime;
		
		if (!health.IsDead()) {
			
			if (!isShowingPain) {
				
				// Starts the pain reaction for damage within the last 1.05 seconds; a last damage
				// time of zero or less is ignored.
				if (Time.time - health.GetLastDamageTime() < 1.05f) {
					
					if (health.GetLastDamageTime() > 0) StartCoroutine(ShowPain());
					
				}
				
			}
			
		}
		
	}
	
	public virtual IEnumerator ShowPain () {
		
		// Set for the whole coroutine so Update cannot start a second overlapping reaction.
		isShowingPain = true;
		
		_animator.speed = 2f;
		yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
		
		// Rises if lowered and idle; otherwise waits 2.1 seconds in place of the rise.
		if (!isUp && !isMoving) yield return StartCoroutine(Up());
		else yield return new WaitForSeconds(2.1f);
		
		yield return new WaitForSeconds(Random.Range(1.5f, 3.3f));
		
		// Lowers only if up and idle, then restores a normal random animation speed.
		if (isUp && !isMoving) yield return StartCoroutine(Down());
		
		_animator.speed = Random.Range(0.6f, 1.1f);
		
		isShowingPain = false;
				
	}
	
}
