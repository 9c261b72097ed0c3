/*
 * Holds one on-screen icon slot of a fixed ObjectIconType that can be bound to a KeyOption.
 * Binding shows the panel and unbinding hides it. CheckPlayerDistance frees the slot when the
 * player stops investigating, when the type-specific IsValid test fails, or when the target leaves
 * the range or view angle. IsValid decides per icon type whether the target still deserves this
 * icon. Every type is suppressed while the examine camera is showing.
 */
using System;
using UnityEngine;
using TMPro;

[Serializable]
public class ObjectIcon
{
    public RectTransform canvasRectTransform;
    public RectTransform imageRectTransform;
    public RectTransform panelRectTransform;
    public TextMeshProUGUI textMeshPro;

    private KeyOption _keyOption;
    private float _lastSet;
    private bool _hasObject;
    private int id;
    private ObjectIconType objectIconType;
    private PlayerManager _playerManager;

    public ObjectIcon(int i, ObjectIconType oit, PlayerManager pm)
    {
        _lastSet = -1f;
        id = i;
        objectIconType = oit;
        _playerManager = pm;
    }

    public virtual ObjectIconType GetObjectIconType()
    {
        return objectIconType;
    }
    public virtual int GetId()
    {
        return id;
    }
    public virtual void SetKeyOption(KeyOption ko)
    {
        _lastSet = Time.time;
        _keyOption = ko;
        _hasObject = true;
        panelRectTransform.gameObject.SetActive(true);

        // Both binding and reset drop the text alpha to 0.1, so a newly bound icon starts faint
        // until SetColor or ShowInUse changes it.
        Color c = textMeshPro.color;
        c.a = 0.1f;
        textMeshPro.color = c;
    }
    public virtual void Reset()
    {
        _hasObject = false;
        _keyOption = null;
        panelRectTransform.gameObject.SetActive(false);

        Color c = textMeshPro.color;
        c.a = 0.1f;
        textMeshPro.color = c;
    }
    public virtual KeyOption GetKeyOption()
    {
        return _keyOption;
    }
    public virtual bool InUse()
    {
        return _hasObject;
    }
    public virtual void ShowInUse()
    {
        _playerManager.AnimationObjectIcon(textMeshPro);
    }
    public virtual void SetColor(Color c)
    {
        textMeshPro.color = c;
    }
    public virtual bool CompareKeyOption(KeyOption ko)
    {
        var result = _hasObject
                     && _keyOption.GetTransform() == ko.GetTransform();

        return result;
    }
    /// <summary>
    /// This returns false when there is no KeyOption, and for any icon type the switch does not
    /// handle.
    /// </summary>
    public virtual bool IsValid(PlayerManager playerManager)
    {
        if(playerManager.IsShowingExamineCamera())
            return false;

        var result = false;

        if(_keyOption != null)
        {
            switch(objectIconType)
            {
                case ObjectIconType.Food:
                    result = (_keyOption.HasFoodPack() || _keyOption.HasWaterBottle());
                break;
                case ObjectIconType.Health:
                    // Enemy critters on a nav mesh get the health icon only once dead. Every other
                    // target needs medicine or first aid.
                    if (_keyOption.HasEnemyCritterOnNavMesh())
                    {
                        var h = _keyOption.GetHealth();
                        if (h.IsDead()) { result = true; }
                    }
                    else
                    {
                        result = (_keyOption.HasMedicine() || _keyOption.HasFirstAid());
                    }
                break;
                case ObjectIconType.Explore:
                    result = _keyOption.CanHandleExploreIcon();
                break;
                case ObjectIconType.Interact:
                    result = _keyOption.CanHandleInteractIcon();
                    //do not show interact key if item is being examined.
                    if(result && playerManager.HasExamineObject()
                     && playerManager.GetExamineObject().GetTransform() == _keyOption.GetTransform())
                    {
                        result = false;
                    }
                break;
                case ObjectIconType.Floating:
                    result = _keyOption.HasFloatingIcon() && _keyOption.GetFloatingIcon().IsIconVisible();
                break;
                case ObjectIconType.Lightning:
                    result = _keyOption.CanHandleLightningIcon();
                break;
                case ObjectIconType.Document:
                    result = _keyOption.CanHandleDocumentIcon();
                break;
                case ObjectIconType.Timer:
                    result = _keyOption.CanHandleTimerIcon();
                break;
                case ObjectIconType.Hand:
                    result = _keyOption.CanHandleHandIcon();
                break;
                case ObjectIconType.Money:
                    result = _keyOption.CanHandleMoneyIcon();
                break;
                case ObjectIconType.ReadingGlasses:
                    result = _keyOption.CanHandleReadingGlassesIcon();
                break;
                case ObjectIconType.EmptyHand:
                    result = _keyOption.CanHandleEmptyHandIcon();
                break;
                case ObjectIconType.Enemy:
                    result = _keyOption.CanHandleEnemyIcon();
                break;
            }
        }

        return result;
    }
    /// <summary>
    /// Validity is checked with the pm argument, while the range uses the PlayerManager given to
    /// the constructor.
    /// </summary>
    public virtual void CheckPlayerDistance(Transform player, Camera playerCamera, PlayerManager pm, bool isInvestigating)
    {
        if(_hasObject)
        {
            if(isInvestigating == false)
            {
                Reset();
            }
            else if(!IsValid(pm))
            {
                Reset();
            }
            else
            {
                // The range is compared squared. For example, a ShowIconDistance of 15 gives 225,
                // while Enemy icons use a fixed 200 units, which is 40000.
                var distributed = _playerManager.ShowIconDistance * _playerManager.ShowIconDistance;

                if(GetObjectIconType() == ObjectIconType.Enemy)
                    distributed = 200 * 200;

                // The target is reset when it is out of range, or when its direction is more than
                // fieldOfView degrees from player.forward.
                if((_keyOption.GetTransform().position - player.position).sqrMagnitude > distributed
                     || Vector3.Angle(_keyOption.GetTransform().position - player.position, player.forward ) > playerCamera.fieldOfView)
                {
                    Reset();
                }
            }//hasObject
        }
    }
}
