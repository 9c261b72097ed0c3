/*
 * When this object hits something, it damages the player in one of two ways and then pushes nearby
 * rigidbodies. A hit on the player's own collider, at most once every 0.75 s, damages the player
 * directly. Any other hit on an object whose name lacks "Shield" damages the player only if it
 * lies within PlayerDamageRadius. Awake caches the player's parts by tag and child name. Start
 * picks up an optional Projectile, whose fired position becomes the damage source.
 */
using UnityEngine;

/*
	PlayerCollisionDamage.cs

	Damages the player when a collision occurs, using min and max damage per body part.
*/

public class PlayerCollisionDamage : MonoBehaviour {
	private Transform _transform;
	private Transform player;
	private PhysicsFPSWalker physicsFPSWalker;
	private PlayerManager playerManager;
	private Collider playerCollider;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private LayerMask playerVisibilityLayer;
	/// <summary>
	/// Starting at -1 means the first hit on the player always passes the 0.75 s gap check.
	/// </summary>
	private float lastCollisionTime = -1;

	private Projectile projectile;
	private Vector3 sourceDamagePosition;

	public float PlayerDamageRadius = 5;

	[Tooltip("The objects that take damage")]
	public LayerMask ExplosiveForceLayerMask;

	public void Awake () {
		_transform = transform;
		player = GameObject.FindWithTag("Player").GetComponent<Transform>();
		playerManager = player.GetComponent<PlayerManager>();
		playerCollider = playerManager.GetPlayerCollider();
		physicsFPSWalker = player.GetComponent<PhysicsFPSWalker>();
		playerAttributesFeedback = player.Find("PlayerAttributesFeedback").GetComponent<PlayerAttributesFeedback>();
		playerVisibilityLayer = (1 << LayerMask.NameToLayer("Default")) |
								(1 << LayerMask.NameToLayer("Concrete")) |
								(1 << LayerMask.NameToLayer("PlayerLayer"));
	}

	public void Start () {
		projectile = _transform.GetComponent<Projectile>();
	}

	public void OnCollisionEnter (Collision col) {
		bool damagePlayer = true;

		// A hit at 2.0 s followed by one at 2.5 s gives a gap of 0.5, which is not above 0.75, so
		// the second hit falls through to the proximity branch below instead.
		if (col.collider == playerCollider && (Time.time - lastCollisionTime) > 0.75f) {
			lastCollisionTime = Time.time;
			// If the equipped examine tool is a flamethrower in use, full damage is skipped and
			// the player only takes minimum damage to one leg.
			if (playerManager.HasExamineObject()) {
				ExamineObject et = playerManager.GetExamineObject();
				if (et != null) {
					if (et.IsItemEquipped() && et.IsItemTool()) {
						ItemTool tool = et.GetItemTool();
						if (tool.IsFlamethrower() && tool.InUse()) {
							damagePlayer = false;
						}

					}
				}
			}

			// A fired projectile reports damage as coming from where it was fired, not from where
			// it struck.
			if (projectile)	sourceDamagePosition = projectile.GetFiredPosition();
			else sourceDamagePosition = _transform.position;


				if (damagePlayer) {
				foreach (ContactPoint pcontact in col.contacts) {
					if (pcontact.otherCollider == playerCollider) {
						// Contact from below the walker's position hurts one random leg. Otherwise
						// it hurts the head, the torso and one random arm, with Random.value > 0.5
						// acting as a coin flip.
						if (_transform.position.y < physicsFPSWalker.GetPosition().y) {
							if (Random.value > 0.5f) playerAttributesFeedback.TakeDamageMax(HealthBodyPart.LeftLeg, sourceDamagePosition);
							else playerAttributesFeedback.TakeDamageMax(HealthBodyPart.RightLeg, sourceDamagePosition);
						} else {
							playerAttributesFeedback.TakeDamageMax(HealthBodyPart.Head, sourceDamagePosition);
							playerAttributesFeedback.TakeDamageMax(HealthBodyPart.Torso, sourceDamagePosition);

							if (Random.value > 0.5f) playerAttributesFeedback.TakeDamageMax(HealthBodyPart.LeftArm, sourceDamagePosition);
							else playerAttributesFeedback.TakeDamageMax(HealthBodyPart.RightArm, sourceDamagePosition);
						}
						// Stops after the first contact point on the player, so a hit with several
						// contacts applies its damage only once.
						break;
					}
				}
			} else {
				if (Random.value > 0.5f) playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftLeg, sourceDamagePosition);
				else playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightLeg, sourceDamagePosition);
			}
		} else if (!col.gameObject.name.Contains("Shield")) {
			// Proximity damage uses this object's current position as the source: minimum torso
			// damage plus maximum damage to one random leg.
			if (Vector3.Distance(_transform.position, player.position) < PlayerDamageRadius) {
				playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, _transform.position);
				if (Random.value > 0.5f) playerAttributesFeedback.TakeDamageMax(HealthBodyPart.LeftLeg, _transform.position);
				else playerAttributesFeedback.TakeDamageMax(HealthBodyPart.RightLeg, _transform.position);
			}
		}

		// Runs after every collision, including player hits and hits inside the 0.75 s window.
		_doExplosiveForce(100, _transform.position, 25, 12);
	}

	/// <summary>
	/// Finds the colliders inside the sphere on ExplosiveForceLayerMask and acts only on those with
	/// a Rigidbody on the same transform. A living critter first loses one Collision-type decrease
	/// of health, then every such body gets AddExplosionForce, called from OnCollisionEnter with
	/// force 100, radius 25 and upward modifier 12.
	/// </summary>
	public void _doExplosiveForce(float explosiveForce, Vector3 center, float radius, float upMod) {
		Collider[] colliders = Physics.OverlapSphere(center, radius, ExplosiveForceLayerMask);
		for (int i = 0; i < colliders.Length; i++) {

			Transform collisionTransform = colliders[i].transform;
			Rigidbody rb = collisionTransform.GetComponent<Rigidbody>();
			if (rb != null) {
				EnemyCritterOnNavMesh enemyCritter = rb.transform.GetComponent<EnemyCritterOnNavMesh>();
				if (enemyCritter != null) {
					Health health = enemyCritter.GetHealth();
					if (health != null) {

						if (!health.IsDead()) health.Decrease(HealthDamageType.Collision);
					}
				}

				rb.AddExplosionForce(explosiveForce, center, radius, upMod);
			}
		}
	}
}
