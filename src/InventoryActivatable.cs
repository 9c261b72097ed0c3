/*
 * Moves a world pickup into the player's inventory once, and keeps it hidden afterwards by
 * recording its GUID in the game data. Awake caches this object's components, and Start finds the
 * player and hides the pickup if the data already holds a value for the GUID. Activate writes the
 * GUID and starts the transfer only when the key is absent. The transfer spawns the named prefab
 * behind the player, stows an equipped tool or shooter, adds the new item, waits, reloads the last
 * tool or shooter and then deactivates the pickup.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class InventoryActivatable : MonoBehaviour 
{
    /// <summary>
    /// Passed to CreateObjectFromResources when the item is transferred.
    /// </summary>
    public string InventoryItemPrefabName; //Add path of prefab item to hold player data

    private Transform _transform;
    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;
    private PlayerManager playerManager;

    //==================================================================================================================
    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
    }

    //==================================================================================================================
    public virtual void Start ()
    {
        playerManager = (PlayerManager)GameObject.FindWithTag("Player").GetComponent(typeof(PlayerManager));
        // Once an item has been collected, it does not reappear when the scene starts again.
        if(gameDataManager.HasPlayerDataValue(gameDataSerializable.GUID))
            _transform.gameObject.SetActive(false);

    }

    //==================================================================================================================
    public virtual IEnumerator Activate()
    {
        // The key is written before the transfer begins, so a second Activate during the transfer
        // finds it and does nothing.
        if (!gameDataManager.HasPlayerDataKey(gameDataSerializable.GUID))
        {
            gameDataManager.SetPlayerData(gameDataSerializable.GUID, true);
            StartCoroutine(TransferToPlayerInventory());
        }
        yield return null;
    }

    //==================================================================================================================
    public virtual IEnumerator TransferToPlayerInventory()
    {
        GameObject o = gameDataManager.CreateObjectFromResources(InventoryItemPrefabName);
        InventoryItem ii = (InventoryItem)o.GetComponent(typeof(InventoryItem));
        Transform t = (Transform)o.GetComponent(typeof(Transform));
        // Places the item one unit behind the player, for example at (0,0,-1) when the player
        // stands at the origin facing +z.
        t.position = playerManager.GetTransform().position + playerManager.GetTransform().forward * -1f;
        Rigidbody r = (Rigidbody)t.GetComponent(typeof(Rigidbody));
        r.isKinematic = false;

        if ( playerManager.HasExamineObject() )
        {
            ExamineObject examineObject = playerManager.GetExamineObject();

            // Both branches remember and stow the current object; an unequipped object or one that
            // is neither type is simply replaced below.
            if (examineObject.IsItemTool() && examineObject.IsItemEquipped())
            {
                playerManager.SetLastHeldExamineObject(examineObject);
                playerManager.InventoryExamineObject();
            }
            else if (examineObject.IsItemShooter() && examineObject.IsItemEquipped())
            {
                playerManager.SetLastHeldExamineObject(examineObject);
                playerManager.InventoryExamineObject();
            }
        }

        // The new item must become the examine object before AddInventoryItem runs.
        playerManager.SetExamineObject(t);
        yield return StartCoroutine(playerManager.AddInventoryItem(ii));
        yield return new WaitForSeconds(0.2f);
        yield return StartCoroutine(playerManager.TryLoadLastInventoryItemToolOrItemShooter());
        // Deactivated only at the end, because deactivating the GameObject earlier would stop the
        // coroutines running on this component.
        _transform.gameObject.SetActive(false);
    }

}
