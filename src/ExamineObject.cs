/*
 * Wraps one Transform and, when constructed, caches the components found on it and derives a set
 * of boolean flags from them and from its lowercased name. After that, most queries are plain
 * field reads rather than component lookups. Callers own the state that changes: the examining,
 * oriented, grabbed and inventoried flags and the KeyOption, each set through its setter.
 * Collider, Rigidbody and Renderer lookups go through the Cullee and return its first entry, or
 * null. Drag and constraints are captured from the RigidbodyAudio's body at construction, so
 * callers can read the original values back later.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class ExamineObject
{
    private Transform _transform;
    private Cullee _cullee;
    private object _computerInterface;
    private ItemTool _itemTool;
    private ItemShooter _itemShooter;
    private KeyOption _keyOption;
    private bool _examining;
    private Vector3 _lastPosition;
    private Activatable _activatable;
    private InventoryItem _inventoryItem;
    private RigidbodyAudio _rigidbodyAudio;
    private ExamineFocusObject _examineFocusObject;
    private AntiGravityRigidbody _antiGravityRigidbody;
    private NoticePlayerDataKeyTrigger _noticePlayerDataKeyTrigger;
    /// <summary>
    /// Unlike the _has and _is flags below, these three are never derived here; they only change
    /// through SetOriented, SetGrabbed and SetItemInventoried.
    /// </summary>
    private bool _oriented;
    private bool _grabbed;
    private bool _isMagazine;
    private bool _isFacePlayerTablet;
    private FloatingOrb _floatingOrb;
    private bool _usesTargetingReticule;
    private bool _itemInventoried;
    private RigidbodyConstraints _defaultRigidbodyConstraints;
    private float _defaultRigidbodyDrag;

    /// <summary>
    /// Each of these flags is computed once in the constructor, so a component added or destroyed
    /// afterwards does not change the answer.
    /// </summary>
    private bool _hasInventoryItem;
    private bool _hasItemShooter;
    private bool _hasItemTool;
    private bool _hasComputerInterface;
    private bool _hasEdnaNote;
    private bool _hasDossierCard;
    private bool _hasAntiGravityRigidbody;
    private bool _hasPersonalCard;
    private bool _hasMaintenanceCodeInstructions;
    private bool _hasFloatingOrb;
    private bool _hasExamineFocusObject;
    private bool _isNXT3Bomb;
    private bool _hasNoticePlayerDataKeyTrigger;

    public ExamineObject(Transform t)
    {
        _transform = t;

        // GetComponent(typeof(...)) yields null when the component is absent, so every cached
        // field may be null and is tested through Unity's bool conversion below.
        _cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
        _itemTool = (ItemTool)_transform.GetComponent(typeof(ItemTool));
        _itemShooter = (ItemShooter)_transform.GetComponent(typeof(ItemShooter));
        _computerInterface = (ComputerInterface)_transform.GetComponent(typeof(ComputerInterface));
        _activatable = (Activatable)_transform.GetComponent(typeof(Activatable));
        _inventoryItem = (InventoryItem)_transform.GetComponent(typeof(InventoryItem));
        // This is the only lookup that also searches children, so a RigidbodyAudio on a child
        // object still supplies the default drag and constraints.
        _rigidbodyAudio = (RigidbodyAudio)_transform.GetComponentInChildren(typeof(RigidbodyAudio));
        _floatingOrb = (FloatingOrb)_transform.GetComponent(typeof(FloatingOrb));
        _examineFocusObject = (ExamineFocusObject)_transform.GetComponent(typeof(ExamineFocusObject));
        _antiGravityRigidbody = (AntiGravityRigidbody)_transform.GetComponent(typeof(AntiGravityRigidbody));
        _noticePlayerDataKeyTrigger = (NoticePlayerDataKeyTrigger)_transform.GetComponent(typeof(NoticePlayerDataKeyTrigger));

        // The first test is case-sensitive and the second lowercases the name. For example,
        // "PowerfulShooter_2" matches the second test, while "iondrill" matches neither.
        _usesTargetingReticule = _transform.name.Contains("IonDrill") || _transform.name.ToLower().Contains("powerfulshooter");

        if(_itemShooter)
            _hasItemShooter = true;

        if(_itemTool)
            _hasItemTool = true;

        // _computerInterface is typed object, so it is cast back with "as" to get Unity's
        // null-or-destroyed bool test, which a plain object does not have.
        if(_computerInterface as ComputerInterface)
            _hasComputerInterface = true;

        if(_floatingOrb)
            _hasFloatingOrb = true;

        if(_examineFocusObject)
            _hasExamineFocusObject = true;

        if(_antiGravityRigidbody)
            _hasAntiGravityRigidbody = true;

        if(_rigidbodyAudio)
        {
            // These are read once here and serve as the defaults the getters return. Without a
            // RigidbodyAudio they stay 0 drag and RigidbodyConstraints.None.
            _defaultRigidbodyDrag = _rigidbodyAudio.GetRigidbody().drag;
            _defaultRigidbodyConstraints = _rigidbodyAudio.GetRigidbody().constraints;
        }

        // If the object has no InventoryItem of its own, it falls back to the one on the
        // IdentifyParent's Parent, so a child part resolves to its parent item.
        if(!_inventoryItem)
        {
            var ip = (IdentifyParent)_transform.GetComponent(typeof(IdentifyParent));
            if(ip)
            {
                _inventoryItem = (InventoryItem)ip.Parent.GetComponent(typeof(InventoryItem));
            }
        }

        if(_inventoryItem)
            _hasInventoryItem = true;

        //hack
        var n = _transform.name.ToLower();
        if(n.StartsWith("ednanote"))
            _hasEdnaNote = true;

        if(n.Contains("dossiercard"))
            _hasDossierCard = true;

        if(n.StartsWith("personalcard"))
            _hasPersonalCard = true;

        if(n.StartsWith("mcpinstructions"))
            _hasMaintenanceCodeInstructions = true;

        if(n.StartsWith("nxt3bomb"))
            _isNXT3Bomb = true;

        if(_noticePlayerDataKeyTrigger)
            _hasNoticePlayerDataKeyTrigger = true;

        var fpt = (FacePlayerTablet)_transform.GetComponent(typeof(FacePlayerTablet));

        if(fpt)
            _isFacePlayerTablet = true;

        // The magazine flag comes only from the InventoryItem, including one taken from a parent,
        // and stays false without one.
        if(_inventoryItem)
            _isMagazine = _inventoryItem.IsMagazine();
    }

    public virtual Cullee GetCullee()
    {
        return _cullee;
    }
    public virtual bool HasInventoryItem()
    {
        return _hasInventoryItem;
    }
    public virtual bool UsesTargetingReticule()
    {
        return _usesTargetingReticule;
    }
    public virtual Transform GetTransform()
    {
        return _transform;
    }
    public virtual ExamineFocusObject GetExamineFocusObject()
    {
        return _examineFocusObject;
    }
    public virtual bool IsExamineFocusObject()
    {
        return _hasExamineFocusObject;
    }
    public virtual void SetOriented(bool b)
    {
        _oriented = b;
    }
    public virtual bool IsOriented()
    {
        return _oriented;
    }
    public virtual FloatingOrb GetFloatingOrb()
    {
        return _floatingOrb;
    }
    public virtual AntiGravityRigidbody GetAntiGravityRigidbody()
    {
        return _antiGravityRigidbody;
    }
    public virtual bool IsAntiGravityRigidbody()
    {
        return _hasAntiGravityRigidbody;
    }
    public virtual bool IsFloatingOrb()
    {
        return _hasFloatingOrb;
    }
    public virtual void SetGrabbed(bool b)
    {
        _grabbed = b;
    }
    public virtual bool IsGrabbed()
    {
        return _grabbed;
    }
    public virtual bool IsPersonalCard()
    {
        return _hasPersonalCard;
    }
    /// <summary>
    /// This is true only when the object is a tool or shooter and a caller has marked it
    /// inventoried with SetItemInventoried(true).
    /// </summary>
    public virtual bool IsItemEquipped()
    {
        var result = IsItem();

        if(result)
        {
            result = IsItemInventoried();
        }

        return result;
    }
    public virtual bool IsFacePlayerTablet()
    {
        return _isFacePlayerTablet;
    }
    public virtual RigidbodyAudio GetRigidbodyAudio()
    {
        return _rigidbodyAudio;
    }
    public virtual ItemTool GetItemTool()
    {
        return _itemTool;
    }
    /// <summary>
    /// The object counts as an item if it has either an ItemTool or an ItemShooter, using the flags
    /// set in the constructor.
    /// </summary>
    public virtual bool IsItem()
    {
        var result = _hasItemTool;

        if(!result)
        {
            result = _hasItemShooter;
        }

        return result;
    }
    public virtual bool IsItemTool()
    {
        return _hasItemTool;
    }
    public virtual bool IsNoticePlayerDataKeyTrigger()
    {
        return _hasNoticePlayerDataKeyTrigger;
    }
    public virtual NoticePlayerDataKeyTrigger GetNoticePlayerDataKeyTrigger()
    {
        return _noticePlayerDataKeyTrigger;
    }
    public virtual bool IsItemShooter()
    {
        return _hasItemShooter;
    }
    public virtual bool IsComputerInterface()
    {
        return _hasComputerInterface;
    }
    public virtual bool IsMagazine()
    {
        return _isMagazine;
    }
    /// <summary>
    /// When an InventoryItem exists, its answer wins even if the name starts with "SettingsTablet".
    /// The name test here is case-sensitive, unlike the constructor's lowercased checks.
    /// </summary>
    public virtual bool IsTablet()
    {
        var isTablet = false;

        //other tablet
        if(_inventoryItem)
        {
            isTablet = _inventoryItem.IsOtherTablet();
        }
        //settings tablet
        else if(_transform
           && _transform.name.StartsWith("SettingsTablet"))
        {
            isTablet = true;
        }

        return isTablet;
    }
    public virtual bool IsEdnaNote()
    {
        return _hasEdnaNote;
    }
    public virtual bool IsDossierCard()
    {
        return _hasDossierCard;
    }
    public virtual bool IsMaintenanceCodeInstructions()
    {
        return _hasMaintenanceCodeInstructions;
    }
    /// <summary>
    /// This reads the name on every call and ignores the InventoryItem, so it can be true where
    /// IsTablet returns false.
    /// </summary>
    public virtual bool IsSettingsTablet()
    {
        return _transform.name.StartsWith("SettingsTablet");
    }
    public virtual float GetDefaultRigidbodyDrag()
    {
        return _defaultRigidbodyDrag;
    }
    public virtual RigidbodyConstraints GetDefaultRigidbodyConstraints()
    {
        return _defaultRigidbodyConstraints;
    }
    public virtual Activatable GetActivatable()
    {
        return _activatable;
    }
    public virtual void SetExamining(bool g)
    {
        _examining = g;
    }
    public virtual bool IsExamining()
    {
        return _examining;
    }
    public virtual void SetItemInventoried(bool i)
    {
        _itemInventoried = i;
    }
    public virtual bool IsItemInventoried()
    {
        return _itemInventoried;
    }
    public virtual bool IsNXT3Bomb()
    {
        return _isNXT3Bomb;
    }
    /// <summary>
    /// This is a case-sensitive name test evaluated on every call and not cached.
    /// </summary>
    public virtual bool IsExplosive()
    {
        return _transform.name.Contains("Explosive");
    }
    public virtual void SetKeyOption(KeyOption ko)
    {
        _keyOption = ko;
    }
    public virtual GameObject GetGameObject()
    {
        return _transform.gameObject;
    }
    public virtual KeyOption GetKeyOption()
    {
        return _keyOption;
    }
    /// <summary>
    /// The component is stored as object, so it is cast back to its real type here.
    /// </summary>
    public virtual ComputerInterface GetComputerInterface()
    {
        return (ComputerInterface)_computerInterface;
    }
    public virtual ItemShooter GetItemShooter()
    {
        return _itemShooter;
    }
    public virtual InventoryItem GetInventoryItem()
    {
        return _inventoryItem;
    }
    /// <summary>
    /// This returns the Cullee's first collider, or null when there is no Cullee or its array is
    /// null or empty. GetRigidbody and GetRenderer follow the same pattern.
    /// </summary>
    public virtual Collider GetCollider()
    {
        return _cullee == null || _cullee.GetColliders() == null || _cullee.GetColliders().Length <= 0
               ? null
               : _cullee.GetColliders()[0];
    }
    /// <summary>
    /// This uses exactly the condition under which GetRigidbody returns non-null, so checking this
    /// first guarantees GetRigidbody gives a body.
    /// </summary>
    public virtual bool HasRigidbody()
    {
        return _cullee != null
               && _cullee.GetRigidbodies() != null
               && _cullee.GetRigidbodies().Length > 0;
    }
    public virtual Rigidbody GetRigidbody()
    {
        return _cullee == null || _cullee.GetRigidbodies() == null || _cullee.GetRigidbodies().Length <= 0
                ? null
                : _cullee.GetRigidbodies()[0];
    }
    public virtual Renderer GetRenderer()
    {
        return _cullee == null || _cullee.GetRenderers() == null || _cullee.GetRenderers().Length <= 0
                ? null
                : _cullee.GetRenderers()[0];
    }
    public virtual List<AudioSource> GetAudioSources()
    {
        return _cullee.GetAudioSources();
    }
}
