/*
 * Turns one dial a fixed step per activation with an eased rotation and saves the resulting z
 * angle in game data. When the turn ends it asks the panel to recheck all dials. Start registers
 * the dial with the panel and restores the saved angle. isDialedIn compares the rounded z angle
 * with the position of the code looked up by DialCodeName. The busy flag keeps a second activation
 * from starting while a turn is in progress.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BombControlPanelDial:MonoBehaviour {

  public  TextMeshProUGUI TextLabel;
  
  public  BombControlPanel ControlPanel;
  
  public  string DialCodeName;
  
  public  UnityEngine.Vector3 RotateAxis;
  
  public  float RotateDegrees;
  
  public  float Duration;
  
  private  Transform _transform;
  
  private  GameDataManager gameDataManager;
  
  private  bool busy;
  
  private  DialCode code;
  
  private  List<DialCode> codeSet;
  
  private  int zRotation;
  
  private  GameDataSerializable gameDataSerializable;

  public BombControlPanelDial()
  {
    RotateAxis = new Vector3(0, 1, 0);
    RotateDegrees = 45f;
    codeSet = new List<DialCode>();
  }

  public virtual void Awake()
  {
    _transform = transform;
    gameDataManager = GameDataManager.GetInstance();
    code = KeyCodeManager.GetDialCode(DialCodeName);
    codeSet = KeyCodeManager.GetDialCodeSetForPolarity(code.polarity);
    gameDataSerializable = ((GameDataSerializable)(_transform.GetComponent(typeof(GameDataSerializable))));
  }

  public virtual void Start()
  {
    ControlPanel.AddDial(this);
    // The saved value defaults to the current rounded z, so a dial that was never turned keeps its
    // scene angle.
    zRotation = ((int)(gameDataManager.GetData(gameDataSerializable.GUID + "_zrotation", Mathf.Round(_transform.localEulerAngles.z))));
    Vector3 angles = _transform.localEulerAngles;
    angles.z = zRotation;
    _transform.localEulerAngles = angles;
  }

  public virtual IEnumerator Activate()
  {
    // Activations during a turn are dropped; Rotate clears busy when it ends.
    if ((!busy))
    {
      busy = true;
      yield return ((Coroutine)(StartCoroutine(Rotate(1f, _transform))));
    }
  }

  public virtual bool isDialedIn()
  {
    // Rounding and then taking modulo 360 turns a value such as 359.6 into 360 and then 0, so it
    // can match position 0.
    int z = (((int)(Mathf.Round(_transform.localEulerAngles.z))) % 360);
    return (z == code.position);
  }

  public virtual void UpdpateDialStatus(bool controlDialedIn)
  {
    if (controlDialedIn)
    {
      if (((Object)(TextLabel)))
      {
        TextLabel.text = (((("<color=green>" + code.polarity) + ":") + code.strength) + "</color>");
      }
    }
    else
    {
      if (((Object)(TextLabel)))
      {
        TextLabel.text = (((("<color=red>" + code.polarity) + ":") + code.strength) + "</color>");
      }
    }
  }

  public virtual IEnumerator Rotate(float dir, Transform obj)
  {
    float startTime = Time.time;
    float timeDiff = (Time.time - startTime);
    float amount = 0;
    Quaternion start = obj.localRotation;
    Quaternion end = (obj.localRotation * Quaternion.Euler(((RotateAxis * RotateDegrees) * dir)));
    while ((timeDiff < Duration))
    {
      timeDiff = (Time.time - startTime);
      amount = (timeDiff / Duration);
      // Smootherstep easing, 6t^5 - 15t^4 + 10t^3. For example, t = 0.25 gives about 0.10 and t =
      // 0.5 gives 0.5, so the turn eases both in and out.
      amount = (amount * amount * amount * (amount * ((6 * amount) - 15) + 10));
      obj.localRotation = Quaternion.Lerp(start, end, amount);
      yield return (null);
    }
    // Snaps to the exact end rotation, then saves the angle and has the panel recheck every dial
    // before busy is cleared.
    obj.localRotation = end;
    gameDataManager.SetData(gameDataSerializable.GUID + "_zrotation", Mathf.Round(_transform.localEulerAngles.z));
    ControlPanel.updateDialState();
    busy = false;
  }
}
