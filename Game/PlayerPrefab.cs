using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// What the start registers for the player: the player prefab that MainMenu and the levels' LoadPlayerTest
// load ("Player Mac" off Windows, "Player PC" on it), with each part its scripts find by name or type.
public static class PlayerPrefab
{
	public static void Register()
	{
		Resources.RegisterPrefab("Player Mac", Build);
		Resources.RegisterPrefab("Player PC", Build);
	}

	static GameObject Build()
	{
		GameObject root = new GameObject("Player");
		root.tag = "Player";
		root.layer = LayerMask.NameToLayer("PlayerLayer");
		Transform r = root.transform;
		Add(root, typeof(Rigidbody), typeof(CapsuleCollider), typeof(PhysicsFPSWalker), typeof(PlayerManager),
			typeof(SceneManagerHelper), typeof(PlayerAttributes), typeof(PlayerAudio), typeof(PlayerUI), typeof(Conversations),
			typeof(Person), typeof(PlayerProfile), typeof(PlayerDatagraph), typeof(PlayerTalk), typeof(PlayerInteractiveRobot),
			typeof(PlayerEventManager), typeof(GameDataSerializable));
		root.GetComponent<GameDataSerializable>().GUID = "player";

		// The neck and the camera with what hangs under it.
		Node(r, "Neck", typeof(Headbob));
		GameObject camera = Node(r, "Neck/PlayerCamera", typeof(Camera), typeof(MouseController), typeof(DynamicFogPresets), typeof(SphereCollider));
		camera.tag = "MainCamera";
		Node(r, "Neck/PlayerCamera/Flashlight", typeof(Light), typeof(Flashlight));
		Node(r, "Neck/PlayerCamera/ExamineCamera", typeof(Camera), typeof(ExamineCamera));
		Node(r, "Neck/PlayerCamera/HelmetPhotographGallery", typeof(PlayerCamera));
		Node(r, "Neck/PlayerCamera/PlayerHelmet", typeof(PlayerHelmet), typeof(ProjectionMap), typeof(VisualTransition));
		foreach (string n in new[] { "ExamineFocus", "ExamineMoveRight", "ExamineMoveLeft", "ExamineThrow" })
			Node(r, "Neck/PlayerCamera/PlayerHelmet/" + n);
		Node(r, "Neck/PlayerCamera/ItemTools/WorldCollider", typeof(BoxCollider));

		// The menus on the menu camera.
		Node(r, "Neck/PlayerCamera/MenuUICamera", typeof(Camera), typeof(HealthMenu), typeof(MenuUIHandler), typeof(EscapeMenu));
		string help = "Neck/PlayerCamera/MenuUICamera/Canvas/EscapeMenuUI/Panel/HelpInformationPanel";
		Node(r, help + "/LeftHandInformation", typeof(TextMeshProUGUI));
		Node(r, help + "/RightHandInformation", typeof(TextMeshProUGUI));
		Meter(r, help + "/ProgressBar");

		// The helmet's HUD.
		string hud = "Neck/PlayerCamera/HelmetHUD/HUDCanvas";
		Node(r, hud, typeof(Canvas));
		foreach (string n in new[] { "FavThrowButton", "FavThrowText", "FavThrowLabelText" })
			Node(r, hud + "/" + n, typeof(TextMeshProUGUI));
		foreach (string n in new[] { "ScanlinesHUD", "ScanlinesInvestigateHUD", "CombatStatus", "InvestigateHUDPanel",
			"SoftLockPanel/TopSoftLock", "SoftLockPanel/BottomSoftLock", "SoftLockPanel/LeftSoftLock", "SoftLockPanel/RightSoftLock" })
			Node(r, hud + "/" + n, typeof(Image));
		Node(r, hud + "/InvestigateHUDPanel/InvestigateText", typeof(TextMeshProUGUI));
		Node(r, hud + "/QuickInventoryMenu", typeof(QuickInventoryMenu));
		Node(r, "Neck/PlayerCamera/AutoAssistCanvas/Target", typeof(TextMeshProUGUI));
		Node(r, "Neck/PlayerCamera/SoftLockCanvas/Target", typeof(TextMeshProUGUI));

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

		// The player's own children.
		Node(r, "PlayerInventory", typeof(PlayerInventory));
		Node(r, "PlayerAttributesFeedback", typeof(PlayerAttributesFeedback), typeof(PlayerImageEffects));
		Node(r, "PlayerVocals", typeof(PlayerVocalAudio));
		Node(r, "PlayerHistory", typeof(PlayerHistory));

		PlayerManager pm = root.GetComponent<PlayerManager>();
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

		// The engine's own objects that the scripts reference (clips, sources, lights...) get blanks.
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			Wire(mb);
		foreach (AudioSource a in root.GetComponentsInChildren<AudioSource>(true))
			a.playOnAwake = false;
		return root;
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

	// Scenes.Wire, with a RectTransform object for each RectTransform field first.
	static void Wire(MonoBehaviour c)
	{
		for (Type t = c.GetType(); t != null && t.Assembly == typeof(PlayerPrefab).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.FieldType != typeof(RectTransform) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
					continue;
				if ((UnityEngine.Object)f.GetValue(c) == null)
					f.SetValue(c, Node(c.transform, f.Name, typeof(RectTransform)).transform);
			}
		}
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
				bool rect = t is RectTransform || names[i].Contains("Canvas") || (i == names.Length - 1 && Array.Exists(components, IsUI));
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
