using System;
using UnityEngine;

/// <summary>
/// Sizes a flat screen (a quad facing the camera) so it fills the camera's view: each LateUpdate it
/// is placed Distance in front of the camera, turned the same way, and scaled to the view's width
/// and height at that distance. The main menu's splash screen uses it.
/// </summary>
[Serializable]
public class FillViewport : MonoBehaviour
{
	[Tooltip("The camera to fill; the one above this object when empty")]
	public Camera TargetCamera;

	public float Distance = 1f;

	private Transform _transform;

	public virtual void Awake()
	{
		_transform = transform;
		for (Transform t = _transform.parent; t && !TargetCamera; t = t.parent)
			TargetCamera = (Camera)t.GetComponent(typeof(Camera));
	}

	public virtual void LateUpdate()
	{
		if (!TargetCamera)
			return;
		Transform cam = TargetCamera.transform;
		float height = 2f * Distance * (float)Math.Tan(TargetCamera.fieldOfView * 0.5 * Math.PI / 180.0);
		_transform.position = cam.position + cam.forward * Distance;
		_transform.rotation = cam.rotation;
		_transform.localScale = new Vector3(height * TargetCamera.aspect, height, 1f);
	}
}
