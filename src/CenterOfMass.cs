using System;
using UnityEngine;

/// <summary>
/// Puts the Rigidbody's centre of mass at Center (local) when the object starts, so it falls and
/// tumbles the way its shape suggests; ResetCenterOfMass puts it back there, e.g. after the player
/// threw the object.
/// </summary>
[Serializable]
[RequireComponent(typeof(Rigidbody))]
public class CenterOfMass : MonoBehaviour
{
	public Vector3 Center;

	private Rigidbody _rigidbody;

	public virtual void Awake()
	{
		_rigidbody = (Rigidbody)GetComponent(typeof(Rigidbody));
	}

	public virtual void Start()
	{
		ResetCenterOfMass();
	}

	public virtual void ResetCenterOfMass()
	{
		if (_rigidbody)
			_rigidbody.centerOfMass = Center;
	}
}
