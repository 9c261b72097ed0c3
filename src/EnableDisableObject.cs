/*
 * Lets an editor-only key show or hide this object, saving the choice under a player data key, and
 * shows or hides a second object by the player's height. Awake caches this transform, the
 * Transform of the scene object named Neck as the player, and the shared GameDataManager; Start
 * reads the saved flag; Update runs the toggle and the height check each frame.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityEngine.SceneManagement;


[System.Serializable]
public class EnableDisableObject : MonoBehaviour
{
  [TooltipAttribute("These two work in conjunction with eachother. This can be on any game object in a scene, just not the one it needs to disable")]
  public float DisableBelowPlayerYPosition = -1000f;
  public GameObject DisableBelowPlayerYPositionObject;
  [SpaceAttribute(5f)]
  public KeyCode ToggleKey;
  public string StatePDK;
  private Transform _transform;
  private GameDataManager gameDataManager;
  private Transform player;
  private bool isEnabled = true;

  public virtual void Awake()
  {
    _transform = transform;
    player = ((Transform) GameObject.Find("Neck").GetComponent(typeof( Transform)) );
    gameDataManager = GameDataManager.GetInstance();
    return;
  }

  public virtual void Start()
  {
    // Defaults to false when nothing is saved, replacing the initial true; Start does not apply it
    // to the object.
    isEnabled = gameDataManager.GetPlayerData(StatePDK, false);
    return;
  }

  public virtual void Update()
  {
    if ( PlayerManager.IsEditor && Input.GetKeyDown((KeyCode) ToggleKey) )
    {
      isEnabled = !isEnabled;
      if ( isEnabled )
      {
        if ( !((GameObject) _transform.gameObject).activeInHierarchy )
        {
          ((GameObject) _transform.gameObject).SetActive(true);
          // Saved only when the active state actually changes.
          gameDataManager.SetPlayerData(StatePDK, isEnabled);
        } 
      }
      else
      {
        if ( ((GameObject) _transform.gameObject).activeInHierarchy )
        {
          ((GameObject) _transform.gameObject).SetActive(false);
          gameDataManager.SetPlayerData(StatePDK, isEnabled);
        } 
      } 
    } 
    // -1000 is the off value, so the default skips this check; with -5, a player at y -6 hides the
    // object and one at y 0 shows it.
    if ( DisableBelowPlayerYPosition > -1000f )
    {
      if ( player.position.y < DisableBelowPlayerYPosition )
      {
        if ( DisableBelowPlayerYPositionObject.activeInHierarchy )
        {
          DisableBelowPlayerYPositionObject.SetActive(false);
        } 
      } 
      else
      {
        if ( !DisableBelowPlayerYPositionObject.activeInHierarchy )
        {
          DisableBelowPlayerYPositionObject.SetActive(true);
        } 
      } 
    } 
    return;
  }

  public virtual void Main()
  {
    return;
  }

}
