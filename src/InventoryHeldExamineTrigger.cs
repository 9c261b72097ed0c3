/*
 * While the player stands inside this trigger and is stepping over an obstacle with an equipped
 * examine object, disables that item's collider, and restores the collider when the player leaves.
 * Awake caches the player's transform, manager, walker and collider, and moves this object onto
 * the Ignore Raycast layer. Update performs the check whenever its time test passes, and the
 * hadExamineObject flag tells OnTriggerExit whether to re-enable the collider.
 */
using UnityEngine;

[System.Serializable]
public class InventoryHeldExamineTrigger : MonoBehaviour
{
    private Transform _transform;
    private Transform player;
    private PlayerManager playerManager;
    private PhysicsFPSWalker physicsFPSWalker;
    private Collider _collider;
    private Collider playerCollider;

    private float maxCounter = 1.01f;
    private float counter;
    private bool hadExamineObject;
    private bool isExiting;
    private bool inTrigger;
    private ExamineObject examineObject;

    //==================================================================================================================
    public virtual void Awake()
    {
        _transform = transform;
        // set reference to the player
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        physicsFPSWalker = (PhysicsFPSWalker)player.GetComponent(typeof(PhysicsFPSWalker));
        playerCollider = (Collider)player.GetComponent(typeof(Collider));

        _collider = (Collider)_transform.GetComponent(typeof(Collider));
        // Each trigger gets its own threshold between 0.93 and 1.03 for the time test in Update.
        maxCounter = Random.Range(0.93f, 1.03f);

        // Disable raycast layer
        _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    //==================================================================================================================
    public virtual void Update()
    {
        // Timer to delay trigger. Sometimes the trigger is accessed by player walking on the object.
        if (Time.time - counter > maxCounter)
        {
            counter = 0;

            // Once the collider has been disabled, nothing further happens here until the player
            // exits.
            if (!hadExamineObject)
            {
                // If the player is steping over an obstacle
                if (physicsFPSWalker.GetPlayerDirection().IsSteppingOverObstacle())
                {
                    // if the player is inside this collider and the player has an examine object and it is equipped
                    if (_collider.bounds.Contains(player.position) && playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItemEquipped())
                    {
                        // Records that this trigger disabled the collider, so that OnTriggerExit
                        // restores it.
                        hadExamineObject = true;
                        playerManager.DisableItemCollider(playerManager.GetExamineObject().GetTransform());
                    }
                }
            }
        }
        counter += Time.deltaTime;
    }

    //==================================================================================================================
    public virtual void OnTriggerExit(Collider col)
    {
        // Both the tag and this exact collider must match, so any other collider tagged Player is
        // ignored.
        if(col.CompareTag("Player"))
            if (col == playerCollider)
            {

                // Re-enables the collider only if this trigger disabled it and an equipped examine
                // object is still held.
                if (hadExamineObject && playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItemEquipped())
                    playerManager.EnableItemCollider(playerManager.GetExamineObject().GetTransform());

                // Cleared on every player exit, so the next visit can disable the collider again.
                hadExamineObject = false;
            }
    }

    //================================================================================================================== 
    public virtual void OnDrawGizmos() 
    { 
        // Draws an editor icon; Unity looks the file up in the Gizmos folder.
        Gizmos.DrawIcon(transform.position, "InventoryHeldExamineTrigger.png", true); 
    }

}
