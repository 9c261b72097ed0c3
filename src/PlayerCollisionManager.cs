/*
 * At Start, turns off physics contact between every player collider and every collider on, or
 * under, each transform in IgnorePlayerCollision.
 */
using System.Collections.Generic;
using UnityEngine;

/*
	PlayerCollisionManager.cs

	Ignores the player's collider with no-collide objects.
*/

public class PlayerCollisionManager : MonoBehaviour {
    public Transform[] IgnorePlayerCollision;

    public void Start () {
	    PlayerManager playerManager = GameObject.FindWithTag("Player").GetComponent<PlayerManager>();
		foreach (Collider playerCollider in playerManager.GetPlayerColliders()) {
			foreach (Transform ignore in IgnorePlayerCollision) {
				foreach (Collider coll in GetObjectColliders(ignore)) {
					Physics.IgnoreCollision(playerCollider, coll);
				}
			}
		}
	}

	/// <summary>
	/// Collects colliders from t itself and then from GetComponentsInChildren. That second call
	/// also includes t, so t's own colliders appear twice and IgnoreCollision is called twice for
	/// the same pair.
	/// </summary>
	public List<Collider> GetObjectColliders (Transform t) {
		List<Collider> collList = new List<Collider>();

		foreach (Component coll in t.GetComponents(typeof(Collider))) {
			collList.Add(coll as Collider);
		}

		Collider[] cols = t.GetComponentsInChildren<Collider>();
		if (cols != null && cols.Length > 0) {
			foreach (Collider c in cols) {
				collList.Add(c);
			}
		}
		return collList;
	}
}
