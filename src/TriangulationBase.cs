/*
 * Every two seconds, makes the child ImageMeter blink while TriangulationDevice is outside the
 * DeviceTrigger collider's bounds and stops it when inside. The bounds are an axis-aligned world
 * box captured once in Awake, so a later move of the collider does not change the test. A
 * DeviceTrigger child is required.
 */
using UnityEngine;

using neo.Rendering.HUD;

[System.Serializable]
public class TriangulationBase : MonoBehaviour {
    public Transform TriangulationDevice = null;

    private Transform _transform = null;

    private Collider _collider = null;
    private Bounds _colliderBounds;

    private ImageMeter imageMeter = null;
    private GameDataManager gameDataManager = null;

    private float counter = 0;
	
	public virtual void Awake() {
        _transform = transform;
        Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        _collider = (Collider)_transform.Find("DeviceTrigger").GetComponent(typeof(Collider));
        _colliderBounds = _collider.bounds;

        gameDataManager = GameDataManager.GetInstance();
        imageMeter = _transform.GetComponentInChildren<ImageMeter>();
	}

    public virtual void Update() {
        if (counter > 2f) {
            counter = 0;
            // Does nothing when the device or the meter is missing.
            if (TriangulationDevice && imageMeter) {
                if (!_colliderBounds.Contains(TriangulationDevice.position)) imageMeter.StartBlinking();
                else imageMeter.StopBlinking();
            }
        }
        counter += Time.deltaTime;
    }
}
