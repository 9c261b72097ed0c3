using System;
using UnityEngine;

/// <summary>
/// Keeps this object at Target, holding the offset (and, with FollowRotation, the turn) it had
/// from Target when it started. Clearing DoFollow leaves it where it is; Health does that on death
/// so a hanging creature or a limb drops free.
/// </summary>
[Serializable]
public class FollowTransform : MonoBehaviour
{
	public Transform Target;

	public bool DoFollow = true;

	public bool FollowRotation = true;

	private Transform _transform;

	private Vector3 localOffset;

	private Quaternion rotationOffset;

	public virtual void Awake()
	{
		_transform = transform;
	}

	public virtual void Start()
	{
		if (Target)
		{
			localOffset = Quaternion.Inverse(Target.rotation) * (_transform.position - Target.position);
			rotationOffset = Quaternion.Inverse(Target.rotation) * _transform.rotation;
		}
	}

	public virtual void LateUpdate()
	{
		if (!DoFollow || !Target)
			return;
		_transform.position = Target.position + Target.rotation * localOffset;
		if (FollowRotation)
			_transform.rotation = Target.rotation * rotationOffset;
	}
}
