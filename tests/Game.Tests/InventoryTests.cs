using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Job 7, the inventory and the items, in the level the start builds for it (Game/PlayerPrefab.cs): items
// and ammo around the spawn point, taken, equipped, used and dropped as a player does.
public class InventoryTests
{
	const string Level = PlayerPrefab.Level;

	static PlayerManager Player { get { return PlayerTests.Player; } }

	static PlayerInventory Inventory { get { return Player.GetPlayerInventory(); } }

	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static void LookAt(string name)
	{
		PlayerTests.Face(PlayerPrefab.ItemDegrees[Array.IndexOf(PlayerPrefab.ItemNames, name)]);
		Assert.Equal(name, Player.GetDisplayKeyOption().GetTransform().name);
	}

	static void Press(string name, int frames)
	{
		GameRun.Press(name);
		GameRun.Frames(frames);
	}

	// Takes the item in sight as a player does: into the hands, then its Inventory action.
	static void Take(string name)
	{
		LookAt(name);
		Press("Interact", 40);
		Press("SlotRight", 90);
	}

	// A new game in the player's level, the hammer taken and held.
	static InventoryItem HoldHammer()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		InventoryItem hammer = InLevel<InventoryItem>("Hammer1");
		LookAt("Hammer1");
		Press("Interact", 40);
		Press("SlotLeft", 120);
		return hammer;
	}

	static T InLevel<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	[Fact]
	public void TakingTheItemInSightPutsItInTheInventory()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		InventoryItem aid = InLevel<InventoryItem>("FirstAid1");

		Take("FirstAid1");
		Assert.True(Inventory.Contains(aid));
		Assert.Same(aid, Inventory.GetInventoryItemByName("FirstAid1"));
		Assert.False(aid.gameObject.activeSelf);
		Assert.Same(Inventory.GetTransform(), aid.transform.parent);
		Assert.False(Player.HasExamineObject());

		Press("InventoryMenu", 30);
		Assert.True(Inventory.IsMenuOpen());
		Assert.Contains("First Aid Kit", Inventory.InventorySlotTexts[5].text);
	}

	// In the menu a full first aid kit weighs its whole weight (1 here), as a full food pack does; a water bottle
	// drunk from once while held, 2 of its 6 drinks left, a third of it.
	[Fact]
	public void AConsumableWeighsAsMuchAsIsLeftInIt()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		Take("FirstAid1");
		LookAt("WaterBottle1");
		Press("Interact", 40);
		Press("SlotUp", 40);
		Press("SlotRight", 90);

		Press("InventoryMenu", 30);
		for (int i = 0; i < 5; i++)
			Press("MenuDown", 3);
		Assert.Contains("Weight: 1.0", Inventory.InventoryDescriptionText.text);
		Press("MenuDown", 3);
		Assert.Contains("Water", Inventory.InventorySlotTexts[6].text);
		Assert.Contains("Weight: 0.3", Inventory.InventoryDescriptionText.text);
	}

	[Fact]
	public void DroppingFromTheInventoryMenuPutsTheItemBackBeforeThePlayer()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		InventoryItem food = InLevel<InventoryItem>("FoodPack1");
		Take("FoodPack1");
		Assert.True(Inventory.Contains(food));

		Press("InventoryMenu", 30);
		for (int i = 0; i < 5; i++)
			Press("MenuDown", 3);
		Press("SlotDown", 30);
		Assert.False(Inventory.Contains(food));
		Assert.True(food.gameObject.activeInHierarchy);
		Assert.Null(food.transform.parent);
		Assert.Equal(SceneManager.GetActiveScene(), food.gameObject.scene);
		// Put before his eyes, it falls from there to the ground.
		Transform eye = Player.GetCameraTransform();
		Assert.True(Vector3.Dot(food.transform.position - eye.position, eye.forward) > 0f);
	}

	[Fact]
	public void HeldHammerSwingsWhenFired()
	{
		InventoryItem hammer = HoldHammer();
		Assert.True(Inventory.Contains(hammer));
		Assert.True(Player.GetExamineObject().IsItemEquipped());
		Assert.Equal("ItemTools", hammer.transform.parent.name);

		float stamina = Player.GetPlayerAttributes().GetStamina();
		Press("Fire", 10);
		Assert.True(hammer.GetComponent<ItemTool>().InUse());
		GameRun.Frames(60);
		Assert.True(Player.GetPlayerAttributes().GetStamina() <= stamina - 2f);
	}

	// Interact while holding a tool puts it away and picks up the item looked at (the auto-assist marker shows the way).
	[Fact]
	public void InteractWhileHoldingAToolPicksUpTheItemInSight()
	{
		InventoryItem hammer = HoldHammer();
		Assert.True(Player.GetExamineObject().IsItemEquipped());

		PlayerTests.Face(PlayerPrefab.ItemDegrees[Array.IndexOf(PlayerPrefab.ItemNames, "FirstAid1")]);
		GameRun.Frames(30);
		Press("Interact", 40);
		Assert.True(Inventory.Contains(hammer));
		Assert.Equal("FirstAid1", Player.GetExamineObject().GetTransform().name);
	}

	[Fact]
	public void QuickMenuEquipsTheExtinguisherWhichFiresWhileTheButtonIsHeld()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		InventoryItem extinguisher = InLevel<InventoryItem>("FireExtinguisher1");
		Take("FireExtinguisher1");

		Press("QuickMenu", 20);
		Assert.True(Player.IsQuickInventoryMenuOpen());
		Press("MenuLeft", 10);
		Press("Interact", 10);
		Assert.Same(extinguisher, Player.GetExamineObject().GetInventoryItem());
		Assert.True(MenuTests.Until(() => Player.GetExamineObject().IsItemEquipped(), 300));
		Press("QuickMenu", 20);
		Assert.False(Player.IsQuickInventoryMenuOpen());

		ItemShooter shooter = extinguisher.GetComponent<ItemShooter>();
		InputFeed.Add(Time.frameCount + 1, "Fire", 1f);
		GameRun.Frames(30);
		Assert.True(shooter.IsFiring());
		InputFeed.Add(Time.frameCount + 1, "Fire", 0f);
		GameRun.Frames(10);
		Assert.False(shooter.IsFiring());
	}

	[Fact]
	public void AmmoPickupsAddUpEachToItsType()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		// Each pickup's sound (a second) passes before the player takes the next.
		LookAt("AmmoChemicals1");
		Press("Interact", 70);
		Assert.Equal(60f, Inventory.GetAmmoChemicalsUnits());
		LookAt("AmmoChemicals2");
		Press("Interact", 70);
		Assert.Equal(120f, Inventory.GetAmmoChemicalsUnits());
		LookAt("AmmoEnergy1");
		Press("Interact", 70);
		Assert.Equal(60f, Inventory.GetAmmoEnergyUnits());
		Assert.Equal(120f, Inventory.GetAmmoChemicalsUnits());
		Assert.Equal(0f, Inventory.GetAmmoFuelUnits());

		// A pickup gives its ammo once: once taken, it is out of the player's sight.
		PlayerTests.Face(PlayerPrefab.ItemDegrees[Array.IndexOf(PlayerPrefab.ItemNames, "AmmoChemicals1")]);
		Assert.True(Player.GetDisplayKeyOption() == null || Player.GetDisplayKeyOption().GetTransform().name != "AmmoChemicals1");
	}

	[Fact]
	public void ASlotOfEightFoodPacksRefusesTheNinth()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		for (int i = 0; i < 8; i++)
		{
			InventoryItem spare = Data.CreateObjectFromResources("FoodPack1").GetComponent<InventoryItem>();
			GameRun.Frames(2);
			Player.StartCoroutine(Player.AddInventoryItem(spare));
			GameRun.Frames(60);
			Assert.True(Inventory.Contains(spare));
		}
		InventoryItem food = InLevel<InventoryItem>("FoodPack1");
		Assert.False(Inventory.HasSpace(food));

		Take("FoodPack1");
		Assert.False(Inventory.Contains(food));
		Assert.Equal(8, Inventory.GetInventoryItems().Count);
		Assert.True(food.gameObject.activeInHierarchy);
		Assert.False(Player.HasExamineObject());
	}

	// Saved, then loaded again from the escape menu (Load Save): what was held at the save is held again,
	// what was taken after it is back in the level.
	[Fact]
	public void WhatIsHeldComesBackAfterASaveAndALoad()
	{
		GameRun.Begin(Level);
		// Past the save on arriving in the level (7.5 s after it loads).
		GameRun.Frames(480);
		Take("FirstAid1");
		Take("Hammer1");
		Data.StartCoroutine(Data.Save());
		GameRun.Frames(30);
		Take("FoodPack1");
		Assert.Equal(3, Inventory.GetInventoryItems().Count);

		Press("Esc", 30);
		Assert.True(Player.IsPlayerInEscapeMenu());
		Press("MenuDown", 5);
		Press("MenuDown", 5);
		Press("Interact", 5);
		Assert.True(MenuTests.Until(() => SceneManager.GetActiveScene().name == "EscapeLoadGame", 300));
		Assert.True(MenuTests.Until(() => SceneManager.GetActiveScene().name == Level, 900));
		Assert.True(MenuTests.Until(() => MenuTests.Player != null && Inventory.GetInventoryItems().Count == 2, 300));
		Assert.NotNull(Inventory.GetInventoryItemByName("FirstAid1"));
		Assert.NotNull(Inventory.GetInventoryItemByName("Hammer1"));
		Assert.Null(Inventory.GetInventoryItemByName("FoodPack1"));
		GameRun.Frames(30);
		Assert.Null(GameObject.Find("FirstAid1"));
		Assert.NotNull(GameObject.Find("FoodPack1"));
	}
}
