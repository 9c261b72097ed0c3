/*
 * Tracks a set of dials that register themselves and stores in player data, under DefusedPDK,
 * whether every dial sits at its code position. It also shows the bomb countdown on a canvas
 * label. Each dial calls AddDial when it starts and updateDialState after each turn, and
 * updateDialState then recolours every dial's label. About once a second Update refreshes the
 * MM:SS label and starts the countdown sound, as long as the countdown trigger key exists and the
 * disarm key does not.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BombControlPanel:MonoBehaviour {

  public  bool RightDialedIn;
  
  public  bool LeftDialedIn;
  
  /// <summary>
  /// Player-data key that receives the combined dial state; Awake also reads it.
  /// </summary>
  public  string DefusedPDK;
  
  public  AudioClip CountdownSound;
  
  private  Transform _transform;
  
  private  BlinkingLightGroup blinkingLightGroup;
  
  private  GameDataManager gameDataManager;
  
  private  KeyCodeManager keyCodeManager;
  
  private  PlayerManager playerManager;
  
  private  PlayerAttributesFeedback playerAttributesFeedback;
  
  private  TextMeshProUGUI textLabel;
  
  private  float countdownCounter;
  
  private  bool busy;
  
  private  DialCode code;
  
  private  AudioSource countdownAudio;
  
  private  bool _doCountdown;
  
  private  List<BombControlPanelDial> dials;

  public BombControlPanel()
  {
    dials = new List<BombControlPanelDial>();
  }

  public virtual void Awake()
  {
    _transform = transform;
    Transform playerTransform = ((Transform)(((GameObject)(GameObject.FindWithTag("Player"))).GetComponent(typeof(Transform))));
    playerManager = ((PlayerManager)(playerTransform.GetComponent(typeof(PlayerManager))));
    playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
    blinkingLightGroup = ((BlinkingLightGroup)(_transform.GetComponentInChildren(typeof(BlinkingLightGroup))));
    textLabel = ((TextMeshProUGUI)(((Transform)(_transform.Find("Canvas/CountdownLabel"))).GetComponent(typeof(TextMeshProUGUI))));
    gameDataManager = GameDataManager.GetInstance();
    AudioManager audiomgr = AudioManager.GetInstance();
    // The countdown sound gets its own quiet source on this object, at volume 0.2 and priority 8,
    // where lower numbers win.
    countdownAudio = audiomgr.AddAudioSource(((_transform)).gameObject, LowPassFilterLayer.Default, "_comm");
    countdownAudio.priority = 8;
    countdownAudio.clip = CountdownSound;
    countdownAudio.volume = 0.2f;
    _doCountdown = gameDataManager.GetPlayerData(DefusedPDK, false);
  }

  /// <summary>
  /// A dial already in the list is ignored, so a repeated registration does not make IsDialedIn or
  /// updateDialState visit it twice.
  /// </summary>
  public virtual void AddDial(BombControlPanelDial dial)
  {
    if ((!dials.Contains(dial)))
    {
      dials.Add(dial);
    }
  }

  /// <summary>
  /// The half-second wait lets the dials run their own Start and register before the first state
  /// check. With no dials listed, IsDialedIn returns true.
  /// </summary>
  public virtual IEnumerator Start()
  {
    textLabel.text = playerAttributesFeedback.GetNXT3BombCountdown().ToString();
    yield return (new WaitForSeconds(0.5f));
    updateDialState();
  }

  public virtual void Update()
  {
    // countdownCounter accumulates frame time, so the label and sound are checked about once per
    // second rather than every frame.
    if ((countdownCounter > 1))
    {
      countdownCounter = 0;
      if (((!gameDataManager.HasPlayerDataKey("nataliya_bomb_disfused")) && gameDataManager.HasPlayerDataKey("triggered_bomb_countdown")))
      {
        int seconds = playerAttributesFeedback.GetNXT3BombCountdown();
        textLabel.text = GameTime.ConvertSecondsToMMSS(seconds);
        // The clip restarts only after it has finished playing, and the sound stays silent once
        // the count reaches zero.
        if (((!countdownAudio.isPlaying) && (seconds > 0)))
        {
          countdownAudio.Play();
        }
      }
    }
    countdownCounter += Time.deltaTime;
  }

  public virtual bool IsDialedIn()
  {
    // Starts true, so an empty list counts as dialed in; the first dial off its position ends the
    // scan.
    bool result = true;
    foreach (BombControlPanelDial dial in dials)
    {
      if ((!dial.isDialedIn()))
      {
        result = false;
        break;
      }
    }
    return result;
  }

  public virtual void updateDialState()
  {
    bool dialedIn = IsDialedIn();
    if (dialedIn)
    {
      gameDataManager.SetPlayerData(DefusedPDK, true);
    }
    else
    {
      gameDataManager.SetPlayerData(DefusedPDK, false);
    }
    foreach (BombControlPanelDial dial in dials)
    {
      dial.UpdpateDialStatus(dialedIn);
    }
  }
}
