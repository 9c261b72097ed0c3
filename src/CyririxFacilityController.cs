using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Turns a part of the facility one step each time it is activated, from the joystick or by
/// interacting with it. A step is RotationStep degrees (local Euler) eased over Duration seconds;
/// activations while a step is running are ignored.
/// </summary>
[Serializable]
public class CyririxFacilityController : MonoBehaviour
{
	[Tooltip("The part to turn; this object when empty")]
	public Transform Target;

	[Tooltip("Local Euler degrees added on each activation")]
	public Vector3 RotationStep = new Vector3(0, 15, 0);

	public float Duration = 1.5f;

	private bool isRotating;

	public virtual void Awake()
	{
		if (!Target)
			Target = transform;
	}

	public virtual bool IsRotating()
	{
		return isRotating;
	}

	public virtual IEnumerator Activate()
	{
		if (isRotating)
			yield break;
		isRotating = true;
		Quaternion from = Target.localRotation;
		Quaternion to = from * Quaternion.Euler(RotationStep);
		float startTime = Time.time;
		float timeDiff = 0;
		while (timeDiff < Duration)
		{
			timeDiff = Time.time - startTime;
			float amount = Mathf.Clamp01(timeDiff / Duration);
			amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);
			Target.localRotation = Quaternion.Lerp(from, to, amount);
			yield return null;
		}
		Target.localRotation = to;
		isRotating = false;
	}
}
