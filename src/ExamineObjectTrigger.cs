/*
 * Moves a scene object through a list of waypoints and then hands it to the player to examine, at
 * most once per save. Start reads a flag stored under the GameDataSerializable GUID. Activate runs
 * MoveObject, which walks the waypoints with HandleMove, puts away what the player holds, makes
 * the object physical, gives it to PlayerManager and stores the flag.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ExamineObjectTrigger : MonoBehaviour {
  [Tooltip("Local positions the object will lerp to on the way to being examined")]
  public Vector3[] Positions;
  public float ExamineMoveDuration = 1.3f;
  public Transform ExamineObject;

  private Transform _transform;
  private GameDataSerializable gameDataSerializable;
  private GameDataManager gameDataManager;
  private bool examined;
  private PlayerManager playerManager;
  private Quaternion examineObjectLocalRotation;
  private bool busy;

  void Awake() {
    _transform = transform;
    gameDataManager = GameDataManager.GetInstance();
    gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
    Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
    playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
  }

  void Start() {
    examined = gameDataManager.HasPlayerDataValue(gameDataSerializable.GUID + "_examine_object");

    if (Positions == null || Positions.Length == 0) {
      throw new UnityException ("Unable to use ExamineObjectTrigger without any Positions configured");
    }

    if (examined) {
      // A trigger already used in this save is moved out of raycasts.
      _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    // Cached once here; each move eases the object back to this rotation.
    examineObjectLocalRotation = ExamineObject.localRotation;
  }

  public IEnumerator Activate() {
    // The busy flag stops a second move from starting while one is running.
    if (!busy && !examined) {
      yield return StartCoroutine(MoveObject());
    }
  }

  public IEnumerator MoveObject() {
    busy = true;
    foreach (Vector3 pos in Positions) {
      // Each segment gets an equal share of the total: 1.3 s over 4 positions gives 0.325 s per
      // move.
      yield return StartCoroutine(HandleMove(ExamineMoveDuration / Positions.Length, pos));
    }

    // Shooters and tools the player holds go to the inventory; anything else is released before
    // the new object is handed over.
    if (playerManager.HasExamineObject()) {
      if (playerManager.GetExamineObject().IsItemShooter()) {
        playerManager.InventoryExamineObject();
      } else if (playerManager.GetExamineObject().IsItemTool()) {
        playerManager.InventoryExamineObject();
      } else {
        playerManager.ReleaseExamineObject(false);
      }
    }

    Rigidbody rr = (Rigidbody)ExamineObject.GetComponent(typeof(Rigidbody));
    rr.isKinematic = false;
    rr.useGravity = true;
    ExamineObject.gameObject.layer = LayerMask.NameToLayer("Clues");
    playerManager.FindExamineObject(ExamineObject, UIAction.Examine);
    examined = true;
    gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_examine_object", examined);
    _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    busy = false;
  }

  private IEnumerator HandleMove(float duration, Vector3 targetPos) {
    float startTime = Time.time;
    float timeDiff = Time.time - startTime;
    float amount = 0;
    Vector3 start = ExamineObject.position;
    // Offsets are added to the trigger's world position without its rotation or scale. A zero
    // duration skips the loop and leaves the object unmoved.
    Vector3 end = _transform.position + targetPos;
    while (timeDiff < duration) {
      timeDiff = Time.time - startTime;
      amount = (timeDiff / duration);
      // Smootherstep 6t^5-15t^4+10t^3: t=0.5 gives 0.5 and t=0.25 about 0.10. On the last frame t
      // can pass 1, but both Lerp calls clamp, so the object lands exactly on end.
      amount = amount * amount * amount * (amount * (6f*amount - 15f) + 10f);
      ExamineObject.position = Vector3.Lerp(start, end, amount);
      // Starts from the current rotation each frame, so it closes in faster than amount alone
      // would.
      ExamineObject.localRotation = Quaternion.Lerp(ExamineObject.localRotation, examineObjectLocalRotation, amount);
      yield return null;
    }
  }

  void OnDrawGizmos() {
    Gizmos.color = Color.blue;
    var alpha = 0.1f;
    var newColor = Gizmos.color;
    newColor.a = alpha;
    Gizmos.color = newColor;
    Gizmos.DrawWireCube(transform.position, new Vector3(1, 1, 1));
    Gizmos.DrawIcon(transform.position, "ExamineObjectTrigger.png", true);
  }
}
