/*
 * A trigger volume that, on the player's first qualifying entry, either removes a player data key
 * through the player's robot key handler or adds that key, then saves a played flag for this
 * object in GameDataManager. Awake fetches the data manager, Start loads the saved flag and the
 * key handler, and OnTriggerEnter depends on both having run.
 */
using System;

using UnityEngine;

[Serializable]
public class AIPlayerDataKeyTrigger: MonoBehaviour {
    public string PlayerDataKey;
    public string RequiredPlayerDataKey;
    public bool OneTimeEvent = true;
    public bool Remove = true;

    private Transform _transform;
    private ResourceManager resourceManager;
    private GameDataManager gameDataManager;
    private bool played;
    private Transform player;
    private PlayerInteractiveRobot playerInteractiveRobot;
    private InteractiveRobotPlayerDataKeyHandler keyHandler;

    public virtual void Awake() {
        this._transform = transform;
        this._transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast"); // Avoid collisions with Player's MQ collider

        this.gameDataManager = GameDataManager.GetInstance();
    }

    public virtual void Start() {
        this.resourceManager = (ResourceManager) GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));

        // Check if Transform has played (if data exists)
        this.played = this.gameDataManager.GetData(gameObject, false);

        this.player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        this.playerInteractiveRobot = (PlayerInteractiveRobot) this.player.GetComponent(typeof(PlayerInteractiveRobot));
        this.keyHandler = this.playerInteractiveRobot.GetMQInteractiveRobotKeyHandler();
    }

    public virtual void OnTriggerEnter(Collider col) {
        bool isTrue = true;

        // Nothing happens unless OneTimeEvent is set and the played flag is still false; an empty
        // RequiredPlayerDataKey skips the prerequisite check entirely.
        if (col.CompareTag("Player") && !this.played && this.OneTimeEvent) {
            if (String.IsNullOrEmpty(this.RequiredPlayerDataKey) ||
                    this.gameDataManager.GetPlayerData(this.RequiredPlayerDataKey, false) == isTrue) {
                if (this.Remove) {
                    // The key is removed only while it currently reads true; otherwise played
                    // stays false and a later entry tries again.
                    if (this.gameDataManager.GetPlayerData(this.PlayerDataKey, false) == isTrue) {
                        this.keyHandler.RemoveTriggeredKey(this.PlayerDataKey);
                        this.played = true;
                        this.gameDataManager.SetData(gameObject, true);
                    }
                } else {
                    // An existing value is left untouched, yet the trigger still counts as played
                    // either way.
                    if (!this.gameDataManager.HasPlayerDataValue(this.PlayerDataKey)) {
                        this.gameDataManager.SetPlayerData(this.PlayerDataKey, 1);
                    }

                    this.played = true;
                    this.gameDataManager.SetData(gameObject, true);
                }
            }
        }
    }

    public virtual void OnDrawGizmos() {
        Gizmos.color = Color.yellow;
        Color color = Gizmos.color;
        color.a = 0.1f;
        Gizmos.color = color;
        // A fixed 2 x 4 x 2 box around the position, not sized from any collider.
        Gizmos.DrawWireCube(transform.position, new Vector3(2, 4, 2));

        Gizmos.DrawIcon(transform.position, "AIPlayerDataKeyTrigger.png", true);
    }

    public virtual void Main() {}
}
