/*
 * Wraps one scene object and, when constructed, looks up the many gameplay components on it or its
 * children, caching each reference with a matching flag, deriving a display base name and building
 * the list of UI actions the player can take on it. Callers then ask it which HUD icons apply,
 * which actions to show, whether the object is currently valid or busy, and record soft-lock and
 * hit positions stamped with the time they were set. RefreshItemSlotActions runs at the end of the
 * constructor and can be called again to rebuild the action list. The list and the primary-action
 * array are handed out by reference, so a refresh changes what earlier callers already hold.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class KeyOption
{
	/// <summary>
	/// The object being described; replaced by its parent when the original name ends with "Child",
	/// so all later component lookups and most name tests run against the parent.
	/// </summary>
	private Transform _transform;
	private InventoryItem _inventoryItem;
	private Activatable _activatable;
	private Health _health;
	private MiningRock _miningRock;
	private Rigidbody _rigidbody;
	private CullingDoorHandler _cullingDoorHandler;
	private CullingDoor _cullingDoor;
	private RotateDoor _rotateDoor;
	private StandardDoor _standardDoor;
	private FloatingIcon _floatinngIcon;
	private FirstAid _firstAid;
	private Medicine _medicine;
	private FoodPack _foodPack;
	private WaterBottle _waterBottle;
	private SonicGrenade _sonicGrenade;
	private EnemyCritterOnNavMesh _enemyCritterOnNavMesh;
	private PinEntry _pinEntry;
	private Ladder _ladder;
	private BatteryRechargeArea _batteryRechargeArea;
	private HardDrive _hardDrive;
	private MediaTransfer _mediaTransfer;
	private RigidbodyAudio _rigidbodyAudio;
	private BombControlPanel _bombControlPanel;
	private WaterSource _waterSource;
	private Activate_tablelamp _activateTableLamp;
	private RequisitionVendingMachine _requisitionVendingMachine;
	private ComputerInterface _computerInterface;
	private MagazineTablet _magazineTablet;
	private EMPBombTrigger _empBombTrigger;
	private IonEmulsifierBomb _ionEmulsifierBomb;
	private SebastianInteractionTrigger _sebastianInteractionTrigger;
	/// <summary>
	/// Each _has flag mirrors whether the matching component was found; they are assigned only in
	/// the constructor, apart from what RefreshItemSlotActions reads.
	/// </summary>
	private bool _hasBatteryRechargeArea;
	private bool _hasHardDrive;
	private bool _hasMediaTransfer;
	private bool _hasBombControlPanel;
	private bool _hasWaterSource;
	private bool _hasActivateTableLamp;
	private bool _hasRequisitionVendingMachine;
	private bool _hasComputerInterface;
	private bool _hasMagazineTablet;
	private bool _hasSebastianIteractionTrigger;
	private bool _hasLadder;
	private Vector3 _hitPosition;
	private bool _hasGameDataSerializable;
	private bool _hasRigidbodyAudio;
	private bool _hasInventoryItem;
	private bool _hasActivatable;
	private bool _hasHealth;
	private bool _requiresFullMenu;
	private bool _hasMiningRock;
	private bool _hasDoor;
	private bool _hasBot;
	private bool _hasTablet;
	private bool _hasCullingDoorHandler;
	private bool _hasCullingDoor;
	private bool _hasRotateDoor;
	private bool _hasStandardDoor;
	private bool _hasItemTool;
	private bool _hasItemShooter;
	private bool _hasFloatingIcon;
	private bool _hasEMPBombTrigger;
	private bool _hasIONEmulsifierBomb;
	private bool _hasSonicGrenade;
	private bool _hasPinEntry;
	private bool _hasBirthdayTablet;
	private bool _hasFoodPack;
	private bool _hasEnemyCritterOnNavMesh;
	private bool _hasWaterBottle;
	private bool _hasFirstAid;
	private bool _hasMedicine;
	private string _baseName;
	/// <summary>
	/// Stays null when no GameDataSerializable exists on the object or its children.
	/// </summary>
	private string _GUID;
	private Type _type;
	/// <summary>
	/// Assigned only inside RefreshItemSlotActions and never reset there, so a value found by one
	/// refresh carries into the next.
	/// </summary>
	private UIAction _defaultActivatableUIAction;
	private int _uiActionCount;
	private List<ItemSlotAction> _itemSlotActions;
	/// <summary>
	/// One-element array overwritten in place by each refresh, so the array returned by
	/// GetPrimaryItemSlotAction follows later refreshes; a refresh that yields no actions leaves
	/// the previous entry (null before any).
	/// </summary>
	private ItemSlotAction[] _primaryItemSlotAction;
	private bool _hasSoftLock;
	private GameDataManager _gameDataManager;
	private Vector3 _softLockPosition;
	/// <summary>
	/// -1 marks a position that was never set, since Time.time is never negative.
	/// </summary>
	private float lastSoftLockPositionTime = -1f;
	private float lastHitPositionTime = -1f;

	/// <summary>
	/// Probes the transform for components in a fixed order, then names the object and builds its
	/// actions; the action build must come last because it reads the flags set here.
	/// </summary>
	public KeyOption(Transform t)
	{
		_itemSlotActions = new List<ItemSlotAction>();
		_primaryItemSlotAction = new ItemSlotAction[1];
		lastSoftLockPositionTime = -1f;
		lastHitPositionTime = -1f;
		_transform = t;
		// Captured before the parent swap, so the "Door" test below uses the child's name, while
		// the base-name tests further down use the parent's name.
		string name = _transform.name;
		if (name.EndsWith("Child"))
		{
			_transform = _transform.parent;
		}
		if (name.Contains("Door"))
		{
			_hasDoor = true;
		}
		// This ComputerInterface lookup only feeds the tablet flags; _hasComputerInterface is
		// assigned again later from the same lookup.
		ComputerInterface cInterface = (ComputerInterface)_transform.GetComponent(typeof(ComputerInterface));
		if (cInterface)
		{
			_hasComputerInterface = true;
			_hasTablet = cInterface.IsOtherTablet();
			if (!cInterface.HasPlayerManager())
			{
				cInterface.FindPlayerManager();
			}
			// A birthday tablet needs both the tablet result and the name prefix.
			if (_hasTablet && _transform.name.StartsWith("BirthdayTablet"))
			{
				_hasBirthdayTablet = true;
			}
		}
		if ((bool)(InteractiveRobot)_transform.GetComponent(typeof(InteractiveRobot)))
		{
			_hasBot = true;
		}
		_cullingDoorHandler = (CullingDoorHandler)_transform.GetComponent(typeof(CullingDoorHandler));
		if (_cullingDoorHandler)
		{
			_hasCullingDoorHandler = true;
		}
		_cullingDoor = (CullingDoor)_transform.GetComponent(typeof(CullingDoor));
		if (_cullingDoor)
		{
			_hasCullingDoor = true;
		}
		_rotateDoor = (RotateDoor)_transform.GetComponent(typeof(RotateDoor));
		if (_rotateDoor)
		{
			_hasRotateDoor = true;
		}
		_standardDoor = (StandardDoor)_transform.GetComponent(typeof(StandardDoor));
		if (_standardDoor)
		{
			_hasStandardDoor = true;
		}
		// GetComponentInChildren with includeInactive true searches this transform and all
		// descendants, inactive ones too; the plain GetComponent calls check only this transform.
		_pinEntry = (PinEntry)_transform.GetComponentInChildren(typeof(PinEntry), true);
		if (_pinEntry)
		{
			_hasPinEntry = true;
		}
		_rigidbodyAudio = (RigidbodyAudio)_transform.GetComponentInChildren(typeof(RigidbodyAudio), true);
		_hasRigidbodyAudio = !(_rigidbodyAudio == null);
		// _rigidbody is set only here, and IsValid reads it only after checking
		// _hasRigidbodyAudio.
		if (_rigidbodyAudio)
		{
			_rigidbody = _rigidbodyAudio.GetRigidbody();
		}
		GameDataSerializable gameDataSerializable = (GameDataSerializable)_transform.GetComponentInChildren(typeof(GameDataSerializable), true);
		_hasGameDataSerializable = !(gameDataSerializable == null);
		if (_hasGameDataSerializable)
		{
			_GUID = gameDataSerializable.GUID;
		}
		_ladder = (Ladder)_transform.GetComponent(typeof(Ladder));
		if (_ladder)
		{
			_hasLadder = true;
		}
		_inventoryItem = (InventoryItem)_transform.GetComponentInChildren(typeof(InventoryItem), true);
		_hasInventoryItem = !(_inventoryItem == null);
		_activatable = (Activatable)_transform.GetComponentInChildren(typeof(Activatable), true);
		// Counts the Activatable only when it sits on the original transform t. Example:
		// "LampChild" holding the Activatable swaps _transform to its parent, the child search
		// finds the Activatable on "LampChild", its transform equals t, so the flag is set.
		if ((bool)_activatable && (_activatable.transform == t))
		{
			_hasActivatable = !(_activatable == null);
		}
		ItemShooter itemShooter = (ItemShooter)_transform.GetComponentInChildren(typeof(ItemShooter), true);
		_hasItemShooter = itemShooter != null;
		ItemTool itemTool = (ItemTool)_transform.GetComponentInChildren(typeof(ItemTool), true);
		_hasItemTool = itemTool != null;
		_health = (Health)_transform.GetComponentInChildren(typeof(Health), true);
		_hasHealth = _health != null;
		// The first KeyOption to reach a Health marks it as claimed; any later KeyOption on the
		// same Health keeps the reference but reports _hasHealth false, so only one of them shows
		// health UI or soft lock.
		if ((bool)_health && !_health.HasKeyOption())
		{
			_health.SetHasKeyOption(true);
		}
		else
		{
			_hasHealth = false;
		}
		_gameDataManager = GameDataManager.GetInstance();
		_miningRock = (MiningRock)_transform.GetComponentInChildren(typeof(MiningRock), true);
		_hasMiningRock = _miningRock != null;
		_foodPack = (FoodPack)_transform.GetComponent(typeof(FoodPack));
		_hasFoodPack = _foodPack != null;
		_enemyCritterOnNavMesh = (EnemyCritterOnNavMesh)_transform.GetComponent(typeof(EnemyCritterOnNavMesh));
		_hasEnemyCritterOnNavMesh = _enemyCritterOnNavMesh != null;
		_waterBottle = (WaterBottle)_transform.GetComponent(typeof(WaterBottle));
		_hasWaterBottle = _waterBottle != null;
		_firstAid = (FirstAid)_transform.GetComponent(typeof(FirstAid));
		_hasFirstAid = _firstAid != null;
		_medicine = (Medicine)_transform.GetComponent(typeof(Medicine));
		_hasMedicine = _medicine != null;
		_floatinngIcon = (FloatingIcon)_transform.GetComponent(typeof(FloatingIcon));
		_hasFloatingIcon = _floatinngIcon != null;
		_batteryRechargeArea = (BatteryRechargeArea)_transform.GetComponent(typeof(BatteryRechargeArea));
		_hasBatteryRechargeArea = _batteryRechargeArea != null;
		_hardDrive = (HardDrive)_transform.GetComponent(typeof(HardDrive));
		_hasHardDrive = _hardDrive != null;
		_mediaTransfer = (MediaTransfer)_transform.GetComponent(typeof(MediaTransfer));
		_hasMediaTransfer = _mediaTransfer != null;
		_bombControlPanel = (BombControlPanel)_transform.GetComponent(typeof(BombControlPanel));
		_hasBombControlPanel = _bombControlPanel != null;
		_waterSource = (WaterSource)_transform.GetComponent(typeof(WaterSource));
		_hasWaterSource = _waterSource != null;
		_activateTableLamp = (Activate_tablelamp)_transform.GetComponent(typeof(Activate_tablelamp));
		_hasActivateTableLamp = _activateTableLamp != null;
		_requisitionVendingMachine = (RequisitionVendingMachine)_transform.GetComponent(typeof(RequisitionVendingMachine));
		_hasRequisitionVendingMachine = _requisitionVendingMachine != null;
		_computerInterface = (ComputerInterface)_transform.GetComponent(typeof(ComputerInterface));
		_hasComputerInterface = _computerInterface != null;
		_magazineTablet = (MagazineTablet)_transform.GetComponent(typeof(MagazineTablet));
		_hasMagazineTablet = _magazineTablet != null;
		_ionEmulsifierBomb = (IonEmulsifierBomb)_transform.GetComponent(typeof(IonEmulsifierBomb));
		_hasIONEmulsifierBomb = _ionEmulsifierBomb != null;
		_empBombTrigger = (EMPBombTrigger)_transform.GetComponent(typeof(EMPBombTrigger));
		_hasEMPBombTrigger = _empBombTrigger != null;
		_sonicGrenade = (SonicGrenade)_transform.GetComponent(typeof(SonicGrenade));
		_hasSonicGrenade = _sonicGrenade != null;
		_sebastianInteractionTrigger = (SebastianInteractionTrigger)_transform.GetComponent(typeof(SebastianInteractionTrigger));
		_hasSebastianIteractionTrigger = _sebastianInteractionTrigger != null;
		// First match wins. An inventory item name outranks everything, and door components
		// outrank name tests, so an object holding a CullingDoor and named "ControlDoor" becomes
		// "Door", not "Control Unit". If nothing matches, _baseName stays null.
		if (_hasInventoryItem)
		{
			_baseName = TransformUtil.GetBaseName(_inventoryItem.GetInventoryMenuName(), true);
		}
		else if ((_hasCullingDoor || _hasCullingDoorHandler || _hasStandardDoor) || _hasRotateDoor)
		{
			_baseName = "Door";
		}
		else if (_transform.name.Contains("Control"))
		{
			_baseName = "Control Unit";
		}
		else if (_hasComputerInterface)
		{
			_baseName = "Terminal";
		}
		else if (_hasMediaTransfer)
		{
			if (_transform.name.Contains("EngineerDead"))
			{
				_baseName = "Dossier";
			}
			else
			{
				_baseName = "Media Drive";
			}
		}
		else if ((bool)_requisitionVendingMachine)
		{
			_baseName = "Vending Machine";
		}
		else if (_hasBatteryRechargeArea)
		{
			_baseName = "Auto-Recharge Power";
		}
		else if (_hasWaterSource)
		{
			if (_transform.name.Contains("Dryer"))
			{
				_baseName = "Dryer";
			}
			else if (_transform.name.Contains("Shower"))
			{
				_baseName = "Shower";
			}
			else
			{
				_baseName = "Water Source";
			}
		}
		else if (_hasMagazineTablet)
		{
			_baseName = "Tablet";
		}
		else if (_transform.name.Contains("Lever"))
		{
			_baseName = "Lever";
		}
		else if (_transform.name.Contains("Valve"))
		{
			_baseName = "Valve";
		}
		else if (_transform.name.Contains("Door"))
		{
			_baseName = "Hatch";
		}
		else if (_transform.name.Contains("SaveGame"))
		{
			_baseName = "Console";
		}
		else if (_transform.name.Contains("Note"))
		{
			_baseName = "Note";
		}
		else if (_transform.name.Contains("PinEntry"))
		{
			_baseName = "Pin Entry";
		}
		else if (_transform.name.Contains("Bed"))
		{
			_baseName = "Bed";
		}
		else if (_transform.name.Contains("Dongle"))
		{
			_baseName = "Dongle";
		}
		else if (_transform.name.Contains("Suit"))
		{
			_baseName = "Clothing";
		}
		else if (_transform.name.Contains("Ladder"))
		{
			_baseName = "Ladder";
		}
		else if (_transform.name.Contains("EdnaPlayerDialogueZone"))
		{
			_baseName = "Edna";
		}
		else if (_transform.name.EndsWith("MagLock"))
		{
			_baseName = "Mag Lock Socket";
		}
		RefreshItemSlotActions();
	}

	public virtual string GetBaseName()
	{
		return _baseName;
	}

	public virtual EnemyCritterOnNavMesh GetEnemyCritterOnNavMesh()
	{
		return _enemyCritterOnNavMesh;
	}

	/// <summary>
	/// True for a claimed Health or for a mining rock.
	/// </summary>
	public virtual bool CanHandleHealthMeter()
	{
		bool flag = HasHealth();
		if (!flag)
		{
			flag = HasMiningRock();
		}
		return flag;
	}

	/// <summary>
	/// A food pack takes precedence: an empty food pack returns false without checking for a water
	/// bottle.
	/// </summary>
	public virtual bool CanHandleFoodIcon()
	{
		bool result;
		if (HasFoodPack())
		{
			result = !_foodPack.IsFoodPackEmpty();
		}
		else
		{
			result = (HasWaterBottle() ? _waterBottle.HasDrinks() : false);
		}
		return result;
	}

	public virtual bool CanHandleFloatingIcon()
	{
		return _hasFloatingIcon;
	}

	public virtual bool CanHandleLightningIcon()
	{
		return _hasBatteryRechargeArea;
	}

	public virtual bool CanHandleDocumentIcon()
	{
		return _hasHardDrive || _hasMediaTransfer;
	}

	public virtual bool CanHandleTimerIcon()
	{
		return _hasBombControlPanel;
	}

	public virtual bool CanHandleHandIcon()
	{
		return _hasWaterSource;
	}

	public virtual bool CanHandleEnemyIcon()
	{
		return _hasEnemyCritterOnNavMesh;
	}

	/// <summary>
	/// Door components always suppress the icon; wearable inventory items always show it; otherwise
	/// a RigidbodyAudio decides by its Throwable setting, and without one the activatable flag
	/// decides.
	/// </summary>
	public virtual bool CanHandleEmptyHandIcon()
	{
		bool result;
		if ((_hasCullingDoor || _hasStandardDoor) || _hasCullingDoorHandler)
		{
			result = false;
		}
		else if (_hasInventoryItem && (_inventoryItem.InventoryItemType == ItemType.Helmet || _inventoryItem.InventoryItemType == ItemType.LeftShoe || _inventoryItem.InventoryItemType == ItemType.RightShoe || _inventoryItem.InventoryItemType == ItemType.Suit))
		{
			result = true;
		}
		else
		{
			result = ((!_hasRigidbodyAudio) ? _hasActivatable : _rigidbodyAudio.Throwable);
		}
		return result;
	}

	public virtual bool CanHandleMoneyIcon()
	{
		return _hasRequisitionVendingMachine;
	}

	public virtual bool CanHandleReadingGlassesIcon()
	{
		return _hasComputerInterface || _hasMagazineTablet;
	}

	public virtual bool HasLadder()
	{
		return _hasLadder;
	}

	public virtual Ladder GetLadder()
	{
		return _ladder;
	}

	public virtual FloatingIcon GetFloatingIcon()
	{
		return _floatinngIcon;
	}

	public virtual bool HasFloatingIcon()
	{
		return _hasFloatingIcon;
	}

	/// <summary>
	/// First aid is checked first, so empty first aid returns false even if medicine is also
	/// present.
	/// </summary>
	public virtual bool CanHandleHealthIcon()
	{
		bool result;
		if (HasFirstAid())
		{
			result = !_firstAid.IsEmpty();
		}
		else if (!HasMedicine())
		{
			result = false;
		}
		else
		{
			result = !_medicine.IsEmpty();
		}
		return result;
	}

	public virtual bool CanHandleInteractIcon()
	{
		bool flag = HasItemShooter();
		if (!flag)
		{
			flag = HasItemTool();
		}
		if (!flag)
		{
			flag = _hasEMPBombTrigger;
		}
		if (!flag)
		{
			flag = _hasIONEmulsifierBomb;
		}
		if (!flag)
		{
			flag = _hasSonicGrenade;
		}
		return flag;
	}

	/// <summary>
	/// Requires both the trigger and its enabled state at call time.
	/// </summary>
	public virtual bool CanHandleExploreIcon()
	{
		bool flag = HasSebastianInteractionTrigger();
		if (flag)
		{
			flag = GetSebastianInteractionTrigger().IsEnabled();
		}
		return flag;
	}

	public virtual bool HasSebastianInteractionTrigger()
	{
		return _hasSebastianIteractionTrigger;
	}

	public virtual SebastianInteractionTrigger GetSebastianInteractionTrigger()
	{
		return _sebastianInteractionTrigger;
	}

	public virtual bool HasFoodPack()
	{
		return _hasFoodPack;
	}

	public virtual bool HasItemTool()
	{
		return _hasItemTool;
	}

	public virtual bool HasItemShooter()
	{
		return _hasItemShooter;
	}

	public virtual bool HasEnemyCritterOnNavMesh()
	{
		return _hasEnemyCritterOnNavMesh;
	}

	public virtual bool HasWaterBottle()
	{
		return _hasWaterBottle;
	}

	public virtual bool HasPinEntry()
	{
		return _hasPinEntry;
	}

	public virtual PinEntry GetPinEntry()
	{
		return _pinEntry;
	}

	public virtual bool HasFirstAid()
	{
		return _hasFirstAid;
	}

	public virtual bool HasMedicine()
	{
		return _hasMedicine;
	}

	public virtual bool HasCullingDoorHandler()
	{
		return _hasCullingDoorHandler;
	}

	public virtual CullingDoorHandler GetCullingDoorHandler()
	{
		return _cullingDoorHandler;
	}

	public virtual bool HasCullingDoor()
	{
		return _hasCullingDoor;
	}

	public virtual CullingDoor GetCullingDoor()
	{
		return _cullingDoor;
	}

	public virtual bool HasRotateDoor()
	{
		return _hasRotateDoor;
	}

	public virtual RotateDoor GetRotateDoor()
	{
		return _rotateDoor;
	}

	public virtual bool HasStandardDoor()
	{
		return _hasStandardDoor;
	}

	public virtual StandardDoor GetStandardDoor()
	{
		return _standardDoor;
	}

	public virtual bool HasHealth()
	{
		return _hasHealth;
	}

	public virtual Health GetHealth()
	{
		return _health;
	}

	public virtual bool HasMiningRock()
	{
		return _hasMiningRock;
	}

	public virtual MiningRock GetMiningRock()
	{
		return _miningRock;
	}

	/// <summary>
	/// Compares against the stored transform, not the critter transform that GetTransform may
	/// return.
	/// </summary>
	public virtual bool CompareExamineObject(ExamineObject ex)
	{
		return ex != null && ex.GetTransform() == _transform;
	}

	/// <summary>
	/// Both setters stamp Time.time so callers can judge how recent the position is.
	/// </summary>
	public virtual void SetSoftLockPosition(Vector3 pos)
	{
		_softLockPosition = pos;
		lastSoftLockPositionTime = Time.time;
	}

	public virtual float GetLastSoftLockPositionTime()
	{
		return lastSoftLockPositionTime;
	}

	public virtual Vector3 GetSoftLockPosition()
	{
		return _softLockPosition;
	}

	public virtual void SetHitPosition(Vector3 pos)
	{
		_hitPosition = pos;
		lastHitPositionTime = Time.time;
	}

	/// <summary>
	/// Reads the inventory item's current throwable state; false when there is no inventory item.
	/// </summary>
	public virtual bool IsFavThrowableType()
	{
		return (bool)_inventoryItem && _inventoryItem.IsThrowable();
	}

	public virtual float GetLastHitPositionTime()
	{
		return lastHitPositionTime;
	}

	public virtual Vector3 GetHitPosition()
	{
		return _hitPosition;
	}

	public virtual bool DoesRequireFullMenu()
	{
		return _requiresFullMenu;
	}

	/// <summary>
	/// Linear scan that stops at the first match; entries are coerced through the Boo runtime when
	/// not already ItemSlotAction.
	/// </summary>
	private bool HasItemSlotAction(UIAction action)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(_itemSlotActions);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			ItemSlotAction itemSlotAction = (ItemSlotAction)(((!(current is ItemSlotAction)) ? RuntimeServices.Coerce(current, typeof(ItemSlotAction)) : current));
			if (itemSlotAction.uiAction == action)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds the action list from the current state of the linked components. Examine is added
	/// first for physics objects, an activatable may replace or extend the list, and Inventory is
	/// appended last, so the first entry becomes the primary action.
	/// </summary>
	public virtual void RefreshItemSlotActions()
	{
		KeyOption keyOption = this;
		_itemSlotActions.Clear();
		// This tag suppresses both the Examine and the Inventory actions.
		bool flag = _transform.CompareTag("IgnoreGrabAndTake");
		if (_hasRigidbodyAudio && (!flag && !HasItemSlotAction(UIAction.Examine)))
		{
			_itemSlotActions.Add(new ItemSlotAction(UIAction.Examine));
		}
		// Cleared only for a computer interface that is not a tablet, which also blocks the
		// Inventory action below.
		bool flag2 = true;
		if (_hasActivatable)
		{
			if ((bool)_activatable.GetComputerInterface())
			{
				if (!_activatable.GetComputerInterface().IsOtherTablet())
				{
					flag2 = false;
					// Discards the Examine entry; the terminal's own current actions replace it,
					// skipping None and duplicates.
					_itemSlotActions.Clear();
					int i = 0;
					UIAction[] currentUIActions = _activatable.GetComputerInterface().GetCurrentUIActions();
					int length = currentUIActions.Length;
					while (i < length)
					{
						if (currentUIActions[i] != UIAction.None && !HasItemSlotAction(currentUIActions[i]))
						{
							_itemSlotActions.Add(new ItemSlotAction(currentUIActions[i]));
						}
						i++;
					}
					_defaultActivatableUIAction = _activatable.GetComputerInterface().GetCurrentActivableUIAction();
				}
			}
			else if ((bool)_activatable.GetCyririxFacilityJoystick())
			{
				// The joystick branch sets no default action, so the type-mapping fallback below
				// supplies it while it is still None.
				_itemSlotActions.Clear();
				int j = 0;
				UIAction[] currentUIActions2 = _activatable.GetCyririxFacilityJoystick().GetCurrentUIActions();
				int length2 = currentUIActions2.Length;
				while (j < length2)
				{
					if (currentUIActions2[j] != UIAction.None && !HasItemSlotAction(currentUIActions2[j]))
					{
						_itemSlotActions.Add(new ItemSlotAction(currentUIActions2[j]));
					}
					j++;
				}
			}
			else if ((bool)_activatable.GetPickablePlant())
			{
				_defaultActivatableUIAction = _activatable.GetPickablePlant().GetCurrentActivableUIAction();
				// When the plant offers PickPlant, Examine is dropped and only the default action
				// added below remains.
				if (_defaultActivatableUIAction == UIAction.PickPlant)
				{
					_itemSlotActions.Clear();
				}
			}
			else if ((bool)_activatable.GetWaterSource())
			{
				// The water source's current action becomes the only entry.
				_itemSlotActions.Clear();
				_defaultActivatableUIAction = _activatable.GetWaterSource().GetCurrentActivableUIAction();
				_itemSlotActions.Add(new ItemSlotAction(_activatable.GetWaterSource().GetCurrentActivableUIAction()));
			}
			// Fallback: the first entry in Activatable.Activatables whose component type exists on
			// _transform supplies the default; array order sets priority.
			if (_defaultActivatableUIAction == UIAction.None)
			{
				int k = 0;
				UIActionTypeMapping[] activatables = Activatable.Activatables;
				int length3 = activatables.Length;
				while (k < length3)
				{
					Component component = _transform.GetComponent(activatables[k].type);
					if ((bool)component)
					{
						_defaultActivatableUIAction = activatables[k].uiAction;
						break;
					}
					k++;
				}
			}
			ItemSlotAction itemSlotAction = new ItemSlotAction(_defaultActivatableUIAction);
			// An already-activated object shows the opposite action of a toggleable pair, taken
			// from PlayerUI.GetToggleUIAction.
			if (itemSlotAction.IsToggleableUIAction() && (bool)_activatable && _activatable.IsActivated())
			{
				itemSlotAction = new ItemSlotAction(PlayerUI.GetToggleUIAction(GetDefaultActivatableUIAction()));
			}
			// Eat is offered only on objects without a claimed Health.
			if (_defaultActivatableUIAction == UIAction.Eat)
			{
				if (_hasHealth)
				{
				}
				else if (!keyOption.HasItemSlotAction(itemSlotAction.uiAction))
				{
					_itemSlotActions.Add(itemSlotAction);
				}
			}
			else if (_defaultActivatableUIAction == UIAction.Talk)
			{
				// Talk is offered unless a claimed Health reports death.
				if (!_hasHealth || !_health.IsDead())
				{
					if (!keyOption.HasItemSlotAction(itemSlotAction.uiAction))
					{
						_itemSlotActions.Add(itemSlotAction);
					}
				}
			}
			else if (!keyOption.HasItemSlotAction(itemSlotAction.uiAction) && !IsFavThrowableType())
			{
				_itemSlotActions.Add(itemSlotAction);
			}
		}
		if (_hasInventoryItem)
		{
			// Inventory goes last, so for a physics item with no activatable the list reads
			// Examine then Inventory and Examine is primary.
			if (flag2 && (!flag && !HasItemSlotAction(UIAction.Inventory)))
			{
				_itemSlotActions.Add(new ItemSlotAction(UIAction.Inventory));
			}
		}
		if (_itemSlotActions.Count > 0)
		{
			// Stores a new ItemSlotAction built from the first entry's action rather than the
			// entry itself.
			_primaryItemSlotAction[0] = new ItemSlotAction(_itemSlotActions[0].uiAction);
		}
		if (_itemSlotActions.Count == 0)
		{
			// With no actions, IsValid's final branch also reports the object invalid.
			DebugLogging.LogWarning(RuntimeServices.op_Addition("KeyOption: No ItemSlotActions created for ", _transform.name), _transform.gameObject);
		}
	}

	public virtual Transform GetTransform()
	{
		// For a nav-mesh critter the critter's own transform is returned instead of the stored
		// one.
		return (!_hasEnemyCritterOnNavMesh) ? _transform : GetEnemyCritterOnNavMesh().GetTransform();
	}

	public virtual InventoryItem GetInventoryItem()
	{
		return _inventoryItem;
	}

	public virtual Activatable GetActivatable()
	{
		return _activatable;
	}

	public virtual bool HasActivatable()
	{
		return _hasActivatable;
	}

	public virtual List<ItemSlotAction> GetItemSlotActions()
	{
		return _itemSlotActions;
	}

	public virtual bool HasInventoryItem()
	{
		return _hasInventoryItem;
	}

	public virtual bool HasRigidbodyAudio()
	{
		return _hasRigidbodyAudio;
	}

	public virtual ItemSlotAction[] GetPrimaryItemSlotAction()
	{
		return _primaryItemSlotAction;
	}

	public virtual UIAction GetDefaultActivatableUIAction()
	{
		return _defaultActivatableUIAction;
	}

	public virtual string GetGUID()
	{
		return _GUID;
	}

	public virtual bool HasComputerInterface()
	{
		return _hasComputerInterface;
	}

	public virtual bool HasTablet()
	{
		return _hasTablet;
	}

	/// <summary>
	/// Soft lock shows only when this KeyOption claimed the Health component.
	/// </summary>
	public virtual bool DoShowSoftLock()
	{
		return _hasHealth;
	}

	/// <summary>
	/// Bots never get auto assist, nor do terminals that are not inventory items.
	/// </summary>
	public virtual bool DoShowAutoAssist()
	{
		bool result;
		if (_hasBot)
		{
			result = false;
		}
		else if (_hasComputerInterface && !_hasInventoryItem)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	public virtual bool IsBusy()
	{
		// True while any attached door component reports it is in motion or otherwise busy.
		return (_hasCullingDoorHandler && _cullingDoorHandler.IsBusy()) || (_hasCullingDoor && _cullingDoor.IsBusy()) || (_hasRotateDoor && _rotateDoor.IsBusy()) || (_hasStandardDoor && _standardDoor.IsBusy());
	}

	/// <summary>
	/// Checks run in order and the first that applies decides: a living claimed Health on an
	/// "EnemyCritter" is invalid, as is a first action of None or a kinematic mining rock.
	/// </summary>
	public virtual bool IsValid()
	{
		bool result;
		if (_hasHealth && _transform.CompareTag("EnemyCritter") && !_health.IsDead())
		{
			result = false;
		}
		else if (_defaultActivatableUIAction != 0 && _defaultActivatableUIAction == UIAction.None)
		{
			result = false;
		}
		else if (_itemSlotActions.Count > 0 && _itemSlotActions[0].uiAction == UIAction.None)
		{
			result = false;
		}
		else if (_hasRigidbodyAudio && _hasMiningRock && _rigidbody.isKinematic)
		{
			result = false;
		}
		else if (_hasRigidbodyAudio && (_hasMagazineTablet || _hasInventoryItem || _hasHardDrive || _hasBirthdayTablet))
		{
			result = true;
		}
		else if (_hasRigidbodyAudio && !_rigidbodyAudio.Throwable)
		{
			result = false;
		}
		else
		{
			// An imported media transfer is invalid; otherwise the object is valid only with at
			// least one action.
			result = (!_hasMediaTransfer || !_mediaTransfer.Imported()) ? (_itemSlotActions.Count > 0) : false;
		}
		return result;
	}
}
