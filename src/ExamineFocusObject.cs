/*
 * Marks an object's focus point for the examine view and holds per-object tuning values for it;
 * the fields are plain inspector data read elsewhere, and the class itself only caches its
 * transform and draws an editor icon.
 */
using UnityEngine;

[System.Serializable]
public class ExamineFocusObject : MonoBehaviour {
  [Tooltip("If a singular axis has a 90 degree value in it, then it indicates it's the local up axis. If not provided, the current local rotation will be used. This is used for the ExamineCamera when holding an object.")]
  public Vector3 UprightRotation = Vector3.zero;
  [Tooltip("If true, this object will continue to face the player when held. For use with tablets and things that need to stay rotated a certain way")]
  public bool FacePlayer = false;
  [Tooltip("If the object needs to be closer to the camera or further away as an effect, use this. 1.05 is good for tablets.")]
  public float FOVModifier = 1.00f;
  [Tooltip("If this object needs to be offcenter a tad, set this value. For example, tablets with 0.35 will favor the right side of the screen")]
  public float OffCenterModifier = 0.1f;
  [Tooltip("Adjust the physical position where this item is held in front of the player. 0.07 is good for tablets.")]
  public float PlayerExamineDistance;
  [Tooltip("Used to help calculate the distance for an object in the examine screen based on the FOV. For tablets, if the game starts at 75 FOV, then set this to 3.45")]
  public float ExamineFocusDistanceModifier;

  private Transform _transform;

  void Awake() {
    _transform = transform;
  }

  /// <summary>
  /// Returns the transform cached in Awake, so it is null if called before this object has awoken.
  /// </summary>
  public Transform GetTransform() {
    return _transform;
  }

  /// <summary>
  /// Draws the icon at the focus position in the Scene view; the final true lets the icon scale
  /// with distance.
  /// </summary>
  void OnDrawGizmos() {
    Gizmos.DrawIcon(transform.position, "ExamineCameraFocus.png", true);
  }
}
