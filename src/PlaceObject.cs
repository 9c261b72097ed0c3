/*
 * Moves this object once, over MoveDuration seconds, to Target's pose, optionally passing through
 * an offset point first, and records in player data that the move happened. Awake caches the
 * transform, the data manager, the GameDataSerializable and the starting pose. Start reads the
 * saved moved flag keyed by that component's GUID, so Activate does nothing once the object has
 * moved or while a move is running. MoveObject chains the Move legs and only then writes the
 * flags.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;

[Serializable]
public class PlaceObject : MonoBehaviour {
	[Tooltip("The transform this object will be positioned and rotated to with a direct interaction")]
	public Transform Target;
	[Tooltip("Require the object to move to an initial position before the target")]
	public Vector3 InitialTargetPosition = Vector3.zero;
	[Tooltip("How long to move to the target position and rotation")]
	public float MoveDuration = 1.5f;
	[Tooltip("A PDK to set after the move event")]
	public string SetPDKOnMove;
	
	private Transform _transform;
	private Vector3 originalPosition;
	private Quaternion originalRotation;
	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;
	private bool moved;
	private bool isMoving;
	
	public virtual void Awake () {
		_transform = transform;
		
		gameDataManager = GameDataManager.GetInstance ();
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		
		originalPosition = _transform.position;
		originalRotation = _transform.rotation;
	}

	public virtual void Start () {
		moved = gameDataManager.GetPlayerData(gameDataSerializable.GUID+"_moved", false);
	}
	
	public virtual IEnumerator Activate () {
		if (!isMoving && !moved) yield return StartCoroutine(MoveObject());
	}
	
	public virtual IEnumerator MoveObject () {
		isMoving = true;
		
		// InitialTargetPosition is an offset added to Target.position, not a world point, and a
		// zero vector skips this leg.
		if (InitialTargetPosition != Vector3.zero) yield return StartCoroutine(Move(Target.position + InitialTargetPosition, Target.rotation));
		
		yield return StartCoroutine(Move(Target.position, Target.rotation));
		
		moved = true;
		gameDataManager.SetPlayerData(gameDataSerializable.GUID+"_moved", moved);
		
		// SetPDKOnMove is set to true only when it has no value yet, so an existing value is left
		// as it is.
		if (!gameDataManager.HasPlayerDataValue(SetPDKOnMove)) gameDataManager.SetPlayerData(SetPDKOnMove, true);
		
		isMoving = false;
	}
	
	public virtual IEnumerator Move(Vector3 targetPosition, Quaternion targetRotation) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		float duration = MoveDuration;
		Vector3 start = _transform.position;
		Quaternion startRot = _transform.rotation;
		
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep 6t^5-15t^4+10t^3 eases in and out; for example t=0.25 gives about 0.104
			// and t=0.5 gives 0.5. On the last frame t passes 1, and Lerp clamps it so the object
			// lands on the target.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			
			_transform.position = Vector3.Lerp(start, targetPosition, amount);
			_transform.rotation = Quaternion.Lerp(startRot, targetRotation, amount);
			
			yield return null;
		}
	}
	
	public virtual void Main () {}

}
