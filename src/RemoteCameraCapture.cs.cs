/*
 * Spawns a temporary camera from the CameraCapture prefab at the pose of the child CameraPosition,
 * gives it a depth and keeps it until DestroyCamera. Awake needs a scene object named
 * CullingManager and that child transform. DestroyCamera turns the culling manager back on after
 * DisableCullingManager has turned it off.
 */
using UnityEngine;

[System.Serializable]
public class RemoteCameraCapture : MonoBehaviour {

	public GameObject CameraCapture;
	private Transform _transform;
	private Camera _camera;
	private Transform cameraPosition;
	private CullingManager cullingManager;
	private GameObject tmpCameraGO;

	public virtual void Awake() {
		_transform = transform;
		cullingManager = (CullingManager) GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
		cameraPosition = (Transform) _transform.Find("CameraPosition").GetComponent(typeof(Transform));
	}

	public virtual Camera GetCamera() {
		return _camera;
	}

	public virtual void EnableCullingAreas() {
		cullingManager.HandleCullingAreaSpawn(_transform);
	}

	public virtual void DisableCullingManager() {
		cullingManager.Enabled = false;
	}

	public virtual void CreateCamera(int depth) {
		tmpCameraGO = (GameObject) GameObject.Instantiate(CameraCapture, cameraPosition.position, cameraPosition.rotation);
		_camera = (Camera) tmpCameraGO.GetComponent(typeof(Camera));
		// Camera depth sets the draw order among cameras; higher values draw later.
		_camera.depth = (float) depth;
		_camera.enabled = (true);
	}

	public virtual void DestroyCamera() {
		cullingManager.Enabled = true;
		_camera = null;
		GameObject.Destroy(tmpCameraGO);
	}

	public virtual string GetUniqueName() {
		// Joins the position components with underscores. For example, (1.5, 0, -2) becomes
		// "1.5_0_-2".
		return _transform.position.x + "_" + _transform.position.y + "_" + _transform.position.z;
	}
}
