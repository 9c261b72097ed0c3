/*
 * Steers the cloud shadow direction from the angle of the sun pivot. Each
 * CloudShadowCorrectionAngle maps a z-angle range of the pivot to a direction modifier. About
 * every five seconds the target is looked up again, and each frame the current value moves toward
 * it.
 */
using System;
using UnityEngine;

[Serializable]
public class CloudShadowCorrectionAngle
{
	public float SunPivotZAxisStart;
	public float SunPivotZAxisEnd;
	public float DirectionModifier;
}

[Serializable]
public class CloudShadowsHandler : MonoBehaviour
{
	public CloudShadowCorrectionAngle[] CorrectionAngles;
	private Transform _transform;
	private EntroPi.CloudShadows cloudShadows;
	private Transform sunPivot;
	private float targetDirectionModifier;
	public float counter = 0;
	public virtual void  Awake ()
	{
		_transform = transform;
		// The sun pivot is assumed to be two levels up the hierarchy.
		sunPivot = _transform.parent.parent;
		cloudShadows = (EntroPi.CloudShadows)_transform.GetComponent(typeof(EntroPi.CloudShadows));
	}
	
	public virtual void  Start ()
	{
		targetDirectionModifier = FindDirectionAngle(sunPivot.localEulerAngles.z);
	}
	
	public virtual void  Update ()
	{
		if (counter > 5)
		{
			counter = 0;
			targetDirectionModifier = FindDirectionAngle(sunPivot.localEulerAngles.z);
		}
		counter += Time.deltaTime;
		// MoveTowards limits the change to one unit per second.
		cloudShadows.DirectionModifier = Mathf.MoveTowards(cloudShadows.DirectionModifier, targetDirectionModifier, Time.deltaTime);

	}
	
/// <summary>
/// The first entry whose bounds strictly contain zAxis wins, so the bounds themselves never match.
/// With a range of 0 to 90 mapping to 10, an input of 45 returns 10, while 90 falls through to the
/// next entry or to -90.
/// </summary>
public virtual float  FindDirectionAngle ( float zAxis  )
	{
		foreach (var s in CorrectionAngles)
		{
			if ((zAxis > s.SunPivotZAxisStart) && (zAxis < s.SunPivotZAxisEnd))
				return s.DirectionModifier;
		}
		return -90f;
	}
}
