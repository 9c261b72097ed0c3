/*
 * When the player's own collider enters this trigger, it sets the boolean player-data key
 * TriggerPDK to true through GameDataManager. Start loads the stored value first, so a once-only
 * trigger whose key is already set stays spent. It also moves this object to the Ignore Raycast
 * layer.
 */
using UnityEngine;

/*
	PlayerDataKeyTrigger.cs

	When the player triggers this object set the player data key provided.
	Used in conjuction with a data manage.
*/

public class PlayerDataKeyTrigger : MonoBehaviour {
	[Tooltip("The name of the player data key to set on trigger enter")]
	public string TriggerPDK;

	[Tooltip("Should this trigger each time")]
	public bool Repeat;

	private Transform _transform;
	private GameDataManager gameDataManager;
	private bool triggered;
	private Collider playerCollider;

	public void Awake() {
		_transform = transform;

		GameObject player = GameObject.FindWithTag("Player");
		playerCollider = player.GetComponent<Collider>();

		gameDataManager = GameDataManager.GetInstance();
	}

	public void Start () {
		// A key that is already stored as true makes a trigger with Repeat off do nothing from the
		// start.
		triggered = gameDataManager.GetPlayerData(TriggerPDK, false);
		this.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public void OnTriggerEnter(Collider col) {
		if (col.CompareTag("Player")) {
			// Both the Player tag and the exact collider on the Player object must match. Other
			// colliders tagged Player are ignored.
			if (col == playerCollider) {
				// With Repeat on, every entry writes true again. Nothing here ever sets the key
				// back to false.
				if (!triggered || Repeat) {
					triggered = true;
					gameDataManager.SetPlayerData(TriggerPDK, triggered);
				}
			}
		}
	}

	public void OnDrawGizmos () {
		// Editor-only icon showing where the trigger sits.
		Gizmos.DrawIcon (transform.position, "PlayerDataKeyTrigger.png", true);
	}
}
