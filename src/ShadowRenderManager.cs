/*
 * Runs a scene's facility lighting. Start waits one second and then starts HandleLights, a
 * coroutine that every five seconds chooses one of five light states from player data flags, the
 * current level's energy, the time of day and whether the player's helmet reports indoors. Each
 * state method caches its values for the getters and sets the scene ambient intensity. It then
 * writes emission values into the shared materials gathered from registered ShadowRenderCheck
 * objects, tints the lightshaft material, sets colour and intensity on powered checks and resizes
 * ceiling fixtures. Register, Unregister and DoEnable form a counter that callers compare against
 * a shadow cap. Update eases the ambient light colour toward an indoor or default target every
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityScript.Lang;

[Serializable]
public class ShadowRenderManager : MonoBehaviour
{
	public bool EnableLights = true;

	/// <summary>
	/// AddShadowRenderCheck collects a material into shared only when its name is in this list and
	/// its shader name starts with "Sonic".
	/// </summary>
	public string[] SupportedMaterialNames = new string[1] { "Light_Facility__Master" };

	/// <summary>
	/// Awake puts this material into sharedLightshafts, so every state method writes its
	/// _TintColor.
	/// </summary>
	public Material SupportedLightshaftMaterial;

	/// <summary>
	/// Alpha written into the lightshaft tint in every state, whatever the state colour's own alpha
	/// is.
	/// </summary>
	private float lightshaftAlpha = 0.004f;

	/// <summary>
	/// DoIlluminate uses this as light colour and emission colour. The Dark, Dim, Warning and Alert
	/// colours below play the same role in their own state methods.
	/// </summary>
	public Color IlluminatedColor = new Color(0.85f, 0.85f, 0.85f);

	public Color DarkColor = new Color(0.42f, 0.48f, 0.54f);

	public Color DimColor = new Color(0.21f, 0.39f, 0.54f);

	public Color WarningColor = new Color(0.99f, 0.54f, 0f);

	public Color AlertColor = new Color(0.69f, 0.13f, 0.13f);

	/// <summary>
	/// Indoor ambient target in the Illuminated, Warning and Alert states. DoDark and DoDim replace
	/// the target with a near-black grey.
	/// </summary>
	public Color InteriorAmbientLightColor = new Color(0.23f, 0.23f, 0.23f);

	/// <summary>
	/// When set, Update writes InteriorAmbientLightColor straight to RenderSettings every frame
	/// instead of easing toward it.
	/// </summary>
	[Tooltip("If true, automatically adjust the InteriorAmbientLightColor to see the effects in the game view")]
	public bool TestInteriorAmbientLightColor;

	/// <summary>
	/// Scales the state colour for the lightshaft tint. For example, Illuminated gives 0.85 * 0.2 =
	/// 0.17 per channel, with alpha set to lightshaftAlpha.
	/// </summary>
	public float LightshaftModifier = 0.2f;

	/// <summary>
	/// Light intensity for the Illuminated, Warning and Alert states.
	/// </summary>
	public float IlluminatedIntensity = 1f;

	public float DarkIntensity = 0.5f;

	public float DimIntensity = 0.85f;

	/// <summary>
	/// Baseline ambient intensity, used when the active scene has no Illuminated entry in
	/// LevelAmbientIntensities.
	/// </summary>
	public float AmbientDefaultIntensity = 1.25f;

	/// <summary>
	/// This and the following modifiers scale the baseline when the scene has no entry for the
	/// requested state. For example, Dark gives 1.25 * 0.68 = 0.85.
	/// </summary>
	public float AmbientDarkModifier = 0.68f;

	public float AmbientDimModifier = 0.76f;

	public float AmbientWarningModifier = 0.8f;

	public float AmbientAlertModifier = 0.8f;

	/// <summary>
	/// Per-scene overrides, matched by scene name and light state in UpdateLevelAmbientIntensity.
	/// </summary>
	public LevelAmbientIntensity[] LevelAmbientIntensities;

	/// <summary>
	/// In scenes listed here, UpdateLevelAmbientIntensity leaves RenderSettings.ambientIntensity
	/// untouched.
	/// </summary>
	public string[] ExcludeAmbientIntensityUpdates = new string[2] { "Canyon", "LandingSite1" };

	public string ShadowEnabledLightTransformName = "oldlablight2";

	/// <summary>
	/// DoDark writes 0.9 times this gain (0.297) and DoDim writes 0.95 times it (0.3135). The other
	/// states write it unchanged.
	/// </summary>
	private float emissionGain = 0.33f;

	/// <summary>
	/// Base range for ceiling fixtures. Dark uses 1.5 times it (15) and Dim uses 1.85 times it
	/// (18.5).
	/// </summary>
	[NonSerialized]
	public static float CeilingLightFixtureRange = 10f;

	[NonSerialized]
	public static float WallLightFixtureRange = 6.5f;

	[NonSerialized]
	public static float DoorLightFixtureRange = 8.5f;

	[NonSerialized]
	public static float LampLightRange = 2.5f;

	[NonSerialized]
	public static float ClampLightRange = 1.5f;

	[NonSerialized]
	public static float ShadowStrength = 1f;

	/// <summary>
	/// Cap that DoEnable compares counter against. It is 2 by default and becomes 4 only when
	/// UpdateLightShadows receives "soft".
	/// </summary>
	private int maxShadowRenderChecks = 2;

	/// <summary>
	/// Captured in Awake before Update changes the ambient light, so outdoor scenes without a
	/// TimeOfDay object ease back to it.
	/// </summary>
	private Color defaultAmbientLightColor;

	private Transform _transform;

	private GameDataManager gameDataManager;

	/// <summary>
	/// Number of Register calls minus Unregister calls, never below zero.
	/// </summary>
	private int counter;

	/// <summary>
	/// When true, Update leaves the ambient colour alone while the player is outdoors.
	/// </summary>
	private bool sceneHasTimeOfDay;

	private ResourceManager resourceManager;

	private GameTime gameTime;

	private PlayerHelmet playerHelmet;

	/// <summary>
	/// Subset of shadowRenderChecks with at least one supported material. Only these receive light
	/// colour and intensity from the state methods.
	/// </summary>
	private List<ShadowRenderCheck> poweredShadowRenderChecks = new List<ShadowRenderCheck>();

	/// <summary>
	/// Supported materials, each stored once. Entries are only added, never removed.
	/// </summary>
	private List<Material> shared = new List<Material>();

	private List<Material> sharedLightshafts = new List<Material>();

	/// <summary>
	/// Every check passed to AddShadowRenderCheck, each stored once. All of them get shadow
	/// settings, and ceiling fixtures among them get range changes.
	/// </summary>
	private List<ShadowRenderCheck> shadowRenderChecks = new List<ShadowRenderCheck>();

	/// <summary>
	/// HandleLights compares against this so it reapplies a state only when the state actually
	/// changes.
	/// </summary>
	private LightState lightState = LightState.Illuminated;

	/// <summary>
	/// Seconds accumulated by Update, reset once they pass 5.
	/// </summary>
	private float shadowCounter;

	private Color targetInteriorAmbientLightColor;

	/// <summary>
	/// The current* fields are exposed through getters and hold whatever the last state method
	/// wrote.
	/// </summary>
	private float currentLightIntensity;

	private Color currentLightColor;

	private Color currentMaterialEmissionColor;

	private float currentMaterialEmissionGain;

	private Color currentMaterialTintColor;

	/// <summary>
	/// Time.time of the last alarm call that passed the interval check in PlayLabAlarm.
	/// </summary>
	private float lastAlarmSound;

	private float lastSolarSound;

	/// <summary>
	/// While true, HandleLights keeps looping but does not evaluate or change the light state.
	/// </summary>
	private bool holdCurrentLightState;

	public virtual void Awake()
	{
		// Needs a GameDataManager instance and an object tagged PlayerDataManager that carries a
		// ResourceManager. HandleLights relies on both.
		gameDataManager = GameDataManager.GetInstance();
		gameTime = (GameTime)((Component)gameDataManager).GetComponent(typeof(GameTime));
		defaultAmbientLightColor = RenderSettings.ambientLight;
		sharedLightshafts.Add(SupportedLightshaftMaterial);
		resourceManager = (ResourceManager)((Component)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager))).GetComponent(typeof(ResourceManager));
		// The player is optional. Without one, playerHelmet stays null, so Update and HandleLights
		// treat the player as never indoors.
		if ((bool)(UnityEngine.Object)GameObject.FindWithTag("Player"))
		{
			Transform transform = (Transform)((Component)GameObject.FindWithTag("Player").GetComponent(typeof(Transform))).GetComponent(typeof(Transform));
			// The helmet is looked up at a fixed child path under the player. If that path does
			// not resolve, Find returns null and this lookup fails.
			playerHelmet = (PlayerHelmet)((Component)transform.Find("Neck/PlayerCamera/PlayerHelmet").GetComponent(typeof(PlayerHelmet))).GetComponent(typeof(PlayerHelmet));
		}
		sceneHasTimeOfDay = GameObject.Find("TimeOfDay") != null;
	}

	public virtual void UpdateLightShadows(string val)
	{
		string text = val;
		// "soft" raises the cap to 4. Any other value, including null, sets it to 2.
		maxShadowRenderChecks = ((!(text == "soft")) ? 2 : 4);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(shadowRenderChecks);
		try
		{
			while (enumerator.MoveNext())
			{
				ShadowRenderCheck current = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator.Current, typeof(ShadowRenderCheck));
				// The same string is forwarded to every registered check.
				current.UpdateLightShadows(val);
				UnityRuntimeServices.Update(enumerator, current);
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}

	/// <summary>
	/// Start runs as a coroutine. The one-second wait means checks added during that time are
	/// already in the lists when HandleLights first calls DoIlluminate.
	/// </summary>
	public virtual IEnumerator Start()
	{
		targetInteriorAmbientLightColor = InteriorAmbientLightColor;
		yield return (object)new WaitForSeconds(1f);
		StartCoroutine(HandleLights());
	}

	/// <summary>
	/// Sets the scene ambient intensity for a state. The loop scans the entries for the active
	/// scene: an entry for the requested state gives the exact value, and an Illuminated entry
	/// replaces the baseline. A later matching entry overrides an earlier one.
	/// </summary>
	public virtual void UpdateLevelAmbientIntensity(LightState ls)
	{
		if (CollectionUtility.IndexOf(ExcludeAmbientIntensityUpdates, SceneManager.GetActiveScene().name) > -1)
		{
			return;
		}
		float num = AmbientDefaultIntensity;
		float num2 = 0f;
		LevelAmbientIntensity[] levelAmbientIntensities = LevelAmbientIntensities;
		int i = 0;
		int num3 = levelAmbientIntensities.Length;
		for (; i < num3; i++)
		{
			if (levelAmbientIntensities[i].levelName == SceneManager.GetActiveScene().name)
			{
				if (levelAmbientIntensities[i].levelLightState == ls)
				{
					num2 = levelAmbientIntensities[i].levelIntensity;
				}
				if (levelAmbientIntensities[i].levelLightState == LightState.Illuminated)
				{
					num = levelAmbientIntensities[i].levelIntensity;
				}
			}
		}
		// An entry with intensity 0 counts as missing. For example, a scene with only Illuminated
		// = 1.0 asked for Dark gives 1.0 * 0.68 = 0.68. Illuminated, and any state without a
		// modifier, uses the baseline unchanged.
		if (num2 == 0f)
		{
			num2 = ((ls == LightState.Dark) ? (num * AmbientDarkModifier) : ((ls != LightState.Dim) ? ((ls != LightState.Alert) ? ((ls != LightState.Warning) ? num : (num * AmbientWarningModifier)) : (num * AmbientAlertModifier)) : (num * AmbientDimModifier)));
		}
		RenderSettings.ambientIntensity = num2;
	}

	public virtual Color GetIlluminatedColor()
	{
		return IlluminatedColor;
	}

	public virtual Color GetDarkColor()
	{
		return DarkColor;
	}

	public virtual Color GetDimColor()
	{
		return DimColor;
	}

	public virtual float GetEmissionGain()
	{
		return emissionGain;
	}

	public virtual Color GetWarningColor()
	{
		return WarningColor;
	}

	public virtual Color GetAlertColor()
	{
		return AlertColor;
	}

	/// <summary>
	/// Returns true while registrations are below the cap. For example, with cap 2 and two
	/// registrations it returns false.
	/// </summary>
	public virtual bool DoEnable()
	{
		return counter < maxShadowRenderChecks;
	}

	public virtual void Register()
	{
		counter++;
	}

	public virtual void Unregister()
	{
		// The clamp keeps counter at 0 when Unregister is called more often than Register.
		counter = Mathf.Clamp(counter - 1, 0, counter);
	}

	public virtual int GetCount()
	{
		return counter;
	}

	/// <summary>
	/// Collects the materials of the check's parent renderer and of every descendant renderer,
	/// including inactive ones. The check must have a parent transform.
	/// </summary>
	public virtual List<Material> GetMaterials(ShadowRenderCheck shadowRenderCheck)
	{
		List<Material> list = new List<Material>();
		Renderer renderer = (Renderer)((Component)((Component)shadowRenderCheck).transform.parent).GetComponent(typeof(Renderer));
		if ((bool)(UnityEngine.Object)renderer)
		{
			int num = 0;
			Material[] sharedMaterials = renderer.sharedMaterials;
			for (int num2 = sharedMaterials.Length; num < num2; num++)
			{
				// Parent materials are added without a duplicate check. The later loop also visits
				// the parent itself but skips materials already present.
				list.Add(sharedMaterials[num]);
			}
		}
		Transform[] array = ((Component)((Component)shadowRenderCheck).transform.parent).GetComponentsInChildren(typeof(Transform), true) as Transform[];
		// When no array comes back, the list holds only the parent's own materials.
		if (array != null)
		{
			Transform[] array2 = array;
			Renderer renderer2 = default(Renderer);
			for (int i = 0; i < array2.Length; i++)
			{
				renderer2 = (Renderer)((Component)array2[i]).GetComponent(typeof(Renderer));
				if (!(bool)(UnityEngine.Object)renderer2)
				{
					continue;
				}
				int num3 = 0;
				Material[] sharedMaterials2 = renderer2.sharedMaterials;
				for (int num4 = sharedMaterials2.Length; num3 < num4; num3++)
				{
					if (!list.Contains(sharedMaterials2[num3]))
					{
						list.Add(sharedMaterials2[num3]);
					}
				}
			}
		}
		return list;
	}

	public virtual void Update()
	{
		if (shadowCounter > 5f)
		{
			shadowCounter = 0;
			int num = default(int);
			for (int i = 0; i < shadowRenderChecks.Count; i++)
			{
				ShadowRenderCheck shadowRenderCheck = shadowRenderChecks[i];
				if (shadowRenderCheck.AreShadowsEnabled())
				{
					num++;
				}
			}
		}
		shadowCounter += Time.deltaTime;
		// Priority order: the test flag first, then indoors easing toward the state target, then
		// outdoors easing back to the captured default. Outdoors in a scene with a TimeOfDay
		// object, nothing is written.
		if (TestInteriorAmbientLightColor)
		{
			RenderSettings.ambientLight = InteriorAmbientLightColor;
		}
		else if ((bool)(UnityEngine.Object)playerHelmet && playerHelmet.IsIndoors())
		{
			// Lerp by deltaTime * 3 closes about 5% of the remaining gap per frame at 60 fps, so
			// the change is gradual rather than instant.
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, targetInteriorAmbientLightColor, Time.deltaTime * 3f);
		}
		else if (!sceneHasTimeOfDay)
		{
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, defaultAmbientLightColor, Time.deltaTime * 3f);
		}
	}

	public virtual void AddShadowRenderCheck(ShadowRenderCheck shadowRenderCheck)
	{
		// A check that is already registered is ignored, so its materials are not scanned twice.
		if (shadowRenderChecks.Contains(shadowRenderCheck))
		{
			return;
		}
		shadowRenderChecks.Add(shadowRenderCheck);
		List<Material> materials = GetMaterials(shadowRenderCheck);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(materials);
		try
		{
			while (enumerator.MoveNext())
			{
				Material material = (Material)RuntimeServices.Coerce(enumerator.Current, typeof(Material));
				// Skips materials whose shader name lacks the "Sonic" prefix or whose name is not
				// in SupportedMaterialNames.
				if (!(((UnityEngine.Object)material.shader).name.StartsWith("Sonic") && CollectionUtility.IndexOf(SupportedMaterialNames, ((UnityEngine.Object)material).name) != -1))
				{
					continue;
				}
				// One supported material is enough to make the check powered.
				if (!poweredShadowRenderChecks.Contains(shadowRenderCheck))
				{
					poweredShadowRenderChecks.Add(shadowRenderCheck);
				}
				// A newly added material is not recolored here. It keeps its existing values until
				// the next state method runs.
				if (!shared.Contains(material))
				{
					shared.Add(material);
					UnityRuntimeServices.Update(enumerator, material);
				}
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}

	public virtual float GetCurrentLightIntensity()
	{
		return currentLightIntensity;
	}

	public virtual Color GetCurrentLightColor()
	{
		return currentLightColor;
	}

	public virtual Color GetCurrentMaterialEmissionColor()
	{
		return currentMaterialEmissionColor;
	}

	public virtual float GetCurrentMaterialEmissionGain()
	{
		return currentMaterialEmissionGain;
	}

	public virtual Color GetCurrentMaterialTintColor()
	{
		return currentMaterialTintColor;
	}

	public virtual LightState GetLightState()
	{
		return lightState;
	}

	/// <summary>
	/// Every state method follows the same order: cache the values, set ambient intensity, write
	/// shared material emission, tint the lightshafts, light the powered checks, then resize
	/// ceiling fixtures.
	/// </summary>
	public virtual void DoIlluminate()
	{
		currentLightIntensity = IlluminatedIntensity;
		currentLightColor = IlluminatedColor;
		currentMaterialEmissionColor = IlluminatedColor;
		currentMaterialEmissionGain = emissionGain;
		targetInteriorAmbientLightColor = InteriorAmbientLightColor;
		lightState = LightState.Illuminated;
		UpdateLevelAmbientIntensity(lightState);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(shared);
		try
		{
			while (enumerator.MoveNext())
			{
				Material material = (Material)RuntimeServices.Coerce(enumerator.Current, typeof(Material));
				material.SetColor("_EmissionColor", IlluminatedColor);
				UnityRuntimeServices.Update(enumerator, material);
				material.SetFloat("_EmissionGain", emissionGain);
				UnityRuntimeServices.Update(enumerator, material);
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(sharedLightshafts);
		try
		{
			while (enumerator2.MoveNext())
			{
				Material material2 = (Material)RuntimeServices.Coerce(enumerator2.Current, typeof(Material));
				Color color = IlluminatedColor * LightshaftModifier;
				color.a = lightshaftAlpha;
				// currentMaterialTintColor changes only inside this loop, so it tracks the tint of
				// the lightshaft entries.
				currentMaterialTintColor = color;
				material2.SetColor("_TintColor", color);
				UnityRuntimeServices.Update(enumerator2, material2);
			}
		}
		finally
		{
			IDisposable disposable2 = enumerator2 as IDisposable;
			if (disposable2 != null)
			{
				disposable2.Dispose();
			}
		}
		IEnumerator enumerator3 = UnityRuntimeServices.GetEnumerator(poweredShadowRenderChecks);
		try
		{
			while (enumerator3.MoveNext())
			{
				ShadowRenderCheck shadowRenderCheck = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator3.Current, typeof(ShadowRenderCheck));
				shadowRenderCheck.SetLightColor(IlluminatedColor);
				UnityRuntimeServices.Update(enumerator3, shadowRenderCheck);
				shadowRenderCheck.SetLightIntensity(currentLightIntensity);
				UnityRuntimeServices.Update(enumerator3, shadowRenderCheck);
			}
		}
		finally
		{
			IDisposable disposable3 = enumerator3 as IDisposable;
			if (disposable3 != null)
			{
				disposable3.Dispose();
			}
		}
		IEnumerator enumerator4 = UnityRuntimeServices.GetEnumerator(shadowRenderChecks);
		try
		{
			while (enumerator4.MoveNext())
			{
				ShadowRenderCheck shadowRenderCheck2 = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator4.Current, typeof(ShadowRenderCheck));
				// Only ceiling fixtures change range. Other fixture types keep whatever range they
				// had.
				if (shadowRenderCheck2.GetLightFixtureType() == LightFixtureType.Ceiling)
				{
					shadowRenderCheck2.SetRange(CeilingLightFixtureRange);
					UnityRuntimeServices.Update(enumerator4, shadowRenderCheck2);
				}
			}
		}
		finally
		{
			IDisposable disposable4 = enumerator4 as IDisposable;
			if (disposable4 != null)
			{
				disposable4.Dispose();
			}
		}
	}

	/// <summary>
	/// Differs from DoIlluminate in gain (times 0.9), ambient target and ceiling range (times 1.5).
	/// </summary>
	public virtual void DoDark()
	{
		currentLightIntensity = DarkIntensity;
		currentLightColor = DarkColor;
		currentMaterialEmissionColor = DarkColor;
		currentMaterialEmissionGain = emissionGain * 0.9f;
		targetInteriorAmbientLightColor = Color.black;
		// Sets the indoor ambient target to a 0.003 grey, which Update eases toward while indoors.
		targetInteriorAmbientLightColor.r = 0.003f;
		targetInteriorAmbientLightColor.g = 0.003f;
		targetInteriorAmbientLightColor.b = 0.003f;
		lightState = LightState.Dark;
		UpdateLevelAmbientIntensity(lightState);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(shared);
		try
		{
			while (enumerator.MoveNext())
			{
				Material material = (Material)RuntimeServices.Coerce(enumerator.Current, typeof(Material));
				material.SetColor("_EmissionColor", DarkColor);
				UnityRuntimeServices.Update(enumerator, material);
				material.SetFloat("_EmissionGain", emissionGain * 0.9f);
				UnityRuntimeServices.Update(enumerator, material);
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(sharedLightshafts);
		try
		{
			while (enumerator2.MoveNext())
			{
				Material material2 = (Material)RuntimeServices.Coerce(enumerator2.Current, typeof(Material));
				Color color = DarkColor * LightshaftModifier;
				color.a = lightshaftAlpha;
				currentMaterialTintColor = color;
				material2.SetColor("_TintColor", color);
				UnityRuntimeServices.Update(enumerator2, material2);
			}
		}
		finally
		{
			IDisposable disposable2 = enumerator2 as IDisposable;
			if (disposable2 != null)
			{
				disposable2.Dispose();
			}
		}
		IEnumerator enumerator3 = UnityRuntimeServices.GetEnumerator(poweredShadowRenderChecks);
		try
		{
			while (enumerator3.MoveNext())
			{
				ShadowRenderCheck shadowRenderCheck = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator3.Current, typeof(ShadowRenderCheck));
				shadowRenderCheck.SetLightColor(DarkColor);
				UnityRuntimeServices.Update(enumerator3, shadowRenderCheck);
				shadowRenderCheck.SetLightIntensity(currentLightIntensity);
				UnityRuntimeServices.Update(enumerator3, shadowRenderCheck);
			}
		}
		finally
		{
			IDisposable disposable3 = enumerator3 as IDisposable;
			if (disposable3 != null)
			{
				disposable3.Dispose();
			}
		}
		IEnumerator enumerator4 = UnityRuntimeServices.GetEnumerator(shadowRenderChecks);
		try
		{
			while (enumerator4.MoveNext())
			{
				ShadowRenderCheck shadowRenderCheck2 = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator4.Current, typeof(ShadowRenderCheck));
				if (shadowRenderCheck2.GetLightFixtureType() == LightFixtureType.Ceiling)
				{
					shadowRenderCheck2.SetRange(CeilingLightFixtureRange * 1.5f);
					UnityRuntimeServices.Update(enumerator4, shadowRenderCheck2);
				}
			}
		}
		finally
		{
			IDisposable disposable4 = enumerator4 as IDisposable;
			if (disposable4 != null)
			{
				disposable4.Dispose();
			}
		}
	}

	/// <summary>
	/// Like DoDark, with gain times 0.95, a 0.007 grey ambient target and ceiling range times 1.85.
	/// </summary>
	public virtual void DoDim()
	{
		currentLightIntensity = DimIntensity;
		currentLightColor = DimColor;
		currentMaterialEmissionColor = DimColor;
		currentMaterialEmissionGain = emissionGain * 0.95f;
		targetInteriorAmbientLightColor = Color.black;
		targetInteriorAmbientLightColor.r = 0.007f;
		targetInteriorAmbientLightColor.g = 0.007f;
		targetInteriorAmbientLightColor.b = 0.007f;
		lightState = LightState.Dim;
		UpdateLevelAmbientIntensity(lightState);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(shared);
		try
		{
			while (enumerator.MoveNext())
			{
				Material material = (Material)RuntimeServices.Coerce(enumerator.Current, typeof(Material));
				material.SetColor("_EmissionColor", DimColor);
				UnityRuntimeServices.Update(enumerator, material);
				material.SetFloat("_EmissionGain", emissionGain * 0.95f);
				UnityRuntimeServices.Update(enumerator, material);
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(sharedLightshafts);
		try
		{
			while (enumerator2.MoveNext())
			{
				Material material2 = (Material)RuntimeServices.Coerce(enumerator2.Current, typeof(Material));
				Color color = DimColor * LightshaftModifier;
				color.a = lightshaftAlpha;
				currentMaterialTintColor = color;
				material2.SetColor("_TintColor", color);
				UnityRuntimeServices.Update(enumerator2, material2);
			}
		}
		finally
		{
			IDisposable disposable2 = enumerator2 as IDisposable;
			if (disposable2 != null)
			{
				disposable2.Dispose();
			}
		}
		IEnumerator enumerator3 = UnityRuntimeServices.GetEnumerator(poweredShadowRenderChecks);
		try
		{
			while (enumerator3.MoveNext())
			{
				ShadowRenderCheck shadowRenderCheck = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator3.Current, typeof(ShadowRenderCheck));
				shadowRenderCheck.SetLightColor(DimColor);
				UnityRuntimeServices.Update(enumerator3, shadowRenderCheck);
				shadowRenderCheck.SetLightIntensity(currentLightIntensity);
				UnityRuntimeServices.Update(enumerator3, shadowRenderCheck);
			}
		}
		finally
		{
			IDisposable disposable3 = enumerator3 as IDisposable;
			if (disposable3 != null)
			{
				disposable3.Dispose();
			}
		}
		IEnumerator enumerator4 = UnityRuntimeServices.GetEnumerator(shadowRenderChecks);
		try
		{
			while (enumerator4.MoveNext())
			{
				ShadowRenderCheck shadowRenderCheck2 = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator4.Current, typeof(ShadowRenderCheck));
				if (shadowRenderCheck2.GetLightFixtureType() == LightFixtureType.Ceiling)
				{
					shadowRenderCheck2.SetRange(CeilingLightFixtureRange * 1.85f);
					UnityRuntimeServices.Update(enumerator4, shadowRenderCheck2);
				}
			}
		}
		finally
		{
			IDisposable disposable4 = enumerator4 as IDisposable;
			if (disposable4 != null)
			{
				disposable4.Dispose();
			}
		}
	}

	/// <summary>
	/// Uses full intensity with the warning colour and calls PlayLabAlarm with a 15-second
	/// interval.
	/// </summary>
	public virtual void DoWarning()
	{
		currentLightIntensity = IlluminatedIntensity;
		currentLightColor = WarningColor;
		currentMaterialEmissionColor = WarningColor;
		currentMaterialEmissionGain = emissionGain;
		targetInteriorAmbientLightColor = InteriorAmbientLightColor;
		PlayLabAlarm(15);
		lightState = LightState.Warning;
		UpdateLevelAmbientIntensity(lightState);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(shared);
		try
		{
			while (enumerator.MoveNext())
			{
				Material material = (Material)RuntimeServices.Coerce(enumerator.Current, typeof(Material));
				material.SetColor("_EmissionColor", WarningColor);
				UnityRuntimeServices.Update(enumerator, material);
				material.SetFloat("_EmissionGain", emissionGain);
				UnityRuntimeServices.Update(enumerator, material);
				// Only this state also writes _TintColor on the shared fixture materials. Other
				// states leave that value as the warning colour.
				material.SetColor("_TintColor", WarningColor);
				UnityRuntimeServices.Update(enumerator, material);
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(sharedLightshafts);
		try
		{
			while (enumerator2.MoveNext())
			{
				Material material2 = (Material)RuntimeServices.Coerce(enumerator2.Current, typeof(Material));
				Color color = WarningColor * LightshaftModifier;
				color.a = lightshaftAlpha;
				currentMaterialTintColor = color;
				material2.SetColor("_TintColor", color);
				UnityRuntimeServices.Update(enumerator2, material2);
			}
		}
		finally
		{
			IDisposable disposable2 = enumerator2 as IDisposable;
			if (disposable2 != null)
			{
				disposable2.Dispose();
			}
		}
		IEnumerator enumerator3 = UnityRuntimeServices.GetEnumerator(poweredShadowRenderChecks);
		try
		{
			while (enumerator3.MoveNext())
			{
				ShadowRenderCheck shadowRenderCheck = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator3.Current, typeof(ShadowRenderCheck));
				shadowRenderCheck.SetLightColor(WarningColor);
				UnityRuntimeServices.Update(enumerator3, shadowRenderCheck);
				shadowRenderCheck.SetLightIntensity(currentLightIntensity);
				UnityRuntimeServices.Update(enumerator3, shadowRenderCheck);
			}
		}
		finally
		{
			IDisposable disposable3 = enumerator3 as IDisposable;
			if (disposable3 != null)
			{
				disposable3.Dispose();
			}
		}
		IEnumerator enumerator4 = UnityRuntimeServices.GetEnumerator(shadowRenderChecks);
		try
		{
			while (enumerator4.MoveNext())
			{
				ShadowRenderCheck shadowRenderCheck2 = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator4.Current, typeof(ShadowRenderCheck));
				if (shadowRenderCheck2.GetLightFixtureType() == LightFixtureType.Ceiling)
				{
					shadowRenderCheck2.SetRange(CeilingLightFixtureRange);
					UnityRuntimeServices.Update(enumerator4, shadowRenderCheck2);
				}
			}
		}
		finally
		{
			IDisposable disposable4 = enumerator4 as IDisposable;
			if (disposable4 != null)
			{
				disposable4.Dispose();
			}
		}
	}

	/// <summary>
	/// Like DoWarning, with the alert colour and a 10-second alarm interval, and without the tint
	/// write on shared materials.
	/// </summary>
	public virtual void DoAlert()
	{
		currentLightIntensity = IlluminatedIntensity;
		currentLightColor = AlertColor;
		currentMaterialEmissionColor = AlertColor;
		currentMaterialEmissionGain = emissionGain;
		targetInteriorAmbientLightColor = InteriorAmbientLightColor;
		PlayLabAlarm(10);
		lightState = LightState.Alert;
		UpdateLevelAmbientIntensity(lightState);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(shared);
		try
		{
			while (enumerator.MoveNext())
			{
				Material material = (Material)RuntimeServices.Coerce(enumerator.Current, typeof(Material));
				material.SetColor("_EmissionColor", AlertColor);
				UnityRuntimeServices.Update(enumerator, material);
				material.SetFloat("_EmissionGain", emissionGain);
				UnityRuntimeServices.Update(enumerator, material);
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(sharedLightshafts);
		try
		{
			while (enumerator2.MoveNext())
			{
				Material material2 = (Material)RuntimeServices.Coerce(enumerator2.Current, typeof(Material));
				Color color = AlertColor * LightshaftModifier;
				color.a = lightshaftAlpha;
				currentMaterialTintColor = color;
				material2.SetColor("_TintColor", color);
				UnityRuntimeServices.Update(enumerator2, material2);
			}
		}
		finally
		{
			IDisposable disposable2 = enumerator2 as IDisposable;
			if (disposable2 != null)
			{
				disposable2.Dispose();
			}
		}
		IEnumerator enumerator3 = UnityRuntimeServices.GetEnumerator(poweredShadowRenderChecks);
		try
		{
			while (enumerator3.MoveNext())
			{
				ShadowRenderCheck shadowRenderCheck = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator3.Current, typeof(ShadowRenderCheck));
				shadowRenderCheck.SetLightColor(AlertColor);
				UnityRuntimeServices.Update(enumerator3, shadowRenderCheck);
				shadowRenderCheck.SetLightIntensity(currentLightIntensity);
				UnityRuntimeServices.Update(enumerator3, shadowRenderCheck);
			}
		}
		finally
		{
			IDisposable disposable3 = enumerator3 as IDisposable;
			if (disposable3 != null)
			{
				disposable3.Dispose();
			}
		}
		IEnumerator enumerator4 = UnityRuntimeServices.GetEnumerator(shadowRenderChecks);
		try
		{
			while (enumerator4.MoveNext())
			{
				ShadowRenderCheck shadowRenderCheck2 = (ShadowRenderCheck)RuntimeServices.Coerce(enumerator4.Current, typeof(ShadowRenderCheck));
				if (shadowRenderCheck2.GetLightFixtureType() == LightFixtureType.Ceiling)
				{
					shadowRenderCheck2.SetRange(CeilingLightFixtureRange);
					UnityRuntimeServices.Update(enumerator4, shadowRenderCheck2);
				}
			}
		}
		finally
		{
			IDisposable disposable4 = enumerator4 as IDisposable;
			if (disposable4 != null)
			{
				disposable4.Dispose();
			}
		}
	}

	/// <summary>
	/// Moves lastAlarmSound forward only when more than durationIncrement seconds have passed. For
	/// example, with a last time of 100, a call at 110 with 15 changes nothing, while a call at 116
	/// sets it to 116.
	/// </summary>
	private void PlayLabAlarm(int durationIncrement)
	{
		if (!(Time.time - lastAlarmSound <= (float)durationIncrement))
		{
			lastAlarmSound = Time.time;
		}
	}

	/// <summary>
	/// Broadcasts the power message at most once per durationIncrement seconds, using the same
	/// timestamp check on lastSolarSound.
	/// </summary>
	private void PlaySolarPanelMisalignmentError(int durationIncrement)
	{
		if (!(Time.time - lastSolarSound <= (float)durationIncrement))
		{
			ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage("SolarPanelInsufficientPower"));
			lastSolarSound = Time.time;
		}
	}

	public virtual void SetHoldCurrentLightState(bool s)
	{
		holdCurrentLightState = s;
	}

	/// <summary>
	/// Endless coroutine. Each pass uses this priority: alert flag, warning flag, energy below 1
	/// (Dark), night while indoors (Dim), otherwise Illuminated. Then it waits 5 seconds.
	/// </summary>
	public virtual IEnumerator HandleLights()
	{
		DoIlluminate();
		int evacuationCounter = default(int);
		// The level resource is fetched once, so energy is always read from the level that was
		// current when the coroutine started.
		LevelResource levelResource = resourceManager.GetCurrentLevelResource();
		while (true)
		{
			// The hold flag is read only at the start of a pass. A hold set during the 2-second
			// wait does not stop that pass.
			if (!holdCurrentLightState)
			{
				if (gameDataManager.GetPlayerData("facility_alert_state", false))
				{
					// While the alert flag stays set, each pass flips to Illuminated, waits 2
					// seconds, then reapplies Alert. The lights alternate about 2 seconds lit and
					// 5 seconds alert.
					if (lightState != LightState.Illuminated)
					{
						DoIlluminate();
					}
					yield return (object)new WaitForSeconds(2f);
					if (lightState != LightState.Alert)
					{
						DoAlert();
						// Counts alert passes. Count 1 broadcasts ExtractionProtocol and counts
						// above 5 reset to 0, so the broadcast repeats every sixth pass: 1, 2, 3,
						// 4, 5, 6→0, then 1 again.
						evacuationCounter++;
					}
					if (evacuationCounter == 1)
					{
						ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage("ExtractionProtocol"));
					}
					else if (evacuationCounter > 5)
					{
						evacuationCounter = 0;
					}
				}
				else if (gameDataManager.GetPlayerData("facility_warning_state", false))
				{
					// Same 2-second flash pattern as the alert branch, but with no counter or
					// broadcast.
					if (lightState != LightState.Illuminated)
					{
						DoIlluminate();
					}
					yield return (object)new WaitForSeconds(2f);
					if (lightState != LightState.Warning)
					{
						DoWarning();
					}
				}
				else if (!(levelResource.GetTotalEnergy() >= 1f))
				{
					if (lightState != LightState.Dark)
					{
						DoDark();
					}
				}
				else if ((bool)(UnityEngine.Object)gameTime && gameTime.IsNight())
				{
					// At night the state changes to Dim only while the player is indoors. Outdoors
					// at night, the current state is kept.
					if ((bool)(UnityEngine.Object)playerHelmet && playerHelmet.IsIndoors() && lightState != LightState.Dim)
					{
						DoDim();
					}
				}
				else if (lightState != LightState.Illuminated)
				{
					DoIlluminate();
				}
			}
			// The 5-second wait also runs while the light state is held.
			yield return (object)new WaitForSeconds(5f);
		}
	}

	public virtual void Main()
	{
	}
}
