/*
 * Records in player data that the player has entered this trigger volume, with one flag for each
 * dialogue clip name. Awake caches the player's collider and the data manager, and OnTriggerEnter
 * checks collisions against them.
 */
using UnityEngine;

[System.Serializable]
public class InteractiveRobotDialogueTrigger : MonoBehaviour {
	public AudioClip DialogueSound;
	public InteractiveRobot InteractiveBot;
	public bool DoInitializeRobot;
	
	private Transform _transform;
	
	private GameDataManager gameDataManager;
	private Transform player;
	private Collider playerCollider;
	
	private RoboticVoice roboticVoice;
	
	public void Awake() {
		_transform = transform;
		// Moving the trigger to Ignore Raycast lets raycasts pass through its volume.
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		
		player = GameObject.FindWithTag("Player").transform;
		playerCollider = (Collider)player.GetComponent(typeof(Collider));
		
		gameDataManager = GameDataManager.GetInstance();
		
		roboticVoice = (RoboticVoice)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice));
	}
	
	public void OnTriggerEnter(Collider col) {
		// The key is "interactive_robot_" plus the clip name. Triggers sharing a clip therefore
		// share one flag, and the key check means it is written only the first time.
		if(col.CompareTag("Player") == true && col == playerCollider && gameDataManager.HasPlayerDataKey("interactive_robot_" + DialogueSound.name) == false) {
			gameDataManager.SetPlayerData("interactive_robot_" + DialogueSound.name, true);
		}
	}
	
	public void OnDrawGizmos () {
		Gizmos.color = Color.yellow;
		// Draws a 2×4×2 wire box in the editor to show where the trigger sits.
		Gizmos.DrawWireCube (transform.position, new Vector3 (2, 4, 2));
		Gizmos.DrawIcon (transform.position, "InteractiveRobotDialogueTrigger.png", true);
	}
}
