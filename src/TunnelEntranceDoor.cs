/*
 * Slides a door transform down to open and back up to close, and stores the open state in game
 * data keyed by this object. Awake records the closed position and derives the open one 5.9 units
 * lower. Start finds the player and the EntranceDoor component, then applies the saved state.
 * Activate toggles the door only when neither this component nor EntranceDoor reports being busy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TunnelEntranceDoor : MonoBehaviour
{
	public Transform EntranceDoorT;
	public float DoorSpeed = 1;
	public CullingArea InternalCullingArea;
	public AudioSource[] FilterAudioOnEnter;

	private EntranceDoor entranceDoor;
	private bool isBusy;
	private Transform _transform;
	private Transform player;
	private Vector3 openPosition;
	private Vector3 closePosition;
	private Rigidbody doorRigidbody;
	private GameDataManager gameDataManager;

	public void Awake ()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		doorRigidbody = (Rigidbody) EntranceDoorT.GetComponent(typeof(Rigidbody));
		closePosition = EntranceDoorT.position;
		// For example, a door that is closed at y 10 opens at y 4.1.
		openPosition = closePosition - new Vector3(0, 5.9F, 0);
	}

	public void Start() 
	{
		player = GameObject.FindGameObjectWithTag("Player").transform;
		if (!player) {
			throw new UnityException("No player found!");
		}

		if (!InternalCullingArea) {
			throw new UnityException("No Internal CullingArea found!");
		}

		entranceDoor = (EntranceDoor) EntranceDoorT.GetComponent(typeof(EntranceDoor));

		// A saved value of true means the door was last left open, so it snaps to the open
		// position without animating.
		if (gameDataManager.GetData(_transform.gameObject, false)) {
			EntranceDoorT.position = openPosition;
		}
	}

	public virtual void SetPlayer(Transform playr) 
	{
		player = playr;
	}

	public virtual IEnumerator Activate ()
	{
		if (!isBusy && !entranceDoor.IsBusy()) {
			if (IsOpen()) {
				StartCoroutine(CloseDoor());
			}
			else {
				StartCoroutine(OpenDoor());
			}
		}
		yield return null;
	}

	public virtual bool IsOpen ()
	{
		// The door counts as open only at the open height, so a door that is part way along reads
		// as closed.
		return Mathf.Approximately(EntranceDoorT.position.y, openPosition.y);
	}

	public virtual IEnumerator OpenDoor ()
	{
		entranceDoor.Open();
		isBusy = true;
		Vector3 speed = new Vector3(0, DoorSpeed * -1, 0);
		// Moves down at DoorSpeed units per second through the rigidbody, then snaps exactly to
		// openPosition so that IsOpen's approximate comparison matches despite any overshoot.
		while (EntranceDoorT.position.y > openPosition.y) {
			doorRigidbody.MovePosition(doorRigidbody.position + speed * Time.deltaTime);
			yield return null;
		}
		EntranceDoorT.position = openPosition;
		isBusy = false;
		// The stored state changes only after the door has reached its end position.
		gameDataManager.SetData(_transform.gameObject, true);
	}

	public virtual IEnumerator CloseDoor ()
	{
		entranceDoor.Close();
		isBusy = true;
		Vector3 speed = new Vector3(0, DoorSpeed, 0);
		// Mirrors OpenDoor, moving up until the closed height is reached and then snapping to
		// closePosition.
		while (EntranceDoorT.position.y < closePosition.y) {
			doorRigidbody.MovePosition(doorRigidbody.position + speed * Time.deltaTime);
			yield return null;
		}
		EntranceDoorT.position = closePosition;
		isBusy = false;
		gameDataManager.SetData(_transform.gameObject, false);
	}

}
