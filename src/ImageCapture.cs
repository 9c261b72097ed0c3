using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Takes the inventory picture of Target: the capture camera (on this object or a child) is
/// turned to look at it and the screen is saved as "player_inventory_&lt;target name in lower
/// case&gt;.png" in the folder given, which is the name InventoryImageCapture looks for.
/// </summary>
[Serializable]
public class ImageCapture : MonoBehaviour
{
	public Transform Target;

	private Camera captureCamera;

	public virtual void Awake()
	{
		captureCamera = (Camera)GetComponentInChildren(typeof(Camera));
	}

	public virtual void CaptureScreenshot(string folder)
	{
		if (!Target)
			throw new InvalidOperationException("ImageCapture: no Target to capture");
		if (captureCamera)
			captureCamera.transform.LookAt(Target);
		Directory.CreateDirectory(folder);
		string file = Path.Combine(folder, "player_inventory_" + Target.name.ToLower() + ".png");
		ScreenCapture.CaptureScreenshot(file, 1);
	}
}
