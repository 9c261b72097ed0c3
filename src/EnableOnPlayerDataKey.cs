/*
 * Polls about once a second whether a player data key has any value and, when HandleLight is set
 * and a Light sits on this object, turns that light on while the key exists and off while it does
 * not.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityEngine.SceneManagement;


[System.Serializable]
public class EnableOnPlayerDataKey : MonoBehaviour
{

  [TooltipAttribute("When one of these fires, enable this game object")]
  public string EnableFromPlayerDataKey;
  public bool HandleLight;
  private Transform _transform;
  private GameDataManager gameDataManager;
  private Light _light;
  private float counter = 0;

  public virtual void Awake()
  {
    _transform = transform;
    gameDataManager = GameDataManager.GetInstance();
    _light = ((Light) _transform.GetComponent(typeof( Light)) );
    return;
  }

  public virtual void Update()
  {
    // Counter starts at 0 and grows by frame time, so the first check runs only after just over
    // 1.01 seconds.
    if ( counter > 1.01f )
    {
      counter = 0;
      if ( gameDataManager.HasPlayerDataValue(EnableFromPlayerDataKey) )
      {
        if ( HandleLight && (bool)_light && !((Behaviour) _light).enabled )
        {
          ((Behaviour) _light).enabled = true;
        } 
      }
      else
      {
        if ( HandleLight && (bool)_light && ((Behaviour) _light).enabled )
        {
          ((Behaviour) _light).enabled = false;
        } 
      } 
    } 
    counter += Time.deltaTime;
    return;
  }

  public virtual void Main()
  {
    return;
  }

}
