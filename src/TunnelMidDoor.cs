/*
 * Loads the scene named by NextScene when activated, using the SceneManagerHelper found on the
 * player in Start. Awake records closed and open positions offset along x by OpenPositionDistance.
 * It also finds the TunnelEntranceDoor on the parent's child named EntranceDoor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TunnelMidDoor : MonoBehaviour
{
	public float DoorSpeed = 1.0F;
	public float OpenPositionDistance = 5.5F;
	public string NextScene;

	private Transform _transform;
	private bool isOpen;
	private bool isBusy;
	private bool isLeftDoor;
	private Vector3 openPosition;
	private Vector3 closePosition;
	private Rigidbody _rigidbody;
	private TunnelEntranceDoor entranceDoor;
	private Transform player;
	private SceneManagerHelper sceneManagerHelper;

	public virtual void Awake ()
	{
		_transform = transform;
		_rigidbody = (Rigidbody) _transform.GetComponent(typeof(Rigidbody));
		// A negative distance marks this as the left door, which opens toward negative x.
		if (OpenPositionDistance < 0) {
			isLeftDoor = true;
		}
		closePosition = _transform.position;
		openPosition = closePosition + new Vector3(OpenPositionDistance, 0, 0);
		entranceDoor = (TunnelEntranceDoor) _transform.parent.Find("EntranceDoor").GetComponent(typeof(TunnelEntranceDoor));
	}

	public virtual IEnumerator Activate ()
	{
		// Start must have run before this call, because sceneManagerHelper is assigned only there.
		sceneManagerHelper.LoadLevel(NextScene);
		yield return null;
	}

	public virtual void Start() 
	{
		player = GameObject.FindGameObjectWithTag("Player").transform;
		sceneManagerHelper = (SceneManagerHelper) player.GetComponent(typeof(SceneManagerHelper));
	}
}
