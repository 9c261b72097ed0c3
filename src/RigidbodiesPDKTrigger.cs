/*
 * Sets a player data flag once every listed rigidbody has stopped being kinematic. Update checks
 * the array about every 1.5 seconds and skips the check once the manager already holds the key.
 * The editor gizmo draws the collider's bounds and an icon.
 */
using UnityEngine;

[System.Serializable]
public class RigidbodiesPDKTrigger : MonoBehaviour
{
    public Rigidbody[] Rigidbodies;

    [Tooltip("The name of the PDK that should be set to true when all rigidbodies are not kinematic")]
    public string PlayerDataKeyName;

    private Transform _transform;
    private GameDataManager gameDataManager;

    float counter = 0;
    Collider gizmosCollider;

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        // Moves this object onto the Ignore Raycast layer so that raycasts pass through it.
        _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    public virtual void Update()
    {
        // The check runs at most once per 1.5 seconds of accumulated frame time.
        if (counter >= 1.5f)
        {
            counter = 0;
            if (!gameDataManager.HasPlayerDataValue(PlayerDataKeyName))
            {
                int rigPhysicsCount = 0;
                for (int i = 0, s = Rigidbodies.Length; i < s; i++)
                {
                    if (!Rigidbodies[i].isKinematic)
                        rigPhysicsCount++;
                }

                // All rigidbodies must count, so 3 of 4 sets nothing, while an empty array gives 0
                // == 0 and sets the flag.
                if (rigPhysicsCount == Rigidbodies.Length)
                    gameDataManager.SetPlayerData(PlayerDataKeyName, true);
            }
        }
        counter += Time.deltaTime;
    }

    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        float alphaAmt = 0.4f;
        Color gizm = Gizmos.color;
        gizm.a = alphaAmt;
        Gizmos.color = gizm;

        // The collider is looked up only when needed and then kept, and the cube is drawn at full
        // size, which is twice the bounds extents.
        if (!gizmosCollider)
            gizmosCollider = (Collider)transform.GetComponent(typeof(Collider));

        if (gizmosCollider)
            Gizmos.DrawWireCube(transform.position,
                    new Vector3(gizmosCollider.bounds.extents.x * 2, gizmosCollider.bounds.extents.y * 2,
                                gizmosCollider.bounds.extents.z * 2));

        Gizmos.DrawIcon(transform.position, "RigidbodiesPDKTrigger.png", true);
    }

    public virtual void Main() { }
}
