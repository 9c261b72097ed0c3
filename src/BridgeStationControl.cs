/*
 * Moves a bridge between a start and an end transform each time it is activated. Activate plays
 * the button sound and starts a move, or plays the error sound if a move is already running, and
 * it ignores presses while the control sound is still playing. _activate compares the bridge's
 * Euler angles with the end target's to choose the direction. RotateBridge eases the rotation and
 * position, then saves the reached angles through GameDataManager. The rotating flag, set and
 * cleared by RotateBridge, is what Activate checks to reject presses during a move.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class BridgeStationControl : MonoBehaviour
{
	/// <summary>
	/// == PUBLIC VARIABLES ==
	/// </summary>
	[Tooltip ("The bridge to move")]
	public Transform Bridge;
	public Transform StartTransform;
	public Transform EndTransform;
	public AudioClip ButtonSound;
	public AudioClip ErrorSound;
	public AudioSource BridgeAudio;

	/// <summary>
	/// == PRIVATE VARIABLES ==
	/// </summary>
	Transform _transform;
	AudioSource controlAudio;
	bool rotating;

	GameDataManager gameDataManager;
	/// <summary>
	/// == AWAKE ==
	/// This function is called when the script instance is being loaded.
	/// </summary>
	public void Awake ()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance ();

		AudioManager audio = AudioManager.GetInstance ();
		controlAudio = audio.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_control");
	}

	/// <summary>
	/// == START ==
	/// This function is called on the frame when the script is enabled just before any of the Update methods
	/// is called the first time.
	/// </summary>
	public void Start ()
	{;}

	/// <summary>
	/// All checks run before the single yield, so this coroutine ends within one frame while
	/// RotateBridge keeps running on its own.
	/// </summary>
	public IEnumerator Activate ()
	{
		if (!controlAudio.isPlaying)
		{
			if (!rotating)
			{
				controlAudio.clip = ButtonSound;
				controlAudio.Play ();
				_activate ();
			}
			else
			{
				controlAudio.clip = ErrorSound;
				controlAudio.Play ();
			}
		}
		yield return null;
	}

	public void _activate ()
	{
		// Only a bridge already at the end goes back to start, so any in-between pose moves toward
		// the end.
		if (IsCloseEnough (Bridge.eulerAngles, EndTransform.eulerAngles))
			StartCoroutine (RotateBridge (StartTransform));
		else
			StartCoroutine (RotateBridge (EndTransform));
	}

	/// <summary>
	/// Maps a 0..360 angle to -180..180, for example 270 becomes -90 and 180 stays 180.
	/// </summary>
	public float GetFixedAngle (float angle)
	{
		return (angle <= 180) ? angle : angle - 360;
	}

	/// <summary>
	/// Each axis matches if it is equal at one decimal, or else when rounded to whole degrees. For
	/// example, 44.96 and 45.2 become 45.0 and 45.2, which differ, but both round to 45, so they
	/// match. Angles on either side of the 0/360 wrap, such as 359.9 and 0.1, never match.
	/// </summary>
	public bool IsCloseEnough (Vector3 v1, Vector3 v2)
	{
		var cx = Math.Round (v1.x, 1) == Math.Round (v2.x, 1);
		var cy = Math.Round (v1.y, 1) == Math.Round (v2.y, 1);
		var cz = Math.Round (v1.z, 1) == Math.Round (v2.z, 1);

		if (!cx)
			cx = Math.Round (v1.x) == Math.Round (v2.x);
		if (!cy)
			cy = Math.Round (v1.y) == Math.Round (v2.y);
		if (!cz)
			cz = Math.Round (v1.z) == Math.Round (v2.z);

		return cx && cy && cz;
	}

	public IEnumerator RotateBridge (Transform posTransform)
	{
		// Set before anything else so that Activate rejects presses for the whole move.
		rotating = true;
		BridgeAudio.Play ();

		// The move takes 80% of the clip length, so a 5 s clip gives a 4 s move. A zero-length
		// clip skips the loop, and the data is still saved.
		float duration = BridgeAudio.clip.length * 0.8f;

		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		Quaternion start = Bridge.rotation;
		Quaternion end = posTransform.rotation;

		Vector3 startP = Bridge.position;
		Vector3 endP = posTransform.position;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep 6t^5-15t^4+10t^3 eases in and out, and t=0.5 gives 0.5. On the last
			// frame t can go past 1, and Lerp clamps it, so the bridge ends exactly on its target.
			amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);

			Bridge.rotation = Quaternion.Lerp (start, end, amount);
			Bridge.position = Vector3.Lerp (startP, endP, amount);

			yield return null;
		}

		// The saved angles are keyed by this control's GameObject and taken from the target, not
		// from the bridge's final pose.
		gameDataManager.SetData (_transform.gameObject, posTransform.eulerAngles);
		rotating = false;
	}
}
