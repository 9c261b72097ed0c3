using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

// What the start registers for the player: the player prefab that MainMenu and the levels' LoadPlayerTest
// load ("Player Mac" off Windows, "Player PC" on it), with each part its scripts find by name or type.
public static class PlayerPrefab
{
	public static void Register()
	{
		Resources.RegisterPrefab("Player Mac", Build);
		Resources.RegisterPrefab("Player PC", Build);
		RegisterItems();
	}

	// The items of the player's jobs, each a prefab under Resources/RuntimeSpawn, the folder GameDataManager
	// respawns a saved item from (the one held in the inventory comes back with it after a load).
	static void RegisterItems()
	{
		Item("FirstAid1", typeof(FirstAid));
		Item("FoodPack1", typeof(FoodPack));
		Item("WaterBottle1", typeof(WaterBottle));
		Item("Hammer1", typeof(ItemTool)).Parts = go =>
		{
			Node(go.transform, "ImpactDistortion", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
			// The swing: wind up and strike over 0.4 s each.
			ItemTool tool = go.GetComponent<ItemTool>();
			tool.StartAnimationSpeed = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4f, 1f));
			tool.EndAnimationSpeed = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4f, 1f));
		};
		Item("FireExtinguisher1", typeof(PowerConsumer), typeof(ItemShooter)).Parts = go =>
		{
			go.GetComponent<PowerConsumer>().TypeOfAmmo = AmmoType.Chemicals;
			// Its cold spray, 10 units long and a unit wide, tells what it reaches: a fire it puts out, a creature it hurts.
			ParticleSystem spray = Node(go.transform, "Particle System", typeof(ParticleSystem), typeof(ParticleSystemRenderer),
				typeof(ParticleSystemHealthDamage)).GetComponent<ParticleSystem>();
			spray.startSpeed = 10f;
			spray.startLifetime = 1f;
			ParticleSystem.CollisionModule collision = spray.collision;
			collision.enabled = true;
			collision.sendCollisionMessages = true;
			spray.GetComponent<ParticleSystemHealthDamage>().DamageType = HealthDamageType.Cold;
		};
		Item("AmmoChemicals1", typeof(Ammo)).Ammo = AmmoType.Chemicals;
		Item("AmmoChemicals2", typeof(Ammo)).Ammo = AmmoType.Chemicals;
		Item("AmmoEnergy1", typeof(Ammo)).Ammo = AmmoType.Energy;
		Item("OxygenTank1", typeof(Medicine)).Type = ItemType.Medicine_Oxygen;
		Item("CZPentacid1", typeof(Medicine)).Type = ItemType.Medicine_CZPentacid;
		// The lab suit's helmet (its name makes it a powered one), which the player first finds in the main quarters.
		Item("OldLabSuit1", typeof(PowerConsumer)).Type = ItemType.Helmet;
		// The VR helmet (its name makes the player's VRHelmet the one worn), which DeviceObjects puts in the main quarters.
		Item("VRHelmet1").Type = ItemType.Helmet;
		Scenes.AddTo(WorldObjects.Level, PlaceHelmet);
		Scenes.AddTo("LandingSite", WatchHelmet);
		Scenes.AddTo(Level, () => PlaceItems(Level, ItemNames));
		Scenes.AddTo(Level, PlaceLadder);
		Scenes.AddTo(BodyLevel, () => PlaceItems(BodyLevel, BodyItemNames));
		Scenes.AddTo(BodyLevel, PlaceDamageZone);
		// Where the gravity the level sets takes the player: down to the floor in the storage, afloat in the facility.
		foreach (string level in new[] { "Storage1", WorldObjects.Facility })
			Scenes.AddTo(level, () => Watch.Add("Player", DescribePlayer));
	}

	// The levels of the player's jobs and the items around the spawn point of a new game (the player looks along
	// +z there), each 3 units away at eye height on a stand (the player passes between two), the Nth at
	// ItemDegrees[N] clockwise from straight ahead.
	// The player, the inventory: Bioreserve1. The body: CaveSmall, whose air is bad and whose rock radiates.
	public const string Level = "Bioreserve1";

	public const string BodyLevel = "CaveSmall";

	public static readonly string[] ItemNames = { "FirstAid1", "FoodPack1", "WaterBottle1", "Hammer1", "FireExtinguisher1", "AmmoChemicals1",
		"AmmoChemicals2", "AmmoEnergy1" };

	public static readonly string[] BodyItemNames = { "FirstAid1", "FoodPack1", "WaterBottle1", "OxygenTank1", "CZPentacid1" };

	public static readonly float[] ItemDegrees = { 0f, 30f, -30f, 60f, -60f, 90f, -90f, 110f };

	static void PlaceItems(string level, string[] names)
	{
		Watch.Add("Player", DescribePlayer);
		Watch.Add("Body", DescribeBody);
		Watch.Add("Inventory", DescribeInventory);
		// How far the head has bobbed from its rest, to each side and down.
		Vector3 low = Vector3.zero, high = Vector3.zero;
		Watch.Add("Head", () =>
		{
			Vector3 p = FindPlayer().GetHeadbob().transform.localPosition;
			low = Vector3.Min(low, p);
			high = Vector3.Max(high, p);
			return string.Format("bobbed left {0:0.00}, right {1:0.00}, down {2:0.00}", Mathf.Abs(low.x), high.x, Mathf.Abs(low.y));
		});
		for (int i = 0; i < names.Length; i++)
			PlaceItem(level, names[i], LevelScenes.NearSpawn(level, ItemDegrees[i], 3f));
	}

	// The item NAME of LEVEL at AT on a stand, with its own GUID.
	public static GameObject PlaceItem(string level, string name, Vector3 at)
	{
		GameObject go = Item(name, at, level.ToLower() + "-" + name.ToLower());
		LevelScenes.Stand(go);
		return go;
	}

	// The item NAME at AT, with the GUID given.
	public static GameObject Item(string name, Vector3 at, string guid)
	{
		GameObject go = MakeItem(items.Find(p => p.Name == name));
		go.transform.position = at;
		go.GetComponent<GameDataSerializable>().GUID = guid;
		go.SetActive(true);
		return go;
	}

	// The helmet in the main quarters: 2 units from the spawn point, HelmetDegrees clockwise from straight ahead, at eye height
	// on a stand.
	public const float HelmetDegrees = 22f;

	static void PlaceHelmet()
	{
		PlaceItem(WorldObjects.Level, "OldLabSuit1", LevelScenes.NearSpawn(WorldObjects.Level, HelmetDegrees, 2f));
		WatchHelmet();
	}


	// The helmet worn, as it goes here and out of doors (LandingSite).
	static void WatchHelmet()
	{
		Watch.Add("Helmet", () =>
		{
			PlayerHelmet h = FindPlayer().GetPlayerHelmet();
			return !h.HasHelmet() ? "none" : string.Format("{0} {1}, filter {2:0.0}, power {3:0.00}", h.GetInventoryItem().name, h.GetHelmetState(),
				h.GetFilterCapacity(), h.GetHelmetPowerConsumer().GetRemainingPower());
		});
	}

	// A burning patch 4 to 8 units to the right of the spawn point: it hurts the head and torso while the
	// player stands in it.
	public static Vector3 DamageZonePosition()
	{
		return LevelScenes.SpawnPosition(BodyLevel, "SpawnPointIntroduction") + new Vector3(6f, 0f, 0f);
	}

	static void PlaceDamageZone()
	{
		GameObject go = new GameObject("FireDamageZone1");
		go.SetActive(false);
		go.transform.position = DamageZonePosition();
		Add(go, typeof(BoxCollider), typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(TriggerDamageZone));
		go.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
		go.GetComponent<BoxCollider>().isTrigger = true;
		TriggerDamageZone zone = go.GetComponent<TriggerDamageZone>();
		zone.PlayerDamageBodyParts = new HealthBodyPart[] { HealthBodyPart.Head, HealthBodyPart.Torso };
		zone.DamageType = HealthDamageType.Fire;
		go.SetActive(true);
	}

	static PlayerManager FindPlayer()
	{
		GameObject p = GameObject.FindWithTag("Player");
		return p ? p.GetComponent<PlayerManager>() : null;
	}

	// What a run shows of the player, its body and its inventory (a Watch writes each whenever it changes).
	public static string DescribePlayer()
	{
		PlayerManager pm = FindPlayer();
		if (!pm)
			return "none";
		Transform t = pm.GetTransform();
		PhysicsFPSWalker w = pm.GetPhysicsFPSWalker();
		Vector3 p = t.position;
		// Rounded first, so that a coordinate about 0 reads 0 and not now and then -0.
		string s = string.Format("at ({0:0}, {1:0.0}, {2:0}) facing {3:0} looking {4:0}", Mathf.Round(p.x) + 0f, p.y, Mathf.Round(p.z) + 0f,
			Mathf.Round(t.eulerAngles.y / 15f) * 15f % 360f, Mathf.Round(Mathf.DeltaAngle(0f, pm.GetCameraTransform().localEulerAngles.x) / 5f) * 5f);
		if (w.IsCrouching()) s += ", crouching";
		if (w.IsProne()) s += ", prone";
		if (w.IsClimbingLadder()) s += ", climbing";
		if (pm.HasExamineObject()) s += ", holding " + TransformUtil.GetBaseName(pm.GetExamineObject().GetTransform().name);
		if (pm.IsShowingExamineCamera()) s += ", examining";
		return s;
	}

	public static string DescribeBody()
	{
		PlayerManager pm = FindPlayer();
		if (!pm)
			return "none";
		PlayerAttributes a = pm.GetPlayerAttributes();
		return string.Format("health {0:0} stamina {1:0} oxygen {2:0} radiation {3:0}{4}{5}", a.GetHealth(), a.GetStamina(), a.GetOxygen(),
			a.GetRadiation(), a.IsDying() ? ", dying" : "", pm.GetHealthMenu().IsMenuOpen() ? ", health menu open" : "");
	}

	public static string DescribeInventory()
	{
		PlayerManager pm = FindPlayer();
		if (!pm)
			return "none";
		PlayerInventory inv = pm.GetPlayerInventory();
		List<string> names = new List<string>();
		foreach (InventoryItem ii in inv.GetInventoryItems())
			if (ii)
				names.Add(TransformUtil.GetBaseName(ii.name));
		return string.Format("[{0}] ammo energy {1:0} fuel {2:0} battery {3:0} chemicals {4:0}", string.Join(", ", names),
			inv.GetAmmoEnergyUnits(), inv.GetAmmoFuelUnits(), inv.GetAmmoBatteryUnits(), inv.GetAmmoChemicalsUnits());
	}

	// A ladder behind the spawn point, 2 units away; the player climbs it from eye height to 4 units above.
	public static Vector3 LadderPosition()
	{
		return LevelScenes.SpawnPosition(Level, "SpawnPointIntroduction") + new Vector3(0f, 0f, -2f);
	}

	static void PlaceLadder()
	{
		GameObject go = new GameObject("Ladder1");
		go.SetActive(false);
		go.transform.position = LadderPosition();
		Add(go, typeof(BoxCollider), typeof(GameDataSerializable), typeof(Ladder), typeof(Activatable));
		go.GetComponent<BoxCollider>().size = new Vector3(0.8f, 4f, 0.2f);
		go.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
		go.GetComponent<GameDataSerializable>().GUID = Level.ToLower() + "-ladder1";
		go.GetComponent<Ladder>().LadderClimbSpeed = 6f;
		Node(go.transform, "BottomPosition").transform.localPosition = new Vector3(0f, 0f, 0.6f);
		Node(go.transform, "TopPosition").transform.localPosition = new Vector3(0f, 4f, 0.6f);
		Scenes.Wire(go);
		go.SetActive(true);
	}

	static readonly List<ItemPrefab> items = new List<ItemPrefab>();

	public sealed class ItemPrefab
	{
		public string Name;
		public Type[] Types;
		public Action<GameObject> Parts;
		public AmmoType Ammo;
		public ItemType Type;
	}

	public static ItemPrefab Item(string name, params Type[] types)
	{
		ItemPrefab item = new ItemPrefab { Name = name, Types = types };
		items.Add(item);
		Resources.RegisterPrefab("RuntimeSpawn/" + name, () => BuildItem(item));
		return item;
	}

	// An item that only the debug key of test mode spawns (DeveloperObjects), of TYPE (a helmet powered, as the lab
	// suit's): none of the levels places it.
	public static void TestItem(string name, ItemType type)
	{
		ItemPrefab item = new ItemPrefab { Name = name, Types = type == ItemType.Helmet ? new[] { typeof(PowerConsumer) } : new Type[0], Type = type };
		Resources.RegisterPrefab("RuntimeSpawn/" + name, () => BuildItem(item));
	}

	// An item as the levels hold it: a body the player's sight finds, a mesh, and its script. Ammo is a pickup
	// the player activates, not an inventory item.
	static GameObject BuildItem(ItemPrefab item)
	{
		GameObject go = MakeItem(item);
		go.SetActive(true);
		return go;
	}

	// The item, inactive: a level wakes it once it stands in place with its own GUID.
	public static GameObject MakeItem(ItemPrefab item)
	{
		GameObject go = new GameObject(item.Name);
		go.SetActive(false);
		go.layer = LayerMask.NameToLayer("Clues");
		Add(go, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(GameDataSerializable));
		go.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
		// 10 kg: a drop (PlayerManager.DropForce, an impulse of 50) tosses it a few metres.
		go.GetComponent<Rigidbody>().mass = 10f;
		if (item.Ammo == AmmoType.None)
		{
			Add(go, typeof(InventoryItem));
			go.GetComponent<InventoryItem>().InventoryItemType = item.Type;
		}
		else
		{
			Add(go, typeof(Cullee));
			go.GetComponent<Rigidbody>().isKinematic = true;
		}
		Add(go, item.Types);
		Add(go, typeof(Activatable));
		if (item.Ammo != AmmoType.None)
			go.GetComponent<Ammo>().Type = item.Ammo;
		if (item.Parts != null)
			item.Parts(go);
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
			Wire(mb, go);
		foreach (AudioSource a in go.GetComponentsInChildren<AudioSource>(true))
			a.playOnAwake = false;
		return go;
	}

	static GameObject Build()
	{
		GameObject root = new GameObject("Player");
		root.tag = "Player";
		root.layer = LayerMask.NameToLayer("PlayerLayer");
		Transform r = root.transform;
		// PlayerManager first: the others' Awake take their parts from it.
		Add(root, typeof(Rigidbody), typeof(CapsuleCollider), typeof(PlayerManager), typeof(PhysicsFPSWalker),
			typeof(SceneManagerHelper), typeof(PlayerAttributes), typeof(PlayerAudio), typeof(PlayerUI), typeof(Conversations),
			typeof(Person), typeof(PlayerProfile), typeof(PlayerDatagraph), typeof(PlayerTalk), typeof(PlayerInteractiveRobot),
			typeof(PlayerEventManager), typeof(GameDataSerializable));
		root.GetComponent<GameDataSerializable>().GUID = "player";
		CapsuleCollider body = root.GetComponent<CapsuleCollider>();
		body.height = 2f;
		body.radius = 0.5f;
		// A walker's body slides on what it stands on: the walker alone sets how fast he goes.
		body.sharedMaterial = new PhysicMaterial("Player") { dynamicFriction = 0f };
		Node(r, "Particle System Ambient Dust", typeof(ParticleSystem));
		Node(r, "SceneChangeVisual/Text", typeof(TextMeshProUGUI));

		// The neck and the camera with its image effects, and what hangs under it.
		Headbob bob = Node(r, "Neck", typeof(Headbob)).GetComponent<Headbob>();
		// The head's poses beside the neck, which moves to each in turn: at rest (StartPosition); for each gait the head
		// low to the left (First) and to the right (Second), further and faster as he runs, less crouching and prone;
		// a jump's lift and its landing.
		bob.StartPosition = Pose(r, "StartPosition", 0f, 0f, 0f);
		bob.WalkFirstPosition = Pose(r, "WalkFirstPosition", -0.03f, -0.04f, 1f);
		bob.WalkSecondPosition = Pose(r, "WalkSecondPosition", 0.03f, -0.04f, -1f);
		bob.RunFirstPosition = Pose(r, "RunFirstPosition", -0.05f, -0.07f, 1.5f);
		bob.RunSecondPosition = Pose(r, "RunSecondPosition", 0.05f, -0.07f, -1.5f);
		bob.CrouchFirstPosition = Pose(r, "CrouchFirstPosition", -0.02f, -0.03f, 0.8f);
		bob.CrouchSecondPosition = Pose(r, "CrouchSecondPosition", 0.02f, -0.03f, -0.8f);
		bob.ProneFirstPosition = Pose(r, "ProneFirstPosition", -0.015f, -0.02f, 0.5f);
		bob.ProneSecondPosition = Pose(r, "ProneSecondPosition", 0.015f, -0.02f, -0.5f);
		bob.JumpFirstPosition = Pose(r, "JumpFirstPosition", 0f, 0.03f, 0f);
		bob.JumpSecondPosition = Pose(r, "JumpSecondPosition", 0f, -0.12f, 0f);
		GameObject camera = Node(r, "Neck/PlayerCamera", typeof(Camera), typeof(MouseController), typeof(GameSettingsHandler),
			typeof(DynamicFogPresets), typeof(SphereCollider), typeof(VignetteAndChromaticAberration), typeof(BlurOptimized),
			typeof(DeluxeTonemapper), typeof(AmplifyBloom.AmplifyBloomBase), typeof(AmplifyColorBase), typeof(AmplifyMotionEffect),
			typeof(TiltShift), typeof(BlurBehind), typeof(DeluxeEyeAdaptation), typeof(NoiseAndGrain), typeof(Fisheye),
			typeof(DepthOfFieldDeprecated), typeof(GlitchEffect), typeof(UnityEngine.AzureSky.AzureSkyFogScattering),
			typeof(DynamicFogAndMist.DynamicFog), typeof(VolumetricFogAndMist.VolumetricFog), typeof(Smaa.SMAA), typeof(HBAO), typeof(AudioListener));
		camera.tag = "MainCamera";
		// The head's collider (PlayerManager turns it off at a terminal) is a trigger: the body alone stands him on the ground.
		camera.GetComponent<SphereCollider>().isTrigger = true;
		// The menus on the menu camera.
		string menu = "Neck/PlayerCamera/MenuUICamera";
		Node(r, menu, typeof(Camera), typeof(Fisheye), typeof(Bloom), typeof(VignetteAndChromaticAberration), typeof(DeluxeTonemapper),
			typeof(AmplifyColorBase), typeof(NoiseAndGrain), typeof(ObjectiveManager), typeof(HealthMenu), typeof(MenuUIHandler), typeof(EscapeMenu));
		Node(r, menu + "/Canvas/ControlsUI");
		Node(r, menu + "/Canvas/BlurBackground", typeof(Image));
		string help = menu + "/Canvas/EscapeMenuUI/Panel/HelpInformationPanel";
		Node(r, help + "/LeftHandInformation", typeof(TextMeshProUGUI));
		Node(r, help + "/RightHandInformation", typeof(TextMeshProUGUI));
		Meter(r, help + "/ProgressBar");
		HealthMenu healthMenu = Node(r, menu).GetComponent<HealthMenu>();
		healthMenu.HealthPanel = Node(r, menu + "/Canvas/HealthUI").transform;
		Node(r, menu + "/Canvas/HealthUI/NeuralTextPanel/EnvironmentalConditionsText", typeof(TextMeshProUGUI));
		healthMenu.ConstitutionMeter = Meter(r, menu + "/Canvas/HealthUI/ConstitutionMeter").GetComponent<PowerMeter>();
		Node(r, menu + "/Canvas/HealthUI/ConstitutionMeter/Image/ResolveMeter", typeof(Image));

		DynamicFogPresets fog = camera.GetComponent<DynamicFogPresets>();
		fog.PresetSettings = new DynamicFogPresetSceneSetting[] { new DynamicFogPresetSceneSetting() };
		fog.PresetSettings[0].sceneNames = MenuScenes.LevelNames;
		fog.PresetSettings[0].presetSetting = new DynamicFogPresetSetting();
		EscapeMenu escape = Node(r, menu).GetComponent<EscapeMenu>();
		escape.EscapePanel = Node(r, menu + "/Canvas/EscapeMenuUI/Panel").transform;
		escape.MenuOptions = new TextMeshProUGUI[4];
		for (int i = 0; i < escape.MenuOptions.Length; i++)
			escape.MenuOptions[i] = Node(r, menu + "/Canvas/EscapeMenuUI/Panel/MenuOption" + (i + 1), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		escape.SettingsTablet = MenuScenes.Prefab(MenuScenes.SettingsTabletPrefab);

		// The inventory menu: a label per slot (five gear slots, nineteen others), the selected item's
		// description and the instructions.
		PlayerInventory inventory = Node(r, "PlayerInventory", typeof(PlayerInventory)).GetComponent<PlayerInventory>();
		string invMenu = menu + "/Canvas/InventoryUI";
		inventory.InventoryPanel = (RectTransform)Node(r, invMenu).transform;
		inventory.InventorySlotTexts = new TextMeshProUGUI[24];
		for (int i = 0; i < inventory.InventorySlotTexts.Length; i++)
			inventory.InventorySlotTexts[i] = Node(r, invMenu + "/Slots/InventorySlot" + (i + 1), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		inventory.InventoryDescriptionText = Node(r, invMenu + "/InventoryDescriptionText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		inventory.InstructionText = Node(r, invMenu + "/InstructionText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

		// The helmet's HUD.
		string hud = "Neck/PlayerCamera/HelmetHUD/HUDCanvas";
		Node(r, hud, typeof(Canvas));
		foreach (string n in new[] { "FavThrowButton", "FavThrowText", "FavThrowLabelText", "InvestigateHUDPanel/InvestigateText",
			"BarPanel/MeterPanel/PlayerTimerText", "BarPanel/MeterPanel/StaminaBarBackground/Text", "BarPanel/MeterPanel/ConstitutionBarBackground/Text",
			"SebastianSubtitleText", "LeftConsole/LeftConsoleText", "Datagraph/DatagraphPanel/DatagraphText" })
			Node(r, hud + "/" + n, typeof(TextMeshProUGUI));
		foreach (string n in new[] { "ScanlinesHUD", "ScanlinesInvestigateHUD", "CombatStatus", "InvestigateHUDPanel",
			"SoftLockPanel/TopSoftLock", "SoftLockPanel/BottomSoftLock", "SoftLockPanel/LeftSoftLock", "SoftLockPanel/RightSoftLock",
			"ScreenFlash", "BarPanel/MeterPanel/StaminaBar", "BarPanel/MeterPanel/ConstitutionBar", "BarPanel/MeterPanel/ConstitutionBar/ResolveBar",
			"BarPanel/MeterPanel/StaminaBarBackground", "BarPanel/MeterPanel/ConstitutionBarBackground", "HUDDamageRadiation",
			"HUDDamageHealthParent/HUDDamageHealth", "HUDDamagePoisonParent/HUDDamagePoison", "HUDDamageHealthDirectionParent/HUDDamageHealthDirection",
			"HelmetDirt", "SebastianSubtitleTextBackground", "LeftConsole/LeftConsoleTextBackground", "LeftConsole/LeftConsoleTextEdge",
			"Datagraph/DatagraphBackgroundImageTop", "Datagraph/DatagraphBackgroundImageBottom", "LeftHUD/LeftPanelGlow" })
			Node(r, hud + "/" + n, typeof(Image));
		// What the managers find on the HUD: GameTask's focus panel, TextManager's acuity text, RoboticVoice's
		// subtitles, answer and full screen texts.
		foreach (string n in new[] { "FocusPanel/FocusSlotHoldPanel/CurrentPuzzleClue", "AcuityDescription", "Subtitles/SubtitleText",
			"PlayerTalkPanel/QuestionPanel/Answer Text/AnswerTextInstruction", "FullScreen/FullScreenText" })
			Node(r, hud + "/" + n, typeof(TextMeshProUGUI));
		foreach (string n in new[] { "FocusPanel/FocusSlotHoldPanel", "FocusPanel/FocusSlotHoldPanel/CurrentPuzzleClueCursor",
			"FocusPanel/FocusSlotTarget", "FocusPanel/FocusSlotTargetOuter", "Subtitles/SubtitleTextBackground", "Answer Text Gradient",
			"FullScreen/FullScreenTextBackground", "FullScreen/FullScreenText/UpGradient", "FullScreen/FullScreenText/DownGradient",
			"PlayerTalkPanel/QuestionPanel/TalkTextBackgroundPanel/TalkTextBackgroundPanelEdge" })
			Node(r, hud + "/" + n, typeof(Image));
		Node(r, hud + "/PlayerTalkPanel/QuestionPanel/Answer Text", typeof(TextMeshProUGUI));
		Meter(r, hud + "/HelmetPowerMeter");
		Meter(r, hud + "/HelmetFilterMeter");
		Node(r, "Neck/PlayerCamera/AutoAssistCanvas/Target", typeof(TextMeshProUGUI));
		// The auto-assist marker's canvas as a screen-space canvas fits the camera's view 1 unit ahead (at the default field
		// of view, 85): the marker set on it lies in the direction of what it marks.
		RectTransform assist = (RectTransform)r.Find("Neck/PlayerCamera/AutoAssistCanvas");
		assist.localPosition = new Vector3(0f, 0f, 1f);
		assist.sizeDelta = new Vector2(1920f, 1080f);
		assist.localScale = Vector3.one * (2f * Mathf.Tan(42.5f * Mathf.Deg2Rad) / 1080f);
		Node(r, "Neck/PlayerCamera/SoftLockCanvas/Target", typeof(TextMeshProUGUI));

		// The quick inventory menu: the centre slot and four panels of three slots.
		string quick = hud + "/QuickInventoryMenu";
		Node(r, quick, typeof(QuickInventoryMenu));
		Node(r, quick + "/InventorySlotCenterBackground", typeof(Image));
		foreach (string n in new[] { "QuickInventoryInstructionsGradient", "QuickInventoryInstructionCurrent" })
		{
			Node(r, quick + "/QuickInventoryInstructionPanel/" + n + "/QuickInventoryInstructions", typeof(TextMeshProUGUI));
			Node(r, quick + "/QuickInventoryInstructionPanel/" + n + "/QuickInventoryLine", typeof(Image));
		}
		Slot(r, quick + "/InventorySlotCenter");
		foreach (string n in new[] { "LeftPanel", "RightPanel", "TopPanel", "BottomPanel" })
		{
			Node(r, quick + "/" + n, typeof(Image));
			for (int i = 1; i < 4; i++)
				Slot(r, quick + "/" + n + "/InventorySlot" + i);
		}

		// The health meters and the object icons (PlayerManager.LoadHealthMeters, LoadObjectIcons).
		for (int i = 1; i < 6; i++)
		{
			Node(r, "Neck/PlayerCamera/HealthMeterCanvas/Panel" + i + "/Target", typeof(Image));
			Node(r, "Neck/PlayerCamera/HealthMeterCanvas/Panel" + i + "/TargetBackground", typeof(Image));
		}
		foreach (string kind in new[] { "Food", "Health", "Interact", "Explore", "Floating", "Lightning", "Document", "Timer",
			"Money", "ReadingGlasses", "EmptyHand", "Enemy", "Hand" })
		{
			for (int i = 1; i < (kind == "Hand" ? 8 : 6); i++)
			{
				GameObject panel = Node(r, "Neck/PlayerCamera/IconCanvas/" + kind + "Panel" + i + "/Icon", typeof(Image));
				Node(panel.transform.parent, "Text", typeof(TextMeshProUGUI));
			}
		}

		// PlayerUI's action prompts and examine screen.
		string ui = "Neck/PlayerCamera/PlayerUICanvas";
		PlayerUI playerUI = root.GetComponent<PlayerUI>();
		playerUI.ActionsUI = (RectTransform)Node(r, ui + "/ActionsUI").transform;
		Node(r, ui + "/ActionsUI/KeyOptionName", typeof(TextMeshProUGUI));
		Node(r, ui + "/ActionsUI/KeyOptionGradient", typeof(Image));
		Node(r, ui + "/InteractWorldUIAction/InteractWorldSpriteUIAction", typeof(TextMeshProUGUI));
		Node(r, ui + "/InteractWorldUIAction", typeof(TextMeshProUGUI));
		Node(r, ui + "/InteractWorldUIActionGradient", typeof(Image));
		Node(r, ui + "/InteractWorldUIActionLine", typeof(Image));
		playerUI.ExamineScreenPanel = (RectTransform)Node(r, ui + "/ExamineScreenPanel").transform;
		for (int i = 1; i < 5; i++)
			Node(r, ui + "/ExamineScreenPanel/ItemSlotUIAction" + i, typeof(TextMeshProUGUI));
		Node(r, ui + "/ExamineScreenPanel/ItemSlotUICenter", typeof(TextMeshProUGUI));
		playerUI.HelmetSmartHealInstructionUnderline = Node(r, ui + "/SmartHeal/Underline", typeof(Image)).GetComponent<Image>();
		Node(r, ui + "/SmartHeal", typeof(Image));
		playerUI.ReloadText = Node(r, ui + "/Reload/ReloadText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		Node(r, ui + "/Reload", typeof(Image));

		// The talk panel, the prologue screen.
		PlayerTalk talk = root.GetComponent<PlayerTalk>();
		talk.QuestionPanel = (RectTransform)Node(r, hud + "/PlayerTalkPanel/QuestionPanel").transform;
		talk.TalkTextBackgroundPanel = (RectTransform)Node(r, hud + "/PlayerTalkPanel/QuestionPanel/TalkTextBackgroundPanel").transform;
		talk.TalkText = Node(r, hud + "/PlayerTalkPanel/QuestionPanel/TalkText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		talk.TalkTextInstructions = Node(r, hud + "/PlayerTalkPanel/QuestionPanel/TalkTextInstructions", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		talk.TalkTextGUIFade = Node(r, hud + "/PlayerTalkPanel/QuestionPanel", typeof(GUIFade)).GetComponent<GUIFade>();
		talk.TalkTextGUIFade.GUIFadeGroups = new GUIFadeGroup[] { new GUIFadeGroup() };
		talk.TalkTextGUIFade.GUIFadeGroups[0].fadeTextMeshProUGUI = talk.TalkText;
		root.GetComponent<SceneManagerHelper>().PrologueText = Node(r, ui + "/Prologue/PrologueText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		Node(r, ui + "/Prologue", typeof(Image));

		// The camera's own scripts, after the HUD they find.
		Node(r, "Neck/PlayerCamera/Flashlight", typeof(Light), typeof(Flashlight));
		Node(r, "Neck/PlayerCamera/Helmet Ambient Light", typeof(Light));
		Node(r, "Neck/PlayerCamera/BlacklightTexture", typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material();
		Node(r, "Neck/PlayerCamera/ExamineCamera", typeof(Camera), typeof(ExamineCamera), typeof(VignetteAndChromaticAberration),
			typeof(DeluxeTonemapper), typeof(AmplifyBloom.AmplifyBloomBase), typeof(AmplifyColorBase), typeof(NoiseAndGrain), typeof(Smaa.SMAA));
		Node(r, "Neck/PlayerCamera/HelmetPhotographGallery", typeof(PlayerCamera));
		GameObject helmetGo = Node(r, "Neck/PlayerCamera/PlayerHelmet", typeof(GameDataSerializable), typeof(PowerConsumer), typeof(PlayerHelmet), typeof(ProjectionMap), typeof(VisualTransition));
		helmetGo.GetComponent<GameDataSerializable>().GUID = "player-helmet";
		foreach (string n in new[] { "ExamineFocus", "ExamineMoveRight", "ExamineMoveLeft", "ExamineThrow" })
			Node(r, "Neck/PlayerCamera/PlayerHelmet/" + n);
		// The bottom of the helmet: where the head bobs from and where a turret aims.
		r.Find("Neck").GetComponent<Headbob>().BottomHelmetPosition = Node(r, "Neck/PlayerCamera/PlayerHelmet/BottomHelmetPosition").transform;
		Node(r, "Neck/PlayerCamera/ItemTools/WorldCollider", typeof(BoxCollider));

		PlayerHelmet helmet = Node(r, "Neck/PlayerCamera/PlayerHelmet").GetComponent<PlayerHelmet>();
		// The helmet the player wears (the one whose name the helmet item's holds) and the pose it opens to.
		// The third is the VR helmet, whose menu picks a VR game (PlayerHelmet starts it when helmet 2 is worn); the second
		// (the blacklight one) is only its place here.
		string[] helmets = { "OldLabSuit", "BlacklightHelmet", "VRHelmet" };
		helmet.Helmets = new Transform[helmets.Length];
		helmet.HelmetsOpened = new Transform[helmets.Length];
		for (int i = 0; i < helmets.Length; i++)
		{
			helmet.Helmets[i] = Node(helmetGo.transform, helmets[i]).transform;
			helmet.HelmetsOpened[i] = Node(helmetGo.transform, helmets[i] + "Opened").transform;
			helmet.HelmetsOpened[i].localPosition = new Vector3(0f, 0.25f, 0.1f);
			helmet.HelmetsOpened[i].localRotation = Quaternion.Euler(-60f, 0f, 0f);
		}
		Add(helmet.Helmets[2].gameObject, typeof(MeshRenderer), typeof(VRHelmet));
		// No helmet is worn yet: each is hidden until put on (as PlayerHelmet hides them when one is taken off).
		foreach (Transform h in helmet.Helmets)
			h.gameObject.SetActive(false);
		// The projection map's labels, one for each point of interest of a level.
		ProjectionMap map = helmetGo.GetComponent<ProjectionMap>();
		map.ProjectMapTexts = new TextMeshProUGUI[4];
		for (int i = 0; i < map.ProjectMapTexts.Length; i++)
			map.ProjectMapTexts[i] = Node(r, hud + "/ProjectionMap/POIText" + (i + 1), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		helmet.LeftConsoleText = Node(r, hud + "/LeftConsole/LeftConsoleText").GetComponent<TextMeshProUGUI>();
		helmet.DatagraphText = Node(r, hud + "/Datagraph/DatagraphPanel/DatagraphText").GetComponent<TextMeshProUGUI>();
		helmet.LeftHUDTexts = new TextMeshProUGUI[4];
		for (int i = 0; i < helmet.LeftHUDTexts.Length; i++)
		{
			helmet.LeftHUDTexts[i] = Node(r, hud + "/LeftHUD/LeftHUDText" + (i + 1), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			Node(helmet.LeftHUDTexts[i].transform, "LeftVerticalLine", typeof(Image));
		}

		// The player's own children.
		Node(r, "PlayerInventory", typeof(PlayerInventory));
		Node(r, "PlayerAttributesFeedback", typeof(PlayerAttributesFeedback), typeof(PlayerImageEffects));
		Node(r, "PlayerVocals", typeof(PlayerVocalAudio));
		Node(r, "PlayerVocals").GetComponent<PlayerVocalAudio>().VisibleBreath =
			Node(r, "PlayerVocals/VisibleBreath", typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
		Node(r, "PlayerHistory", typeof(PlayerHistory));
		// The point the culling sees him by, at his chest, leaning toward where he walks.
		Node(r, "PlayerCullingVisibility", typeof(PlayerCullingVisibility)).transform.localPosition = new Vector3(0f, 0.5f, 0f);

		PlayerManager pm = root.GetComponent<PlayerManager>();
		// What the player's sight, feet and datagraph take in: the level's layers, not the player's own.
		int world = LayerMask.GetMask("Default", "Concrete", "Clues", "TerrainLayer", "Water", "InteractIgnorePickUp");
		pm.ActivateLayerMasks = world;
		pm.PickUpLayerMasks = world;
		pm.KeyOptionLayerMask = world;
		root.GetComponent<PhysicsFPSWalker>().GroundedLayerMask = LayerMask.GetMask("Default", "Concrete", "TerrainLayer");
		// The jump is a force over one physics step (1/60 s) that gives the velocity PlayerDirection works out.
		root.GetComponent<PhysicsFPSWalker>().JumpForceModifier = 60f;
		root.GetComponent<PlayerAudio>().FootstepLayerMask = LayerMask.GetMask("Default", "Concrete", "TerrainLayer");
		root.GetComponent<PlayerDatagraph>().ClueLayerMask = LayerMask.GetMask("Clues");
		root.GetComponent<PlayerDatagraph>().BlockDatagraphLayerMask = LayerMask.GetMask("BlockDatagraph");
		pm.Reticule = Node(r, hud + "/Reticule", typeof(Image)).GetComponent<Image>();
		pm.InnerReticule = Node(r, hud + "/InnerReticule", typeof(Image)).GetComponent<Image>();
		pm.miningDeviceCollider = Tool(r, "MiningDevice");
		pm.fireExtinguisherCollider = Tool(r, "FireExtinguisher");
		pm.defibrillatorCollider = Tool(r, "Defibrillator");
		pm.hammerCollider = Tool(r, "Hammer");
		pm.hacksawCollider = Tool(r, "Hacksaw");
		pm.ionEmulsifierCollider = Tool(r, "IonEmulsifier");
		pm.monkeyWrenchCollider = Tool(r, "MonkeyWrench");
		pm.handFlareCollider = Tool(r, "HandFlare");
		pm.hackingDeviceCollider = Tool(r, "HackingDevice");
		pm.centerTargetingCollider = Tool(r, "CenterTargeting");
		pm.electricSpannerCollider = Tool(r, "ElectricSpanner");
		pm.powerSledgeCollider = Tool(r, "PowerSledge");
		pm.scrapShieldCollider = Tool(r, "ScrapShield");

		// The menus' texts and meters on their panels.
		Wire(healthMenu, root, healthMenu.HealthPanel);
		Wire(escape, root, escape.EscapePanel);

		// The helmet's transmission panel and the part that types transmissions on it.
		Node(r, hud + "/TextTransmissionBackground/ScanLines", typeof(Image));
		Node(r, hud + "/TextTransmissionBackground", typeof(Image));
		Node(r, hud + "/TextTransmission", typeof(TextMeshProUGUI));
		Add(root, typeof(PlayerTransmissionText));

		// The rest as the prefab's inspector holds it: the player's own parts where a field names one, blanks
		// for the engine's objects (clips, sources, texts...).
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			Wire(mb, root);
		foreach (AudioSource a in root.GetComponentsInChildren<AudioSource>(true))
			a.playOnAwake = false;
		return root;
	}

	// A quick inventory slot: its image, text and selection mark.
	static void Slot(Transform r, string path)
	{
		Node(r, path, typeof(RawImage));
		Node(r, path + "/InventorySlotText", typeof(TextMeshProUGUI));
		Node(r, path + "/InventorySlotSelected", typeof(Image));
	}

	// A head pose under HeadbobPositions (at the player's origin, as the neck is): X to the right, Y up, ROLL degrees to the left.
	static Transform Pose(Transform r, string name, float x, float y, float roll)
	{
		Transform t = Node(r, "HeadbobPositions/" + name).transform;
		t.localPosition = new Vector3(x, y, 0f);
		t.localRotation = Quaternion.Euler(0f, 0f, roll);
		return t;
	}

	// A tool's placement under the camera's ItemTools, with the collider PlayerManager turns on while it is held.
	static Collider Tool(Transform r, string name)
	{
		return Node(r, "Neck/PlayerCamera/ItemTools/" + name + "Placement", typeof(BoxCollider)).GetComponent<BoxCollider>();
	}

	// A PowerMeter with the images it finds.
	static GameObject Meter(Transform r, string path)
	{
		GameObject go = Node(r, path, typeof(PowerMeter));
		Node(go.transform, "Image", typeof(Image));
		Node(go.transform, "BackgroundImage", typeof(Image));
		return go;
	}

	// Scenes.Wire, after the fields it leaves: RectTransforms and UI texts and images get an object of their own
	// under a canvas-like parent, a PowerMeter its images, a field of one of the player's own scripts that part.
	static void Wire(MonoBehaviour c, GameObject root)
	{
		Wire(c, root, c.transform);
	}

	static void Wire(MonoBehaviour c, GameObject root, Transform under)
	{
		for (Type t = c.GetType(); t != null && t.Assembly == typeof(PlayerPrefab).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), true) || f.IsStatic)
					continue;
				if (!typeof(Component).IsAssignableFrom(ft) || (UnityEngine.Object)f.GetValue(c) != null)
					continue;
				if (IsUI(ft) && !ft.IsAbstract)
					f.SetValue(c, ft == typeof(RectTransform) ? (object)Node(under, f.Name, ft).transform : Node(under, f.Name, ft).GetComponent(ft));
				else if (ft == typeof(PowerMeter))
					f.SetValue(c, Meter(under, f.Name).GetComponent<PowerMeter>());
				else if (ft.Assembly == typeof(PlayerPrefab).Assembly && root.GetComponentInChildren(ft, true) != null)
					f.SetValue(c, root.GetComponentInChildren(ft, true));
			}
		}
		Scenes.FillSounds(c);
		Scenes.Wire(c);
	}

	static void Add(GameObject go, params Type[] components)
	{
		foreach (Type t in components)
			if (go.GetComponent(t) == null)
				go.AddComponent(t);
	}

	static bool IsUI(Type t)
	{
		return t == typeof(RectTransform) || t == typeof(Canvas) || t.Namespace == "UnityEngine.UI" || t.Namespace == "TMPro";
	}

	// The object at PATH under PARENT (made along the way where missing) with the given components. UI objects
	// and what hangs under them have a RectTransform.
	static GameObject Node(Transform parent, string path, params Type[] components)
	{
		Transform t = parent;
		string[] names = path.Split('/');
		for (int i = 0; i < names.Length; i++)
		{
			Transform next = t.Find(names[i]);
			if (next == null)
			{
				bool rect = t is RectTransform || names[i].Contains("Canvas") || Array.Exists(components, IsUI);
				GameObject go = rect ? new GameObject(names[i], typeof(RectTransform)) : new GameObject(names[i]);
				go.layer = parent.gameObject.layer;
				go.transform.SetParent(t, false);
				next = go.transform;
			}
			t = next;
		}
		Add(t.gameObject, components);
		return t.gameObject;
	}
}
