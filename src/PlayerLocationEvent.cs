/*
 * Records, once, that the player entered this trigger. Start loads the flag and throws if the key
 * name is empty, and the first matching entry sets the flag and saves it.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerLocationEvent : MonoBehaviour
{
    public string PlayerDataKeyName;

    private bool logged;
    private Transform _transform;
    private Collider playerCollider;
    private GameDataManager gameDataManager;

    public virtual void Awake()
    {
        _transform = transform;

        var go = GameObject.FindWithTag("Player");
        playerCollider = (Collider)go.GetComponent(typeof(Collider));

        gameDataManager = GameDataManager.GetInstance();
    }
    public virtual void Start()
    {
        if(string.IsNullOrEmpty(PlayerDataKeyName) || PlayerDataKeyName.Length == 0)
            throw new UnityException("Invalid PlayerDataKeyName!");

        // The current value, false at this point, is passed as the default when no stored value
        // exists.
        logged = gameDataManager.GetPlayerData(PlayerDataKeyName, logged);
    }
    public virtual void OnTriggerEnter(Collider col)
    {
        // The tag and the collider cached in Awake must both match, so other colliders tagged
        // Player do not count.
        if(!logged && col.CompareTag("Player")  && col == playerCollider)
        {
            logged = true;
            gameDataManager.SetPlayerData(PlayerDataKeyName, logged);
        }
    }
    public virtual void Main() {}
}
