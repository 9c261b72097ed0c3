/*
 * Marks a clue as found in player data the first time it is noticed or picked up, and plays a
 * vocal snippet on that first notice.
 */
using UnityEngine;

[System.Serializable]
public class ExaminePlayerDataKeyTrigger : MonoBehaviour {
  private Transform _transform;
  private GameDataManager gameDataManager;
  private PlayerVocalAudio playerVocalAudio;
  public PlayerVocalAudioType VocalSnippet;
  public string ClueDescription;
  [Tooltip("An optional value to set which player_data_key is set.  If left blank, then clue_[transform.name] will automatically be used.")]
  public string PlayerDataKeyName;

  private bool isPickedUp;

  void Awake() {
    _transform = transform;
    gameDataManager = GameDataManager.GetInstance();
    Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
    PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
    playerVocalAudio = playerManager.GetPlayerVocalAudio();
  }

  public virtual string GetPlayerDataKey() {
    if (!string.IsNullOrEmpty(PlayerDataKeyName)) {
      return PlayerDataKeyName;
    } else {
      // Without an explicit name, the key is built from the transform name through
      // TransformUtil.GetBaseName.
      return "clue_" + TransformUtil.GetBaseName(_transform.name);
    }
  }
  public bool IsFound() {
    return gameDataManager.GetPlayerData(GetPlayerDataKey(), false);
  }
  public void DoNotice() {
    // Tests whether the key exists, not its value, so the snippet plays once per key; a key stored
    // as false makes IsFound false yet still blocks this.
    if (!gameDataManager.HasPlayerDataKey(GetPlayerDataKey())) {
      gameDataManager.SetPlayerData(GetPlayerDataKey(), true);
      playerVocalAudio.PlayVocalAudioType(VocalSnippet);
    }
  }
  public void PickedUp() {
    isPickedUp = true;
    if (!IsFound()) {
      DoNotice();
    }
  }
  public void Released() {
    isPickedUp = false;
  }

  void OnDrawGizmos() {
    Gizmos.DrawIcon(transform.position, "ExaminePlayerDataKeyTrigger.png", true);
  }
}
