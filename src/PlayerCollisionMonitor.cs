/*
 * Keeps a separate collider on the walker's pose each frame. Awake makes it ignore all player
 * colliders, so only other geometry triggers it. When it enters a trigger while the walker is
 * jumping, it gives the walker's rigidbody an instant velocity change.
 */
using UnityEngine;

/*
	PlayerCollisionMonitor.cs

	Keep the dedicated player collider touching.
	The collider ignores other player collisions.
*/

public class PlayerCollisionMonitor : MonoBehaviour {
	/// <summary>
	/// ForceMode.VelocityChange ignores mass, so the default adds 3 units per second of upward
	/// speed for each trigger entry.
	/// </summary>
	public Vector3 CorrectionForce = new Vector3(0, 3, 0);

	private Transform _transform;
	private PhysicsFPSWalker physicsFPSWalker;

	private Collider _collider;

	public void Awake () {
		_transform = transform;
		_collider = _transform.GetComponent<Collider>();

		GameObject player = GameObject.FindWithTag("Player");
		physicsFPSWalker = player.GetComponent<PhysicsFPSWalker>();

		PlayerManager playerManager = player.GetComponent<PlayerManager>();
		Collider[] playerColliders = playerManager.GetPlayerColliders();

		// Needs a "Player"-tagged object that has both PhysicsFPSWalker and PlayerManager, or
		// Awake throws.
		foreach (Collider playColl in playerColliders) {
			Physics.IgnoreCollision(playColl, _collider);
		}
	}

	public void Update () {
		// Copies the world pose rather than parenting, so the collider tracks the walker every
		// Update.
		_transform.position =  physicsFPSWalker.GetTransform().position;
		_transform.rotation = physicsFPSWalker.GetTransform().rotation;
	}


	public void OnTriggerEnter(Collider col) {
		if (physicsFPSWalker.IsJumping()) physicsFPSWalker.GetRigidbody().AddForce(CorrectionForce, ForceMode.VelocityChange);
	}

	public void OnTriggerExit (Collider col) {
	}
}
