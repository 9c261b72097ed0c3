/*
 * Slides two motor parts apart along local x and drops the cargo they hold. The first collider
 * tagged "CargoShipHull" to enter the trigger becomes the cargo, and later ones are ignored. Start
 * records both start positions, runs Open, and five seconds later hands the cargo to physics.
 * Close returns the parts toward those recorded positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CargoShipMotor : MonoBehaviour
{
	private Transform _transform;
	private Transform _cargo;
	private Vector3 rightStartPosition;
	public Transform LeftMotor;
	private Vector3 leftStartPosition;
	private Quaternion _cargoRotation;
	private Vector3 _cargoPosition;
	
	
	public virtual void  Awake ()
	{
		_transform = transform;
	}
	
	/// <summary>
	/// ReleaseCargo needs _cargo to be set by OnTriggerEnter within these five seconds.
	/// </summary>
	public virtual IEnumerator  Start ()
	{
		rightStartPosition = _transform.localPosition;
		leftStartPosition = LeftMotor.localPosition;
		
		StartCoroutine(Open());
		yield return new WaitForSeconds(5.0f);
		ReleaseCargo();
	}
		
		/// <summary>
		/// Switches the cargo rigidbody to dynamic with gravity and gives it a small downward push.
		/// </summary>
		public virtual void  ReleaseCargo ()
		{
			var rb = (Rigidbody)_cargo.GetComponent(typeof(Rigidbody));
			rb.useGravity = true;
			rb.isKinematic = false;
			rb.AddForce(Vector3.down * 10.0f);
		}
	
	/// <summary>
	/// Each step, Lerp toward a point one unit away with t = deltaTime moves by deltaTime units.
	/// With steps of 0.02, the right part needs about 70 steps to cover its 1.4 offset.
	/// </summary>
	public virtual IEnumerator  Open ()
	{
		var rEndPos = _transform.localPosition + new Vector3(1.4f, 0, 0);
		var lEndPos = LeftMotor.localPosition + new Vector3(-1.4f, 0, 0);
		var openedRight = false;
		var openedLeft = false;
		
		// The loop keeps running only while neither side has reached its end, and each pass waits
		// for the next physics step.
		while ((!openedRight) && (!openedLeft))
		{
			if (_transform.localPosition.x >= rEndPos.x)
					openedRight = true;
			else
				_transform.localPosition =  Vector3.Lerp(_transform.localPosition, _transform.localPosition + new Vector3(1.0f, 0, 0), Time.deltaTime);
			
			if (LeftMotor.localPosition.x <= lEndPos.x)
					openedLeft = true;
			else
				LeftMotor.localPosition =  Vector3.Lerp(LeftMotor.localPosition, LeftMotor.localPosition + new Vector3(-1.0f, 0, 0), Time.deltaTime);
			
			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Uses the start positions recorded in Start, so Close must not run before Start has stored
	/// them.
	/// </summary>
	public virtual IEnumerator  Close ()
	{
		var closedRight = false;
		var closedLeft = false;
		
		while ((!closedRight) && (!closedLeft))
		{
			if (_transform.localPosition.x <= rightStartPosition.x)
					closedRight = true;
			else
				_transform.localPosition =  Vector3.Lerp(_transform.localPosition, _transform.localPosition - new Vector3(1.0f, 0, 0), Time.deltaTime);
			
			if (LeftMotor.localPosition.x >= leftStartPosition.x)
					closedLeft = true;
			else
				LeftMotor.localPosition =  Vector3.Lerp(LeftMotor.localPosition, LeftMotor.localPosition + new Vector3(1.0f, 0, 0), Time.deltaTime);
			
			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Keeps only the first matching collider, because _cargo is checked before it is assigned.
	/// </summary>
	public virtual void  OnTriggerEnter ( Collider col   ){
		if (col.CompareTag("CargoShipHull"))
		if (!_cargo)
			{
				_cargo = col.transform;
				_cargoRotation = _cargo.rotation;
	_cargoPosition = _cargo.localPosition;
			}
}
}
