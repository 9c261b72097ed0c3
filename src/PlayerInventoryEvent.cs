/*
 * Mirrors an item's presence in the player-data flag named PlayerDataKeyName. Adding an item
 * writes true only if the key is absent, and removing one writes false only if the key exists.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerInventoryEvent : MonoBehaviour
{
    public string PlayerDataKeyName;

    private Transform _transform;
    private GameDataManager gameDataManager;

    public virtual void Awake()
    {
        gameDataManager = GameDataManager.GetInstance();
    }
    public virtual void HandleAddItem()
    {
        if(!gameDataManager.HasPlayerDataKey(PlayerDataKeyName))
            gameDataManager.SetPlayerData(PlayerDataKeyName, true);
    }
    public virtual void HandleRemoveItem()
    {
        if(gameDataManager.HasPlayerDataKey(PlayerDataKeyName))
            gameDataManager.SetPlayerData(PlayerDataKeyName, false);
    }
    public virtual void Main() {}
}
