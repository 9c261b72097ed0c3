/*
 * Caches its own Transform in Awake and has no other state or behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class PositionHandler : MonoBehaviour
{
	private Transform _transform;

	public virtual void Awake()
	{
		_transform = transform;
	}

	public virtual void Main()
	{
	}
}
