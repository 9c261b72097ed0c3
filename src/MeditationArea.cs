/*
 * Restores stamina while the player stays inside this trigger in a low posture. Crouching grants 5
 * stamina each time the timer passes 8.3 seconds, and lying prone grants 8 each time it passes 7.3
 * seconds. Standing resets the timer to zero.
 */
using System;

using UnityEngine;


[System.Serializable]
public class MeditationArea : MonoBehaviour
{
	private Transform _transform;
	
	private PlayerAttributes playerAttributes;
	private PhysicsFPSWalker physicsFPSWalker;
	private Collider playerCollider;

	private bool isPlayerInArea;
	private float lastSanityIncrease = 0f;
	private float counter = 0f;

	public virtual void Awake () {
		_transform = transform;
	}
	
	public virtual void Start () {
		
		GameObject playerGameObject = GameObject.FindWithTag("Player");
 		playerAttributes = (PlayerAttributes) playerGameObject.GetComponent(typeof(PlayerAttributes));
		physicsFPSWalker = (PhysicsFPSWalker) playerGameObject.GetComponent(typeof(PhysicsFPSWalker));
		playerCollider = (Collider) playerGameObject.GetComponent(typeof(Collider));
	}
	
	public virtual void OnTriggerEnter (Collider col) {
		// Trigger events are ignored until Start has found the player's collider.
		if (playerCollider) {
			if (col.CompareTag("Player") || col.CompareTag("PlayerComponent")) {
				isPlayerInArea = true;
			}
		}
	}
	public virtual void OnTriggerExit (Collider col) {
		if (playerCollider) {
			if (col.CompareTag("Player") || col.CompareTag("PlayerComponent")) {
				isPlayerInArea = false;
			}
		}
	}
	
	public virtual void Update () {
	
		// counter is not reset on exit, so time gathered earlier carries over when the player
		// returns.
		if (isPlayerInArea) {
			if (physicsFPSWalker.IsCrouching()) {
				// One timer serves both postures, so switching from crouch to prone keeps the time
				// already counted.
				if (counter > 8.3f) {
					HealthModification healthModification = new HealthModification();
					healthModification.stamina = 5f;
					playerAttributes.ApplyHealthModification(healthModification, true);
					counter = 0;
				}
				counter += Time.deltaTime;
			} else if (physicsFPSWalker.IsProne()) {
				if (counter > 7.3f) {
					HealthModification healthModification = new HealthModification();
					healthModification.stamina = 8f;
					playerAttributes.ApplyHealthModification(healthModification, true);
					counter = 0;
				}
				counter += Time.deltaTime;
			} else {
				counter = 0;
			}
		}
	}
}
