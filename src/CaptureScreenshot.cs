using UnityEngine;

[System.Serializable]
public class CaptureScreenshot : MonoBehaviour
{
	/// <summary>
	/// == PRIVATE VARIABLES ==
	/// </summary>
	Transform _transform;

	/// <summary>
	/// == AWAKE ==
	/// This function is called when the script instance is being loaded.
	/// </summary>
	public void Awake ()
	{
		_transform = transform;
	}

	/// <summary>
	/// == UPDATE ==
	/// This function is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	public void Update ()
	{
		// GetKeyDown fires once per press, so holding F10 takes a single screenshot.
		if (Input.GetKeyDown (KeyCode.F10))
			PlayerCamera.CaptureScreenshot ();
	}
}
