/*
 * Wraps a pickable game object as an inventory entry and exposes queries about what kind of item
 * it is and what the player can do with it. Awake caches every optional sibling component once,
 * and the later queries answer by checking which of those references are set or by testing the
 * object's name. Start depends on Awake having run, because it needs the data manager and the
 * serializable GUID to build the storage keys. It then loads the item's condition and helmet
 * filter capacity from the game data store. Later changes to either value are written back right
 * away under the same keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(RigidbodyAudio))]
[RequireComponent (typeof(Cullee))]
[RequireComponent (typeof(GameDataSerializable))]
[RequireComponent (typeof(Rigidbody))]
[Serializable]
public class InventoryItem : MonoBehaviour
{
    /// <summary>
    /// Base weight in use. GetWeight scales it down for partly used consumables.
    /// </summary>
    public float Weight = 1f;
	/// <summary>
	/// Start replaces this with the stored value when the data store has one. The setters keep it
	/// between 0 and 99.5.
	/// </summary>
	public float HelmetFilterCapacity = 62.8f;
	public ItemType InventoryItemType = ItemType.Item;
	/// <summary>
	/// Awake replaces an all-zero value with the object's local euler angles at that moment.
	/// </summary>
	[Tooltip("If a singular axis has a 90 degree value in it, then it indicates it's the up axis. If not provided, the current local rotation will be used")]
	public Vector3 UprightRotation = Vector3.zero;
	[Tooltip("Sound to play when adding this item to inventory")]
	public AudioClip AddItemSound;
	[Tooltip("A PDK to set to true each time this item is added to the player's inventory - reset to false if removed")]
	public string OnAddInventoryPDK;
	[Tooltip ("A PDK to set to true only one time when this item is initially added to the inventory")]
	public string OnAddInventoryPDKOnce;
	[Tooltip("A way to map this prefab to another prefab for a helmet")]
	public string MappedPlayerHelmetPrefabName;
	[Tooltip ("Play a vocal audio phrase when adding an item to inventory")]
	public PlayerVocalAudioType OnInventoryPlayerVocalAudio;
	[Tooltip ("If provided, this text will appear in the console when this item is inventoried")]
	public string OnAddInventoryConsoleText;
	[Tooltip ("The descsription to provide for the Console Text")]
	public string OnAddInventoryConsoleTextDescription;
	private Transform _transform;
	private ItemShooter itemShooter;
	private ItemTool itemTool;
	private GameDataSerializable gameDataSerializable;
	private GameDataManager gameDataManager;
	private MagazineTablet magazineTablet;
	private ComputerInterface computerInterface;
	private RigidbodyAudio rigidbodyAudio;
	private Rigidbody _rigidbody;
	private PickablePlant pickablePlant;
	private HackingDevice hackingDevice;
	private bool isThrowable;
	private bool sebastianTabletInventoried;
	private string menuName;
	private List<string> menuDescription;
	private FirstAid firstAid;
	private Health health;
	private Medicine medicine;
	private FoodPack foodPack;
	private WaterBottle waterBottle;
	private PowerConsumer powerConsumer;
	private ExaminePlayerDataKeyTrigger examinePlayerDataKeyTrigger;
	/// <summary>
	/// Ranges from 0 to 100. DecreaseCondition clamps it to that range. The equipment modifier
	/// methods scale it by 0.01 to get a fraction.
	/// </summary>
	private float condition;
	private string transformName;
	private bool inPlayerInventory;
	private bool isSettingsTablet;
	private SmokeGrenade smokeGrenade;
	private TextManager textManager;
	private ItemUpgrade activeItemUpgrade;
	private Collider culleeCollider;
	private Cullee cullee;
	private bool isTablet;
	private bool isSoviten;
	private bool hasConsoleHint;
	private string consoleHint;
	private bool isHelmetPowered;
	private Explosive nxtexplosive;
	private EMPBombTrigger empbomb;
	private SonicGrenade sonicGrenade;
	/// <summary>
	/// Empty until LoadGUIDKeys runs in Start. SaveState writes nothing while it is empty.
	/// </summary>
	private string helmetFCKey;
	private string conditionKey;
	private float conditionTime;

	/// <summary>
	/// Chooses the upgrade by a case-insensitive substring match on the object name. The branches
	/// are tested in order and the first match wins. For example, "HelmetFilter_02" gives
	/// HelmetFilter. A name that matches none of them returns null, and GetInventoryItemUpgrade
	/// then reports None.
	/// </summary>
	public virtual ItemUpgrade GetActiveItemUpgrade() {
		ItemUpgrade upgrade = null;
		string objnameLower = this._transform.name.ToLower ();
		if (objnameLower.Contains ("helmetbattery")) upgrade = new ItemUpgrade (InventoryItemUpgrade.HelmetBattery); 
		else if (objnameLower.Contains ("helmetfilter")) upgrade = new ItemUpgrade (InventoryItemUpgrade.HelmetFilter); 
		else if (objnameLower.Contains ("suitaltitude")) upgrade = new ItemUpgrade (InventoryItemUpgrade.SuitAltitude); 
		else if (objnameLower.Contains ("suitsubsurface")) upgrade = new ItemUpgrade (InventoryItemUpgrade.SuitSubsurface); 
		else if (objnameLower.Contains ("suitradiation")) upgrade = new ItemUpgrade (InventoryItemUpgrade.SuitRadiation); 
		else if (objnameLower.Contains ("shoespeed")) upgrade = new ItemUpgrade (InventoryItemUpgrade.ShoeSpeed); 
		else if (objnameLower.Contains ("shoetraction")) upgrade = new ItemUpgrade (InventoryItemUpgrade.ShoeTraction); 
		// A found upgrade is returned already marked as purchased and active.
		if (upgrade != null) {
			upgrade.purchased = true;
			upgrade.active = true;
		}
		return upgrade;
	}

	/// <summary>
	/// Every component reference is looked up once here. The Is* and Get* queries below only read
	/// these cached fields, so a component added after Awake goes unseen by them.
	/// </summary>
	public virtual void Awake() {
		_transform = transform;
		// An all-zero UprightRotation means no upright rotation was set in the inspector, so the
		// pose at spawn is kept instead.
		if (UprightRotation == Vector3.zero) UprightRotation = _transform.localEulerAngles;
		gameDataManager = GameDataManager.GetInstance();
		cullee = (Cullee) _transform.GetComponent (typeof(Cullee));
		transformName = TransformUtil.GetBaseName(_transform.name);
		firstAid = (FirstAid) _transform.GetComponent (typeof(FirstAid));
		health = (Health) _transform.GetComponent (typeof(Health));
		medicine = (Medicine) _transform.GetComponent (typeof(Medicine));
		foodPack = (FoodPack) _transform.GetComponent (typeof(FoodPack));
		waterBottle = (WaterBottle) _transform.GetComponent (typeof(WaterBottle));
		examinePlayerDataKeyTrigger = (ExaminePlayerDataKeyTrigger) _transform.GetComponent (typeof(ExaminePlayerDataKeyTrigger));
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		culleeCollider = (Collider)_transform.GetComponent (typeof(Collider));
		rigidbodyAudio = (RigidbodyAudio) _transform.GetComponent (typeof(RigidbodyAudio));
		pickablePlant = (PickablePlant) _transform.GetComponent (typeof(PickablePlant));
		powerConsumer = (PowerConsumer) _transform.GetComponent (typeof(PowerConsumer));
		hackingDevice = (HackingDevice) _transform.GetComponent (typeof(HackingDevice));
		FloatingOrb floatingOrb = (FloatingOrb) _transform.GetComponent (typeof(FloatingOrb));
		nxtexplosive = (Explosive) _transform.GetComponent (typeof(Explosive));
		empbomb = (EMPBombTrigger) _transform.GetComponent (typeof(EMPBombTrigger));
		sonicGrenade = (SonicGrenade) _transform.GetComponent (typeof(SonicGrenade));
		smokeGrenade = (SmokeGrenade) _transform.GetComponent (typeof(SmokeGrenade));
		// RigidbodyAudio is always present because of RequireComponent, so reading its Throwable
		// flag needs no null check. Any one of the five weapon components, or that flag, makes the
		// item throwable.
		if (floatingOrb || nxtexplosive || sonicGrenade || empbomb || smokeGrenade || rigidbodyAudio.Throwable) isThrowable = true;
		computerInterface = (ComputerInterface) _transform.GetComponent (typeof(ComputerInterface));
		itemShooter = (ItemShooter) _transform.GetComponent (typeof(ItemShooter));
		magazineTablet = (MagazineTablet) _transform.GetComponent (typeof(MagazineTablet));
		itemTool = (ItemTool) _transform.GetComponent (typeof(ItemTool));
		_rigidbody = (Rigidbody) _transform.GetComponent (typeof(Rigidbody));
		gameDataManager = GameDataManager.GetInstance ();
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		// The TextManager is taken from the GameDataManager's own game object, not from this item.
		textManager = (TextManager) gameDataManager.gameObject.GetComponent (typeof(TextManager));
		// Both conditions must hold. A name containing "tablet" in any letter case without a
		// ComputerInterface does not count as a tablet.
		isTablet = _transform.name.ToLower ().Contains ("tablet") && computerInterface != null;
		isSettingsTablet = _transform.name.ToLower ().Contains ("settings") && isTablet;
		// Unlike the tablet checks, these name tests are case-sensitive.
		if (_transform.name.Contains ("OldLabSuit1") ||
            _transform.name.Contains("OldLabSuit2")) isHelmetPowered = true;
		if (_transform.name.Contains ("Soviten")) isSoviten = true;
	}
	public virtual bool IsHelmetPowered() {
		return isHelmetPowered;
	}

	public virtual Explosive GetNXTExplosive() {
		return nxtexplosive;
	}

	public virtual SonicGrenade GetSonicGrenade() {
		return sonicGrenade;
	}

	public virtual EMPBombTrigger GetEMPBomb() {
		return empbomb;
	}

	public virtual bool IsThrowable() {
		return isThrowable;
	}

	public virtual Rigidbody GetRigidbody() {
		return _rigidbody;
	}

	public virtual PowerConsumer GetPowerConsumer() {
		return powerConsumer;
	}

	public virtual bool HasComputerInterface() {
		return computerInterface != null;
	}

	public virtual ComputerInterface GetComputerInterface() {
		return computerInterface;
	}

	public virtual RigidbodyAudio GetRigidbodyAudio() {
		return rigidbodyAudio;
	}

	public virtual PickablePlant GetPickablePlant() {
		return pickablePlant;
	}

	/// <summary>
	/// Only tools and shooters get a hint. For all other items hasConsoleHint stays false and
	/// consoleHint stays null. The hint is two lines built from the current primary and secondary
	/// input descriptions.
	/// </summary>
	public virtual void UpdateConsoleHint() {
		if (itemTool != null || itemShooter != null) {
		    var sb = new System.Text.StringBuilder ();
		    sb.Append (InputHandler.GetInputTypeDescription (InputHandler.InputType.buttonPrimary));
		    sb.Append (" Use\n");
		    sb.Append (InputHandler.GetInputTypeDescription (InputHandler.InputType.buttonSecondary));
		    sb.Append (" Options");
		    consoleHint = sb.ToString ();
		    hasConsoleHint = true;
		}
	}

	public virtual bool HasConsoleHint() {
        return hasConsoleHint;
	}

	public virtual string GetConsoleHint() {
		return consoleHint;
	}

	public virtual bool InPlayerInventory () {
		return inPlayerInventory;
	}

	/// <summary>
	/// Adding always sets OnAddInventoryPDK to true. OnAddInventoryPDKOnce is set only when the
	/// data store holds no value for that key yet, so later additions leave it alone. Removing does
	/// not clear either key here; HandleRemovedFromInventory clears the first one.
	/// </summary>
	public virtual void SetInPlayerInventory(bool inInventory) {
		if (inInventory) {
		    if (!String.IsNullOrEmpty (OnAddInventoryPDK))
			    gameDataManager.SetPlayerData (OnAddInventoryPDK, true);
		    if (!String.IsNullOrEmpty (OnAddInventoryPDKOnce) && !gameDataManager.HasPlayerDataValue (OnAddInventoryPDKOnce))
			    gameDataManager.SetPlayerData (OnAddInventoryPDKOnce, true);
		}
		Debug.Log ("InventoryItem: setting " + _transform.name + " as inPlayerInventory");
		inPlayerInventory = inInventory;
	}

	/// <summary>
	/// These item kinds can be carried as several separate entries. All other items are checked by
	/// their own single-entry rules elsewhere.
	/// </summary>
	public virtual bool IsMultiInventoriedItem() {
		return (IsThrowable() || IsMedicine() || IsWaterBottle() || IsFirstAid() || IsFoodPack() || IsSoviten());
	}

	public virtual bool IsSoviten() {
	    return isSoviten;
	}

	public virtual Cullee GetCullee () {
		return cullee;
	}

	public virtual bool IsMagazine () {
		return magazineTablet != null;
	}

	public virtual bool IsSettingsTablet () {
		return isSettingsTablet;
	}

	public virtual bool IsOtherTablet () {
		return isTablet;
	}

	/// <summary>
	/// Both keys are built from the serializable GUID, so each item instance keeps its own
	/// condition and filter values in the data store.
	/// </summary>
	public virtual void LoadGUIDKeys () {
		conditionKey = gameDataSerializable.GUID + "_condition";
		helmetFCKey = "helmet_fc" + gameDataSerializable.GUID;
	}

	/// <summary>
	/// The order matters here: the keys must exist before any value is read or written.
	/// Random.Range gives a starting condition between 82.2 and 94.5, which is passed to GetData as
	/// its default. The current HelmetFilterCapacity is passed as the default for the filter value.
	/// </summary>
	public virtual void Start () {
		LoadGUIDKeys ();
		condition = gameDataManager.GetData (conditionKey, UnityEngine.Random.Range (82.2f, 94.5f));
		HelmetFilterCapacity = gameDataManager.GetData (helmetFCKey, HelmetFilterCapacity);
		activeItemUpgrade = GetActiveItemUpgrade ();
		UpdateConsoleHint ();
	}

	public virtual InventoryItemUpgrade GetInventoryItemUpgrade () {
		if (activeItemUpgrade == null) return InventoryItemUpgrade.None;
		return activeItemUpgrade.inventoryItemUpgrade;
	}

	public virtual float GetWeight () {
		// Each consumable shrinks toward 0.15 as it is used up. With Weight 2 and a first aid
		// kit holding 1 of 3 units, the weight is 2*1/3 = 0.67. The clamp keeps the result
		// between 0.15 and Weight. Only the first matching component is used.
		if (firstAid) return Mathf.Clamp (Weight * firstAid.GetUnitsLeft () / firstAid.GetMaxUnits (), 0.15f, Weight);
		// Medicine and food count consumed uses instead of remaining ones, so the used fraction is
		// subtracted. For example, with Weight 2 and 1 of 4 doses taken, the weight is 2 - 2*1/4 =
		// 1.5.
		if (medicine) return Mathf.Clamp (Weight - Weight * medicine.GetUses() / medicine.GetMaxUses(), 0.15f, Weight);
		if (foodPack) return Mathf.Clamp (Weight - Weight * foodPack.GetBites() / foodPack.GetMaxBites(), 0.15f, Weight);
		if (waterBottle) return Mathf.Clamp (Weight * waterBottle.GetDrinksLeft() / waterBottle.GetMaxDrinks(), 0.15f, Weight);
		return Weight;
	}

	public virtual bool IsFoodPack () {
		return (foodPack != null);
	}

	/// <summary>
	/// A Health component alone also counts as food here, though TryActivate never activates it.
	/// </summary>
	public virtual bool IsFood () {
		return (foodPack != null || waterBottle != null || health != null);
	}

	public virtual bool IsConsumable() {
		return (firstAid != null || medicine != null || foodPack != null || waterBottle != null || health != null);
	}

	/// <summary>
	/// True when any attached consumable reports empty. Health has no empty state and is not
	/// checked.
	/// </summary>
	public virtual bool IsConsumableEmpty() {
		return ((firstAid != null && firstAid.IsEmpty()) || (medicine != null && medicine.IsEmpty()) ||
            (foodPack != null && foodPack.IsFoodPackEmpty()) || (waterBottle != null && waterBottle.IsEmpty()));
	}

	public virtual FoodPack GetFoodPack() {
		return foodPack;
	}

	public virtual FirstAid GetFirstAid() {
		return firstAid;
	}

	public virtual Medicine GetMedicine() {
		return medicine;
	}

	public virtual WaterBottle GetWaterBottle() {
		return waterBottle;
	}

	public virtual bool IsWaterBottle() {
		return (waterBottle != null);
	}

	public virtual ItemType GetItemType() {
		return InventoryItemType;
	}

	public virtual bool IsHelmet() {
		return InventoryItemType == ItemType.Helmet;
	}

	public virtual bool IsVirtualRealityHelmet() {
		return (IsHelmet() && _transform.name.Contains ("VR"));
	}

	public virtual void SetMenuName (string name) {
		menuName = name;
	}

	public virtual void SetMenuDescription(List<string> desc) {
		menuDescription = desc;
	}

	public virtual string GetMenuName () {
		return menuName;
	}

	/// <summary>
	/// Shoes and suits scale with condition. For example, a suit at condition 90 gives 0.9*0.15 =
	/// 0.135, and a shoe at 90 gives 0.009. Helmets give a fixed -0.05. The checks run in the order
	/// shoe, helmet, suit.
	/// </summary>
	public virtual float GetPhysicsFPSWalkerModifier () {
		if (IsShoe()) return (float)((condition * 0.01) * 0.1);
		if (IsHelmet()) return -0.05f;
		if (IsSuit()) return (float) ((condition * 0.01) * 0.15);
		return 0;
	}

	/// <summary>
	/// A suit at condition 80 gives 0.8*7.5 = 6.0. Medicine gives a fixed 4.5, but only for the
	/// four medicine item types listed in IsMedicine.
	/// </summary>
	public virtual float GetSanityModifier () {
		if (IsShoe()) return (float) ((condition * 0.01) * 1.25);
		if (IsHelmet()) return 3.5f;
		if (IsSuit ()) return (float)((condition * 0.01) * 7.5);
		if (IsMedicine()) return 4.5f;
		return 0;
	}

	/// <summary>
	/// Uses the same scale as the sanity modifier for shoes, helmets and suits. Medicine adds
	/// nothing here.
	/// </summary>
	public virtual float GetStaminaModifier () {
		if (IsShoe()) return (float)((condition * 0.01) * 1.25);
		if (IsHelmet()) return 3.5f;
		if (IsSuit()) return (float) (condition * 0.01) * 7.5f;
		return 0;
	}

	/// <summary>
	/// At condition 100 a suit gives 1.0 and a shoe 0.05. Helmets give a fixed 0.5 whatever their
	/// condition.
	/// </summary>
	public virtual float GetHealthModifier () {
		if (IsShoe()) return (float)((condition * 0.01) * 0.05);
		if (IsHelmet()) return 0.5f;
		if (IsSuit()) return (float) ((condition * 0.01) * 1);
		return 0;
	}

	public virtual ExaminePlayerDataKeyTrigger GetExaminePlayerDataKeyTrigger () {
		return examinePlayerDataKeyTrigger;
	}

	public virtual int GetMenuDescriptionCount () {
		return menuDescription.Count;
	}

	/// <summary>
	/// Items count as similar when their menu names match, even if they are different instances.
	/// Null on either side gives false.
	/// </summary>
	public static bool IsSimiliar (InventoryItem inventoryItem1, InventoryItem inventoryItem2) {
		if (inventoryItem1 != null && inventoryItem2 != null && inventoryItem1.GetMenuName() == inventoryItem2.GetMenuName()) return true;
		return false;
	}

	/// <summary>
	/// Identity is the GUID, so two objects with the same GUID compare as equal. A null argument
	/// gives false.
	/// </summary>
	public static bool Equals (InventoryItem inventoryItem1, InventoryItem inventoryItem2) {
		if (inventoryItem1 != null && inventoryItem2 != null && inventoryItem1.GetGUID() == inventoryItem2.GetGUID()) return true;
		return false;
	}

	public virtual float GetCondition () {
		return condition;
	}

	/// <summary>
	/// Persisted immediately. For example, condition 3 minus 5 is clamped to 0 and stored under
	/// conditionKey.
	/// </summary>
	public virtual void DecreaseCondition (float amount) {
		condition = Mathf.Clamp (condition - amount, 0, 100);
		gameDataManager.SetData(conditionKey, condition);
	}

	/// <summary>
	/// Entries 0 and 1 are always written when the list is not empty. Entries 2 to 4 follow when
	/// present, each on its own line. Then a blank line and the weight, rounded to one decimal
	/// place by "f1".
	/// </summary>
	public virtual string GetFullMenuDescription () {
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder ();
		if (menuDescription.Count > 0) {
			stringBuilder.Append (menuDescription [0]);
			stringBuilder.Append ("\n");
			stringBuilder.Append (menuDescription [1]);
			stringBuilder.Append ("\n");
			if (menuDescription.Count > 2) {
				stringBuilder.Append (menuDescription [2]);
				stringBuilder.Append ("\n");
			}
			if (menuDescription.Count > 3) {
				stringBuilder.Append (menuDescription [3]);
				stringBuilder.Append("\n");
			}
            if (menuDescription.Count > 4)
            {
                stringBuilder.Append(menuDescription[4]);
                stringBuilder.Append("\n");
            }
        } else stringBuilder.Append ("No data found");
		stringBuilder.Append ("\n");
		stringBuilder.Append (TextManager.Char_Weight);
		stringBuilder.Append (" Weight: ");
		stringBuilder.Append(GetWeight().ToString("f1"));
		return stringBuilder.ToString ();
	}

	/// <summary>
	/// Entries 0 and 1 act as a header, and the description pages start at index 2. The page
	/// counter subtracts 1 from descIndex and 2 from the count. For example, descIndex 3 with 5
	/// entries prints "2 of 3: " and then entry 3.
	/// </summary>
	public virtual string GetMenuDescription (int descIndex, bool isFavorite) {
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder ();
		if (menuDescription.Count > 0) {
			stringBuilder.Append (menuDescription [0]);
			if (isFavorite) stringBuilder.Append ("<color=yellow>*</color>");
			stringBuilder.Append ("\n");
			stringBuilder.Append (menuDescription [1]);
			stringBuilder.Append ("\n");
			if (menuDescription.Count > 2) {
				stringBuilder.Append ((descIndex - 1).ToString ());
				stringBuilder.Append (" of ");
				stringBuilder.Append ((menuDescription.Count - 2).ToString ());
				stringBuilder.Append (": ");
				stringBuilder.Append (menuDescription [descIndex]);
			}
		} else stringBuilder.Append ("No data found");
		stringBuilder.Append ("\n");
		stringBuilder.Append (TextManager.Char_Weight);
		stringBuilder.Append (" Weight: ");
		stringBuilder.Append (GetWeight().ToString("f1"));
		return stringBuilder.ToString ();
	}

	/// <summary>
	/// Only the first matching component is reported, in the order food, medicine, water, first
	/// aid, health, power. For example, a food pack with 5 maximum bites and 2 used prints "3 bites
	/// remaining". Items with none of these show their condition.
	/// </summary>
	public virtual string GetRemainingDescription () {
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder ();
		if (foodPack) {
			stringBuilder.Append ("\n\n");
			stringBuilder.Append ((foodPack.GetMaxBites () - foodPack.GetBites()).ToString());
			stringBuilder.Append (" bites remaining");
		}
		else if (medicine) { 
			stringBuilder.Append ("\n\n");
			stringBuilder.Append ((medicine.GetMaxUses() - medicine.GetUses()).ToString());
			stringBuilder.Append (" doses remaining");
		}
		else if (waterBottle) { 
			stringBuilder.Append ("\n\n");
			stringBuilder.Append (waterBottle.GetDrinksLeft().ToString());
			stringBuilder.Append (" drinks remaining");
		}
		else if (firstAid) { 
			stringBuilder.Append ("\n\n");
			stringBuilder.Append (firstAid.GetUnitsLeft());
			stringBuilder.Append (" healing units remaining");
		} 
		else if (health) {
			stringBuilder.Append ("\n\nHealth: ");
			stringBuilder.Append (health.Amount.ToString("f1"));
		}
		else if (powerConsumer) {
			stringBuilder.Append (powerConsumer.GetRemainingPower ().ToString ("f1"));
			stringBuilder.Append (" ammo remaining");
		}
		else { 
			stringBuilder.Append ("\n\nCondition: ");
			stringBuilder.Append (condition.ToString ("f1"));
		}
		// By C# rules the else belongs to the inner if. So any item with the trigger gets either
		// its clue text, once the clue is found and the description is not empty, or the generic
		// small-print hint.
		if (examinePlayerDataKeyTrigger) if (examinePlayerDataKeyTrigger.IsFound () && !string.IsNullOrEmpty(examinePlayerDataKeyTrigger.ClueDescription)) {
				stringBuilder.Append ("\n\n");
				stringBuilder.Append ("<sprite=\"Icon_Atlas\" name=\"diamond\">");
				stringBuilder.Append (examinePlayerDataKeyTrigger.ClueDescription);
			} else {
				stringBuilder.Append ("\n\n");
				stringBuilder.Append ("<sprite=\"Icon_Atlas\" name=\"diamond\"><size=60%>There's something about this.  Maybe I should hold onto it...</size>");
			}
		return stringBuilder.ToString ().Trim();
	}

	public virtual bool IsMedicineForRadiation () {
		return InventoryItemType == ItemType.Medicine_CZPentacid || InventoryItemType == ItemType.Medicine_Zenilex;
	}

	public virtual bool IsMedicineForPoison () {
		return InventoryItemType == ItemType.Medicine_Poxilin;
	}

	/// <summary>
	/// Medicine is defined by item type, not by the Medicine component that GetWeight and
	/// TryActivate check.
	/// </summary>
	public virtual bool IsMedicine () {
		return (InventoryItemType == ItemType.Medicine_Poxilin || InventoryItemType == ItemType.Medicine_CZPentacid || InventoryItemType == ItemType.Medicine_Zenilex || InventoryItemType == ItemType.Medicine_Oxygen);
	}

	public virtual bool IsFirstAid () {
		return firstAid != null;
	}

	public virtual bool IsHackingTool () {
		return hackingDevice != null;
	}

	public virtual bool IsCautionLaser() {
		return InventoryItemType == ItemType.CautionLaser;
	}

	/// <summary>
	/// Covers the item types that are worn: shoes, suit, helmet and bionic arm.
	/// </summary>
	public virtual bool IsPlayerEquipment () {
		return (IsLeftShoe() || IsRightShoe() || IsSuit() || IsHelmet() || IsBionicArm());
	}

	public virtual bool IsLeftShoe () {
		return (InventoryItemType == ItemType.LeftShoe);
	}

	public virtual bool IsRightShoe () {
		return (InventoryItemType == ItemType.RightShoe);
	}

	public virtual bool IsShoe () {
		return (IsLeftShoe() || IsRightShoe());
	}

	public virtual bool IsSuit () {
		return InventoryItemType == ItemType.Suit;
	}

	public virtual bool IsBionicArm () {
		return (InventoryItemType == ItemType.BionicArm);
	}

	/// <summary>
	/// Matches the lowercase fragment "ebastian", so the first letter of the name can be either
	/// case.
	/// </summary>
	public virtual bool IsSebastianBionicArm() {
		return GetTransformName().Contains("ebastian");
	}

	public virtual bool IsItemShooter () {
		return (itemShooter != null);
	}

	public virtual ItemShooter GetItemShooter () {
		return itemShooter;
	}

	public virtual bool IsItemTool() {
		return (itemTool != null);
	}

	public virtual ItemTool GetItemTool() {
		return itemTool;
	}

	/// <summary>
	/// A missing collider is logged as a warning, and null is still returned to the caller.
	/// </summary>
	public virtual Collider GetCulleeCollider () {
		if (!culleeCollider) DebugLogging.LogWarning (Time.time + " InventoryItem: Missing cullee collider from " + GetTransformName());
		return culleeCollider;
	}

	/// <summary>
	/// Skipped before Start, because helmetFCKey is still empty then.
	/// </summary>
	public virtual void SaveState () {
		if (gameDataManager && !string.IsNullOrEmpty(helmetFCKey)) gameDataManager.SetData (helmetFCKey, HelmetFilterCapacity);
	}

	/// <summary>
	/// Clamped to the range 0 to 99.5 and saved. For example, 95 + 10 stores 99.5.
	/// </summary>
	public virtual void IncreaseHelmetFilterCapacity(float amount) {
		HelmetFilterCapacity = Mathf.Clamp (HelmetFilterCapacity + amount, 0, 99.5f);
		SaveState ();
	}

	public virtual void SetHelmetFilterCapacity (float amount) {
		HelmetFilterCapacity = Mathf.Clamp (amount, 0, 99.5f);
		SaveState ();
	}

	public virtual Transform GetTransform () {
		return _transform;
	}

	/// <summary>
	/// Recomputes the base name when it is empty, for example when this is called before Awake has
	/// run.
	/// </summary>
	public virtual string GetTransformName () {
		if (String.IsNullOrEmpty (transformName)) {
			DebugLogging.LogWarning (Time.time + " InventoryItem: Missing transform name, updating it...");
			transformName = TransformUtil.GetBaseName(transform.name);
			DebugLogging.LogWarning (Time.time + " InventoryItem: transform name updated to " + transformName);
		}
		return transformName;
	}

	/// <summary>
	/// The component is fetched on demand when the cached reference is missing.
	/// </summary>
	public virtual string GetGUID() {
		if (!gameDataSerializable) gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		return gameDataSerializable.GUID;
	}

	public virtual GameDataSerializable GetGameDataSerializable() {
		if (!gameDataSerializable) gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		return gameDataSerializable;
	}

	public virtual void InitializeTransform () {
		if (!_transform) _transform = transform;
	}

	/// <summary>
	/// Returns the full object name, unlike GetTransformName, which returns the base name from
	/// TransformUtil.
	/// </summary>
	public virtual string GetInventoryMenuName() {
		if (!_transform) _transform = transform;
		return _transform.name;
	}

	/// <summary>
	/// Records the pickup in two places: the local flag read by IsTabletInventoried and the
	/// "tablet_inventoried" player data key.
	/// </summary>
	public virtual void SetTabletInventoried() {
		sebastianTabletInventoried = true;
		gameDataManager.SetPlayerData ("tablet_inventoried", true);
	}

	public virtual bool IsTabletInventoried() {
		return sebastianTabletInventoried;
	}

	public virtual SmokeGrenade GetSmokeGrenade() {
		return smokeGrenade;
	}

	/// <summary>
	/// Only the first weapon component found is activated, in the order explosive, EMP, sonic,
	/// smoke. Yielding StartCoroutine makes the caller wait until that activation finishes. The
	/// sonic grenade is started through its floating orb.
	/// </summary>
	public virtual IEnumerator TryWeaponActivate () {
		if (nxtexplosive) {
			yield return StartCoroutine(nxtexplosive.Activate ());
		}
		else if (empbomb) {
			yield return StartCoroutine(empbomb.Activate ());
		}
		else if (sonicGrenade) {
			yield return StartCoroutine(sonicGrenade.GetFloatingOrb().Activate());
		}
		else if (smokeGrenade) {
			yield return StartCoroutine(smokeGrenade.Activate ());
		}
		yield break;
	}

	/// <summary>
	/// Activates the first consumable found, in the same order GetWeight uses. Items with none of
	/// these, including Health-only items, finish at once.
	/// </summary>
	public virtual IEnumerator TryActivate () {
		if (firstAid) {
			yield return StartCoroutine (firstAid.Activate());
		} else if (medicine) {
			yield return StartCoroutine (medicine.Activate());
		} else if (foodPack) {
			yield return StartCoroutine (foodPack.Activate());
		} else if (waterBottle) {
			yield return StartCoroutine (waterBottle.Activate());
		}
		yield break;
	}

	/// <summary>
	/// Calls HandleEmpty on the first consumable found, then sets the per-add PDK back to false.
	/// The once-only key keeps its value.
	/// </summary>
	public virtual void HandleRemovedFromInventory () {
		if (firstAid) firstAid.HandleEmpty ();
		else if (medicine) medicine.HandleEmpty ();
		else if (foodPack) foodPack.HandleEmpty ();
		else if (waterBottle) waterBottle.HandleEmpty ();
		if (!String.IsNullOrEmpty (OnAddInventoryPDK)) gameDataManager.SetPlayerData (OnAddInventoryPDK, false);
	}
}
