/*
 * Holds one health-bar UI slot, identified by id, that can be bound to a KeyOption target.
 * SetKeyOption binds a target and Reset unbinds it and hides the panel. CheckPlayerDistance frees
 * the slot when the target is no longer valid, is out of range, or lies outside the camera's
 * field-of-view angle. GetHealthTotal reads the health or mining-rock value and clamps it to 0 to
 * 100.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class HealthMeter
{
    public RectTransform canvasRectTransform;
    public RectTransform imageRectTransform;
    public RectTransform panelRectTransform;
    public Image imageHealthBar;
    public Image imageHealthBarBackground;

    private KeyOption _keyOption;
    private float _lastSet;
    private bool _hasObject;
    private int id;

    public HealthMeter(int i)
    {
        _lastSet = -1f;
        id = i;
    }

    public virtual int GetId()
    {
        return id;
    }
    public virtual void Show()
    {
        panelRectTransform.gameObject.SetActive(true);
    }
    public virtual void Hide()
    {
        panelRectTransform.gameObject.SetActive(false);
    }
    public virtual void SetKeyOption(KeyOption ko)
    {
        _lastSet = Time.time;
        _keyOption = ko;
        _hasObject = true;
    }
    public virtual void Reset()
    {
        _hasObject = false;
        _keyOption = null;
        Hide();
    }
    public virtual KeyOption GetKeyOption()
    {
        return _keyOption;
    }
    public virtual bool InUse()
    {
        return _hasObject;
    }
    /// <summary>
    /// _hasObject is tested first, so an unbound meter with a null _keyOption returns false without
    /// dereferencing it. Targets match by Transform identity.
    /// </summary>
    public virtual bool CompareKeyOption(KeyOption ko)
    {
        var result = _hasObject
                     && _keyOption.GetTransform() == ko.GetTransform();

        return result;
    }
    /// <summary>
    /// A dead target becomes invalid when its death time is negative or more than 1 second old. For
    /// example, with a death time of 10.0, it stays valid at 10.5 and turns invalid at 11.2. A
    /// released mining rock is invalid, and a target with neither health nor a rock stays valid.
    /// </summary>
    public virtual bool IsValid()
    {
        if(_keyOption.HasHealth())
        {
            var health = _keyOption.GetHealth();
            if(health.IsDead()
             && (health.GetDeathTime() < 0 || (health.GetDeathTime() > 0 && Time.time - health.GetDeathTime() > 1f)))
            {
                return false;
            }
        }
        else if(_keyOption.HasMiningRock())
        {
            var mr = _keyOption.GetMiningRock();
            if(mr.IsReleased())
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Distance is compared squared, so an iconDistance of 10 gives a threshold of 100. The angle
    /// test resets a target 70° off the player's forward direction when fieldOfView is 60.
    /// </summary>
    public virtual void CheckPlayerDistance(Transform player, Camera playerCamera, float iconDistance)
    {
        if(_hasObject)
        {
            if(!IsValid())
            {
                Reset();
            }
            else if((_keyOption.GetTransform().position - player.position).sqrMagnitude > iconDistance*iconDistance
                || Vector3.Angle(_keyOption.GetTransform().position - player.position, player.forward ) > playerCamera.fieldOfView)
            {
                Reset();
            }
        }//hasObject
    }
    public virtual float GetHealthTotal()
    {
        var health = 0f;

        if(_keyOption.HasHealth())
        {
            health = _keyOption.GetHealth().GetHealthTotal();
        }
        else if(_keyOption.HasMiningRock())
        {
            health = _keyOption.GetMiningRock().GetHealthTotal();
        }

        // A value of 130 becomes 100 and -5 becomes 0. A target with neither health nor a mining
        // rock reads as 0.
        return Mathf.Clamp(health, 0f, 100f);
    }
}
