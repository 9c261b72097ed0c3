/*
 * On Awake, installs a RequisitionRobotSelectQuestionHandler on the InteractiveRobot on this
 * object. The handler is built from the player's Person and the PlayerInventory child.
 */
using UnityEngine;
using System;

[System.Serializable]
public class RequisitionRobotHandler : MonoBehaviour {

	private Transform _transform;

	public virtual void Awake() {
		_transform = transform;

		InteractiveRobot interactiveRobot = (InteractiveRobot) _transform.GetComponent(typeof(InteractiveRobot));
		// A missing robot is only logged. Execution continues to the handler setup.
		if (!interactiveRobot) {
			DebugLogging.LogError("Missing InteractiveRobot!");
		}

		Transform player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerInventory pi = (PlayerInventory) player.Find("PlayerInventory").GetComponent(typeof(PlayerInventory));
		Person p = (Person) player.GetComponent(typeof(Person));
		SelectQuestionHandler sqh = new RequisitionRobotSelectQuestionHandler(interactiveRobot, pi, p);
		interactiveRobot.SetSelectionQuestionHandler(sqh);
	}
}
