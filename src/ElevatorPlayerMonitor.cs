/*
 * Keeps the player attached to the elevator during a trip. About every half second, Update tests
 * whether the player's position lies inside this object's collider bounds, and HandlePlayer then
 * locks or frees the player's controls. While the player is held kinematic inside, Update snaps
 * the player to this object's position every frame. PreparePlayer, started by ElevatorControl,
 * slides the player there before the platform moves.
 */
using UnityEngine;
using System;
using System.Collections;
[System.Serializable]
public class ElevatorPlayerMonitor : MonoBehaviour {
	public ElevatorControl Elevator;
	
	private Transform _transform;
	private Collider _collider;
	private Transform player;
	private Rigidbody playerRigidbody;
	private Transform elevatorTransform;
	private PhysicsFPSWalker physicsFPSWalker;
	private float counter = 0;
	private bool hasPlayer=false;
	
	public void Awake() {
		_transform = transform;
		_collider = (Collider) _transform.GetComponent(typeof(Collider));
		elevatorTransform = (Transform) Elevator.GetComponent(typeof(Transform));
	}
	
	
	public void Start () {
		// Needs an object tagged Player that carries a Rigidbody and a PhysicsFPSWalker.
		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerRigidbody = (Rigidbody) player.GetComponent(typeof(Rigidbody));
		physicsFPSWalker = (PhysicsFPSWalker) player.GetComponent(typeof(PhysicsFPSWalker));
		Elevator.SetElevatorPlayerMonditor(this);
	}
	
	
	public void Update () {
		if(counter > .5f)
		{
			counter = 0;
			// hasPlayer is refreshed only here, so freeing the player after arrival can lag by up
			// to about half a second.
			hasPlayer = _collider.bounds.Contains(player.position);
			HandlePlayer();
		}
		if(hasPlayer && physicsFPSWalker.GetRigidbody().isKinematic) {
			player.position = _transform.position;
		}
		counter += Time.deltaTime;
	}
	
	public IEnumerator PreparePlayer(float duration) {
		if(hasPlayer) {
			physicsFPSWalker.SetControllable(false);
			physicsFPSWalker.GetRigidbody().isKinematic = true;
			float startTime = Time.time;
			float timeDiff = Time.time - startTime;
		
			//just to initialize amount
			float amount = 0;
			Vector3 startPos = player.position;
			while(timeDiff < duration) {
				timeDiff = Time.time - startTime;
				amount = timeDiff / duration;
				// Same easing as the platform: at half the duration the player is midway to this
				// object's position.
				amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);
			
				player.position = Vector3.Lerp(startPos, _transform.position, Mathf.SmoothStep(0,1,amount));
				yield return null;
			}
		}
	}
	
	public void HandlePlayer() {
		if(hasPlayer) {
			// At either end control is given back; between the ends it is taken only while a trip
			// is running.
			if(Elevator.AtTop() || Elevator.AtBottom()) {
				physicsFPSWalker.SetControllable(true);
				physicsFPSWalker.GetRigidbody().isKinematic = false;
			} else if(Elevator.IsBusy()) {
				physicsFPSWalker.SetControllable(false);
				physicsFPSWalker.GetRigidbody().isKinematic = true;
			}
		}
	}
}
