using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Rewired;

/// <summary>
/// The player's inventory, on the player's child named "PlayerInventory". Items are kept in an
/// InventoryItemHandler (5 gear slots and 19 general slots); an inventoried item is parented under
/// this object (or under the camera's ItemTools while equipped), so it travels with the player from
/// level to level. What it holds is saved by GameDataManager, which turns the items into spawn items
/// on save; after a load CullingManager respawns them and this inventory takes them back through
/// PlayerManager.LoadPlayerInventory. Ammo and the favourite throwable are player data keys.
/// </summary>
[System.Serializable]
public class PlayerInventory : MonoBehaviour, InventoryItemListener
{
	[Tooltip("Played when an item without its own AddItemSound goes into the inventory")]
	public AudioClip AddItemSound;
	[Tooltip("Spoken by the player when there is nothing to examine (at least one clip)")]
	public AudioClip[] ErrorSound;
	public AudioClip NavigateMenuSound;

	[Header("Inventory menu")]
	public RectTransform InventoryPanel;
	[Tooltip("One label per inventory slot, in slot order (24)")]
	public TextMeshProUGUI[] InventorySlotTexts;
	public TextMeshProUGUI InventoryDescriptionText;
	public TextMeshProUGUI InstructionText;
	public Color TextActiveColor = Color.white;
	public Color TextInactiveColor = new Color(0.6f, 0.6f, 0.6f, 1f);

	public const string AmmoEnergyKey = "player_inventory_ammo_energy";
	public const string AmmoFuelKey = "player_inventory_ammo_fuel";
	public const string AmmoBatteryKey = "player_inventory_ammo_battery";
	public const string AmmoChemicalsKey = "player_inventory_ammo_chemicals";
	public const string FavThrowableKey = "player_inventory_fav_throwable";

	private Transform _transform;
	private GameDataManager gameDataManager;
	private PlayerManager playerManager;
	private AudioSource inventoryAudio;
	private Player replayer;
	private InventoryItemHandler inventoryItemHandler;
	private InventoryItem lastAddedItem;
	private Dictionary<string, Texture2D> inventoryImages = new Dictionary<string, Texture2D>();
	private bool isLoadingInventoryImages;
	private bool isLoadingSavedInventory;
	private bool didLoadSavedInventory;
	private bool isMenuOpen;
	private bool isHandlingUIAction;
	private int navIndex;
	private int lastNavIndex = -1;
	private string lastSmartHealMessage = string.Empty;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		inventoryItemHandler = new InventoryItemHandler();
		inventoryItemHandler.AddInventoryItemListener(this);
		replayer = ReInput.players.GetPlayer(0);
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	public virtual void Start()
	{
		if (InventoryPanel) InventoryPanel.gameObject.SetActive(false);
		StartCoroutine(LoadInventoryImages());
	}

	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		replayer = ReInput.players.GetPlayer(0);
		RemoveLevelCopiesOfHeldItems();
	}

	public virtual void Update()
	{
		// CullingManager sets the flag once it has respawned the saved spawn items of a load; the
		// inventory then takes back those that were in it, once per load.
		if (GameDataManager.LoadedPlayerInventoryItems)
		{
			if (!didLoadSavedInventory)
			{
				didLoadSavedInventory = true;
				LoadSavedInventory();
			}
		}
		else didLoadSavedInventory = false;

		if (isMenuOpen) HandleMenuInput();
	}

	private void LoadSavedInventory()
	{
		PlayerManager pm = GetPlayerManager();
		if (!pm) return;
		isLoadingSavedInventory = true;
		try { pm.LoadPlayerInventory(); }
		finally { isLoadingSavedInventory = false; }
		RemoveLevelCopiesOfHeldItems();
	}

	/// <summary>
	/// A level rebuilt from its scene holds again the items the player took from it: those copies
	/// (same GUID as a held item) are destroyed.
	/// </summary>
	private void RemoveLevelCopiesOfHeldItems()
	{
		List<InventoryItem> held = inventoryItemHandler.GetInventoryItems();
		if (held.Count == 0) return;
		HashSet<string> guids = new HashSet<string>();
		foreach (InventoryItem ii in held) if (ii) guids.Add(ii.GetGUID());
		foreach (InventoryItem other in FindObjectsOfType<InventoryItem>())
		{
			if (IsHeldInstance(other)) continue;
			GameDataSerializable gds = other.GetComponent<GameDataSerializable>();
			if (gds && guids.Contains(gds.GUID)) Destroy(other.gameObject);
		}
	}

	private bool IsHeldInstance(InventoryItem ii)
	{
		foreach (InventoryItem held in inventoryItemHandler.GetInventoryItems())
			if (ReferenceEquals(held, ii)) return true;
		return false;
	}

	private PlayerManager GetPlayerManager()
	{
		if (!playerManager)
		{
			for (Transform p = transform.parent; p != null && !playerManager; p = p.parent)
				playerManager = p.GetComponent<PlayerManager>();
			if (!playerManager)
			{
				GameObject player = GameObject.FindWithTag("Player");
				if (player) playerManager = player.GetComponent<PlayerManager>();
			}
		}
		return playerManager;
	}

	private AudioSource GetInventoryAudio()
	{
		if (!inventoryAudio)
		{
			inventoryAudio = AudioManager.GetInstance().AddAudioSource(gameObject, LowPassFilterLayer.Helmet, "_inventory");
			inventoryAudio.dopplerLevel = 0;
			inventoryAudio.spatialBlend = 0;
		}
		return inventoryAudio;
	}

	public virtual Transform GetTransform()
	{
		return _transform;
	}

	// *************************************************************************************************
	// Adding and removing
	// *************************************************************************************************

	/// <summary>
	/// True when the item is already held or a slot can take it (its own gear slot, a similar stack
	/// with room, or an empty general slot).
	/// </summary>
	public virtual bool HasSpace(InventoryItem ii)
	{
		if (!ii) return false;
		if (Contains(ii)) return true;
		SetMenuData(ii);
		return inventoryItemHandler.FindInventoryItemSlot(ii) != null;
	}

	public virtual bool Contains(InventoryItem ii)
	{
		return ii && inventoryItemHandler.GetInventoryItemSlot(ii) != null;
	}

	public virtual bool HasItem(InventoryItem ii)
	{
		return Contains(ii);
	}

	/// <summary>
	/// Puts the item in a slot and under the inventory. The caller hides it (or equips it). False
	/// when there is no room.
	/// </summary>
	public virtual bool AddItem(InventoryItem ii)
	{
		if (!ii) return false;
		if (Contains(ii)) return true;
		SetMenuData(ii);
		if (!inventoryItemHandler.AddInventoryItem(ii)) return false;
		ii.SetInPlayerInventory(true);
		lastAddedItem = ii;
		SetInventoryItemParent(ii);
		if (!isLoadingSavedInventory) AnnounceAddedItem(ii);
		return true;
	}

	/// <summary>
	/// Takes the item out of its slot and gives it back to the level: it is unparented into the
	/// active scene where it is, left as it is (active or not) for the caller to place.
	/// </summary>
	public virtual bool RemoveItem(InventoryItem ii)
	{
		if (!Contains(ii)) return false;
		inventoryItemHandler.RemoveInventoryItem(ii);
		ii.SetInPlayerInventory(false);
		ii.HandleRemovedFromInventory();
		Transform t = ii.transform;
		if (t.parent != null) t.SetParent(null, true);
		SceneManager.MoveGameObjectToScene(t.gameObject, SceneManager.GetActiveScene());
		if (ReferenceEquals(lastAddedItem, ii)) lastAddedItem = null;
		return true;
	}

	/// <summary>
	/// Puts the item away: the one in the player's hands goes through PlayerManager, any other is
	/// added, hidden and parented here.
	/// </summary>
	public virtual void TakeInventoryItem(InventoryItem ii)
	{
		if (!ii || !HasSpace(ii)) return;
		PlayerManager pm = GetPlayerManager();
		if (pm && pm.HasExamineObject() && pm.GetExamineObject().GetInventoryItem() == ii)
		{
			pm.InventoryExamineObject();
			return;
		}
		if (AddItem(ii)) ii.gameObject.SetActive(false);
	}

	/// <summary>
	/// An equipped item (or one being oriented into the hands) hangs under the camera's ItemTools;
	/// every other inventoried item under this object.
	/// </summary>
	public virtual void SetInventoryItemParent(InventoryItem ii)
	{
		if (!ii) return;
		Transform parent = _transform;
		PlayerManager pm = GetPlayerManager();
		if (pm && pm.HasExamineObject() && pm.GetExamineObject().GetInventoryItem() == ii
			&& (pm.IsOrientingItem() || pm.GetExamineObject().IsItemEquipped()))
		{
			Transform itemTools = pm.GetCameraTransform() ? pm.GetCameraTransform().Find("ItemTools") : null;
			if (itemTools) parent = itemTools;
		}
		Transform t = ii.transform;
		if (t.parent != parent) t.SetParent(parent, true);
	}

	/// <summary>
	/// Brings a held tool or shooter into the hands, the way PlayerManager restores the last held one.
	/// </summary>
	public virtual void HoldInventoryItem(InventoryItem ii)
	{
		PlayerManager pm = GetPlayerManager();
		if (!ii || !pm || !Contains(ii)) return;
		pm.PrepareInventoryItemForUse(ii);
		pm.SetExamineObject(ii.GetTransform());
		StartCoroutine(pm.EquipItemTool(ii));
	}

	public virtual void EquipInventoryItem(InventoryItem ii)
	{
		PlayerManager pm = GetPlayerManager();
		if (!ii || !pm || !Contains(ii)) return;
		pm.PrepareInventoryItemForUse(ii);
		pm.SetExamineObject(ii.GetTransform());
		StartCoroutine(pm.EquipItemShooter(ii));
	}

	/// <summary>
	/// Brings an inventoried item into the hands: a tool is held, a shooter equipped, anything else
	/// examined. What the player held before is put away first.
	/// </summary>
	public virtual IEnumerator LoadInventoryItem(InventoryItem ii)
	{
		PlayerManager pm = GetPlayerManager();
		if (!ii || !pm || !Contains(ii)) yield break;
		if (pm.HasExamineObject() && pm.GetExamineObject().GetInventoryItem() == ii) yield break;
		while (pm.IsEquippingItem() || pm.IsInventoryingObject() || pm.IsAddingInventoryItem())
			yield return null;
		if (pm.HasExamineObject())
		{
			if (pm.GetExamineObject().GetInventoryItem() && HasSpace(pm.GetExamineObject().GetInventoryItem()))
				pm.InventoryExamineObject();
			else
				pm.ReleaseExamineObject(false);
		}
		if (ii.IsItemTool()) HoldInventoryItem(ii);
		else if (ii.IsItemShooter()) EquipInventoryItem(ii);
		else
		{
			pm.PrepareInventoryItemForUse(ii);
			pm.SetExamineObject(ii.GetTransform());
			pm.PostSetExamineObject(pm.GetExamineObject());
		}
		yield return null;
	}

	/// <summary>
	/// On death: everything held falls out around the player, one item a frame.
	/// </summary>
	public virtual IEnumerator EmptyInventory()
	{
		PlayerManager pm = GetPlayerManager();
		foreach (InventoryItem ii in inventoryItemHandler.GetInventoryItems())
		{
			if (!ii) continue;
			if (pm && pm.HasExamineObject() && pm.GetExamineObject().GetInventoryItem() == ii)
				pm.ReleaseExamineObject(false);
			else if (RemoveItem(ii))
			{
				Vector3 offset = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0.5f, UnityEngine.Random.Range(-1f, 1f));
				ReleaseIntoLevel(ii, _transform.position + offset);
			}
			yield return null;
		}
	}

	/// <summary>
	/// At the end of the game the items are removed for good.
	/// </summary>
	public virtual void DeleteInventory()
	{
		foreach (InventoryItem ii in inventoryItemHandler.GetInventoryItems())
		{
			if (!ii) continue;
			RemoveItem(ii);
			gameDataManager.RemoveFromGame(ii.gameObject);
		}
	}

	private void ReleaseIntoLevel(InventoryItem ii, Vector3 position)
	{
		Transform t = ii.transform;
		t.position = position;
		t.gameObject.SetActive(true);
		Rigidbody rb = ii.GetComponent<Rigidbody>();
		if (rb)
		{
			rb.detectCollisions = true;
			rb.isKinematic = false;
			rb.useGravity = true;
			rb.velocity = Vector3.zero;
		}
	}

	// An item used up is taken out and removed from the game (it does not come back with its level).
	private void DiscardIfEmpty(InventoryItem ii)
	{
		if (!ii || !ii.IsConsumableEmpty()) return;
		PlayerManager pm = GetPlayerManager();
		if (pm && pm.HasExamineObject() && pm.GetExamineObject().GetInventoryItem() == ii) return;
		RemoveItem(ii);
		gameDataManager.RemoveFromGame(ii.gameObject);
	}

	private void AnnounceAddedItem(InventoryItem ii)
	{
		PlayerManager pm = GetPlayerManager();
		if (!pm) return;
		if (ii.OnInventoryPlayerVocalAudio != PlayerVocalAudioType.None && pm.GetPlayerVocalAudio())
			pm.GetPlayerVocalAudio().PlayVocalAudioType(ii.OnInventoryPlayerVocalAudio);
		if (!string.IsNullOrEmpty(ii.OnAddInventoryConsoleText) && pm.GetPlayerHelmet())
		{
			string text = ii.OnAddInventoryConsoleText;
			if (!string.IsNullOrEmpty(ii.OnAddInventoryConsoleTextDescription))
				text += "\n<size=80%>" + ii.OnAddInventoryConsoleTextDescription + "</size>";
			ConsoleText ct = new ConsoleText(text, ii.GetGUID() + "_inventoried", ConsoleTextSound.None);
			StartCoroutine(pm.GetPlayerHelmet().SetLeftConsoleText(ct, 4f));
		}
	}

	// InventoryItemListener: the item's own PlayerInventoryEvent hears it, and the menu is redrawn.
	public virtual void HandleAddEvent(InventoryItem ii)
	{
		PlayerInventoryEvent pie = ii.GetComponent<PlayerInventoryEvent>();
		if (pie) pie.HandleAddItem();
		RefreshMenu();
	}

	public virtual void HandleRemoveEvent(InventoryItem ii)
	{
		PlayerInventoryEvent pie = ii.GetComponent<PlayerInventoryEvent>();
		if (pie) pie.HandleRemoveItem();
		RefreshMenu();
	}

	// *************************************************************************************************
	// Looking items up
	// *************************************************************************************************

	public virtual List<InventoryItem> GetInventoryItems()
	{
		return inventoryItemHandler.GetInventoryItems();
	}

	// A name matches an item whose prefab name starts with it, or whose menu name it is.
	private static bool MatchesName(InventoryItem ii, string name)
	{
		if (!ii || string.IsNullOrEmpty(name)) return false;
		if (ii.GetTransformName().StartsWith(name, StringComparison.OrdinalIgnoreCase)) return true;
		return ii.GetMenuName() == name;
	}

	public virtual bool HasSimilarItem(string name)
	{
		return GetInventoryItemByName(name) != null;
	}

	public virtual InventoryItem GetInventoryItemByName(string name)
	{
		foreach (InventoryItem ii in inventoryItemHandler.GetInventoryItems())
			if (MatchesName(ii, name)) return ii;
		return null;
	}

	public virtual InventoryItem[] GetInventoryItemsByName(string[] names)
	{
		List<InventoryItem> found = new List<InventoryItem>();
		if (names == null) return found.ToArray();
		foreach (InventoryItem ii in inventoryItemHandler.GetInventoryItems())
		{
			foreach (string name in names)
			{
				if (MatchesName(ii, name))
				{
					found.Add(ii);
					break;
				}
			}
		}
		return found.ToArray();
	}

	public virtual InventoryItem FindSimilarItemByMenuName(string menuName)
	{
		if (string.IsNullOrEmpty(menuName)) return null;
		foreach (InventoryItem ii in inventoryItemHandler.GetInventoryItems())
			if (ii && ii.GetMenuName() == menuName) return ii;
		return null;
	}

	public virtual int GetSimilarItemCountByMenuName(string menuName)
	{
		int count = 0;
		if (string.IsNullOrEmpty(menuName)) return count;
		foreach (InventoryItem ii in inventoryItemHandler.GetInventoryItems())
			if (ii && ii.GetMenuName() == menuName) count++;
		return count;
	}

	public virtual InventoryItem GetHelmet() { return inventoryItemHandler.GetInventoryItem(0); }
	public virtual InventoryItem GetSuit() { return inventoryItemHandler.GetInventoryItem(2); }
	public virtual InventoryItem GetLeftShoe() { return inventoryItemHandler.GetInventoryItem(3); }
	public virtual InventoryItem GetRightShoe() { return inventoryItemHandler.GetInventoryItem(4); }
	public virtual bool HasHelmet() { return inventoryItemHandler.HasHelmet(); }
	public virtual bool HasSuit() { return inventoryItemHandler.HasSuit(); }
	public virtual bool HasShoes() { return inventoryItemHandler.HasShoes(); }

	public virtual bool HasMiningDevice()
	{
		foreach (InventoryItem ii in inventoryItemHandler.GetInventoryItems())
			if (ii && ii.GetTransformName().StartsWith("MiningDevice")) return true;
		return false;
	}

	/// <summary>
	/// The shooter equipped in the player's hands, or null.
	/// </summary>
	public virtual ItemShooter GetCurrentItemShooter()
	{
		PlayerManager pm = GetPlayerManager();
		if (pm && pm.HasExamineObject() && pm.GetExamineObject().IsItemShooter() && pm.GetExamineObject().IsItemEquipped())
			return pm.GetExamineObject().GetItemShooter();
		return null;
	}

	/// <summary>
	/// One entry per item that carries an upgrade, so two speed shoes count twice.
	/// </summary>
	public virtual List<InventoryItemUpgrade> GetInventoryItemUpgrades()
	{
		List<InventoryItemUpgrade> upgrades = new List<InventoryItemUpgrade>();
		foreach (InventoryItem ii in inventoryItemHandler.GetInventoryItems())
		{
			if (!ii) continue;
			InventoryItemUpgrade u = ii.GetInventoryItemUpgrade();
			if (u != InventoryItemUpgrade.None) upgrades.Add(u);
		}
		return upgrades;
	}

	/// <summary>
	/// A stumble wears the shoes and the suit by one point of condition.
	/// </summary>
	public virtual void DecreaseInventoryItemCondition()
	{
		foreach (InventoryItem ii in inventoryItemHandler.GetInventoryItems())
			if (ii && (ii.IsShoe() || ii.IsSuit())) ii.DecreaseCondition(1f);
	}

	// *************************************************************************************************
	// Menu names, values and images (from the object descriptions that the datagraph loads)
	// *************************************************************************************************

	private DatagraphObject FindDatagraphObject(InventoryItem ii)
	{
		PlayerManager pm = GetPlayerManager();
		PlayerDatagraph pd = pm ? pm.GetPlayerDatagraph() : null;
		Datagraph dg = pd ? pd.getCaptureDatagraph() : null;
		if (dg == null) return null;
		string key = TransformUtil.GetBaseName(ii.GetInventoryMenuName(), true);
		return dg.HasDatagraphObject(key) ? dg.GetDatagraphObject(key) : null;
	}

	/// <summary>
	/// The described name of the item, or its prefab name when it has no description.
	/// </summary>
	public virtual string GetInventoryItemMenuName(InventoryItem ii)
	{
		if (!ii) return string.Empty;
		if (!string.IsNullOrEmpty(ii.GetMenuName())) return ii.GetMenuName();
		DatagraphObject dgo = FindDatagraphObject(ii);
		if (dgo != null && !string.IsNullOrEmpty(dgo.name)) return dgo.name;
		return TransformUtil.GetBaseName(ii.GetInventoryMenuName());
	}

	public virtual float GetInventoryItemMenuValue(InventoryItem ii)
	{
		if (!ii) return 0f;
		DatagraphObject dgo = FindDatagraphObject(ii);
		return dgo != null ? dgo.value : 0f;
	}

	// The slots group items by menu name, so an item gets its name (and description lines: the name,
	// then one line per description) before a slot is looked for.
	private void SetMenuData(InventoryItem ii)
	{
		if (!string.IsNullOrEmpty(ii.GetMenuName())) return;
		string menuName = GetInventoryItemMenuName(ii);
		List<string> desc = new List<string>();
		DatagraphObject dgo = FindDatagraphObject(ii);
		if (dgo != null)
		{
			desc.Add(menuName);
			if (dgo.descriptions != null && dgo.descriptions.Length > 0)
				foreach (string d in dgo.descriptions) desc.Add(d);
			else desc.Add(string.Empty);
		}
		ii.SetMenuName(menuName);
		ii.SetMenuDescription(desc);
	}

	/// <summary>
	/// Loads the pictures under Resources/InventoryImages a few a frame.
	/// </summary>
	public virtual IEnumerator LoadInventoryImages()
	{
		isLoadingInventoryImages = true;
		UnityEngine.Object[] textures = Resources.LoadAll("InventoryImages", typeof(Texture2D));
		for (int i = 0; textures != null && i < textures.Length; i++)
		{
			Texture2D tex = textures[i] as Texture2D;
			if (tex) inventoryImages[tex.name.ToLower()] = tex;
			if (i % 20 == 19) yield return null;
		}
		isLoadingInventoryImages = false;
	}

	public virtual bool IsLoadingInventoryImages()
	{
		return isLoadingInventoryImages;
	}

	/// <summary>
	/// The picture Resources/InventoryImages/NAME, e.g. "player_inventory_smartheal".
	/// </summary>
	public virtual Texture2D GetPresetInventoryItemImage(string imageName)
	{
		if (string.IsNullOrEmpty(imageName)) return null;
		string key = imageName.ToLower();
		Texture2D tex;
		if (!inventoryImages.TryGetValue(key, out tex))
		{
			tex = Resources.Load("InventoryImages/" + key, typeof(Texture2D)) as Texture2D;
			inventoryImages[key] = tex;
		}
		return tex;
	}

	/// <summary>
	/// An item's picture is named player_inventory_ and its prefab name in lower case.
	/// </summary>
	public virtual Texture2D GetPresetInventoryItemImage(InventoryItem ii)
	{
		if (!ii) return null;
		return GetPresetInventoryItemImage("player_inventory_" + TransformUtil.GetBaseName(ii.GetInventoryMenuName(), true));
	}

	// *************************************************************************************************
	// Ammo and the favourite throwable (player data, so they are saved)
	// *************************************************************************************************

	private static string GetAmmoKey(AmmoType type)
	{
		switch (type)
		{
			case AmmoType.Energy: return AmmoEnergyKey;
			case AmmoType.Fuel: return AmmoFuelKey;
			case AmmoType.Battery: return AmmoBatteryKey;
			case AmmoType.Chemicals: return AmmoChemicalsKey;
		}
		return null;
	}

	public virtual void AddAmmo(AmmoType type, float amount)
	{
		string key = GetAmmoKey(type);
		if (key == null) return;
		gameDataManager.SetPlayerData(key, gameDataManager.GetPlayerData(key, 0f) + amount);
	}

	public virtual float GetAmmoEnergyUnits() { return gameDataManager.GetPlayerData(AmmoEnergyKey, 0f); }
	public virtual float GetAmmoFuelUnits() { return gameDataManager.GetPlayerData(AmmoFuelKey, 0f); }
	public virtual float GetAmmoBatteryUnits() { return gameDataManager.GetPlayerData(AmmoBatteryKey, 0f); }
	public virtual float GetAmmoChemicalsUnits() { return gameDataManager.GetPlayerData(AmmoChemicalsKey, 0f); }

	public virtual string GetFavThrowableName()
	{
		return gameDataManager.GetPlayerData(FavThrowableKey, string.Empty);
	}

	public virtual void SetFavThrowableName(string menuName)
	{
		gameDataManager.SetPlayerData(FavThrowableKey, menuName ?? string.Empty);
	}

	// *************************************************************************************************
	// Smart heal: one suitable consumable per need (radiation, oxygen, health, stamina)
	// *************************************************************************************************

	private List<InventoryItem> FindSmartHealItems()
	{
		List<InventoryItem> chosen = new List<InventoryItem>();
		PlayerManager pm = GetPlayerManager();
		PlayerAttributes pa = pm ? pm.GetPlayerAttributes() : null;
		if (!pa) return chosen;
		List<InventoryItem> items = inventoryItemHandler.GetInventoryItems();
		if (pa.GetRadiation() > 0f)
			AddFirst(chosen, items, ii => ii.IsMedicineForRadiation());
		if (pa.GetOxygen() < 100f)
			AddFirst(chosen, items, ii => ii.GetItemType() == ItemType.Medicine_Oxygen);
		if (pa.GetHealth() < 100f)
			AddFirst(chosen, items, ii => ii.IsFirstAid() || ii.IsMedicineForPoison() || ii.IsFoodPack());
		if (pa.GetStamina() < 100f)
			AddFirst(chosen, items, ii => ii.IsWaterBottle() || ii.IsFoodPack());
		return chosen;
	}

	private static void AddFirst(List<InventoryItem> chosen, List<InventoryItem> items, Predicate<InventoryItem> fits)
	{
		foreach (InventoryItem ii in items)
		{
			if (ii && ii.IsConsumable() && !ii.IsConsumableEmpty() && !chosen.Contains(ii) && fits(ii))
			{
				chosen.Add(ii);
				return;
			}
		}
	}

	public virtual bool CanSmartHeal()
	{
		return FindSmartHealItems().Count > 0;
	}

	public virtual IEnumerator DoSmartHeal()
	{
		StringBuilder sb = new StringBuilder();
		foreach (InventoryItem ii in FindSmartHealItems())
		{
			yield return StartCoroutine(UseConsumable(ii));
			sb.Append(GetInventoryItemMenuName(ii));
			sb.Append("\n");
			DiscardIfEmpty(ii);
		}
		lastSmartHealMessage = sb.ToString().TrimEnd('\n');
	}

	public virtual string GetLastSmartHealMessage()
	{
		return lastSmartHealMessage;
	}

	// The consumable's own activation runs here, since the stored item itself is inactive.
	private IEnumerator UseConsumable(InventoryItem ii)
	{
		if (ii.GetFirstAid()) yield return StartCoroutine(ii.GetFirstAid().Activate());
		else if (ii.GetMedicine()) yield return StartCoroutine(ii.GetMedicine().Activate());
		else if (ii.GetFoodPack()) yield return StartCoroutine(ii.GetFoodPack().Activate());
		else if (ii.GetWaterBottle()) yield return StartCoroutine(ii.GetWaterBottle().Activate());
	}

	// *************************************************************************************************
	// Sounds and looks
	// *************************************************************************************************

	public virtual void PlayAddItemSound()
	{
		AudioClip clip = lastAddedItem && lastAddedItem.AddItemSound ? lastAddedItem.AddItemSound : AddItemSound;
		if (!clip) return;
		AudioSource audio = GetInventoryAudio();
		audio.clip = clip;
		audio.Play();
	}

	public virtual void DisableParticleSystems(Transform t)
	{
		if (!t) return;
		foreach (ParticleSystem ps in t.GetComponentsInChildren<ParticleSystem>(true))
			ps.Stop();
	}

	public virtual void DisableHelmetRenderer()
	{
		InventoryItem helmet = GetHelmet();
		if (!helmet) return;
		foreach (Renderer r in helmet.GetComponentsInChildren<Renderer>(true))
			r.enabled = false;
	}

	// *************************************************************************************************
	// The inventory menu (a tab of MenuUIHandler): one label per slot, the selected slot's
	// description and its options; the option keys act on the selected slot's last item.
	// *************************************************************************************************

	public virtual void ShowPlayerInventoryMenu()
	{
		isMenuOpen = true;
		if (InventoryPanel) InventoryPanel.gameObject.SetActive(true);
		navIndex = 0;
		lastNavIndex = -1;
		UpdateInstructionText();
		RefreshMenu();
	}

	public virtual void HidePlayerInventoryMenu()
	{
		isMenuOpen = false;
		if (InventoryPanel) InventoryPanel.gameObject.SetActive(false);
	}

	public virtual bool IsMenuOpen()
	{
		return isMenuOpen;
	}

	public virtual void UpdateInstructionText()
	{
		if (!InstructionText) return;
		StringBuilder sb = new StringBuilder();
		if (InputHandler.GetControllerType() == ControllerType.Keyboard)
		{
			sb.Append(InputHandler.GetInputTypeDescription(30));
			sb.Append(InputHandler.GetInputTypeDescription(31));
			sb.Append(InputHandler.GetInputTypeDescription(32));
			sb.Append(InputHandler.GetInputTypeDescription(33));
			sb.Append(" Navigate ");
			sb.Append(InputHandler.GetInputTypeDescription(23));
			sb.Append(" Exit");
		}
		else
		{
			sb.Append(InputHandler.GetInputTypeDescription(14));
			sb.Append(" Navigate ");
			sb.Append(InputHandler.GetInputTypeDescription(0));
			sb.Append(" Exit");
		}
		InstructionText.text = sb.ToString();
	}

	private InventoryItem GetSelectedItem()
	{
		InventoryItemSlot slot = inventoryItemHandler.GetInventoryItemSlot(navIndex);
		return slot.HasItems() ? slot.GetNextInventoryItem() : null;
	}

	private List<InventoryItemMenuOption> GetMenuOptions(InventoryItem ii)
	{
		List<InventoryItemMenuOption> options = new List<InventoryItemMenuOption>();
		if (!ii) return options;
		if (ii.IsItemTool()) options.Add(NewOption(UIAction.Hold));
		if (ii.IsItemShooter()) options.Add(NewOption(UIAction.Equip));
		if (ii.IsFirstAid()) options.Add(NewOption(UIAction.UseFirstAid));
		else if (ii.GetMedicine()) options.Add(NewOption(UIAction.UseMedication));
		else if (ii.IsFoodPack()) options.Add(NewOption(UIAction.Eat));
		else if (ii.IsWaterBottle()) options.Add(NewOption(UIAction.Drink));
		options.Add(NewOption(UIAction.Examine));
		options.Add(NewOption(UIAction.Drop));
		if (ii.GetInventoryItemUpgrade() != InventoryItemUpgrade.None)
		{
			InventoryItemMenuOption upgrade = new InventoryItemMenuOption();
			upgrade.itemUpgrade = ii.GetActiveItemUpgrade();
			options.Add(upgrade);
		}
		return options;
	}

	private static InventoryItemMenuOption NewOption(UIAction action)
	{
		InventoryItemMenuOption option = new InventoryItemMenuOption();
		option.itemSlotAction = new ItemSlotAction(action);
		return option;
	}

	private void RefreshMenu()
	{
		if (!isMenuOpen) return;
		InventoryItemSlot[] slots = inventoryItemHandler.GetInventoryItemSlots();
		for (int i = 0; InventorySlotTexts != null && i < InventorySlotTexts.Length && i < slots.Length; i++)
		{
			if (!InventorySlotTexts[i]) continue;
			InventoryItemSlot slot = slots[i];
			string text = inventoryItemHandler.GetDefaultMenuText(i);
			if (slot.HasItems())
			{
				text = " " + slot.GetMenuName();
				if (slot.GetItemCount() > 1) text += " (" + slot.GetItemCount() + ")";
			}
			InventorySlotTexts[i].text = text;
			InventorySlotTexts[i].color = i == navIndex ? TextActiveColor : TextInactiveColor;
		}
		if (InventoryDescriptionText)
		{
			InventoryItemSlot selected = slots[navIndex];
			InventoryDescriptionText.text = selected.GetMenuDescription(GetMenuOptions(GetSelectedItem()));
		}
		lastNavIndex = navIndex;
	}

	private void HandleMenuInput()
	{
		if (replayer == null) return;
		int slotCount = inventoryItemHandler.Length();
		int half = slotCount / 2;
		bool up, down, left, right;
		if (InputHandler.GetControllerType() == ControllerType.Keyboard)
		{
			up = replayer.GetButtonDown(30);
			down = replayer.GetButtonDown(31);
			left = replayer.GetButtonDown(32);
			right = replayer.GetButtonDown(33);
		}
		else
		{
			up = replayer.GetButtonDown(14);
			down = replayer.GetNegativeButtonDown(14);
			left = replayer.GetNegativeButtonDown(15);
			right = replayer.GetButtonDown(15);
		}
		// Two columns of twelve: up and down step through the list, left and right change column.
		if (up) navIndex = (navIndex + slotCount - 1) % slotCount;
		else if (down) navIndex = (navIndex + 1) % slotCount;
		else if (left || right) navIndex = (navIndex + half) % slotCount;
		if (up || down || left || right) PlayMenuSound(NavigateMenuSound);

		if (!isHandlingUIAction)
		{
			foreach (InventoryItemMenuOption option in GetMenuOptions(GetSelectedItem()))
			{
				int action = option.GetQuickRewiredAction();
				if (action >= 0 && replayer.GetButtonDown(action))
				{
					StartCoroutine(HandleUIAction(option.itemSlotAction.uiAction));
					break;
				}
			}
		}
		if (lastNavIndex != navIndex) RefreshMenu();
	}

	private void PlayMenuSound(AudioClip clip)
	{
		if (!clip) return;
		AudioSource audio = GetInventoryAudio();
		audio.clip = clip;
		audio.Play();
	}

	/// <summary>
	/// True while the inventory menu is open and the selected item offers the action.
	/// </summary>
	public virtual bool IsValidUIAction(UIAction action)
	{
		if (!isMenuOpen) return false;
		foreach (InventoryItemMenuOption option in GetMenuOptions(GetSelectedItem()))
			if (option.itemSlotAction != null && option.itemSlotAction.uiAction == action) return true;
		return false;
	}

	/// <summary>
	/// Performs the action on the selected slot's item: drop it before the player, examine, hold or
	/// equip it (the menu closes), or use the consumable (an emptied one is discarded).
	/// </summary>
	public virtual IEnumerator HandleUIAction(UIAction action)
	{
		InventoryItem ii = GetSelectedItem();
		PlayerManager pm = GetPlayerManager();
		if (!ii || !pm || isHandlingUIAction || !IsValidUIAction(action)) yield break;
		isHandlingUIAction = true;
		bool inHands = pm.HasExamineObject() && pm.GetExamineObject().GetInventoryItem() == ii;
		switch (action)
		{
			case UIAction.Drop:
				if (inHands) pm.HandleDropExamineObject();
				else if (RemoveItem(ii))
				{
					Transform view = pm.GetCameraTransform() ? pm.GetCameraTransform() : pm.GetTransform();
					ReleaseIntoLevel(ii, view.position + view.forward * 1.25f);
				}
				break;
			case UIAction.Examine:
			case UIAction.Hold:
			case UIAction.Equip:
				CloseMenu(pm);
				yield return StartCoroutine(LoadInventoryItem(ii));
				break;
			case UIAction.Eat:
			case UIAction.Drink:
			case UIAction.UseMedication:
			case UIAction.UseFirstAid:
				yield return StartCoroutine(UseConsumable(ii));
				DiscardIfEmpty(ii);
				break;
		}
		isHandlingUIAction = false;
		RefreshMenu();
	}

	private void CloseMenu(PlayerManager pm)
	{
		if (pm.GetMenuUIHandler()) pm.GetMenuUIHandler().CloseMenu();
		else HidePlayerInventoryMenu();
	}
}
