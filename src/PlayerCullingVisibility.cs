/*
 * Slides this child of the walker toward a local offset that points in the walker's input
 * direction, keeping the height it started at. The offset eases toward the target and never snaps
 * to it.
 */
using UnityEngine;

/*
	PlayerCullingVisibility.cs

	Used to attach to the visibility reference transforms in order to correct culling issues.
*/
public class PlayerCullingVisibility : MonoBehaviour {
	private PhysicsFPSWalker physicsFPSWalker;
	private Transform _transform;
	private Vector3 startPosition;
	private Vector3 dir;

	public void Awake() {
		_transform = transform;
		physicsFPSWalker = _transform.parent.GetComponent<PhysicsFPSWalker>();
		startPosition = _transform.localPosition;
	}

	/// <summary>
	/// Reduces each axis to its sign. For example, h = 0.3 and v = -1 give (1, startPosition.y,
	/// -1). Zero input on both axes returns (0, startY, 0).
	/// </summary>
	public Vector3 GetDirection(float h, float v) {
		dir.x = 0;
		dir.y = startPosition.y;
		dir.z = 0;

		if (h > 0) dir.x = 1;
		else if (h < 0) dir.x = -1;
		else dir.x = 0;

		if (v > 0) dir.z = 1;
		else if (v < 0) dir.z = -1;
		else dir.z = 0;

		return dir;
	}

	public void Update() {
		// With Lerp factor deltaTime, each frame closes that fraction of the remaining gap, about
		// 1/60 at 60 fps. The parent must carry PhysicsFPSWalker, or Awake fails.
		_transform.localPosition = Vector3.Lerp(_transform.localPosition, GetDirection(physicsFPSWalker.GetHorizontal(), physicsFPSWalker.GetVertical()), Time.deltaTime);
	}
}
