/*
 * Sets up the player object when Unity wakes it. Awake walks fixed child paths under the player
 * transform, mostly below Neck/PlayerCamera, and caches many component references. It also puts
 * the HUD into its hidden starting state, fills the health-bar color table and subscribes to scene
 * loads. A set of required components is checked after lookup, and Awake throws a UnityException
 * naming each missing one before the later steps that use them. The Get methods return those
 * cached fields, so they give default values until Awake has run. OnDestroy removes the scene-load
 * subscription, and the small methods at the end derive camera values and report gravity and zone
 * flags.
 */
using Boo.Lang.Runtime;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityScript.Lang;

public partial class PlayerManager : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Unity calls Awake once, when the object is created. Every reference cached here is read by
	/// the getters and by other partial parts of PlayerManager. If the required-component check
	/// throws, the steps after it are skipped, including collider collection, tool-collider
	/// disabling, playerUI.Initialize and the sceneLoaded subscription.
	/// </summary>
	public virtual new void Awake()
	{
		// These channels are 0–255 byte values. They are built into a Color32 and converted to a
		// float Color below.
		float red = (float)255;
		float green = (float)165;
		int blue = 0;
		float alpha = 1f;
		// The local alias is used only for the ResetPlayerItemToolsPosition call further down.
		PlayerManager self = this;
		// Every later lookup starts from this cached transform, so it must be assigned first.
		_transform = ((UnityEngine.Component)this).transform;
		_rigidbody = (UnityEngine.Rigidbody)((UnityEngine.Component)_transform).GetComponent(typeof(UnityEngine.Rigidbody));
		_collider = (UnityEngine.CapsuleCollider)((UnityEngine.Component)_transform).GetComponent(typeof(UnityEngine.CapsuleCollider));
		// The working value starts from the PickObjRotationModifier setting.
		pickObjRotationModifier = PickObjRotationModifier;
		// This local is used only to reach the help panel. Transform.Find takes a slash-separated
		// path relative to this transform and returns null if any segment is missing.
		UnityEngine.Transform escapeMenuPanel = _transform.Find("Neck/PlayerCamera/MenuUICamera/Canvas/EscapeMenuUI/Panel");
		// The HUD lookups chain Find and GetComponent with no null check. A renamed child gives a
		// null reference on which GetComponent fails, before the missing-component report further
		// down.
		favThrowIcon = (TMPro.TextMeshProUGUI)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas/FavThrowButton")).GetComponent(typeof(TMPro.TextMeshProUGUI));
		favThrowText = (TMPro.TextMeshProUGUI)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas/FavThrowText")).GetComponent(typeof(TMPro.TextMeshProUGUI));
		favThrowLabelText = (TMPro.TextMeshProUGUI)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas/FavThrowLabelText")).GetComponent(typeof(TMPro.TextMeshProUGUI));
		scanlinesHUD = (UnityEngine.UI.Image)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas/ScanlinesHUD")).GetComponent(typeof(UnityEngine.UI.Image));
		scanlinesInvestigateHUD = (UnityEngine.UI.Image)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas/ScanlinesInvestigateHUD")).GetComponent(typeof(UnityEngine.UI.Image));
		helpInformationPanel = escapeMenuPanel.Find("HelpInformationPanel");
		helpLeftHandInformation = (TMPro.TextMeshProUGUI)((UnityEngine.Component)((UnityEngine.Component)helpInformationPanel).transform.Find("LeftHandInformation")).GetComponent(typeof(TMPro.TextMeshProUGUI));
		helpRightHandInformation = (TMPro.TextMeshProUGUI)((UnityEngine.Component)((UnityEngine.Component)helpInformationPanel).transform.Find("RightHandInformation")).GetComponent(typeof(TMPro.TextMeshProUGUI));
		// GetComponentInChildren searches the panel and its descendants and returns the first
		// PowerMeter found.
		helpInformationProgressBar = (PowerMeter)((UnityEngine.Component)((UnityEngine.Component)helpInformationPanel).transform).GetComponentInChildren(typeof(PowerMeter));
		combatStatus = (UnityEngine.UI.Image)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas/CombatStatus")).GetComponent(typeof(UnityEngine.UI.Image));
		((UnityEngine.Behaviour)combatStatus).enabled = false;
		// Color32 (255,165,0,1) becomes Color (1, about 0.647, 0, about 0.004) on assignment,
		// since each byte is divided by 255. The next line then forces alpha to 0, so the status
		// color starts fully transparent.
		targetCombatStatusColor = new UnityEngine.Color32((byte)red, (byte)green, (byte)blue, (byte)alpha);
		targetCombatStatusColor.a = (float)0;
		investigateText = (TMPro.TextMeshProUGUI)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas/InvestigateHUDPanel/InvestigateText")).GetComponent(typeof(TMPro.TextMeshProUGUI));
		investigateBackground = (UnityEngine.UI.Image)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas/InvestigateHUDPanel")).GetComponent(typeof(UnityEngine.UI.Image));
		// GetComponent(typeof(Transform)) on a Transform returns that same Transform.
		softLockPanel = (UnityEngine.Transform)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas/SoftLockPanel")).GetComponent(typeof(UnityEngine.Transform));
		quickInventoryMenu = (QuickInventoryMenu)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas/QuickInventoryMenu")).GetComponent(typeof(QuickInventoryMenu));
		// The panel's RectTransform is the same object as softLockPanel, typed so UI anchoring can
		// be used.
		softLockPanelRectTransform = (UnityEngine.RectTransform)((UnityEngine.Component)softLockPanel).GetComponent(typeof(UnityEngine.RectTransform));
		topSoftLock = (UnityEngine.UI.Image)((UnityEngine.Component)softLockPanel.Find("TopSoftLock")).GetComponent(typeof(UnityEngine.UI.Image));
		bottomSoftLock = (UnityEngine.UI.Image)((UnityEngine.Component)softLockPanel.Find("BottomSoftLock")).GetComponent(typeof(UnityEngine.UI.Image));
		leftSoftLock = (UnityEngine.UI.Image)((UnityEngine.Component)softLockPanel.Find("LeftSoftLock")).GetComponent(typeof(UnityEngine.UI.Image));
		rightSoftLock = (UnityEngine.UI.Image)((UnityEngine.Component)softLockPanel.Find("RightSoftLock")).GetComponent(typeof(UnityEngine.UI.Image));
		((UnityEngine.Behaviour)topSoftLock).enabled = false;
		((UnityEngine.Behaviour)bottomSoftLock).enabled = false;
		((UnityEngine.Behaviour)leftSoftLock).enabled = false;
		((UnityEngine.Behaviour)rightSoftLock).enabled = false;
		((UnityEngine.UI.Graphic)topSoftLock).color = ReticuleSoftLockColor;
		((UnityEngine.UI.Graphic)bottomSoftLock).color = ReticuleSoftLockColor;
		((UnityEngine.UI.Graphic)leftSoftLock).color = ReticuleSoftLockColor;
		((UnityEngine.UI.Graphic)rightSoftLock).color = ReticuleSoftLockColor;
		// The default colors are read from the scene objects before those objects are disabled, so
		// the stored values are their starting colors.
		investigateTextDefaultColor = ((TMPro.TMP_Text)investigateText).color;
		investigateBackgroundDefaultColor = ((UnityEngine.UI.Graphic)investigateBackground).color;
		((UnityEngine.Behaviour)investigateText).enabled = false;
		((UnityEngine.Behaviour)investigateBackground).enabled = false;
		((TMPro.TMP_Text)helpLeftHandInformation).text = string.Empty;
		((TMPro.TMP_Text)helpRightHandInformation).text = string.Empty;
		((UnityEngine.Behaviour)favThrowIcon).enabled = false;
		((UnityEngine.Behaviour)favThrowText).enabled = false;
		((UnityEngine.Behaviour)favThrowLabelText).enabled = false;
		((TMPro.TMP_Text)favThrowLabelText).text = string.Empty;
		((UnityEngine.Component)helpInformationPanel).gameObject.SetActive(false);
		((UnityEngine.Behaviour)scanlinesHUD).enabled = false;
		((UnityEngine.Behaviour)scanlinesInvestigateHUD).enabled = false;
		// The auto-assist and soft-lock canvases each have a child named Target. Its RectTransform
		// and its TextMeshPro component are fetched by two separate lookups.
		autoAssistCanvas = (UnityEngine.RectTransform)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/AutoAssistCanvas")).GetComponent(typeof(UnityEngine.RectTransform));
		autoAssistText = (UnityEngine.RectTransform)((UnityEngine.Component)((UnityEngine.Transform)autoAssistCanvas).Find("Target")).GetComponent(typeof(UnityEngine.RectTransform));
		autoAssistTextMesh = (TMPro.TextMeshProUGUI)((UnityEngine.Component)((UnityEngine.Transform)autoAssistCanvas).Find("Target")).GetComponent(typeof(TMPro.TextMeshProUGUI));
		((UnityEngine.Component)autoAssistText).gameObject.SetActive(false);
		softLockCanvas = (UnityEngine.RectTransform)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/SoftLockCanvas")).GetComponent(typeof(UnityEngine.RectTransform));
		softLockText = (UnityEngine.RectTransform)((UnityEngine.Component)((UnityEngine.Transform)softLockCanvas).Find("Target")).GetComponent(typeof(UnityEngine.RectTransform));
		softLockTextMesh = (TMPro.TextMeshProUGUI)((UnityEngine.Component)((UnityEngine.Transform)softLockCanvas).Find("Target")).GetComponent(typeof(TMPro.TextMeshProUGUI));
		// anchoredPosition is a Vector2, so the cast gives a Vector3 with z = 0.
		defaultSoftLockAnchoredPosition = (UnityEngine.Vector3)softLockText.anchoredPosition;
		((UnityEngine.Component)softLockText).gameObject.SetActive(false);
		if (((UnityEngine.Component)softLockText).gameObject.activeInHierarchy)
		{
			((UnityEngine.Component)softLockText).gameObject.SetActive(false);
		}
		// The table maps keys 0 through 10 to color strings. Key 0 gives "red", and several
		// adjacent keys share a value, for example 2 and 3, or 8 through 10. Add throws on a
		// duplicate key, so a second Awake on the same dictionary instance would fail here.
		healthBarColorMap.Add(0, "red");
		healthBarColorMap.Add(1, "#FECB0B");
		healthBarColorMap.Add(2, "#F6AE1A");
		healthBarColorMap.Add(3, "#F6AE1A");
		healthBarColorMap.Add(4, "#F09121");
		healthBarColorMap.Add(5, "#F09121");
		healthBarColorMap.Add(6, "#EB7625");
		healthBarColorMap.Add(7, "#EB7625");
		healthBarColorMap.Add(8, "#044F94");
		healthBarColorMap.Add(9, "#044F94");
		healthBarColorMap.Add(10, "#044F94");
		// Both loaders run after the color table is filled.
		LoadHealthMeters();
		LoadObjectIcons();
		// This is the Rewired input player with id 0.
		replayer = Rewired.ReInput.players.GetPlayer(0);
		((UnityEngine.Behaviour)ExamineLight).enabled = false;
		// The light's inspector intensity is recorded before any later change.
		defaultExamineLightIntensity = ExamineLight.intensity;
		// NameToLayer returns -1 when no layer has that name.
		equippedLayer = UnityEngine.LayerMask.NameToLayer("EquippedLayer");
		examineLayer = UnityEngine.LayerMask.NameToLayer("ExamineLayer");
		invisibleLayer = UnityEngine.LayerMask.NameToLayer("Invisible");
		uiLayer = UnityEngine.LayerMask.NameToLayer("UI");
		// _cameraTransform, playerCamera and playerGameCamera all come from the same
		// Neck/PlayerCamera object.
		_cameraTransform = ((UnityEngine.Component)_transform.Find("Neck/PlayerCamera")).transform;
		examineCameraTransform = (UnityEngine.Transform)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/ExamineCamera")).GetComponent(typeof(UnityEngine.Transform));
		examineCamera = (ExamineCamera)((UnityEngine.Component)examineCameraTransform).GetComponent(typeof(ExamineCamera));
		playerCamera = (UnityEngine.Transform)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera")).GetComponent(typeof(UnityEngine.Transform));
		healthMenu = (HealthMenu)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/MenuUICamera")).GetComponent(typeof(HealthMenu));
		playerGameCamera = (UnityEngine.Camera)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera")).GetComponent(typeof(UnityEngine.Camera));
		cameraMouseController = (global::MouseController)((UnityEngine.Component)playerGameCamera).GetComponent(typeof(global::MouseController));
		physicsFPSWalker = (PhysicsFPSWalker)((UnityEngine.Component)_transform).GetComponent(typeof(PhysicsFPSWalker));
		playerInventory = (global::PlayerInventory)((UnityEngine.Component)_transform.Find("PlayerInventory")).GetComponent(typeof(global::PlayerInventory));
		playerHelmet = (PlayerHelmet)((UnityEngine.Component)((UnityEngine.Component)playerGameCamera).transform.Find("PlayerHelmet")).GetComponent(typeof(PlayerHelmet));
		projectionMap = (global::ProjectionMap)((UnityEngine.Component)((UnityEngine.Component)playerGameCamera).transform.Find("PlayerHelmet")).GetComponent(typeof(global::ProjectionMap));
		sceneManagerHelper = (global::SceneManagerHelper)((UnityEngine.Component)_transform).GetComponent(typeof(global::SceneManagerHelper));
		headbobber = (global::Headbob)((UnityEngine.Component)_transform.Find("Neck")).GetComponent(typeof(global::Headbob));
		inGamePlayerCamera = (global::PlayerCamera)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/HelmetPhotographGallery")).GetComponent(typeof(global::PlayerCamera));
		playerAttributes = (global::PlayerAttributes)((UnityEngine.Component)_transform).GetComponent(typeof(global::PlayerAttributes));
		playerAttributesFeedback = (global::PlayerAttributesFeedback)((UnityEngine.Component)_transform.Find("PlayerAttributesFeedback")).GetComponent(typeof(global::PlayerAttributesFeedback));
		playerImageEffects = (global::PlayerImageEffects)((UnityEngine.Component)_transform.Find("PlayerAttributesFeedback")).GetComponent(typeof(global::PlayerImageEffects));
		playerVocalAudio = (PlayerVocalAudio)((UnityEngine.Component)_transform.Find("PlayerVocals")).GetComponent(typeof(PlayerVocalAudio));
		playerAudio = (global::PlayerAudio)((UnityEngine.Component)_transform).GetComponent(typeof(global::PlayerAudio));
		playerUI = (global::PlayerUI)((UnityEngine.Component)_transform).GetComponent(typeof(global::PlayerUI));
		conversations = (global::Conversations)((UnityEngine.Component)_transform).GetComponent(typeof(global::Conversations));
		person = (global::Person)((UnityEngine.Component)_transform).GetComponent(typeof(global::Person));
		playerRigidbody = (UnityEngine.Rigidbody)((UnityEngine.Component)_transform).GetComponent(typeof(UnityEngine.Rigidbody));
		playerHistory = (global::PlayerHistory)((UnityEngine.Component)_transform.Find("PlayerHistory")).GetComponent(typeof(global::PlayerHistory));
		// FindWithTag throws if the tag is not defined in the project and returns null if no
		// object carries it. In the null case GetComponent fails before the missing-component
		// check.
		roboticVoice = (global::RoboticVoice)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(global::RoboticVoice));
		playerProfile = (global::PlayerProfile)((UnityEngine.Component)_transform).GetComponent(typeof(global::PlayerProfile));
		audioFilterManager = (global::AudioFilterManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(global::AudioFilterManager));
		gameMusicManager = (global::GameMusicManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(global::GameMusicManager));
		playerDatagraph = (global::PlayerDatagraph)((UnityEngine.Component)_transform).GetComponent(typeof(global::PlayerDatagraph));
		playerTalk = (global::PlayerTalk)((UnityEngine.Component)_transform).GetComponent(typeof(global::PlayerTalk));
		playerInteractiveRobot = (global::PlayerInteractiveRobot)((UnityEngine.Component)_transform).GetComponent(typeof(global::PlayerInteractiveRobot));
		menuUIHandler = (global::MenuUIHandler)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/MenuUICamera")).GetComponent(typeof(global::MenuUIHandler));
		escapeMenu = (global::EscapeMenu)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/MenuUICamera")).GetComponent(typeof(global::EscapeMenu));
		playerCollider = (UnityEngine.Collider)((UnityEngine.Component)_transform).GetComponent(typeof(UnityEngine.Collider));
		playerEventManager = (global::PlayerEventManager)((UnityEngine.Component)_transform).GetComponent(typeof(global::PlayerEventManager));
		// This path ends in PlayerCamera/PlayerHelmet. playerHelmet above reaches that same child
		// through playerGameCamera.
		visualTransition = (VisualTransition)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera/PlayerHelmet")).GetComponent(typeof(VisualTransition));
		dynamicFogPresets = (DynamicFogPresets)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera")).GetComponent(typeof(DynamicFogPresets));
		flashlight = (global::Flashlight)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera").Find("Flashlight")).GetComponent(typeof(global::Flashlight));
		playerCameraCollider = (UnityEngine.Collider)((UnityEngine.Component)_transform.Find("Neck/PlayerCamera")).GetComponent(typeof(UnityEngine.Collider));
		// Each failed lookup adds its field name with a trailing space. For example, a missing
		// headbobber and flashlight give the exception message "Unable to find headbobber
		// flashlight ".
		System.Collections.Generic.List<string> missingComponents = new System.Collections.Generic.List<string>();
		// The bool conversion of a UnityEngine.Object is false both for null and for a destroyed
		// object.
		if (!(bool)playerCamera)
		{
			missingComponents.Add("playerCamera ");
		}
		if (!(bool)healthMenu)
		{
			missingComponents.Add("healthMenu ");
		}
		if (!(bool)playerGameCamera)
		{
			missingComponents.Add("playerGameCamera ");
		}
		if (!(bool)cameraMouseController)
		{
			missingComponents.Add("cameraMouseController ");
		}
		if (!(bool)physicsFPSWalker)
		{
			missingComponents.Add("physicsFPSWalker ");
		}
		if (!(bool)playerInventory)
		{
			missingComponents.Add("playerInventory ");
		}
		if (!(bool)playerHelmet)
		{
			missingComponents.Add("playerHelmet ");
		}
		if (!(bool)sceneManagerHelper)
		{
			missingComponents.Add("sceneManagerHelper ");
		}
		if (!(bool)headbobber)
		{
			missingComponents.Add("headbobber ");
		}
		if (!(bool)inGamePlayerCamera)
		{
			missingComponents.Add("inGamePlayerCamera ");
		}
		if (!(bool)playerAttributes)
		{
			missingComponents.Add("playerAttributes ");
		}
		if (!(bool)playerAttributesFeedback)
		{
			missingComponents.Add("playerAttributesFeedback ");
		}
		if (!(bool)playerImageEffects)
		{
			missingComponents.Add("playerImageEffects ");
		}
		if (!(bool)playerVocalAudio)
		{
			missingComponents.Add("playerVocalAudio ");
		}
		if (!(bool)playerAudio)
		{
			missingComponents.Add("playerAudio ");
		}
		if (!(bool)playerUI)
		{
			missingComponents.Add("playerUI ");
		}
		if (!(bool)conversations)
		{
			missingComponents.Add("conversations ");
		}
		if (!(bool)person)
		{
			missingComponents.Add("person ");
		}
		if (!(bool)playerRigidbody)
		{
			missingComponents.Add("playerRigidbody ");
		}
		if (!(bool)playerHistory)
		{
			missingComponents.Add("playerHistory ");
		}
		if (!(bool)roboticVoice)
		{
			missingComponents.Add("roboticVoice ");
		}
		if (!(bool)playerProfile)
		{
			missingComponents.Add("playerProfile ");
		}
		if (!(bool)audioFilterManager)
		{
			missingComponents.Add("audioFilterManager ");
		}
		if (!(bool)gameMusicManager)
		{
			missingComponents.Add("gameMusicManager ");
		}
		if (!(bool)playerDatagraph)
		{
			missingComponents.Add("playerDatagraph ");
		}
		if (!(bool)playerTalk)
		{
			missingComponents.Add("playerTalk ");
		}
		if (!(bool)playerInteractiveRobot)
		{
			missingComponents.Add("playerInteractiveRobot ");
		}
		if (!(bool)menuUIHandler)
		{
			missingComponents.Add("menuUIHandler ");
		}
		if (!(bool)escapeMenu)
		{
			missingComponents.Add("escapeMenu ");
		}
		if (!(bool)playerCollider)
		{
			missingComponents.Add("playerCollider ");
		}
		if (!(bool)playerEventManager)
		{
			missingComponents.Add("playerEventManager ");
		}
		if (!(bool)visualTransition)
		{
			missingComponents.Add("visualTransition ");
		}
		if (!(bool)dynamicFogPresets)
		{
			missingComponents.Add("dynamicFogPresets ");
		}
		if (!(bool)flashlight)
		{
			missingComponents.Add("flashlight ");
		}
		// Throwing here means every line below may rely on the checked references, such as
		// playerCamera.Find and playerUI.Initialize.
		if (missingComponents.Count > 0)
		{
			System.Text.StringBuilder missingBuilder = new System.Text.StringBuilder();
			// The loop joins the names in list order. Each element is coerced to string before it
			// is appended.
			System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(missingComponents);
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				if (!(current is string))
				{
					current = Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(string));
				}
				string missingName = (string)current;
				missingBuilder.Append(missingName);
				UnityScript.Lang.UnityRuntimeServices.Update(enumerator, missingName);
			}
			throw new UnityEngine.UnityException(Boo.Lang.Runtime.RuntimeServices.op_Addition("Unable to find ", missingBuilder.ToString()));
		}
		// Each of the four examine anchors is a direct child of PlayerCamera/PlayerHelmet.
		examineFocus = playerCamera.Find("PlayerHelmet").Find("ExamineFocus");
		examineMoveRight = playerCamera.Find("PlayerHelmet").Find("ExamineMoveRight");
		examineMoveLeft = playerCamera.Find("PlayerHelmet").Find("ExamineMoveLeft");
		examineThrow = playerCamera.Find("PlayerHelmet").Find("ExamineThrow");
		// Reticule and InnerReticule are not assigned in this method, so they must already refer
		// to UI objects when Awake reaches this step.
		reticuleRectTransform = (UnityEngine.RectTransform)((UnityEngine.Component)((UnityEngine.Component)Reticule).transform).GetComponent(typeof(UnityEngine.RectTransform));
		innerReticuleRectTransform = (UnityEngine.RectTransform)((UnityEngine.Component)((UnityEngine.Component)InnerReticule).transform).GetComponent(typeof(UnityEngine.RectTransform));
		reticuleInnerTargetColor = UnityEngine.Color.white;
		// The starting scale and anchored position of both reticules are stored as defaults.
		defaultReticuleLocalScale = ((UnityEngine.Transform)reticuleRectTransform).localScale;
		defaultReticuleAnchorPosition = (UnityEngine.Vector3)reticuleRectTransform.anchoredPosition;
		defaultInnerReticuleLocalScale = ((UnityEngine.Transform)innerReticuleRectTransform).localScale;
		defaultInnerReticuleAnchoredPosition = innerReticuleRectTransform.anchoredPosition;
		itemTools = _cameraTransform.Find("ItemTools");
		// The start position is captured before ResetPlayerItemToolsPosition runs, so the reset
		// cannot change the value that is stored.
		itemToolsStartPosition = itemTools.localPosition;
		worldCollider = itemTools.Find("WorldCollider");
		self.ResetPlayerItemToolsPosition();
		gameDataManager = global::GameDataManager.GetInstance();
		// GameTime and GameTask are both fetched from the GameDataManager object, first through
		// its transform property and then through its GetTransform method.
		gameTime = (global::GameTime)((UnityEngine.Component)((UnityEngine.Component)gameDataManager).transform).GetComponent(typeof(global::GameTime));
		gameTask = (global::GameTask)((UnityEngine.Component)gameDataManager.GetTransform()).GetComponent(typeof(global::GameTask));
		// GameObject.Find searches by object name among active objects. A missing CullingManager
		// gives a null on which GetComponent fails.
		cullingManager = (global::CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(global::CullingManager));
		audioManager = global::AudioManager.GetInstance();
		System.Collections.Generic.List<UnityEngine.Collider> colliders = new System.Collections.Generic.List<UnityEngine.Collider>();
		int i = 0;
		// The first pass adds the colliders on the player object itself.
		UnityEngine.Component[] ownColliders = ((UnityEngine.Component)_transform).GetComponents(typeof(UnityEngine.Collider));
		for (int ownCount = ((System.Array)ownColliders).Length; i < ownCount; i++)
		{
			colliders.Add((UnityEngine.Collider)ownColliders[i]);
		}
		// Unity's GetComponentsInChildren also returns this object's own components and skips
		// inactive children by default. The root colliders are therefore listed in both passes.
		UnityEngine.Collider[] childColliders = ((UnityEngine.Component)_transform).GetComponentsInChildren<UnityEngine.Collider>();
		if (childColliders != null && ((System.Array)childColliders).Length > 0)
		{
			int j = 0;
			UnityEngine.Collider[] childArray = childColliders;
			for (int childCount = ((System.Array)childArray).Length; j < childCount; j++)
			{
				colliders.Add(childArray[j]);
			}
		}
		// The combined list is copied into a fixed array, which GetPlayerColliders returns.
		playerColliders = colliders.ToArray();
		// Each tool collider starts disabled. These fields are not assigned in this method, so
		// they must already refer to colliders when Awake runs.
		miningDeviceCollider.enabled = false;
		fireExtinguisherCollider.enabled = false;
		defibrillatorCollider.enabled = false;
		hammerCollider.enabled = false;
		hacksawCollider.enabled = false;
		ionEmulsifierCollider.enabled = false;
		monkeyWrenchCollider.enabled = false;
		handFlareCollider.enabled = false;
		hackingDeviceCollider.enabled = false;
		centerTargetingCollider.enabled = false;
		electricSpannerCollider.enabled = false;
		powerSledgeCollider.enabled = false;
		scrapShieldCollider.enabled = false;
		// UI initialization comes after all references and collider lists are in place.
		playerUI.Initialize();
		// The touch-control canvas is optional. When no object of that name is found,
		// easyTouchControls keeps its previous value.
		UnityEngine.GameObject easyTouchObject = UnityEngine.GameObject.Find("EasyTouchControlsCanvas");
		if ((bool)easyTouchObject)
		{
			easyTouchControls = (UnityEngine.Canvas)easyTouchObject.GetComponent(typeof(UnityEngine.Canvas));
		}
		// This gives the detection listener a reference back to this manager.
		playerManagerDetectionListener.playerManager = this;
		// The scene-load handler is added on every Awake and removed in OnDestroy, so each
		// instance holds its own subscription.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode>(((PlayerManager)this).OnSceneLoaded);
	}

	/// <summary>
	/// The getters below return the fields cached in Awake without any lookup or check. Some of
	/// them, such as projectionMap, examineCamera, gameTime and gameTask, are not part of the
	/// required-component check.
	/// </summary>
	public virtual new QuickInventoryMenu GetQuickInventoryMenu()
	{
		return quickInventoryMenu;
	}

	public virtual new RoboticVoice GetRoboticVoice()
	{
		return roboticVoice;
	}

	public virtual new DynamicFogPresets GetDynamicFogPresets()
	{
		return dynamicFogPresets;
	}

	public virtual new MouseController GetMouseController()
	{
		return cameraMouseController;
	}

	public virtual new UnityEngine.Transform GetPlayerCameraTransform()
	{
		return playerCamera;
	}

	public virtual new Headbob GetHeadbob()
	{
		return headbobber;
	}

	public virtual new HealthMenu GetHealthMenu()
	{
		return healthMenu;
	}

	public virtual new ProjectionMap GetProjectionMap()
	{
		return projectionMap;
	}

	public virtual new Flashlight GetFlashlight()
	{
		return flashlight;
	}

	public virtual new PhysicsFPSWalker GetPhysicsFPSWalker()
	{
		return physicsFPSWalker;
	}

	public virtual new PlayerInventory GetPlayerInventory()
	{
		return playerInventory;
	}

	public virtual new SceneManagerHelper GetSceneManagerHelper()
	{
		return sceneManagerHelper;
	}

	public virtual new PlayerAttributes GetPlayerAttributes()
	{
		return playerAttributes;
	}

	public virtual new PlayerEventManager GetPlayerEventManager()
	{
		return playerEventManager;
	}

	public virtual new PlayerHelmet GetPlayerHelmet()
	{
		return playerHelmet;
	}

	public virtual new VisualTransition GetVisualTransition()
	{
		return visualTransition;
	}

	public virtual new PlayerCamera GetPlayerCamera()
	{
		return inGamePlayerCamera;
	}

	public virtual new PlayerAttributesFeedback GetPlayerAttributesFeedback()
	{
		return playerAttributesFeedback;
	}

	public virtual new PlayerInteractiveRobot GetPlayerInteractiveRobot()
	{
		return playerInteractiveRobot;
	}

	public virtual new PlayerVocalAudio GetPlayerVocalAudio()
	{
		return playerVocalAudio;
	}

	public virtual new PlayerAudio GetPlayerAudio()
	{
		return playerAudio;
	}

	public virtual new MenuUIHandler GetMenuUIHandler()
	{
		return menuUIHandler;
	}

	public virtual new EscapeMenu GetEscapeMenu()
	{
		return escapeMenu;
	}

	public virtual new PlayerUI GetPlayerUI()
	{
		return playerUI;
	}

	public virtual new Conversations GetConversations()
	{
		return conversations;
	}

	public virtual new Person GetPerson()
	{
		return person;
	}

	public virtual new UnityEngine.Rigidbody GetPlayerRigidbody()
	{
		return playerRigidbody;
	}

	public virtual new PlayerHistory GetPlayerHistory()
	{
		return playerHistory;
	}

	public virtual new GameTime GetGameTime()
	{
		return gameTime;
	}

	public virtual new PlayerProfile GetPlayerProfile()
	{
		return playerProfile;
	}

	public virtual new PlayerImageEffects GetPlayerImageEffects()
	{
		return playerImageEffects;
	}

	public virtual new UnityEngine.Collider GetPlayerCollider()
	{
		return playerCollider;
	}

	public virtual new AudioFilterManager GetAudioFilterManager()
	{
		return audioFilterManager;
	}

	public virtual new GameMusicManager GetGameMusicManager()
	{
		return gameMusicManager;
	}

	public virtual new ExamineCamera GetExamineCamera()
	{
		return examineCamera;
	}

	public virtual new PlayerDatagraph GetPlayerDatagraph()
	{
		return playerDatagraph;
	}

	public virtual new PlayerTalk GetPlayerTalk()
	{
		return playerTalk;
	}

	public virtual new GameTask GetGameTask()
	{
		return gameTask;
	}

	/// <summary>
	/// OnDestroy clears both culling-area references and then removes the scene-load handler.
	/// </summary>
	public virtual new void OnDestroy()
	{
		PreviousCullingArea = null;
		NextCullingArea = null;
		// Delegate removal matches on target and method, so this new delegate removes the one that
		// Awake added for this instance.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode>(((PlayerManager)this).OnSceneLoaded);
	}

	/// <summary>
	/// The value passed in becomes the default field of view, and the run field of view is 2%
	/// wider. For example, 75 gives 76.5.
	/// </summary>
	public virtual new void SetDefaultFieldOfView(float fov)
	{
		defaultFieldOfView = fov;
		runFieldOfView = defaultFieldOfView * 1.02f;
		// Only the rounded value picks the modifier. For example, 85.4 rounds to 85 and gives
		// 0.58.
		int roundedFieldOfView = UnityEngine.Mathf.RoundToInt(defaultFieldOfView);
		int fieldOfViewCase = roundedFieldOfView;
		if (fieldOfViewCase == 75)
		{
			pointDistanceFieldOfViewMod = 1f;
		}
		else if (fieldOfViewCase == 85)
		{
			pointDistanceFieldOfViewMod = 0.58f;
		}
		else if (fieldOfViewCase == 95)
		{
			pointDistanceFieldOfViewMod = 0.2f;
		}
		else if (fieldOfViewCase == 105)
		{
			pointDistanceFieldOfViewMod = -0.14f;
		}
		else
		{
			pointDistanceFieldOfViewMod = 1f;
		}
	}

	/// <summary>
	/// The result is false only when the aspect ratio lies strictly between 1.3 and 1.34. Example:
	/// 4:3 is about 1.333 and gives false. 16:9 is about 1.778 and gives true, and 5:4 is 1.25 and
	/// also gives true.
	/// </summary>
	public virtual new bool IsCameraWideScreen()
	{
		float aspectRatio = GetAspectRatio();
		int wideScreen;
		if (!(aspectRatio <= 1.3f) && !(aspectRatio >= 1.34f))
		{
			wideScreen = 0;
		}
		else
		{
			wideScreen = 1;
		}
		return wideScreen != 0;
	}

	public virtual new UnityEngine.Camera GetPlayerGameCamera()
	{
		return playerGameCamera;
	}

	/// <summary>
	/// Camera.aspect is the camera's width divided by its height.
	/// </summary>
	public virtual new float GetAspectRatio()
	{
		return playerGameCamera.aspect;
	}

	/// <summary>
	/// This returns the array built in Awake, not a copy.
	/// </summary>
	public virtual new Collider[] GetPlayerColliders()
	{
		return playerColliders;
	}

	public virtual new void FadeIn()
	{
		playerAttributesFeedback.InitializeFromBlack();
	}

	/// <summary>
	/// The player has items when the inventory list count is above zero.
	/// </summary>
	public virtual new bool HasItemsInInventory()
	{
		return playerInventory.GetInventoryItems().Count > 0;
	}

	public virtual new void HandleGravity()
	{
		if (!SceneManager.GetActiveScene().name.StartsWith("Cyririx Facility"))
		{
			if (SceneManager.GetActiveScene().name.StartsWith("Dream"))
			{
			}
		}
	}

	/// <summary>
	/// The result is true when the walker reports zero gravity. Otherwise it is true only when the
	/// freeRoam flag is set.
	/// </summary>
	public virtual new bool InZeroG()
	{
		bool zeroG = physicsFPSWalker.GetGravityType() == GravityType.Zero ? true : false;
		if (!zeroG)
		{
			zeroG = freeRoam;
		}
		return zeroG;
	}

	/// <summary>
	/// The flag is only stored here, and InSovitenZone reports it back.
	/// </summary>
	public virtual new void SetInSovitenZone(bool zone)
	{
		inSovitenZone = zone;
	}

	public virtual new bool InSovitenZone()
	{
		return inSovitenZone;
	}
}
