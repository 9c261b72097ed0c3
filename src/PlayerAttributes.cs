/*
 * Tracks the player's six body-part health values plus oxygen, stamina, radiation and resolve,
 * saves each change through the game data manager, and drives the helmet HUD bars and damage
 * flashes from them. Changes arrive as HealthModification records through ApplyHealthModification,
 * which sends each field to an increase or decrease method. Health losses go through
 * DecreaseHealth and HandleHealth: resolve absorbs them first, and a part already at zero passes
 * the loss to another part. Registered listeners hear of health, body-part, oxygen and stamina
 * changes but not radiation changes. UpdateHealthValue rebuilds aggregate health from the parts,
 * and Update derives constitution from it each frame and eases bar sizes and colours toward their
 * targets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Awake must run before any other member is used, because it looks up every HUD element and caches
/// the default bar colours. Later methods dereference these without null checks.
/// </summary>
[Serializable]
public class PlayerAttributes : MonoBehaviour
{
	/// <summary>
	/// Passed to Mathf.SmoothDamp as the smooth time, so a larger value makes the bars take longer
	/// to reach their targets.
	/// </summary>
	[Tooltip("How fast the health, stamina, and sanity bar can move over time")]
	public System.Single BarSpeedModifier = 2f;
	/// <summary>
	/// Recomputed at the start of every Update by CalculateConstitution. Between frames, readers
	/// such as IsDying and IsHurt see the value from the last frame.
	/// </summary>
	private System.Single constitution;
	private System.Boolean showHUDDamage;
	private System.Boolean fadingStaminaStatusBar;
	private System.Boolean fadingConstitutionStatusBar;
	public Color DamageColor = Color.red;
	public Color RadiationColor = Color.yellow;
	public Color PoisonColor = Color.green;
	private Color staminaBarImageTargetColor;
	private Color constitutionBarImageTargetColor;
	private Color resolveBarImageTargetColor;
	private Color staminaBarBackgroundImageTargetColor;
	private Color constitutionBarBackgroundImageTargetColor;
	private System.Single targetHUDHealthDamageAlphaModifierCounter;
	/// <summary>
	/// SmoothDamp velocity state for each bar. Each value is passed by ref and must persist across
	/// frames for the easing to stay smooth.
	/// </summary>
	private System.Single barStaminaModifier;
	private System.Single barConstitutionModifier;
	private System.Single barResolve;
	private System.Single barResolveModifier;
	private Vector2 resolveBarDefaultSizeDelta;
	/// <summary>
	/// Seconds since the warning text was last refreshed. Update resets it once it passes 1, so the
	/// text is rebuilt about once per second.
	/// </summary>
	private System.Single statCounter;
	/// <summary>
	/// The hurt and injured thresholds are compared with constitution. healthInjuredThreshold is
	/// also compared, with a strict less-than, against each body part to set the per-part injured
	/// flags.
	/// </summary>
	private System.Single healthHurtThreshold = 30f;
	private System.Single healthInjuredThreshold = 15f;
	private System.Single oxygenChokeThreshold = 1f;
	private System.Single tiredThreshold = 20f;
	private System.Single exhaustedThreshold = 10f;
	private System.Single constitutionThreshold = 15f;
	/// <summary>
	/// These initial values are used only until Start replaces each one with saved player data.
	/// They are the defaults GetPlayerData receives. Aggregate health is then recomputed from the
	/// parts.
	/// </summary>
	private System.Single health = 77f;
	private System.Single stamina = 80f;
	private System.Single resolve;
	private System.Single oxygen = 88f;
	private System.Single radiation;
	private System.Single headHealth = 80f;
	private System.Single torsoHealth = 80f;
	private System.Single leftArmHealth = 80f;
	private System.Single rightArmHealth = 60f;
	private System.Single leftLegHealth = 80f;
	private System.Single rightLegHealth = 80f;
	/// <summary>
	/// When true, HandleHealth applies only half of every right-arm change, gains and losses alike.
	/// </summary>
	private System.Boolean rightArmRepaired;
	private System.Single bionicRightArmMin = 72f;
	private System.Boolean isHeadInjured;
	private System.Boolean isTorsoInjured;
	private System.Boolean isLeftArmInjured;
	private System.Boolean isRightArmInjured;
	private System.Boolean isLeftLegInjured;
	private System.Boolean isRightLegInjured;
	/// <summary>
	/// Number of the six body parts, head and torso included, whose health is below
	/// healthInjuredThreshold. It is recounted only in HandleHealth.
	/// </summary>
	private System.Int32 injuredLimbCounter;
	/// <summary>
	/// Shown bar lengths. They start at 90 and ease toward the real values over the first frames.
	/// </summary>
	private System.Single barHealth = 90f;
	private System.Single barStamina = 90f;
	private System.Single barConstitution = 90f;
	private System.Single barRadiation = 90f;
	private System.Boolean barPanelActive;
	private Vector2 barDefaultSizeDelta;
	private Vector2 constitutionBarDefaultSizeDelta;
	private Vector2 radiationBarDefaultSizeDelta;
	/// <summary>
	/// Static, so every instance shares it and a change affects them all. Radiation above it turns
	/// on the warning text.
	/// </summary>
	[NonSerialized]
	public static System.Single RAD_THRESHOLD = 30f;
	[NonSerialized]
	public static System.Single O2_THRESHOLD = 60f;
	/// <summary>
	/// Duplicates are allowed. A listener registered twice receives each event twice, and each
	/// Unregister call removes one entry.
	/// </summary>
	private List<PlayerAttributeListener> playerAttributeListeners = new List<PlayerAttributeListener>();
	private Transform healthBarPanel;
	private Image staminaBarImage;
	private Image constitutionBarImage;
	private Image staminaBarBackgroundImage;
	private Image constitutionBarBackgroundImage;
	private Image resolveBarImage;
	private RectTransform meterPanelRectTransform;
	private TextMeshProUGUI playerTimerText;
	private Image screenFlash;
	private System.Boolean initialized;
	private System.Boolean isUnderInfluenceOfSubstance;
	private RectTransform staminaBar;
	private RectTransform constitutionBar;
	private RectTransform resolveBar;
	private TextMeshProUGUI staminaMeterText;
	private TextMeshProUGUI constitutionMeterText;
	private Image hudDamageHealthDirection;
	private Image hudDamageHealth;
	private Image hudDamagePoison;
	private Image hudDamageRadiation;
	private RectTransform hudDamageHealthParent;
	private RectTransform hudDamagePoisonParent;
	private RectTransform hudDamageHealthDirectionParent;
	private Transform _transform;
	/// <summary>
	/// Editor-set colours captured in Awake before any lerping starts. The show and hide routines
	/// copy these and override only the alpha.
	/// </summary>
	private Dictionary<Image, Color> statusBarDefaultColors = new Dictionary<Image, Color>();
	private PlayerManager playerManager;
	private GameDataManager gameDataManager;
	private PlayerHelmet playerHelmet;
	private PlayerHistory playerHistory;
	private MenuUIHandler menuUIHandler;
	private PlayerVocalAudio playerVocalAudio;
	private PlayerInventory playerInventory;
	private GameTask gameTask;
	/// <summary>
	/// Scratch dictionary reused by GetHealthValueDescription. Awake seeds nine keys, and the first
	/// indexer write adds "health".
	/// </summary>
	private Dictionary<string, float> healthValueDescMapping = new Dictionary<string, float>();
	/// <summary>
	/// These flags are set while the matching HUD flash coroutine runs. They keep a new flash from
	/// starting over one that is already playing.
	/// </summary>
	private System.Boolean isHandlingHUDColorDirection;
	private System.Boolean isHandlingHUDColor;
	private System.Boolean isHandlingHUDRadiation;
	private System.Boolean isHandlingHUDPoison;
	private System.Boolean isShowingConstitutionColors;
	private System.Boolean isShowingStaminaColors;
	public void RegisterPlayerAttributeListener(PlayerAttributeListener pal)
	{
		playerAttributeListeners.Add(pal);
	}
	
	public void UnregisterPlayerAttributeListener(PlayerAttributeListener pal)
	{
		playerAttributeListeners.Remove(pal);
	}
	
	/// <summary>
	/// Builds a modification that changes only one body part. Example: (LeftArm, 100) gives
	/// leftArmHealth 100 with every other field left at its default. A value outside the six cases
	/// returns the record untouched.
	/// </summary>
	public HealthModification GetHealthModification(HealthBodyPart hbp, System.Single val)
	{
		HealthModification hm = new HealthModification();
		switch (hbp)
		{
		case HealthBodyPart.Head:
			hm.headHealth = val;
			break;
		case HealthBodyPart.Torso:
			hm.torsoHealth = val;
			break;
		case HealthBodyPart.LeftArm:
			hm.leftArmHealth = val;
			break;
		case HealthBodyPart.RightArm:
			hm.rightArmHealth = val;
			break;
		case HealthBodyPart.LeftLeg:
			hm.leftLegHealth = val;
			break;
		case HealthBodyPart.RightLeg:
			hm.rightLegHealth = val;
			break;
		}
		return hm;
	}
	
	public System.Single GetHealthInjuredThreshold()
	{
		return healthInjuredThreshold;
	}
	
	/// <summary>
	/// Builds a rich-text summary of the non-zero fields of a modification, for example "
	/// &lt;color=blue&gt;+10.00&lt;/color&gt; health". Keys appear in the dictionary's enumeration
	/// order.
	/// </summary>
	public System.String GetHealthValueDescription(HealthModification hv)
	{
		healthValueDescMapping["health"] = hv.health;
		healthValueDescMapping["oxygen"] = hv.oxygen;
		healthValueDescMapping["stamina"] = hv.stamina;
		healthValueDescMapping["radiation"] = hv.radiation;
		healthValueDescMapping["head health"] = hv.headHealth;
		healthValueDescMapping["torso health"] = hv.torsoHealth;
		healthValueDescMapping["left arm health"] = hv.leftArmHealth;
		healthValueDescMapping["right arm health"] = hv.rightArmHealth;
		healthValueDescMapping["left leg health"] = hv.leftLegHealth;
		healthValueDescMapping["right leg health"] = hv.rightLegHealth;
		var sb = new StringBuilder();
		foreach (string key in healthValueDescMapping.Keys)
		{
			var val = healthValueDescMapping[key];
			// Radiation uses red for a gain and blue for a loss, the reverse of the other keys.
			// Either way the magnitude is printed with two decimals.
			if (val > 0)
			{
				if (key == "radiation") sb.Append(" <color=red>+");
				else sb.Append(" <color=blue>+");
				sb.Append(System.Math.Abs(val).ToString("f2"));
				sb.Append("</color> ");
				sb.Append(key);
				continue;
			}
			if (val < 0)
			{
				if (key == "radiation")
				{
					sb.Append(" <color=blue>+");
				}
				else sb.Append(" <color=red>-");
				sb.Append(System.Math.Abs(val).ToString("f2"));
				sb.Append("</color> ");
				sb.Append(key);
			}
		}
		// Zeroing the values afterwards means the shared dictionary carries nothing from one call
		// into the next.
		healthValueDescMapping["health"] = 0;
		healthValueDescMapping["oxygen"] = 0;
		healthValueDescMapping["stamina"] = 0;
		healthValueDescMapping["radiation"] = 0;
		healthValueDescMapping["head health"] = 0;
		healthValueDescMapping["torso health"] = 0;
		healthValueDescMapping["left arm health"] = 0;
		healthValueDescMapping["right arm health"] = 0;
		healthValueDescMapping["left leg health"] = 0;
		healthValueDescMapping["right leg health"] = 0;
		return sb.ToString();
	}
	
	/// <summary>
	/// Same as the two-argument overload with showInConsole set to false.
	/// </summary>
	public void ApplyHealthModification(HealthModification hv)
	{
		var self = this;
		self.ApplyHealthModification(hv, false);
	}
	
	/// <summary>
	/// Order matters. The general health amount is applied to all six parts first, then the
	/// per-part amounts, then oxygen, stamina and radiation. Aggregate health is recomputed only at
	/// the end. Zero fields are skipped.
	/// </summary>
	public void ApplyHealthModification(HealthModification hv, System.Boolean showInConsoleText)
	{
		var self = this;
		hv.showInConsole = showInConsoleText;
		// A general health gain is added to each of the six parts, not split between them. Because
		// the aggregate weights sum to 1, +10 on every unclamped part raises aggregate health by
		// 10.
		if (hv.health > 0)
		{
			IncreaseHealth(HealthBodyPart.Head, hv.health);
			IncreaseHealth(HealthBodyPart.Torso, hv.health);
			IncreaseHealth(HealthBodyPart.LeftArm, hv.health);
			IncreaseHealth(HealthBodyPart.RightArm, hv.health);
			IncreaseHealth(HealthBodyPart.LeftLeg, hv.health);
			IncreaseHealth(HealthBodyPart.RightLeg, hv.health);
		}
		// General damage is also applied to each part separately. Every call can redirect to
		// another part and can spend resolve, so the resolve pool is drawn on up to six times.
		if (hv.health < 0)
		{
			DecreaseHealth(HealthBodyPart.Head, hv.health, hv.sourceDamagePosition);
			DecreaseHealth(HealthBodyPart.Torso, hv.health, hv.sourceDamagePosition);
			DecreaseHealth(HealthBodyPart.LeftArm, hv.health, hv.sourceDamagePosition);
			DecreaseHealth(HealthBodyPart.RightArm, hv.health, hv.sourceDamagePosition);
			DecreaseHealth(HealthBodyPart.LeftLeg, hv.health, hv.sourceDamagePosition);
			DecreaseHealth(HealthBodyPart.RightLeg, hv.health, hv.sourceDamagePosition);
		}
		if (hv.headHealth > 0) IncreaseHealth(HealthBodyPart.Head, hv.headHealth);
		if (hv.headHealth < 0) DecreaseHealth(HealthBodyPart.Head, hv.headHealth, hv.sourceDamagePosition);
		if (hv.torsoHealth > 0) IncreaseHealth(HealthBodyPart.Torso, hv.torsoHealth);
		if (hv.torsoHealth < 0) DecreaseHealth(HealthBodyPart.Torso, hv.torsoHealth, hv.sourceDamagePosition);
		if (hv.leftArmHealth > 0) IncreaseHealth(HealthBodyPart.LeftArm, hv.leftArmHealth);
		if (hv.leftArmHealth < 0) DecreaseHealth(HealthBodyPart.LeftArm, hv.leftArmHealth, hv.sourceDamagePosition);
		if (hv.rightArmHealth > 0) IncreaseHealth(HealthBodyPart.RightArm, hv.rightArmHealth);
		if (hv.rightArmHealth < 0) DecreaseHealth(HealthBodyPart.RightArm, hv.rightArmHealth, hv.sourceDamagePosition);
		if (hv.leftLegHealth > 0) IncreaseHealth(HealthBodyPart.LeftLeg, hv.leftLegHealth);
		if (hv.leftLegHealth < 0) DecreaseHealth(HealthBodyPart.LeftLeg, hv.leftLegHealth, hv.sourceDamagePosition);
		if (hv.rightLegHealth > 0) IncreaseHealth(HealthBodyPart.RightLeg, hv.rightLegHealth);
		if (hv.rightLegHealth < 0) DecreaseHealth(HealthBodyPart.RightLeg, hv.rightLegHealth, hv.sourceDamagePosition);
		// Zero values match neither branch, so nothing is saved or announced for them.
		if (hv.oxygen > 0) self.IncreaseOxygen(hv.oxygen);
		if (hv.oxygen < 0) self.DecreaseOxygen(hv.oxygen);
		if (hv.stamina > 0) self.IncreaseStamina(hv.stamina);
		if (hv.stamina < 0) self.DecreaseStamina(hv.stamina);
		if (hv.radiation > 0) self.IncreaseRadiation(hv.radiation);
		if (hv.radiation < 0) DecreaseRadiation(hv.radiation);
		// Needed here because HandleHealth changes parts but never recomputes the aggregate.
		UpdateHealthValue();
	}
	
	/// <summary>
	/// Also sets showHUDDamage. The fade-colour routines do not read that flag.
	/// </summary>
	public void ShowMeters()
	{
		showHUDDamage = true;
		staminaMeterText.enabled = true;
		constitutionMeterText.enabled = true;
	}
	
	public void HideMeters()
	{
		showHUDDamage = false;
		staminaMeterText.enabled = false;
		constitutionMeterText.enabled = false;
	}
	
	/// <summary>
	/// Runs every frame. It refreshes constitution, eases the three bar widths toward stamina,
	/// constitution and resolve, lerps the bar colours toward their targets, and refreshes the
	/// warning text about once a second.
	/// </summary>
	public void Update()
	{
		PlayerAttributes self = this;
		constitution = self.CalculateConstitution();
		// The value on the 0–100 scale is used directly as the bar width in UI units.
		barStamina = Mathf.SmoothDamp(barStamina, GetStamina(), ref barStaminaModifier, BarSpeedModifier);
		barConstitution = Mathf.SmoothDamp(barConstitution, constitution, ref barConstitutionModifier, BarSpeedModifier);
		barResolve = Mathf.SmoothDamp(barResolve, GetResolve(), ref barResolveModifier, BarSpeedModifier);
		// Width follows the value. Height keeps the size captured in Awake.
		staminaBar.sizeDelta = new Vector2(barStamina, barDefaultSizeDelta.y);
		constitutionBar.sizeDelta = new Vector2(barConstitution, constitutionBarDefaultSizeDelta.y);
		resolveBar.sizeDelta = new Vector2(barResolve, resolveBarDefaultSizeDelta.y);
		// Debug toggle for the bar panel, available only when PlayerManager reports the editor.
		if (PlayerManager.IsEditor)
		{
			if (Input.GetKeyDown(KeyCode.B))
			{
				barPanelActive = !barPanelActive;
				GetHealthBarPanel().gameObject.SetActive(barPanelActive);
			}
		}
		// A frame-rate dependent lerp factor. At 60 fps it is about 0.117, so each frame closes
		// roughly 12% of the remaining colour gap.
		float var = Time.deltaTime * 7;
		staminaBarImage.color = Color.Lerp(staminaBarImage.color, staminaBarImageTargetColor, var);
		staminaBarBackgroundImage.color = Color.Lerp(staminaBarBackgroundImage.color, staminaBarBackgroundImageTargetColor, var);
		constitutionBarImage.color = Color.Lerp(constitutionBarImage.color, constitutionBarImageTargetColor, var);
		constitutionBarBackgroundImage.color = Color.Lerp(constitutionBarBackgroundImage.color, constitutionBarBackgroundImageTargetColor, var);
		resolveBarImage.color = Color.Lerp(resolveBarImage.color, resolveBarImageTargetColor, var);
		// The check comes before the increment, so the first refresh happens on the frame after
		// more than one second has built up.
		if (statCounter > 1)
		{
			statCounter = 0;
			if (DoShowPlayerTimerText())
			{
				playerTimerText.enabled = true;
				playerTimerText.text = GetPlayerStatText();
			}
			else playerTimerText.enabled = false;
		}
		statCounter += Time.deltaTime;
	}
	
	/// <summary>
	/// Formats seconds as hh:mm:ss. Example: 3725 gives "01:02:05". TimeSpan.Hours drops whole
	/// days, so 90000 seconds gives "01:00:00".
	/// </summary>
	public System.String ConvertTimestamp(System.Single dur)
	{
		var t = System.TimeSpan.FromSeconds(dur);
		var out_ = new StringBuilder();
		out_.Append(t.Hours.ToString("00"));
		out_.Append(":");
		out_.Append(t.Minutes.ToString("00"));
		out_.Append(":");
		out_.Append(t.Seconds.ToString("00"));
		return out_.ToString();
	}
	
	/// <summary>
	/// The warning text appears while oxygen is below O2_THRESHOLD or radiation is above
	/// RAD_THRESHOLD.
	/// </summary>
	public System.Boolean DoShowPlayerTimerText()
	{
		return GetOxygen() < O2_THRESHOLD || GetRadiation() > RAD_THRESHOLD;
	}
	
	/// <summary>
	/// Starts with "WARNING: " and adds an O2 part and a RAD part only when each is past its
	/// threshold. Example: oxygen 40 and radiation 10 give "WARNING: O2 40%".
	/// </summary>
	public System.String GetPlayerStatText()
	{
		var sb = new StringBuilder();
		sb.Append("WARNING: ");
		// Oxygen below 0.1 is shown in red. Any other value under the threshold prints plainly,
		// rounded to a whole number.
		if (GetOxygen() >= O2_THRESHOLD)
		{
		}
		else if (0.1f > GetOxygen())
		{
			sb.Append("<color=red>O2 ");
			sb.Append(GetOxygen().ToString("f0"));
			sb.Append("%</color>");
		}
		else if (15 > GetOxygen())
		{
			sb.Append("O2 ");
			sb.Append(GetOxygen().ToString("f0"));
			sb.Append("%");
		}
		else if (O2_THRESHOLD > GetOxygen())
		{
			sb.Append("O2 ");
			sb.Append(GetOxygen().ToString("f0"));
			sb.Append("%");
		}
		// Radiation above 99.9 is shown in red. Values over the threshold print plainly, with no
		// percent sign.
		if (GetRadiation() <= RAD_THRESHOLD)
		{
		}
		else if (99.9f < GetRadiation())
		{
			sb.Append("<color=red>RAD ");
			sb.Append(GetRadiation().ToString("f0"));
			sb.Append("</color>");
		}
		else if (85 < GetRadiation())
		{
			sb.Append("RAD ");
			sb.Append(GetRadiation().ToString("f0"));
		}
		else if (RAD_THRESHOLD < GetRadiation())
		{
			sb.Append("RAD ");
			sb.Append(GetRadiation().ToString("f0"));
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Looks up HUD elements by fixed hierarchy paths under Neck/PlayerCamera/HelmetHUD/HUDCanvas.
	/// A renamed or moved child would make Find return null and throw here. It then caches sibling
	/// components from PlayerManager and subscribes to scene loads.
	/// </summary>
	public void Awake()
	{
		_transform = transform;
		// The result is used at once without a null check, so this path must exist under the
		// player.
		var hudCanvasTransform = _transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas");
		screenFlash = (Image)hudCanvasTransform.Find("ScreenFlash").GetComponent(typeof(Image));
		screenFlash.enabled = false;
		healthBarPanel = hudCanvasTransform.Find("BarPanel/MeterPanel");
		meterPanelRectTransform = (RectTransform)healthBarPanel.GetComponent(typeof(RectTransform));
		staminaBar = (RectTransform)healthBarPanel.Find("StaminaBar").GetComponent(typeof(RectTransform));
		constitutionBar = (RectTransform)healthBarPanel.Find("ConstitutionBar").GetComponent(typeof(RectTransform));
		resolveBar = (RectTransform)constitutionBar.Find("ResolveBar").GetComponent(typeof(RectTransform));
		resolveBarImage = (Image)resolveBar.GetComponent(typeof(Image));
		staminaBarImage = (Image)staminaBar.GetComponent(typeof(Image));
		constitutionBarImage = (Image)constitutionBar.GetComponent(typeof(Image));
		staminaBarBackgroundImage = (Image)healthBarPanel.Find("StaminaBarBackground").GetComponent(typeof(Image));
		constitutionBarBackgroundImage = (Image)healthBarPanel.Find("ConstitutionBarBackground").GetComponent(typeof(Image));
		staminaMeterText = (TextMeshProUGUI)staminaBarBackgroundImage.transform.GetComponentInChildren(typeof(TextMeshProUGUI));
		constitutionMeterText = (TextMeshProUGUI)constitutionBarBackgroundImage.transform.GetComponentInChildren(typeof(TextMeshProUGUI));
		playerTimerText = (TextMeshProUGUI)healthBarPanel.Find("PlayerTimerText").GetComponent(typeof(TextMeshProUGUI));
		playerTimerText.enabled = false;
		HideMeters();
		hudDamageRadiation = (Image)hudCanvasTransform.Find("HUDDamageRadiation").GetComponent(typeof(Image));
		hudDamageHealthParent = (RectTransform)hudCanvasTransform.Find("HUDDamageHealthParent").GetComponent(typeof(RectTransform));
		hudDamagePoisonParent = (RectTransform)hudCanvasTransform.Find("HUDDamagePoisonParent").GetComponent(typeof(RectTransform));
		hudDamageHealthDirectionParent = (RectTransform)hudCanvasTransform.Find("HUDDamageHealthDirectionParent").GetComponent(typeof(RectTransform));
		hudDamageHealth = (Image)hudDamageHealthParent.Find("HUDDamageHealth").GetComponent(typeof(Image));
		hudDamagePoison = (Image)hudDamagePoisonParent.Find("HUDDamagePoison").GetComponent(typeof(Image));
		hudDamageHealthDirection = (Image)hudDamageHealthDirectionParent.Find("HUDDamageHealthDirection").GetComponent(typeof(Image));
		hudDamageHealth.enabled = false;
		hudDamagePoison.enabled = false;
		hudDamageRadiation.enabled = false;
		hudDamageHealthDirection.enabled = false;
		// Dictionary.Add throws on a repeated key, so this block must run only once per instance.
		statusBarDefaultColors.Add(staminaBarImage, staminaBarImage.color);
		statusBarDefaultColors.Add(constitutionBarImage, constitutionBarImage.color);
		statusBarDefaultColors.Add(staminaBarBackgroundImage, staminaBarBackgroundImage.color);
		statusBarDefaultColors.Add(constitutionBarBackgroundImage, constitutionBarBackgroundImage.color);
		statusBarDefaultColors.Add(resolveBarImage, resolveBarImage.color);
		// Width is taken from the constitution bar. Update reads only the y size from these
		// values.
		barDefaultSizeDelta = constitutionBar.sizeDelta;
		constitutionBarDefaultSizeDelta = constitutionBar.sizeDelta;
		resolveBarDefaultSizeDelta = resolveBar.sizeDelta;
		playerManager = (PlayerManager)transform.GetComponent(typeof(PlayerManager));
		playerHistory = playerManager.GetPlayerHistory();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerInventory = playerManager.GetPlayerInventory();
		var cameraTransform = (Transform)transform.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
		playerHelmet = playerManager.GetPlayerHelmet();
		menuUIHandler = playerManager.GetMenuUIHandler();
		gameDataManager = playerManager.GetGameDataManager();
		gameTask = (GameTask)gameDataManager.GetTransform().GetComponent(typeof(GameTask));
		// "health" is not seeded here. GetHealthValueDescription adds it on first use through the
		// indexer.
		healthValueDescMapping.Add("oxygen", 0);
		healthValueDescMapping.Add("stamina", 0);
		healthValueDescMapping.Add("radiation", 0);
		healthValueDescMapping.Add("head health", 0);
		healthValueDescMapping.Add("torso health", 0);
		healthValueDescMapping.Add("left arm health", 0);
		healthValueDescMapping.Add("right arm health", 0);
		healthValueDescMapping.Add("left leg health", 0);
		healthValueDescMapping.Add("right leg health", 0);
		// Removed again in OnSceneLoaded when certain scenes load. Delegates built from the same
		// method and target compare equal, so the removal matches this one.
		SceneManager.sceneLoaded += new UnityEngine.Events.UnityAction<Scene, LoadSceneMode>(OnSceneLoaded);
	}
	
	/// <summary>
	/// Hides the bar images. Only HandleInitialization turns them back on, after a qualifying scene
	/// load.
	/// </summary>
	public void HideHUD()
	{
		showHUDDamage = false;
		staminaBarImage.enabled = false;
		constitutionBarImage.enabled = false;
		resolveBarImage.enabled = false;
		staminaBarBackgroundImage.enabled = false;
		constitutionBarBackgroundImage.enabled = false;
	}
	
	public Image GetScreenFlash()
	{
		return screenFlash;
	}
	
	public void OnDestroy()
	{
	}
	
	public Transform GetHealthBarPanel()
	{
		return healthBarPanel;
	}
	
	/// <summary>
	/// Loads every saved stat, using the current field values as defaults, then recomputes health
	/// and sets both bar groups to their faded look. It waits one frame before LoadWithHealth, so
	/// the low-health top-up happens a frame after loading.
	/// </summary>
	public IEnumerator Start()
	{
		headHealth = gameDataManager.GetPlayerData("head_health", headHealth);
		torsoHealth = gameDataManager.GetPlayerData("torso_health", torsoHealth);
		leftArmHealth = gameDataManager.GetPlayerData("leftarm_health", leftArmHealth);
		rightArmHealth = gameDataManager.GetPlayerData("rightarm_health", rightArmHealth);
		leftLegHealth = gameDataManager.GetPlayerData("leftleg_health", leftLegHealth);
		rightLegHealth = gameDataManager.GetPlayerData("rightleg_health", rightLegHealth);
		oxygen = gameDataManager.GetPlayerData("oxygen", oxygen);
		stamina = gameDataManager.GetPlayerData("stamina", stamina);
		radiation = gameDataManager.GetPlayerData("radiation", radiation);
		resolve = gameDataManager.GetPlayerData("resolve", resolve);
		UpdateHealthValue();
		HideConstitutionColors();
		HideStaminaColors();
		yield return null;
		LoadWithHealth();
	}
	
	/// <summary>
	/// Raises health to at least 20 at spawn by adding the gap to every part. Example: health 12
	/// adds 8 to each of the six parts, and unless a part clamps at 100 the aggregate becomes 20.
	/// </summary>
	public void LoadWithHealth()
	{
		var health = GetHealth();
		if (20 > health)
		{
			var hv = new HealthModification();
			hv.health = 20 - health;
			ApplyHealthModification(hv);
			Debug.Log("<color=red>MainMenu</color>: adding " + hv.health + " health units at spawn");
		}
		else Debug.Log("<color=red>MainMenu</color>: current health is " + health);
	}
	
	/// <summary>
	/// Unsubscribes when the Death, ExitGame or EscapeLoadGame scene loads. Every scene except
	/// those three and Introduction re-fetches the data manager and restarts HUD initialization.
	/// </summary>
	public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame") SceneManager.sceneLoaded -= new UnityEngine.Events.UnityAction<Scene, LoadSceneMode>(OnSceneLoaded);
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame")
		{
			if (!playerManager) playerManager = (PlayerManager)transform.GetComponent(typeof(PlayerManager));
			gameDataManager = playerManager.GetGameDataManager();
			StartCoroutine(HandleInitialization());
		}
		playerTimerText.enabled = false;
	}
	
	/// <summary>
	/// For five seconds after a qualifying scene load, initialized stays false, so every HUD damage
	/// coroutine skips its flash. Awake leaves it false as well, so no flashes show until this has
	/// run once.
	/// </summary>
	public IEnumerator HandleInitialization()
	{
		initialized = false;
		hudDamageHealth.enabled = false;
		hudDamagePoison.enabled = false;
		hudDamageHealthDirection.enabled = false;
		staminaBarImage.enabled = true;
		constitutionBarImage.enabled = true;
		resolveBarImage.enabled = true;
		staminaBarBackgroundImage.enabled = true;
		constitutionBarBackgroundImage.enabled = true;
		yield return new WaitForSeconds(5.0f);
		initialized = true;
	}
	
	/// <summary>
	/// Compact "h:, o:, s:" line using default float formatting.
	/// </summary>
	public System.String GetDescription()
	{
		var sb = new StringBuilder();
		sb.Append("h:");
		sb.Append(health.ToString());
		sb.Append(", o:");
		sb.Append(oxygen.ToString());
		sb.Append(", s:");
		sb.Append(stamina.ToString());
		return sb.ToString();
	}
	
	/// <summary>
	/// Adds 15 to every body part and to stamina, with console text requested.
	/// </summary>
	public void Rest()
	{
		var hv = new HealthModification();
		hv.health = 15;
		hv.stamina = 15;
		ApplyHealthModification(hv, true);
	}
	
	/// <summary>
	/// The chosen part gets +100 and every part, that one included, gets +10, so the chosen part
	/// clamps to 100. Stamina gains 10.
	/// </summary>
	public void UseFirstAid(HealthBodyPart hbp)
	{
		var hv = GetHealthModification(hbp, 100);
		hv.health = 10;
		hv.stamina = 10;
		ApplyHealthModification(hv, true);
	}
	
	/// <summary>
	/// Adds 60 to every body part and 20 to stamina.
	/// </summary>
	public void UseFirstAid()
	{
		var hv = new HealthModification();
		hv.health = 60;
		hv.stamina = 20;
		ApplyHealthModification(hv, true);
	}
	
	/// <summary>
	/// Heals 80 on every part and 80 stamina, then clears radiation. Radiation is reset directly
	/// instead of through DecreaseRadiation, so no radiation flash logic runs.
	/// </summary>
	public void RecoverFromDeath()
	{
		var hv = new HealthModification();
		hv.health = 80;
		hv.stamina = 80;
		ApplyHealthModification(hv, true);
		radiation = 0;
		gameDataManager.SetPlayerData("radiation", radiation);
	}
	
	/// <summary>
	/// Like RecoverFromDeath but with 65 for health and stamina.
	/// </summary>
	public void RecoverFromCollapse()
	{
		var hv = new HealthModification();
		hv.health = 65;
		hv.stamina = 65;
		ApplyHealthModification(hv, true);
		radiation = 0;
		gameDataManager.SetPlayerData("radiation", radiation);
	}
	
	public void SetUnderInfluenceOfSubstance(System.Boolean v)
	{
		isUnderInfluenceOfSubstance = v;
	}
	
	public System.Boolean IsUnderInfluenceOfSubstance()
	{
		return isUnderInfluenceOfSubstance;
	}
	
	public System.Single GetConstitution()
	{
		return constitution;
	}
	
	public System.String GetDebugSummary()
	{
		var sb = new StringBuilder();
		sb.Append("constitution = ");
		sb.Append(constitution.ToString());
		sb.Append("\nhealth = ");
		sb.Append(health.ToString());
		sb.Append("\nheadHealth = ");
		sb.Append(headHealth.ToString());
		sb.Append("\ntorsoHealth = ");
		sb.Append(torsoHealth.ToString());
		sb.Append("\nrightArmHealth = ");
		sb.Append(rightArmHealth.ToString());
		sb.Append("\nleftArmHealth = ");
		sb.Append(leftArmHealth.ToString());
		sb.Append("\nrightLegHealth = ");
		sb.Append(rightLegHealth.ToString());
		sb.Append("\nleftLegHealth = ");
		sb.Append(leftLegHealth.ToString());
		return sb.ToString();
	}
	
	/// <summary>
	/// A weighted average of health, oxygen and inverted radiation. Each branch's weights sum to 10
	/// before the 0.1 scaling, so the result stays within 0–100. Health counts for more as it
	/// falls. Example: health 79, oxygen 88, radiation 0 gives (711 + 61.6 + 30) × 0.1 = 80.26.
	/// </summary>
	private System.Single CalculateConstitution()
	{
		System.Single result = default(System.Single);
		if (health > 25)
		{
			result = (health * 9 + oxygen * 0.7f + (100 - radiation) * 0.3f) * 0.1f;
		}
		else if (health > 10)
		{
			result = (health * 9.6f + oxygen * 0.3f + (100 - radiation) * 0.1f) * 0.1f;
		}
		else if (Mathf.Approximately(health, 0))
		{
			result = 0;
		}
		else
		{
			// Health between 0 and 10, not near zero, is weighted at 99.8%. Example: health 5,
			// oxygen 50, radiation 0 gives (49.9 + 0.5 + 1) × 0.1 = 5.14.
			result = (health * 9.98f + oxygen * 0.01f + (100 - radiation) * 0.01f) * 0.1f;
		}
		return result;
	}
	
	/// <summary>
	/// True while a substance is active. Otherwise it is true only when the player is both choking
	/// and exhausted.
	/// </summary>
	public System.Boolean IsHallucinating()
	{
		if (IsUnderInfluenceOfSubstance()) return true;
		var count = 0;
		foreach (var b in new System.Boolean[] {IsChoking(), IsExhausted()})
		{
			if (b) count++;
			if (count >= 2) return true;
		}
		return false;
	}
	
	/// <summary>
	/// Adds val, so callers pass a negative amount. The result is clamped to 0–100 and saved.
	/// Listeners are not told.
	/// </summary>
	public void DecreaseRadiation(System.Single val)
	{
		radiation = Mathf.Clamp((radiation + val), 0, 100);
		gameDataManager.SetPlayerData("radiation", radiation);
	}
	
	/// <summary>
	/// Adds val, which is expected to be negative. It clamps to 0–100, saves, notifies listeners,
	/// then starts the stamina bar flash.
	/// </summary>
	private void DecreaseStamina(System.Single val)
	{
		PlayerAttributes self = this;
		stamina = Mathf.Clamp((stamina + val), 0, 100);
		gameDataManager.SetPlayerData("stamina", stamina);

		foreach (PlayerAttributeListener listener in playerAttributeListeners)
		{
			listener.HandleStaminaEvent(stamina);
		}
		self.HandleStaminaModification(val);
	}
	
	/// <summary>
	/// Adds the negative val, clamps to 0–100, saves and notifies listeners.
	/// </summary>
	private void DecreaseOxygen(System.Single val)
	{
		oxygen = Mathf.Clamp((oxygen + val), 0, 100);
		gameDataManager.SetPlayerData("oxygen", oxygen);

		foreach (PlayerAttributeListener listener in playerAttributeListeners)
		{
			listener.HandleOxygenEvent(oxygen);
		}
	}
	
	public System.Boolean IsHandlingHUDColorDirection()
	{
		return isHandlingHUDColorDirection;
	}
	
	/// <summary>
	/// Shows the damage arrow for duration seconds while it keeps turning toward the source, then
	/// fades its alpha to zero over one second while still tracking. When not initialized it only
	/// toggles the busy flag.
	/// </summary>
	public IEnumerator HandleHUDDamageHealthDirection(Color col, System.Single duration, Vector3 srcPosition)
	{
		isHandlingHUDColorDirection = true;
		if (initialized)
		{
			hudDamageHealthDirection.enabled = true;
			hudDamageHealthDirection.color = col;
			// Waits for the tracking loop to finish before the fade begins.
			yield return StartCoroutine(HandleHealthDirection(duration, srcPosition));
			var trans = col;
			trans.a = 0;
			// The fade and a one-second tracking loop run side by side, so the arrow still turns
			// while it disappears.
			StartCoroutine(UIUtility.ChangeColor(hudDamageHealthDirection, col, trans, 1.0f));
			StartCoroutine(HandleHealthDirection(1.0f, srcPosition));
			yield return StartCoroutine(UIUtility.ChangeColor(hudDamageHealthDirection, col, trans, 1.0f));
			hudDamageHealthDirection.enabled = false;
		}
		isHandlingHUDColorDirection = false;
	}
	
	/// <summary>
	/// Each frame it sets the arrow parent's z rotation to the signed yaw between the player's
	/// forward and the source direction. It runs until duration seconds of frame time have passed.
	/// </summary>
	public IEnumerator HandleHealthDirection(System.Single duration, Vector3 srcPosition)
	{
		var count = 0.0f;
		while (count < duration)
		{
			var targetDir = srcPosition - _transform.position;
			var forward = _transform.forward;
			// The signed angle around world up from the source direction to forward. Only the
			// horizontal bearing matters for the arrow.
			var angle = Vector3.SignedAngle(targetDir, forward, Vector3.up);
			var euler = hudDamageHealthDirectionParent.localEulerAngles;
			euler.z = angle;
			hudDamageHealthDirectionParent.localEulerAngles = euler;
			count += Time.deltaTime;
			yield return null;
		}
	}
	
	public System.Boolean IsHandlingHUDColor()
	{
		return isHandlingHUDColor;
	}
	
	public System.Boolean IsHUDDamageHealthEnabled()
	{
		return hudDamageHealth.enabled;
	}
	
	/// <summary>
	/// Notifies listeners, rotates the damage overlay toward the source once, shows it in col for
	/// duration seconds, then fades it out over one second. The busy flag lets ShowHUDDamageHealth
	/// and IncreaseRadiation avoid overlapping flashes.
	/// </summary>
	public IEnumerator HandleHUDDamageHealth(Color col, System.Single duration, Vector3 srcPosition)
	{
		isHandlingHUDColor = true;
		if (initialized)
		{

			foreach (PlayerAttributeListener pal in playerAttributeListeners)
			{
				pal.HandleHealthHUDDamageEvent();
			}
			var targetDir = srcPosition - _transform.position;
			var forward = _transform.forward;
			var angle = Vector3.SignedAngle(targetDir, forward, Vector3.up);
			var euler = hudDamageHealthParent.localEulerAngles;
			euler.z = angle;
			hudDamageHealthParent.localEulerAngles = euler;
			hudDamageHealth.enabled = true;
			hudDamageHealth.color = col;
			yield return new WaitForSeconds(duration);
			var trans = col;
			trans.a = 0;
			StartCoroutine(UIUtility.ChangeColor(hudDamageHealth, col, trans, 1.0f));
			yield return StartCoroutine(UIUtility.ChangeColor(hudDamageHealth, col, trans, 1.0f));
			hudDamageHealth.enabled = false;
		}
		isHandlingHUDColor = false;
	}
	
	public System.Boolean IsHandlingHUDRadiation()
	{
		return isHandlingHUDRadiation;
	}
	
	/// <summary>
	/// Radiation overlay flash with no direction. It holds for duration seconds and then fades over
	/// one second.
	/// </summary>
	public IEnumerator HandleHUDDamageRadiation(Color col, System.Single duration)
	{
		isHandlingHUDRadiation = true;
		if (initialized)
		{
			hudDamageRadiation.enabled = true;
			hudDamageRadiation.color = col;
			yield return new WaitForSeconds(duration);
			var trans = col;
			trans.a = 0;
			StartCoroutine(UIUtility.ChangeColor(hudDamageRadiation, col, trans, 1.0f));
			yield return StartCoroutine(UIUtility.ChangeColor(hudDamageRadiation, col, trans, 1.0f));
			hudDamageRadiation.enabled = false;
		}
		isHandlingHUDRadiation = false;
	}
	
	public System.Boolean IsHandlingHUDPoison()
	{
		return isHandlingHUDPoison;
	}
	
	/// <summary>
	/// Same as the health overlay but on the poison elements. Listeners are not notified.
	/// </summary>
	public IEnumerator HandleHUDDamagePoison(Color col, System.Single duration, Vector3 srcPosition)
	{
		isHandlingHUDPoison = true;
		if (initialized)
		{
			var targetDir = srcPosition - _transform.position;
			var forward = _transform.forward;
			var angle = Vector3.SignedAngle(targetDir, forward, Vector3.up);
			var euler = hudDamagePoisonParent.localEulerAngles;
			euler.z = angle;
			hudDamagePoisonParent.localEulerAngles = euler;
			hudDamagePoison.enabled = true;
			hudDamagePoison.color = col;
			yield return new WaitForSeconds(duration);
			var trans = col;
			trans.a = 0;
			StartCoroutine(UIUtility.ChangeColor(hudDamagePoison, col, trans, 1.0f));
			yield return StartCoroutine(UIUtility.ChangeColor(hudDamagePoison, col, trans, 1.0f));
			hudDamagePoison.enabled = false;
		}
		isHandlingHUDPoison = false;
	}
	
	/// <summary>
	/// Any non-zero change either pins the constitution bar to its default colours or starts the
	/// red and blue flash. Losses also trigger the directional damage flash.
	/// </summary>
	private void HandleConstitutionModification(System.Single val, Vector3 sourcePosition)
	{
		PlayerAttributes self = this;
		if (val > 0 || 0 > val)
		{
			// Below 10 health the bar no longer flashes. It is held at 0.9 alpha, with the
			// background at 0.25, so it stays visible.
			if (10 > health)
			{
				constitutionBarImageTargetColor = statusBarDefaultColors[constitutionBarImage];
				constitutionBarImageTargetColor.a = 0.9f;
				constitutionBarBackgroundImageTargetColor = statusBarDefaultColors[constitutionBarBackgroundImage];
				constitutionBarBackgroundImageTargetColor.a = 0.25f;
				resolveBarImageTargetColor = statusBarDefaultColors[resolveBarImage];
				resolveBarImageTargetColor.a = 0.9f;
			}
			else
			{
				if (!isShowingConstitutionColors) StartCoroutine(self.HandleConstitutionColors(val));
				if (0 > val) ShowHUDDamageHealth(val, sourcePosition);
			}
		}
	}
	
	/// <summary>
	/// Picks the flash length from the size of the loss: under −30 lasts 2 s, under −15 lasts 1.5
	/// s, under −5 lasts 1 s, anything else lasts 0.5 s. Example: −20 gives 1.5 s. It does nothing
	/// while a health flash is running.
	/// </summary>
	public void ShowHUDDamageHealth(System.Single val, Vector3 sourcePosition)
	{
		if (!isHandlingHUDColor)
		{
			playerVocalAudio.SetHurt();
			if (-30 > val)
			{
				StartCoroutine(HandleHUDDamageHealth(DamageColor, 2, sourcePosition));
				StartCoroutine(HandleHUDDamageHealthDirection(DamageColor, 2, sourcePosition));
			}
			else if (-15 > val)
			{
				StartCoroutine(HandleHUDDamageHealth(DamageColor, 1.5f, sourcePosition));
				StartCoroutine(HandleHUDDamageHealthDirection(DamageColor, 1.5f, sourcePosition));
			}
			else if (-5 > val)
			{
				StartCoroutine(HandleHUDDamageHealth(DamageColor, 1.0f, sourcePosition));
				StartCoroutine(HandleHUDDamageHealthDirection(DamageColor, 1.0f, sourcePosition));
			}
			else
			{
				StartCoroutine(HandleHUDDamageHealth(DamageColor, 0.5f, sourcePosition));
				StartCoroutine(HandleHUDDamageHealthDirection(DamageColor, 0.5f, sourcePosition));
			}
		}
	}
	
	/// <summary>
	/// Three steps. The bar shows red with blue resolve for 0.25 s, then default colours for 0.5 s,
	/// then the same faded alphas HideConstitutionColors uses. The guard flag stops overlapping
	/// runs.
	/// </summary>
	private IEnumerator HandleConstitutionColors(System.Single val)
	{
		isShowingConstitutionColors = true;
		constitutionBarBackgroundImageTargetColor = statusBarDefaultColors[constitutionBarBackgroundImage];
		constitutionBarBackgroundImageTargetColor.a = 0.25f;
		constitutionBarImageTargetColor = Color.red;
		constitutionBarImageTargetColor.a = 1;
		resolveBarImageTargetColor = Color.blue;
		resolveBarImageTargetColor.a = 1;
		yield return new WaitForSeconds(0.25f);
		constitutionBarImageTargetColor = statusBarDefaultColors[constitutionBarImage];
		constitutionBarImageTargetColor.a = 0.9f;
		resolveBarImageTargetColor = statusBarDefaultColors[resolveBarImage];
		resolveBarImageTargetColor.a = 0.9f;
		yield return new WaitForSeconds(0.5f);
		constitutionBarImageTargetColor.a = 0.1f;
		constitutionBarBackgroundImageTargetColor.a = 0.02f;
		resolveBarImageTargetColor.a = 0.5f;
		isShowingConstitutionColors = false;
	}
	
	/// <summary>
	/// Faded resting look: 0.1 alpha on the bar, 0.02 on the background and 0.5 on resolve.
	/// </summary>
	private void HideConstitutionColors()
	{
		constitutionBarImageTargetColor = statusBarDefaultColors[constitutionBarImage];
		constitutionBarImageTargetColor.a = 0.1f;
		constitutionBarBackgroundImageTargetColor = statusBarDefaultColors[constitutionBarBackgroundImage];
		constitutionBarBackgroundImageTargetColor.a = 0.02f;
		resolveBarImageTargetColor = statusBarDefaultColors[resolveBarImage];
		resolveBarImageTargetColor.a = 0.5f;
	}
	
	/// <summary>
	/// Any non-zero stamina change shows the stamina bar for 2.5 seconds unless a display is
	/// already running. Changes during that window do not extend it.
	/// </summary>
	private void HandleStaminaModification(System.Single val)
	{
		PlayerAttributes self = this;
		if (val > 0 || 0 > val)
		{
			if (!isShowingStaminaColors) StartCoroutine(self.HandleStaminaColors());
		}
	}
	
	private IEnumerator HandleStaminaColors()
	{
		isShowingStaminaColors = true;
		ShowStaminaColors();
		yield return new WaitForSeconds(2.5f);
		HideStaminaColors();
		isShowingStaminaColors = false;
	}
	
	/// <summary>
	/// Visible look: 0.8 alpha on the bar and 0.25 on the background. HideStaminaColors switches
	/// these to 0.1 and 0.02.
	/// </summary>
	private void ShowStaminaColors()
	{
		staminaBarImageTargetColor = statusBarDefaultColors[staminaBarImage];
		staminaBarImageTargetColor.a = 0.8f;
		staminaBarBackgroundImageTargetColor = statusBarDefaultColors[staminaBarBackgroundImage];
		staminaBarBackgroundImageTargetColor.a = 0.25f;
	}
	
	private void HideStaminaColors()
	{
		staminaBarImageTargetColor = statusBarDefaultColors[staminaBarImage];
		staminaBarImageTargetColor.a = 0.1f;
		staminaBarBackgroundImageTargetColor = statusBarDefaultColors[staminaBarBackgroundImage];
		staminaBarBackgroundImageTargetColor.a = 0.02f;
	}
	
	/// <summary>
	/// Adds val, clamps to 0–100 and saves. It then flashes the radiation overlay with alpha equal
	/// to radiation/100. Example: radiation 45 gives alpha 0.45.
	/// </summary>
	private void IncreaseRadiation(System.Single val)
	{
		radiation = Mathf.Clamp((radiation + val), 0, 100);
		gameDataManager.SetPlayerData("radiation", radiation);
		// Skipped while a health damage flash is playing, and also while a radiation flash is
		// already running.
		if (!isHandlingHUDColor)
		{
			var col = RadiationColor;
			col.a = GetRadiation() * 0.01f;
			if (!IsHandlingHUDRadiation()) StartCoroutine(HandleHUDDamageRadiation(col, 0.5f));
		}
	}
	
	private void IncreaseStamina(System.Single val)
	{
		PlayerAttributes self = this;
		stamina = Mathf.Clamp((stamina + val), 0, 100);
		gameDataManager.SetPlayerData("stamina", stamina);

		foreach (PlayerAttributeListener listener in playerAttributeListeners)
		{
			listener.HandleStaminaEvent(stamina);
		}
		self.HandleStaminaModification(val);
	}
	
	private void IncreaseOxygen(System.Single val)
	{
		oxygen = Mathf.Clamp((oxygen + val), 0, 100);
		gameDataManager.SetPlayerData("oxygen", oxygen);

		foreach (PlayerAttributeListener listener in playerAttributeListeners)
		{
			listener.HandleOxygenEvent(oxygen);
		}
	}
	
	public System.Single GetRadiation()
	{
		return radiation;
	}
	
	/// <summary>
	/// Zeroes head and torso and notifies listeners of each. The aggregate health field and the
	/// saved values stay as they were until later updates run.
	/// </summary>
	public void ForceDeath()
	{
		headHealth = 0;

		foreach (PlayerAttributeListener listener in playerAttributeListeners)
		{
			listener.HandleHealthBodyPartEvent(HealthBodyPart.Head, headHealth);
		}
		torsoHealth = 0;

		foreach (PlayerAttributeListener listener in playerAttributeListeners)
		{
			listener.HandleHealthBodyPartEvent(HealthBodyPart.Torso, torsoHealth);
		}
	}
	
	/// <summary>
	/// True below 0.5 constitution.
	/// </summary>
	public System.Boolean IsDying()
	{
		return 0.5f > constitution;
	}
	
	public System.Boolean IsCollapsing()
	{
		return 10f > constitution;
	}
	
	/// <summary>
	/// Oxygen at or below 1 counts as choking.
	/// </summary>
	public System.Boolean IsChoking()
	{
		return !(oxygen > oxygenChokeThreshold);
	}
	
	/// <summary>
	/// True when stamina is below 1 and constitution below 10.
	/// </summary>
	public System.Boolean IsPassingOut()
	{
		return 1f > stamina && 10f > constitution;
	}
	
	/// <summary>
	/// Weights head and torso 8 each and each limb 1, over a total of 20. Example with the field
	/// defaults: (640 + 640 + 80 + 60 + 80 + 80) / 20 = 79.
	/// </summary>
	public void UpdateHealthValue()
	{
		health = Mathf.Clamp((headHealth * 8 + torsoHealth * 8 + leftArmHealth + rightArmHealth + leftLegHealth + rightLegHealth) / 20, 0, 100);

		foreach (PlayerAttributeListener listener in playerAttributeListeners)
		{
			listener.HandleHealthEvent(health);
		}
	}
	
	public System.Single GetStamina()
	{
		return stamina;
	}
	
	/// <summary>
	/// Stamina at or below 20 counts as tired. At or below 10, IsExhausted is true as well.
	/// </summary>
	public System.Boolean IsTired()
	{
		return !(stamina > tiredThreshold);
	}
	
	public System.Boolean IsExhausted()
	{
		return !(stamina > exhaustedThreshold);
	}
	
	public System.Single GetHeadHealth()
	{
		return headHealth;
	}
	
	public System.Single GetTorsoHealth()
	{
		return torsoHealth;
	}
	
	public System.Single GetLeftArmHealth()
	{
		return leftArmHealth;
	}
	
	public System.Single GetRightArmHealth()
	{
		return rightArmHealth;
	}
	
	public System.Single GetLeftLegHealth()
	{
		return leftLegHealth;
	}
	
	public System.Single GetRightLegHealth()
	{
		return rightLegHealth;
	}
	
	public System.Int32 GetInjuredLimbCount()
	{
		return injuredLimbCounter;
	}
	
	public System.Single GetBionicRightArmMin()
	{
		return bionicRightArmMin;
	}
	
	public System.Boolean HasBionicArm()
	{
		return rightArmRepaired;
	}
	
	/// <summary>
	/// Besides the flag, it sets PlayerManager.BionicRightArmModifier to 11 when enabled and 0.1
	/// when disabled.
	/// </summary>
	public void SetBionicArmEnabled(System.Boolean val)
	{
		rightArmRepaired = val;
		if (val) playerManager.BionicRightArmModifier = 11f;
		else playerManager.BionicRightArmModifier = 0.1f;
	}
	
	private System.Single GetHealthBodyPartValue(HealthBodyPart bp)
	{
		System.Single result = default(System.Single);
		switch (bp)
		{
		case HealthBodyPart.Head:
			result = GetHeadHealth();
			break;
		case HealthBodyPart.Torso:
			result = GetTorsoHealth();
			break;
		case HealthBodyPart.LeftArm:
			result = GetLeftArmHealth();
			break;
		case HealthBodyPart.RightArm:
			result = GetRightArmHealth();
			break;
		case HealthBodyPart.LeftLeg:
			result = GetLeftLegHealth();
			break;
		case HealthBodyPart.RightLeg:
			result = GetRightLegHealth();
			break;
		}
		return result;
	}
	
	/// <summary>
	/// Returns the first part, in the order head, torso, left arm, right arm, left leg, whose
	/// health is above zero. It falls back to the right leg when all five are at or below zero,
	/// whatever the right leg's value is. Example: head 0 and torso 30 gives Torso.
	/// </summary>
	private HealthBodyPart GetSpreadNextHealthBodyPart()
	{
		return 0 >= headHealth ? (0 >= torsoHealth ? (0 >= leftArmHealth ? (0 >= rightArmHealth ? (0 >= leftLegHealth ? HealthBodyPart.RightLeg : HealthBodyPart.LeftLeg) : HealthBodyPart.RightArm) : HealthBodyPart.LeftArm) : HealthBodyPart.Torso) : HealthBodyPart.Head;
	}
	
	/// <summary>
	/// Adds val to resolve, clamps to 0–100 and saves. It returns how much of a loss went beyond
	/// the resolve available, as a positive number, or 0 otherwise. Example: resolve 5 with val −12
	/// returns 7 and leaves resolve at 0.
	/// </summary>
	public System.Single UpdateResolve(System.Single val)
	{
		System.Single result = 0;
		if (0 > val && Mathf.Abs(val) > resolve) result = Mathf.Abs(val) - resolve;
		resolve = Mathf.Clamp((resolve + val), 0, 100);
		gameDataManager.SetPlayerData("resolve", resolve);
		return result;
	}
	
	/// <summary>
	/// Applies one change to one part, then recounts the injured flags and saves every part value.
	/// </summary>
	private void HandleHealth(HealthBodyPart bp, System.Single val, Vector3 sourcePosition)
	{
		PlayerAttributes self = this;
		// A loss while resolve remains first flashes the damage HUD. val is then replaced by
		// UpdateResolve's return, which is 0 when resolve covered the whole loss.
		if (0 > val && resolve > 0)
		{
			ShowHUDDamageHealth(val, sourcePosition);
			val = UpdateResolve(val);
		}
		// A change near zero skips the part update, the injured recount and the save.
		if (!Mathf.Approximately(val, 0))
		{
			self.HandleConstitutionModification(val, sourcePosition);
			switch (bp)
			{
			case HealthBodyPart.Head:
			{
				headHealth = Mathf.Clamp((headHealth + val), 0, 100);
				foreach (PlayerAttributeListener listener in playerAttributeListeners)
				{
					listener.HandleHealthBodyPartEvent(bp, headHealth);
				}
				break;
			}
			case HealthBodyPart.Torso:
			{
				torsoHealth = Mathf.Clamp((torsoHealth + val), 0, 100);
				foreach (PlayerAttributeListener listener in playerAttributeListeners)
				{
					listener.HandleHealthBodyPartEvent(bp, torsoHealth);
				}
				break;
			}
			case HealthBodyPart.LeftArm:
			{
				leftArmHealth = Mathf.Clamp((leftArmHealth + val), 0, 100);
				foreach (PlayerAttributeListener listener in playerAttributeListeners)
				{
					listener.HandleHealthBodyPartEvent(bp, leftArmHealth);
				}
				break;
			}
			case HealthBodyPart.RightArm:
			{
				// A repaired right arm takes half of any change. Example: −20 lowers it by 10.
				if (rightArmRepaired) rightArmHealth = Mathf.Clamp((rightArmHealth + val * 0.5f), 0, 100);
				else rightArmHealth = Mathf.Clamp((rightArmHealth + val), 0, 100);
				foreach (PlayerAttributeListener listener in playerAttributeListeners)
				{
					listener.HandleHealthBodyPartEvent(bp, rightArmHealth);
				}
				break;
			}
			case HealthBodyPart.LeftLeg:
			{
				leftLegHealth = Mathf.Clamp((leftLegHealth + val), 0, 100);
				foreach (PlayerAttributeListener listener in playerAttributeListeners)
				{
					listener.HandleHealthBodyPartEvent(bp, leftLegHealth);
				}
				break;
			}
			case HealthBodyPart.RightLeg:
			{
				rightLegHealth = Mathf.Clamp((rightLegHealth + val), 0, 100);
				foreach (PlayerAttributeListener listener in playerAttributeListeners)
				{
					listener.HandleHealthBodyPartEvent(bp, rightLegHealth);
				}
				break;
			}
			}
			// Strict less-than, so a part at exactly 15 is not counted as injured.
			isHeadInjured = headHealth < healthInjuredThreshold;
			isTorsoInjured = torsoHealth < healthInjuredThreshold;
			isLeftArmInjured = leftArmHealth < healthInjuredThreshold;
			isRightArmInjured = rightArmHealth < healthInjuredThreshold;
			isLeftLegInjured = leftLegHealth < healthInjuredThreshold;
			isRightLegInjured = rightLegHealth < healthInjuredThreshold;
			injuredLimbCounter = 0;
			if (isHeadInjured) injuredLimbCounter++;
			if (isTorsoInjured) injuredLimbCounter++;
			if (isLeftArmInjured) injuredLimbCounter++;
			if (isRightArmInjured) injuredLimbCounter++;
			if (isLeftLegInjured) injuredLimbCounter++;
			if (isRightLegInjured) injuredLimbCounter++;
			// "health" is saved as it was at the last UpdateHealthValue. ApplyHealthModification
			// recomputes it after the parts change.
			gameDataManager.SetPlayerData("health", health);
			gameDataManager.SetPlayerData("head_health", headHealth);
			gameDataManager.SetPlayerData("torso_health", torsoHealth);
			gameDataManager.SetPlayerData("leftarm_health", leftArmHealth);
			gameDataManager.SetPlayerData("rightarm_health", rightArmHealth);
			gameDataManager.SetPlayerData("leftleg_health", leftLegHealth);
			gameDataManager.SetPlayerData("rightleg_health", rightLegHealth);
		}
	}
	
	/// <summary>
	/// For a loss on a part already at about zero, the target becomes GetSpreadNextHealthBodyPart
	/// before HandleHealth runs. Positive values pass straight through.
	/// </summary>
	public void DecreaseHealth(HealthBodyPart bodyPart, System.Single val, Vector3 sourcePosition)
	{
		PlayerAttributes self = this;
		if (0 > val)
		{
			var isDepleted = false;
			switch (bodyPart)
			{
			case HealthBodyPart.Head:
				isDepleted = Mathf.Approximately(headHealth, 0);
				break;
			case HealthBodyPart.Torso:
				isDepleted = Mathf.Approximately(torsoHealth, 0);
				break;
			case HealthBodyPart.LeftArm:
				isDepleted = Mathf.Approximately(leftArmHealth, 0);
				break;
			case HealthBodyPart.RightArm:
				isDepleted = Mathf.Approximately(rightArmHealth, 0);
				break;
			case HealthBodyPart.LeftLeg:
				isDepleted = Mathf.Approximately(leftLegHealth, 0);
				break;
			case HealthBodyPart.RightLeg:
				isDepleted = Mathf.Approximately(rightLegHealth, 0);
				break;
			}
			if (isDepleted) bodyPart = self.GetSpreadNextHealthBodyPart();
		}
		self.HandleHealth(bodyPart, val, sourcePosition);
	}
	
	/// <summary>
	/// Uses Vector3.zero as the source. HandleHealth's flash logic uses that position only on
	/// losses.
	/// </summary>
	public void IncreaseHealth(HealthBodyPart bodyPart, System.Single val)
	{
		PlayerAttributes self = this;
		self.HandleHealth(bodyPart, val, Vector3.zero);
	}
	
	/// <summary>
	/// Adds val to each of the six parts. Unlike ApplyHealthModification, it does not recompute
	/// aggregate health.
	/// </summary>
	public void IncreaseHealth(System.Single val)
	{
		IncreaseHealth(HealthBodyPart.Head, val);
		IncreaseHealth(HealthBodyPart.Torso, val);
		IncreaseHealth(HealthBodyPart.LeftArm, val);
		IncreaseHealth(HealthBodyPart.RightArm, val);
		IncreaseHealth(HealthBodyPart.LeftLeg, val);
		IncreaseHealth(HealthBodyPart.RightLeg, val);
	}
	
	public System.Single GetResolve()
	{
		return resolve;
	}
	
	public System.Single GetHealth()
	{
		return health;
	}
	
	public System.Boolean IsHeadInjured()
	{
		return isHeadInjured;
	}
	
	public System.Boolean IsTorsoInjured()
	{
		return isTorsoInjured;
	}
	
	public System.Boolean IsLeftArmInjured()
	{
		return isLeftArmInjured;
	}
	
	public System.Boolean IsRightArmInjured()
	{
		return isRightArmInjured;
	}
	
	public System.Boolean IsLeftLegInjured()
	{
		return isLeftLegInjured;
	}
	
	public System.Boolean IsRightLegInjured()
	{
		return isRightLegInjured;
	}
	
	/// <summary>
	/// Visible when constitution is under 10 and the player is not in a dream.
	/// </summary>
	public System.Boolean IsHealthHUDVisible()
	{
		return (10 > constitution && !playerManager.IsDream());
	}
	
	public void HandleApparitionHUD(System.Single deltaTime)
	{
	}
	
	public void EnableApparitionHUD()
	{
		isApparitionHUDVisible = true;
	}
	
	public void DisableApparitionHUD()
	{
		isApparitionHUDVisible = false;
	}
	
	public System.Boolean IsApparitionHUDVisible()
	{
		return isApparitionHUDVisible;
	}
	
	/// <summary>
	/// Visible once radiation is above 50. IsRadiated needs more than 99.
	/// </summary>
	public System.Boolean IsRadiationHUDVisible()
	{
		return radiation > 50;
	}
	
	public System.Boolean IsRadiated()
	{
		return 99 < radiation;
	}
	
	/// <summary>
	/// Constitution at or below 30 counts as hurt, and at or below 15 as injured.
	/// </summary>
	public System.Boolean IsHurt()
	{
		return !(constitution > healthHurtThreshold);
	}
	
	public System.Boolean IsInjured()
	{
		return !(constitution > healthInjuredThreshold);
	}
	
	public System.Single GetOxygen()
	{
		return oxygen;
	}

	/// <summary>
	/// Set only by EnableApparitionHUD and DisableApparitionHUD. It starts false.
	/// </summary>
	private System.Boolean isApparitionHUDVisible;
	
	public void Main()
	{
	}
	
}
