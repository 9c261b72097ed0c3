/*
 * Resets the player's per-scene state when a scene loads, restores saved inventory items into a
 * live inventory, and runs timed start-up sequences such as the one-time intro credits, the help
 * tip and the screen resolution reset. OnSceneLoaded clears combat, input, icon and key-option
 * state, then starts coroutines that wait a fixed time before acting. LoadPlayerInventory feeds
 * each saved SpawnItem through AddSpawnItemToPlayerInventory, which places, initializes and
 * registers the object through RegisterSpawnItem before storing or equipping it. The
 * examine-camera helpers work off two shared values: a polling counter and a distance modifier
 * whose value 1 means no inspection is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityScript.Lang;
using Rewired;
using UnityEngine.UI;

public partial class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// Runs on every scene load while subscribed to SceneManager.sceneLoaded. The cursor,
	/// vibration, combat and enemy resets apply to every scene, menu scenes included; the HUD and
	/// inventory work is skipped for Death, ExitGame, Introduction and EscapeLoadGame.
	/// </summary>
	public virtual void OnSceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, LoadSceneMode mode)
	{
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
		cursorLocked = true;
		inSovitenZone = false;
		StopJoystickVibration();
		lastCombatStartTimes.Clear();
		allowInput = true;
		combatStatusCounter = 0f;
		enemies.Clear();
		// Unsubscribes on scenes that leave gameplay, so no later load reaches this handler unless
		// something subscribes it again.
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
		{
			SceneManager.sceneLoaded -= (UnityAction<UnityEngine.SceneManagement.Scene, LoadSceneMode>)OnSceneLoaded;
		}
		isDream = loadedScene.name == "Dream";
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame")
		{
			// The help tip is shown at most once per lifetime of this component, because the flag
			// is set and never cleared here.
			if (!displayedHelpInformationMsg)
			{
				StartCoroutine(ShowHelpInformationTip());
				displayedHelpInformationMsg = true;
			}
			isShowingX = false;
			allowInput = true;
			SetBypassReticules(false);
			doFreezeKeyboard = false;
			replayer = ReInput.players.GetPlayer(0);
			displayKeyOption = null;
			// Each HUD icon pool is reset so no marker left over from the previous scene stays on
			// screen.
			for (int i = 0; i < healthMeters.Length; i++)
			{
				healthMeters[i].Reset();
			}
			for (int i = 0; i < foodIcons.Length; i++)
			{
				foodIcons[i].Reset();
			}
			for (int i = 0; i < healthIcons.Length; i++)
			{
				healthIcons[i].Reset();
			}
			for (int i = 0; i < interactIcons.Length; i++)
			{
				interactIcons[i].Reset();
			}
			for (int i = 0; i < exploreIcons.Length; i++)
			{
				exploreIcons[i].Reset();
			}
			for (int i = 0; i < floatingIcons.Length; i++)
			{
				floatingIcons[i].Reset();
			}
			for (int i = 0; i < lightningIcons.Length; i++)
			{
				lightningIcons[i].Reset();
			}
			for (int i = 0; i < documentIcons.Length; i++)
			{
				documentIcons[i].Reset();
			}
			for (int i = 0; i < timerIcons.Length; i++)
			{
				timerIcons[i].Reset();
			}
			for (int i = 0; i < handIcons.Length; i++)
			{
				handIcons[i].Reset();
			}
			for (int i = 0; i < emptyHandIcons.Length; i++)
			{
				emptyHandIcons[i].Reset();
			}
			for (int i = 0; i < moneyIcons.Length; i++)
			{
				moneyIcons[i].Reset();
			}
			for (int i = 0; i < readingGlassIcons.Length; i++)
			{
				readingGlassIcons[i].Reset();
			}
			for (int i = 0; i < enemyIcons.Length; i++)
			{
				enemyIcons[i].Reset();
			}
			bestActivatableObjects.Clear();
			rigidbodiesAroundExamineObject.Clear();
			objectLayers.Clear();
			// Rechecks gravity for the new scene before its managers are looked up.
			HandleGravity();
			// Scene managers are looked up only in playable levels; other scenes keep whatever
			// references an earlier load left behind.
			if (GameDataManager.IsLevelPlayable())
			{
				cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
				gameDataManager = GameDataManager.GetInstance();
				audioManager = AudioManager.GetInstance();
				GameObject gameObject = GameObject.Find("EasyTouchControlsCanvas");
				// The touch canvas is cached once and kept, so a canvas found in a later scene
				// does not replace it.
				if (gameObject != null && easyTouchControls == null)
				{
					easyTouchControls = (Canvas)gameObject.GetComponent(typeof(Canvas));
				}
			}
			// A key option is kept only if it has an inventory item and the player's inventory
			// still holds that item. Stale keys are gathered first and removed in a second pass so
			// the mapping is not changed while its keys are being enumerated.
			List<Transform> staleTransforms = new List<Transform>();
			IEnumerator keyEnumerator = UnityRuntimeServices.GetEnumerator(((IDictionary)keyOptionObjMapping).Keys);
			while (keyEnumerator.MoveNext())
			{
				object current = keyEnumerator.Current;
				object coerced = ((current is Transform) ? current : RuntimeServices.Coerce(current, typeof(Transform)));
				Transform transform = (Transform)coerced;
				KeyOption keyOption = GetKeyOption(transform);
				UnityRuntimeServices.Update(keyEnumerator, transform);
				if (keyOption.HasInventoryItem())
				{
					if (!playerInventory.Contains(keyOption.GetInventoryItem()))
					{
						staleTransforms.Add(transform);
						UnityRuntimeServices.Update(keyEnumerator, transform);
					}
				}
				else
				{
					staleTransforms.Add(transform);
					UnityRuntimeServices.Update(keyEnumerator, transform);
				}
			}
			IEnumerator staleEnumerator = UnityRuntimeServices.GetEnumerator(staleTransforms);
			while (staleEnumerator.MoveNext())
			{
				object staleCurrent = staleEnumerator.Current;
				object staleCoerced = ((staleCurrent is Transform) ? staleCurrent : RuntimeServices.Coerce(staleCurrent, typeof(Transform)));
				Transform key = (Transform)staleCoerced;
				keyOptionObjMapping.Remove(key);
				UnityRuntimeServices.Update(staleEnumerator, key);
			}
			// The credits run in Canyon or LandingSite only until the player-data flag exists.
			// ShowIntroCredits writes that flag only at its very end, so each qualifying load
			// before then can start the credits again.
			if ((loadedScene.name == "Canyon" || loadedScene.name == "LandingSite") && !gameDataManager.HasPlayerDataValue("showed_intro_credits"))
			{
				StartCoroutine(ShowIntroCredits());
			}
		}
		// Runs on every load, menu scenes included, after all the resets above.
		StartCoroutine(ResetResolution());
	}

	/// <summary>
	/// Waits 12 seconds, shows the logo line as a notification, then keeps polling each frame after
	/// a 3-second pause until no notification is showing. Only after that does it record the flag
	/// that stops the credits from repeating.
	/// </summary>
	public virtual IEnumerator ShowIntroCredits()
	{
		yield return new WaitForSeconds(12f);
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append("<color=white><size=160%><sprite=\"Icon_Atlas\" name=\"cyririx_logo\"></size>\n<size=50%>developed by obrinix</size></color>");
		playerProfile.ShowAcuity(stringBuilder.ToString());
		yield return new WaitForSeconds(3f);
		while (playerProfile.IsShowingNotification())
		{
			yield return null;
		}
		gameDataManager.SetPlayerData("showed_intro_credits", true);
	}

	/// <summary>
	/// Logs the resolution, waits a quarter second, and then applies the saved width and height in
	/// fullscreen mode. PlayerPrefs.GetInt returns 0 for a missing key, so with no saved resolution
	/// the check fails and the current one stays. With 1920 and 1080 saved,
	/// Screen.SetResolution(1920, 1080, true) runs, and the second log, 0.1 s later, shows the
	/// result.
	/// </summary>
	public virtual IEnumerator ResetResolution()
	{
		DebugLogging.Log("PlayerManager: current screen resolution " + Screen.currentResolution.width + "x" + Screen.currentResolution.height + " in scene " + SceneManager.GetActiveScene().name, DebugLevel.INFO);
		yield return new WaitForSeconds(0.25f);
		int width = PlayerPrefs.GetInt("game_settings_resolution_width");
		int height = PlayerPrefs.GetInt("game_settings_resolution_height");
		if (width > 0 && height > 0)
		{
			Screen.SetResolution(width, height, true);
		}
		yield return new WaitForSeconds(0.1f);
		DebugLogging.Log("PlayerManager: adjusted screen resolution " + Screen.currentResolution.width + "x" + Screen.currentResolution.height + " in scene " + SceneManager.GetActiveScene().name, DebugLevel.INFO);
	}

	/// <summary>
	/// After a 4-second delay this builds a prompt from the input description for index 8 followed
	/// by " Help Menu", then hands it to ShowHelmetInstructions with the arguments 5 and 50.
	/// </summary>
	public virtual IEnumerator ShowHelpInformationTip()
	{
		yield return new WaitForSeconds(4f);
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append(InputHandler.GetInputTypeDescription(8).ToString());
		stringBuilder.Append(" Help Menu");
		StartCoroutine(ShowHelmetInstructions(stringBuilder.ToString(), 5f, 50));
	}

	/// <summary>
	/// Returns true only when the item went into the inventory. Every path overwrites the initial
	/// true. On failure the object is left active and non-kinematic, so it stays in the world as a
	/// physics object.
	/// </summary>
	public virtual bool AddSpawnItemToPlayerInventory(SpawnItem si)
	{
		Debug.Log("PlayerManager: adding spawn item to player inventory " + si);
		bool result = true;
		Transform transform = playerInventory.GetTransform();
		si.UpdateCurrentLevelName();
		GameObject gameObject = si.GetGameObject();
		Rigidbody rigidbody = (Rigidbody)gameObject.GetComponent(typeof(Rigidbody));
		RigidbodyAudio rigidbodyAudio = (RigidbodyAudio)gameObject.GetComponent(typeof(RigidbodyAudio));
		rigidbodyAudio.SetIgnoreCullingPositionRotation();
		// The object is placed 1.8 units in front of the inventory transform with a random
		// rotation. Being kinematic with zero velocity keeps it in place while its components are
		// set up.
		gameObject.transform.position = transform.position + transform.forward * 1.8f;
		gameObject.transform.rotation = UnityEngine.Random.rotation;
		rigidbody.velocity = Vector3.zero;
		rigidbody.isKinematic = true;
		// The object is activated before the component lookups and the manual Awake and Start
		// calls that follow.
		gameObject.SetActive(true);
		InventoryItem inventoryItem = (InventoryItem)gameObject.GetComponent(typeof(InventoryItem));
		// The InventoryItem can sit on a parent object; the IdentifyParent component is the link
		// used to reach it.
		if (inventoryItem == null)
		{
			IdentifyParent identifyParent = (IdentifyParent)gameObject.GetComponent(typeof(IdentifyParent));
			if (identifyParent != null)
			{
				inventoryItem = (InventoryItem)identifyParent.Parent.GetComponent(typeof(InventoryItem));
			}
		}
		if (inventoryItem != null)
		{
			Debug.Log("PlayerManager: start adding spawn item to inventory, setting " + inventoryItem.GetTransformName() + " isKinematic to true", gameObject);
			// Awake and Start are called directly so the item is set up before the inventory
			// checks below read from it.
			inventoryItem.Awake();
			inventoryItem.Start();
			RegisterSpawnItem(si);
			KeyOption keyOption = new KeyOption(gameObject.transform);
			// The key option is registered (in place of one the sight may have made for it) even if
			// the item then fails to fit, so the next scene load discards it as stale.
			keyOptionObjMapping[gameObject.transform] = keyOption;
			// An empty consumable is refused even when space is free, and takes the same failure
			// path as a full inventory.
			if (!inventoryItem.IsConsumableEmpty() && playerInventory.HasSpace(inventoryItem))
			{
				playerInventory.AddItem(inventoryItem);
				ItemShooter itemShooter = (ItemShooter)gameObject.GetComponent(typeof(ItemShooter));
				ItemTool itemTool = (ItemTool)gameObject.GetComponent(typeof(ItemTool));
				string equippedShooterGuid = gameDataManager.GetPlayerData("item_shooter_equipped", string.Empty);
				string equippedToolGuid = gameDataManager.GetPlayerData("item_tool_equipped", string.Empty);
				// The saved shooter GUID is checked before the tool GUID, so an item matching both
				// is equipped as a shooter. An equipped item becomes the examine object and takes
				// physics again; every other stored item is deactivated.
				if (itemShooter != null && equippedShooterGuid != string.Empty && inventoryItem.GetGUID() == equippedShooterGuid)
				{
					rigidbody.isKinematic = false;
					SetExamineObject(gameObject.transform);
					StartCoroutine(EquipItemShooter(inventoryItem));
				}
				else if (itemTool != null && equippedToolGuid != string.Empty && inventoryItem.GetGUID() == equippedToolGuid)
				{
					rigidbody.isKinematic = false;
					SetExamineObject(gameObject.transform);
					StartCoroutine(EquipItemTool(inventoryItem));
				}
				else
				{
					Debug.Log("PlayerManager: deactivating object", gameObject);
					gameObject.SetActive(false);
				}
				if (inventoryItem.IsHelmet())
				{
					// The second argument is true only when the saved helmet state is Open; a
					// missing value defaults to None, which gives false.
					playerHelmet.SetHelmetFromInventoryItem(inventoryItem, gameDataManager.GetPlayerData("saved_helmet_state", HelmetState.None) == HelmetState.Open);
				}
				result = true;
			}
			else
			{
				Debug.Log("PlayerManager: no space, setting " + inventoryItem.GetTransformName() + " isKinematic to false");
				rigidbody.isKinematic = false;
				result = false;
			}
		}
		else
		{
			rigidbody.isKinematic = false;
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Makes sure a spawned object's components are set up and registers it with the culling and
	/// audio managers. A name that starts with "Enemy" and contains "OnNav", such as
	/// "EnemyOnNavDrone", marks a nav-mesh enemy, so Cullee and Health are then also looked up on
	/// child objects.
	/// </summary>
	public virtual void RegisterSpawnItem(SpawnItem si)
	{
		GameObject gameObject = si.GetGameObject();
		bool isNavMeshEnemy = false;
		if (gameObject.name.StartsWith("Enemy") && gameObject.name.Contains("OnNav"))
		{
			isNavMeshEnemy = true;
		}
		Cullee cullee = (Cullee)gameObject.GetComponent(typeof(Cullee));
		if (cullee == null && isNavMeshEnemy)
		{
			cullee = (Cullee)gameObject.GetComponentInChildren(typeof(Cullee));
		}
		// The DidAwake and DidStart guards keep components that Unity already set up from being
		// set up twice. The Cullee is started with Enable rather than Start.
		if (!cullee.DidAwake())
		{
			cullee.Awake();
		}
		if (!cullee.DidStart())
		{
			cullee.Enable();
		}
		FoodPack foodPack = (FoodPack)gameObject.GetComponent(typeof(FoodPack));
		if (foodPack != null)
		{
			if (!foodPack.DidAwake())
			{
				foodPack.Awake();
			}
			if (!foodPack.DidStart())
			{
				foodPack.Start();
			}
		}
		WaterBottle waterBottle = (WaterBottle)gameObject.GetComponent(typeof(WaterBottle));
		if (waterBottle != null)
		{
			if (!waterBottle.DidAwake())
			{
				waterBottle.Awake();
			}
			if (!waterBottle.DidStart())
			{
				waterBottle.Start();
			}
		}
		Health health = (Health)gameObject.GetComponent(typeof(Health));
		if (health == null && isNavMeshEnemy)
		{
			health = (Health)gameObject.GetComponentInChildren(typeof(Health));
		}
		if (health != null)
		{
			if (!health.DidAwake())
			{
				health.Awake();
			}
			if (!health.DidStart())
			{
				health.Start();
			}
		}
		Medicine medicine = (Medicine)gameObject.GetComponent(typeof(Medicine));
		if (medicine != null)
		{
			if (!medicine.DidAwake())
			{
				medicine.Awake();
			}
			if (!medicine.DidStart())
			{
				medicine.Start();
			}
		}
		cullingManager.RegisterCullee(cullee);
		// Audio sources already known as defaults are skipped; every other one is registered, and
		// each such registration also moves the cullee to the Player low-pass layer.
		AudioSource[] componentsInChildren = gameObject.GetComponentsInChildren<AudioSource>();
		if (componentsInChildren != null && componentsInChildren.Length > 0)
		{
			foreach (AudioSource item in componentsInChildren)
			{
				if (!audioManager.GetDefaultAudioSources().Contains(item))
				{
					audioManager.RegisterAudioSource(item);
					audioManager.MoveToLowPassFilterLayer(cullee, LowPassFilterLayer.Player);
				}
			}
		}
	}

	public virtual bool InitializedFromSpawn()
	{
		return initailizedFromSpawn;
	}

	/// <summary>
	/// Does nothing outside playable levels or when the inventory already has items, so a second
	/// call cannot load the saved items twice.
	/// </summary>
	public virtual void LoadPlayerInventory()
	{
		if (!GameDataManager.IsLevelPlayable() || HasItemsInInventory())
		{
			return;
		}
		SpawnItem[] playerInventorySpawnItems = gameDataManager.GetPlayerInventorySpawnItems();
		if (playerInventorySpawnItems.Length > 0)
		{
			AudioManager instance = AudioManager.GetInstance();
			instance.Initialize();
			_ = playerInventory.GetTransform();
			List<SpawnItem> failedItems = new List<SpawnItem>();
			// Items are added in saved order, so space is filled first come, first served; later
			// items fail once the inventory is full.
			foreach (SpawnItem spawnItem in playerInventorySpawnItems)
			{
				if (!AddSpawnItemToPlayerInventory(spawnItem))
				{
					failedItems.Add(spawnItem);
				}
			}
			// Every saved spawn item is removed from the game data, including those that did not
			// fit. Those stay in the scene as loose physics objects.
			foreach (SpawnItem spawnItem in playerInventorySpawnItems)
			{
				gameDataManager.RemoveSpawnItem(spawnItem.GetGameObject());
			}
		}
	}

	public virtual GameDataManager GetGameDataManager()
	{
		return gameDataManager;
	}

	public virtual Transform GetTransform()
	{
		return _transform;
	}

	public virtual Transform GetCameraTransform()
	{
		return _cameraTransform;
	}

	/// <summary>
	/// Runs as a coroutine: the setup before the first yield happens at once. The player UI is
	/// hidden one frame later, and after one more second the field of view is set from the settings
	/// and the world collider is switched off.
	/// </summary>
	public virtual IEnumerator Start()
	{
		if (Application.isEditor)
		{
			IsEditor = true;
		}
		((InputHandler)GameObject.FindWithTag("RewiredInputManager").GetComponent(typeof(InputHandler))).AddControllerDetectionListener(playerManagerDetectionListener);
		examineCamera.Hide();
		examineCamera.GetCamera().farClipPlane = 150f;
		HandleGravity();
		if (SceneManager.GetActiveScene().name == "Dream")
		{
			isDream = true;
		}
		else
		{
			isDream = false;
		}
		if (DustParticleSystem != null)
		{
			// The starting emission rate is cached as the base value that HandleDustParticleOutput
			// scales.
			defaultDustEmissionRate = DustParticleSystem.emissionRate;
		}
		if (SceneManager.GetActiveScene().name != "Introduction")
		{
			FadeIn();
		}
		playerHistory.LogPlayerEvent(PlayerEvent.StartGame);
		UIUtility.SetEnabled(FPSText, false);
		yield return null;
		playerUI.Hide();
		yield return new WaitForSeconds(1f);
		SetDefaultFieldOfView(GetSettingsFieldOfView());
		worldCollider.gameObject.SetActive(false);
	}

	public virtual void HandleCullingManagerSpawn()
	{
		audioManager.Unfilter(LowPassFilterLayer.Player);
		audioManager.Unfilter(LowPassFilterLayer.Narration);
		audioManager.Unfilter(LowPassFilterLayer.Helmet);
	}

	/// <summary>
	/// In playable levels the dust rate follows the rigidbody velocity. A horizontal speed above 7
	/// on x or z in either direction, for example a velocity of (-8, 0, 2), doubles the rate.
	/// Outside playable levels emission is turned off.
	/// </summary>
	public virtual void HandleDustParticleOutput()
	{
		if (GameDataManager.IsLevelPlayable())
		{
			DustParticleSystem.enableEmission = true;
			Vector3 velocity = _rigidbody.velocity;
			// Halves the rate when no velocity component exceeds 0.1.
			if (velocity.x <= 0.1f && velocity.y <= 0.1f && velocity.z <= 0.1f)
			{
				DustParticleSystem.emissionRate = defaultDustEmissionRate * 0.5f;
			}
			else if (velocity.x > 7f || velocity.z > 7f || velocity.x < -7f || velocity.z < -7f)
			{
				DustParticleSystem.emissionRate = defaultDustEmissionRate * 2f;
			}
			else
			{
				DustParticleSystem.emissionRate = defaultDustEmissionRate;
			}
		}
		else
		{
			DustParticleSystem.enableEmission = false;
			DustParticleSystem.emissionRate = 0f;
		}
	}

	public virtual ExamineObject GetExamineObject()
	{
		return examineObject;
	}

	/// <summary>
	/// Compares the vectors after rounding each axis to hundredths, and the result is true only
	/// when all three axes match. For example, 1.004 and 1.001 both round to 100 and match. 1.004
	/// and 1.006 round to 100 and 101 and do not, even though they are only 0.002 apart.
	/// </summary>
	public virtual bool IsCloseEnough(Vector3 v1, Vector3 v2)
	{
		bool sameX = Math.Round(v1.x * 100f) == Math.Round(v2.x * 100f);
		bool sameY = Math.Round(v1.y * 100f) == Math.Round(v2.y * 100f);
		bool sameZ = Math.Round(v1.z * 100f) == Math.Round(v2.z * 100f);
		bool result = sameX;
		if (sameX)
		{
			result = sameY;
		}
		if (result)
		{
			result = sameZ;
		}
		return result;
	}

	/// <summary>
	/// Spawns a fixed item list near the player and adds each item to the inventory if there is
	/// room. The per-scene lists hold the same items, only in a different order, and the suit is
	/// picked at random from two.
	/// </summary>
	public virtual IEnumerator SpawnTestObjects()
	{
		string[] items = null;
		string suitName = "OldLabSuit1";
		if (UnityEngine.Random.value > 0.5f)
		{
			suitName = "OldLabSuit2";
		}
		if (SceneManager.GetActiveScene().name == "Lab1")
		{
			items = new string[]
			{
				suitName, "FoldedSuit1", "Shoe1Left", "Shoe1Right", "HackingDevice", "SebastianBionicArmKey1", "IonEmulsifier4", "InteractiveRobotMainQuartersHead", "IonEmulsifier5", "PowerSledge3",
				"IonDrill", "Defibrillator", "FireExtinguisher", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "SonicGrenade1", "EMPDevice", "ShotNeedle1_CZPentacid", "FirstAid1",
				"PlayerOxygenTank", "SmokeGrenade", "StickyBombExplosive", "StickyBombExplosive", "StickyBombExplosive", "ScrapShield", "ProcessedSoviten"
			};
		}
		else if (SceneManager.GetActiveScene().name == "Cyririx Facility")
		{
			items = new string[]
			{
				suitName, "FoldedSuit1", "Shoe1Left", "Shoe1Right", "HackingDevice", "SebastianBionicArmKey1", "InteractiveRobotMainQuartersHead", "IonEmulsifier4", "IonEmulsifier5", "PowerSledge3",
				"IonDrill", "Defibrillator", "FireExtinguisher", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "SonicGrenade1", "EMPDevice", "ShotNeedle1_CZPentacid", "FirstAid1",
				"PlayerOxygenTank", "SmokeGrenade", "StickyBombExplosive", "StickyBombExplosive", "StickyBombExplosive", "ScrapShield", "ProcessedSoviten"
			};
		}
		else if (SceneManager.GetActiveScene().name == "Canyon")
		{
			items = new string[]
			{
				suitName, "FoldedSuit1", "Shoe1Left", "Shoe1Right", "HackingDevice", "SebastianBionicArmKey1", "IonEmulsifier4", "IonEmulsifier5", "PowerSledge3", "IonDrill",
				"InteractiveRobotMainQuartersHead", "Defibrillator", "FireExtinguisher", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "SonicGrenade1", "EMPDevice", "ShotNeedle1_CZPentacid", "FirstAid1",
				"PlayerOxygenTank", "SmokeGrenade", "StickyBombExplosive", "StickyBombExplosive", "StickyBombExplosive", "ScrapShield", "ProcessedSoviten"
			};
		}
		else if (SceneManager.GetActiveScene().name == "Storage1")
		{
			items = new string[]
			{
				suitName, "FoldedSuit1", "Shoe1Left", "Shoe1Right", "HackingDevice", "SebastianBionicArmKey1", "IonEmulsifier4", "IonEmulsifier5", "PowerSledge3", "IonDrill",
				"InteractiveRobotMainQuartersHead", "Defibrillator", "FireExtinguisher", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "SonicGrenade1", "EMPDevice", "ShotNeedle1_CZPentacid", "FirstAid1",
				"PlayerOxygenTank", "SmokeGrenade", "StickyBombExplosive", "StickyBombExplosive", "StickyBombExplosive", "ScrapShield", "ProcessedSoviten"
			};
		}
		else if (SceneManager.GetActiveScene().name.StartsWith("Cave"))
		{
			items = new string[]
			{
				suitName, "FoldedSuit1", "Shoe1Left", "Shoe1Right", "HackingDevice", "SebastianBionicArmKey1", "IonEmulsifier4", "IonEmulsifier5", "PowerSledge3", "IonDrill",
				"Defibrillator", "FireExtinguisher", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "InteractiveRobotMainQuartersHead", "SonicGrenade1", "EMPDevice", "ShotNeedle1_CZPentacid", "FirstAid1",
				"PlayerOxygenTank", "SmokeGrenade", "StickyBombExplosive", "StickyBombExplosive", "StickyBombExplosive", "ScrapShield", "ProcessedSoviten"
			};
		}
		else if (SceneManager.GetActiveScene().name.StartsWith("Hibernation"))
		{
			items = new string[]
			{
				suitName, "FoldedSuit1", "Shoe1Left", "Shoe1Right", "HackingDevice", "SebastianBionicArmKey1", "Defibrillator", "IonEmulsifier4", "IonEmulsifier5", "PowerSledge3",
				"IonDrill", "FireExtinguisher", "InteractiveRobotMainQuartersHead", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "SonicGrenade1", "EMPDevice", "ShotNeedle1_CZPentacid", "FirstAid1",
				"PlayerOxygenTank", "SmokeGrenade", "StickyBombExplosive", "StickyBombExplosive", "StickyBombExplosive", "ScrapShield", "ProcessedSoviten"
			};
		}
		else
		{
			items = new string[]
			{
				suitName, "FoldedSuit1", "Shoe1Left", "Shoe1Right", "HackingDevice", "SebastianBionicArmKey1", "Defibrillator", "IonEmulsifier4", "IonEmulsifier5", "PowerSledge3",
				"IonDrill", "FireExtinguisher", "InteractiveRobotMainQuartersHead", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "NXT3ExplosiveStick", "SonicGrenade1", "EMPDevice", "ShotNeedle1_CZPentacid", "FirstAid1",
				"PlayerOxygenTank", "SmokeGrenade", "StickyBombExplosive", "StickyBombExplosive", "StickyBombExplosive", "ScrapShield", "ProcessedSoviten"
			};
		}
		for (int i = 0; i < items.Length; i++)
		{
			GameObject gameObject = gameDataManager.CreateObjectFromResources(items[i]);
			Transform transform = gameObject.transform;
			// The x and z offsets are both positive or, with equal chance, both negative, each
			// between 1 and 1.5 in size. The height offset is between 0 and 1.5.
			float offsetX = UnityEngine.Random.Range(1f, 1.5f);
			float offsetZ = UnityEngine.Random.Range(1f, 1.5f);
			if (UnityEngine.Random.value > 0.5f)
			{
				offsetZ = UnityEngine.Random.Range(-1f, -1.5f);
				offsetX = UnityEngine.Random.Range(-1f, -1.5f);
			}
			transform.position = _transform.position + new Vector3(offsetX, UnityEngine.Random.Range(0f, 1.5f), offsetZ);
			Cullee cullee = (Cullee)transform.GetComponent(typeof(Cullee));
			cullingManager.RegisterCullee(cullee);
			audioFilterManager.UpdateAudioFiltering(cullee);
			InventoryItem inventoryItem = (InventoryItem)transform.GetComponent(typeof(InventoryItem));
			// When there is room, the loop waits for AddInventoryItem to finish. Otherwise it
			// pauses 0.05 s and leaves the item lying in the world.
			if (playerInventory.HasSpace(inventoryItem))
			{
				yield return StartCoroutine(AddInventoryItem(inventoryItem));
			}
			else
			{
				yield return new WaitForSeconds(0.05f);
			}
		}
	}

	/// <summary>
	/// A modifier of exactly 1 means no inspection is running; InspectExamineObject sets the
	/// distance for a while and then puts 1 back.
	/// </summary>
	public virtual bool IsInspectingExamineObject()
	{
		return !Mathf.Approximately(inspectExamineObjectDistanceModifier, 1f);
	}

	/// <summary>
	/// Sets the distance modifier, waits the given time, then restores 1. Passing a distance of 1
	/// makes IsInspectingExamineObject report false for the whole time.
	/// </summary>
	public virtual IEnumerator InspectExamineObject(float duration, float distance)
	{
		inspectExamineObjectDistanceModifier = distance;
		yield return new WaitForSeconds(duration);
		inspectExamineObjectDistanceModifier = 1f;
	}

	/// <summary>
	/// The point half the collider height below the transform position; with a height of 2 it lies
	/// 1 unit below.
	/// </summary>
	public virtual Vector3 GetBottomPosition()
	{
		return _transform.position + Vector3.down * _collider.height * 0.5f;
	}

	/// <summary>
	/// The checks run only when the counter has passed 0.5 s, and the counter is reset before this
	/// call's time is added. With a deltaTime of 0.1 that means roughly every sixth call.
	/// </summary>
	public virtual void MonitorExamineCameraAndObject(float deltaTime)
	{
		if (monitorExamineCounter > 0.5f)
		{
			monitorExamineCounter = 0f;
			if (HasExamineObject() && !IsShowingExamineCamera())
			{
				ExamineObject examineObject = GetExamineObject();
				// The examine camera is reopened only when no equip, throw, inventory or
				// helmet-tilt action is under way and at least 1.5 s have passed since it was last
				// hidden.
				if (!examineObject.IsItemEquipped() && !isReadyToThrow && !isEquippingItem && !isInventoryingObject && !isLoadingLastInventoryItemToolOrShooter && !playerHelmet.IsTiltingForExamineScreen() && !(Time.time - lastHideExamineCameraTime <= 1.5f))
				{
					ShowExamineCamera(this.examineObject.GetTransform(), this.examineObject.GetInventoryItem());
				}
			}
		}
		monitorExamineCounter += deltaTime;
	}

	public virtual void SetAllowInput(bool allow)
	{
		allowInput = allow;
	}

	public virtual void ShowHelpInformationScreen()
	{
		playerImageEffects.EnableBlurEffects();
	}

	private void HideHelpInformationScreen()
	{
		playerImageEffects.DisableBlurEffects();
	}

	/// <summary>
	/// Removes the blur and turns off the help panel, if it is active.
	/// </summary>
	public virtual void HideHelpControls()
	{
		HideHelpInformationScreen();
		if (helpInformationPanel.gameObject.activeInHierarchy)
		{
			helpInformationPanel.gameObject.SetActive(false);
		}
	}
}
