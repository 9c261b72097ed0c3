/*
 * Slides MonitorObject along a straight track so it trails the player on the chosen axes. Every
 * 0.4 to 0.8 seconds Update samples the player's position as a fixed target. Between samples the
 * object eases toward that target each frame, but only on axes where the target lies strictly
 * between EndTrack and StartTrack. IsSliding reports whether the latest sample is still being
 * followed.
 */
using System;

[System.Serializable]
public class StraightTrackMonitor : UnityEngine.MonoBehaviour
{
	[UnityEngine.Tooltip("The object that slides along the track")]
	public UnityEngine.Transform MonitorObject;

	public float MonitorObjectSpeed;

	[UnityEngine.Tooltip("Follow the player from this point to the end point. These are hard coded globally so the StartTrack is at the far end of where the vector is pointing.")]
	public UnityEngine.Transform StartTrack;

	public UnityEngine.Transform EndTrack;

	public bool FollowXAxis;

	public bool FollowYAxis;

	public bool FollowZAxis;

	private UnityEngine.Transform _transform;

	private UnityEngine.Transform player;

	private PhysicsFPSWalker physicsFPSWalker;

	private float defaultXAxis;

	private float defaultYAxis;

	private float defaultZAxis;

	private bool isSliding = false;

	/// <summary>
	/// Player position frozen at the last sample. The object chases this rather than the live
	/// player, which makes it lag behind.
	/// </summary>
	private UnityEngine.Vector3 targetPosition;

	/// <summary>
	/// Seconds since the last sample. maxCounter is the length of the current interval: 0.75 at
	/// first, then a random 0.4 to 0.8.
	/// </summary>
	private float counter = 0;

	private float maxCounter = 0.75f;

	/// <summary>
	/// Unity overwrites these defaults with any values serialized in the inspector.
	/// </summary>
	public StraightTrackMonitor() {
		MonitorObjectSpeed = 5f;
		maxCounter = 0.75f;
	}

	public virtual void Awake ()
	{
		_transform = transform;
		player = ((UnityEngine.Transform)UnityEngine.GameObject.FindWithTag("Player").GetComponent(typeof(UnityEngine.Transform)));
		physicsFPSWalker = ((PhysicsFPSWalker)player.GetComponent(typeof(PhysicsFPSWalker)));
		defaultXAxis = MonitorObject.position.x;
		defaultYAxis = MonitorObject.position.y;
		defaultZAxis = MonitorObject.position.z;
		targetPosition = player.position;
	}

	public virtual bool IsSliding ()
	{
		return isSliding;
	}

	public virtual void Update ()
	{
		if (FollowXAxis)
		{
			// StartTrack must hold the larger coordinate on each followed axis. A target at or
			// beyond either end stops movement on that axis and clears isSliding.
			if (!(targetPosition.x >= StartTrack.position.x))
			{
				if (!(targetPosition.x <= EndTrack.position.x))
				{
					// Lerp clamps its factor to 1. With speed 5 and a 0.02 s frame, the object
					// covers 10% of the remaining gap, while frames of 0.2 s or longer snap it
					// onto the target.
					float num = UnityEngine.Mathf.Lerp(MonitorObject.position.x, targetPosition.x, UnityEngine.Time.deltaTime * MonitorObjectSpeed);
					UnityEngine.Vector3 position = MonitorObject.position;
					position.x = num;
					MonitorObject.position = position;
				}
				else
				{
					isSliding = false;
				}
			}
			else
			{
				isSliding = false;
			}
		}
		if (FollowYAxis)
		{
			if (!(targetPosition.y >= StartTrack.position.y))
			{
				if (!(targetPosition.y <= EndTrack.position.y))
				{
					float num2 = UnityEngine.Mathf.Lerp(MonitorObject.position.y, targetPosition.y, UnityEngine.Time.deltaTime * MonitorObjectSpeed);
					UnityEngine.Vector3 position2 = MonitorObject.position;
					position2.y = num2;
					MonitorObject.position = position2;
				}
				else
				{
					isSliding = false;
				}
			}
			else
			{
				isSliding = false;
			}
		}
		if (FollowZAxis)
		{
			if (!(targetPosition.z >= StartTrack.position.z))
			{
				if (!(targetPosition.z <= EndTrack.position.z))
				{
					float num3 = UnityEngine.Mathf.Lerp(MonitorObject.position.z, targetPosition.z, UnityEngine.Time.deltaTime * MonitorObjectSpeed);
					UnityEngine.Vector3 position3 = MonitorObject.position;
					position3.z = num3;
					MonitorObject.position = position3;
				}
				else
				{
					isSliding = false;
				}
			}
			else
			{
				isSliding = false;
			}
		}
		// Resampling sets isSliding true even if the new target lands outside the track; the next
		// frame then clears it again.
		if (counter > maxCounter)
		{
			maxCounter = UnityEngine.Random.Range(0.4f, 0.8f);
			counter = 0;
			targetPosition = player.position;
			isSliding = true;
		}
		counter += UnityEngine.Time.deltaTime;
	}

	public void Main()
	{
	}
}
