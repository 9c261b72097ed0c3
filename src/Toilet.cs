/*
 * Records once, under the "noticed_toilet" player-data key, that the player has looked at this
 * object. Start only begins watching while that value reads 0. After a short random delay, a loop
 * checks every two seconds whether the camera is near and pointed at the object.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Toilet : MonoBehaviour {

    private Transform _transform;
    private Rigidbody _rigidbody;
    private PlayerManager playerManager = null;
    private Transform playerCamera;
    private GameDataManager gameDataManager = null;
    public virtual void Awake() {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
    }

    public virtual IEnumerator Start() {
        Transform p = GameObject.FindWithTag("Player").transform;
        playerManager = (PlayerManager)p.GetComponent(typeof(PlayerManager));
        // Needs a Neck/PlayerCamera child under the player.
        playerCamera = (Transform)p.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
        if (gameDataManager.GetPlayerData("noticed_toilet", 0) == 0) {
            // The random delay spreads the two-second checks of several instances over different
            // frames.
            yield return new WaitForSeconds(Random.Range(0.01f, 0.1f));
            StartCoroutine(WatchPlayerDirection());
        }
    }

    /// <summary>
    /// Same as Vector3.Dot; for two unit vectors this gives the cosine of the angle between them.
    /// </summary>
    public virtual float Dot(Vector3 forward, Vector3 direction) {
        float ret;
        ret = forward.x * direction.x + forward.y * direction.y + (forward.z * direction.z);
        return ret;
    }

    public virtual IEnumerator WatchPlayerDirection() {
        while (true) {
            // While the component is disabled, checks are skipped but the loop keeps waiting.
            if (enabled) {
                Vector3 diff = _transform.position - playerCamera.position;
                float dist = diff.sqrMagnitude;
                // A squared distance under 15 means the camera is within about 3.87 units.
                if (dist < 15) { 
                    Vector3 dir = diff.normalized;
                    float direction = Dot(dir, playerCamera.forward);
                    // A cosine above 0.925 means the object is within about 22 degrees of the
                    // camera's forward direction.
                    if (direction > 0.925f) { // close by the angle of the player's camera..so he found it
                        if (!gameDataManager.HasPlayerDataKey("noticed_toilet")) gameDataManager.SetPlayerData("noticed_toilet", 1);
                        break;
                    }
                }

                // Also stops this loop when another instance has already set the flag to 1.
                if (gameDataManager.GetPlayerData("noticed_toilet", 0) == 1) {
                    break;
                }
            }
            yield return new WaitForSeconds(2f);
        }
    }
}
