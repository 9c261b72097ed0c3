/*
 * Drives two fog components on the same GameObject, a volumetric fog and a dynamic fog, from
 * per-scene presets, and adjusts the player's ambient dust particles for indoor or outdoor play.
 * Awake caches the player, helmet, dust particles and both fog components, then subscribes to
 * scene loads. Start and each qualifying scene load find the sun, schedule a dust update and call
 * InitializeFog, which either hands control away when a TimeOfDay object exists or snaps both fogs
 * to the scene's day preset through HandleTimeOfDay. HandleTimeOfDay blends every fog property
 * from one preset toward another; other code can steer its storm targets, fade the fog out and
 * supply transforms that flag when the player faces them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[System.Serializable]
public class DynamicFogPresets : MonoBehaviour
{
	public bool Enabled = true;
	/// <summary>
	/// Searched in order by GetDayPresetSetting and GetNightPresetSetting; entry 0 is the fallback
	/// when the active scene has no day preset, so InitializeFog needs at least one entry.
	/// </summary>
	public DynamicFogPresetSceneSetting[] PresetSettings;
	public bool DoDebug;
	[Tooltip("If the player looks in this direction based on a distance, then the fog settings will be minimized.  Useful for looking indoors while standing outdoors.")]
	Transform[] disableFogInDirection;
	/// <summary>
	/// Distance in world units within which a visible transform counts as faced;
	/// SetDisableFogInDirectionDistance replaces it.
	/// </summary>
	float disableFogInDirectionDistance = 24.0f;
	bool doDisableFogInDirection;

	public ParticleSystem.VelocityOverLifetimeModule PlayerAmbientDustParticleVelocityOverLifetime;
	
	Transform player;
	PlayerHelmet playerHelmet;
	VolumetricFogAndMist.VolumetricFog volumetricFog;
	DynamicFogAndMist.DynamicFog dynamicFog;
	ParticleSystem playerAmbientDustParticles;
	/// <summary>
	/// Snapshot of the dust velocity module taken in Awake, before any indoor or outdoor x velocity
	/// is written.
	/// </summary>
	ParticleSystem.VelocityOverLifetimeModule defaultPlayerAmbientDustParticlesVelocity;
	Transform _transform;
	/// <summary>
	/// Set for the duration of InitializeFog so Start and OnSceneLoaded do not start a second
	/// initialization while one is running.
	/// </summary>
	bool initializingFog;
	/// <summary>
	/// While false, HandleTimeOfDay takes volumetric alpha and distance falloff from the presets;
	/// once true, it blends them toward the storm targets instead.
	/// </summary>
	bool initialized;

	public float VolumetricFogFadeIn = 6.5f;
	/// <summary>
	/// While true, HandleTimeOfDay only fades both fog alphas toward zero and applies no preset
	/// values.
	/// </summary>
	bool isSceneChanging = false;

	float disableFogInDirectionCounter = 0;

	/// <summary>
	/// Storm targets used by HandleTimeOfDay once initialized; targetDistanceFallOff stays 0 until
	/// SetStormTargetDistanceFallOff is called, and targetStormDistance goes back to 72 on every
	/// scene load.
	/// </summary>
	float targetStormAlpha = 0.87f;
	float targetDistanceFallOff;
	float targetStormDistance = 72.0f;

	public bool DoUpdateMaterialProperties = true;
	
	bool isFacingDisableFogInDirection;

	bool didResetDynamicFogIndoors;
	bool didResetDynamicFogOutdoors;

	float debugCounter;

	float lightColorLerp;
	Color lastLightColor;

	/// <summary>
	/// Rate scale for the per-frame MoveTowards and Color.Lerp steps; with deltaTime 0.02 each call
	/// moves density or noise strength by at most 0.2 and blends colors 20% of the way.
	/// </summary>
	float expensiveAttrModifier = 10.0f;

	public virtual void Awake()
	{
		_transform = transform;
		// Needs a GameObject tagged Player that carries a PlayerManager and a child named
		// "Particle System Ambient Dust"; the fog components must sit on this same object.
		player = ((Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform)));
		
		PlayerManager pManager = ((PlayerManager)player.GetComponent(typeof(PlayerManager)));
		playerHelmet = pManager.GetPlayerHelmet();
		playerAmbientDustParticles = ((ParticleSystem)player.Find("Particle System Ambient Dust").GetComponent(typeof(ParticleSystem)));
		defaultPlayerAmbientDustParticlesVelocity = playerAmbientDustParticles.velocityOverLifetime;
		volumetricFog = ((VolumetricFogAndMist.VolumetricFog)_transform.GetComponent(typeof(VolumetricFogAndMist.VolumetricFog)));
		dynamicFog = ((DynamicFogAndMist.DynamicFog)_transform.GetComponent(typeof(DynamicFogAndMist.DynamicFog)));
		// Dynamic fog starts off; InitializeFog or HandleTimeOfDay switch it back on when the
		// preset asks for it.
		dynamicFog.enabled = false;
		volumetricFog.sunCopyColor = false;

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDestroy()
	{
		// Removes the handler so a destroyed instance is not called on later scene loads.
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	public virtual void SetDisableFogInDirectionTransform(Transform[] ts)
	{
		disableFogInDirection = ts;
		// Passing null or an empty array keeps the previous on/off state of the direction check
		// rather than clearing it.
		if (disableFogInDirection != null && disableFogInDirection.Length > 0)
			doDisableFogInDirection = true;
	}

	public virtual void SetDisableFogInDirectionDistance(float dist)
	{
		disableFogInDirectionDistance = dist;
	}

	public virtual void OnSceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		isSceneChanging = false;
		// These three scenes get no fog setup, and the handler unsubscribes itself, so this
		// instance stops reacting to any later scene loads.
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "EscapeLoadGame")
		{
			// Cleared so the first HandleTimeOfDay pass for the new scene takes alpha and falloff
			// from the preset instead of the storm targets.
			initialized = false;
			FindSun();
			StartCoroutine(WaitUpdatePlayerAmbientDustParticles());
			if (!initializingFog)
				InitializeTimeOfDay();
		}
		targetStormDistance = 72.0f;
	}

	public virtual System.Collections.IEnumerator WaitUpdatePlayerAmbientDustParticles()
	{
		// The half-second wait gives the player helmet time to report the new scene's indoor state
		// before the dust direction is chosen.
		yield return new WaitForSeconds(0.5f);
		UpdatePlayerAmbientDustParticles();
	}

	public virtual void UpdatePlayerAmbientDustParticles()
	{
		// Writing through the velocity module changes the live particle system: a slight negative
		// x drift indoors, a strong positive x drift outdoors.
		if (playerHelmet.IsInIndoorLevel() || playerHelmet.IsIndoors())
		{
			ParticleSystem.VelocityOverLifetimeModule vel = playerAmbientDustParticles.velocityOverLifetime;
			vel.x = -0.05f;
		}
		else
		{
			ParticleSystem.VelocityOverLifetimeModule vel = playerAmbientDustParticles.velocityOverLifetime;
			vel.x = 3.3f;
		}
	}

	public virtual void InitializeTimeOfDay()
	{
		InitializeFog();
		initialized = true;
	}

	public virtual void InitializeFog()
	{
		initializingFog = true;
		// A GameObject named TimeOfDay takes over fog control, so both fog components are simply
		// disabled here and no preset is applied.
		if (GameObject.Find("TimeOfDay"))
		{
			if (volumetricFog.enabled)
				volumetricFog.enabled = false;
			if (dynamicFog.enabled)
				dynamicFog.enabled = false;
		}
		else
		{
			if (!volumetricFog.enabled)
				volumetricFog.enabled = true;
			if (!dynamicFog.enabled)
				dynamicFog.enabled = true;
			DynamicFogPresetSceneSetting setting = null;
			DynamicFogPresetSceneSetting daySetting = GetDayPresetSetting();
			if (daySetting != null)
				setting = daySetting;
			else
				setting = PresetSettings[0];
			// Passing the same preset as both ends with deltaValue 1 and deltaTime 1 snaps every
			// blended property to that preset; the colors reach it because Color.Lerp clamps 10
			// down to 1, while density and noise strength move by at most 10 toward it.
			HandleTimeOfDay(setting, setting, 1.0f, 1.0f);
		}
		// Set only after HandleTimeOfDay, so that first pass still runs with initialized false and
		// applies the preset alpha.
		initialized = true;
		initializingFog = false;
	}

	public virtual bool IsInitialized()
	{
		return initialized;
	}

	public virtual void StartSceneChange() 
	{
		isSceneChanging = true;
	}

	public virtual System.Collections.IEnumerator FadeOutFog(float duration)
	{
		// Blocks HandleTimeOfDay from reapplying preset alphas while this coroutine fades them.
		isSceneChanging = true;
		float startTime  = Time.time;
		float timeDiff = Time.time - startTime;
		 
		float amount = 0;
		float alphaFrom = volumetricFog.alpha;
		float dynamFrom = dynamicFog.alpha;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep easing, 6t^5 - 15t^4 + 10t^3: t = 0.25 gives about 0.10 and t = 0.5
			// gives 0.5, so the fade starts and ends gently.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			volumetricFog.alpha = Mathf.Lerp(alphaFrom, 0, amount);
			dynamicFog.alpha = Mathf.Lerp(dynamFrom, 0, amount);
			// On the last pass timeDiff has reached duration, amount is at least 1 and Mathf.Lerp
			// clamps, so both alphas end at exactly 0 before the loop exits.
			yield return null;
		}
	}

	public virtual void Start()
	{
		isSceneChanging = false;
		volumetricFog.character = ((Component)player).gameObject;
		// With no presets nothing is initialized here, which also keeps InitializeFog from reading
		// PresetSettings[0].
		if (PresetSettings.Length > 0)
		{
			FindSun();
			StartCoroutine(WaitUpdatePlayerAmbientDustParticles());
			if (!initializingFog)
				InitializeTimeOfDay();
		}
	}

	public virtual void FindSun()
	{
		GameObject sun = GameObject.Find("Sun Light");
		if (sun)
			volumetricFog.sun = sun;
		else
			volumetricFog.sun = null;
	}

	public virtual DynamicFogPresetSceneSetting GetDayPresetSetting()
	{
		DynamicFogPresetSceneSetting[] settings = PresetSettings;
		for (int i = 0; i < settings.Length; i++)
		{
			// A preset matches when its sceneNames contain the active scene's name and it is
			// tagged Day; the first match wins and null means none.
			if (CollectionUtility.IndexOf(settings[i].sceneNames, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name) != -1 && settings[i].timeOfDay == DynamicFogTimeOfDay.Day)
				return settings[i];
		}
		return null;
	}

	public virtual DynamicFogPresetSceneSetting GetNightPresetSetting()
	{
		DynamicFogPresetSceneSetting[] settings = PresetSettings;
		for (int i = 0; i < settings.Length; i++)
		{
			// Same search as GetDayPresetSetting, but for the first preset tagged Night.
			if (CollectionUtility.IndexOf(settings[i].sceneNames, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name) != -1 && settings[i].timeOfDay == DynamicFogTimeOfDay.Night)
				return settings[i];
		}
		return null;
	}

	public virtual void HandleDisableFogInDirection(float deltaTime)
	{
		if (doDisableFogInDirection)
		{
			// The view and distance test runs only once more than 0.3 seconds have built up, and
			// the counter grows after the check, so the first test comes on the call after that
			// mark.
			if (disableFogInDirectionCounter > 0.3f)
			{
				disableFogInDirectionCounter = 0;
				bool disable = false;
				foreach (Transform t in disableFogInDirection)
				{
					// isFacingDisableFogInDirection becomes true as soon as any one transform is
					// both in view and closer than disableFogInDirectionDistance.
					bool isInView = PhysicsUtility.IsPositionInView(player, t.position, 95);
					float dist = Vector3.Distance(player.position, t.position);
					if (isInView && dist < disableFogInDirectionDistance)
					{
						disable = true;
						break;
					}
				}
				isFacingDisableFogInDirection = disable;
			}
			disableFogInDirectionCounter += deltaTime;
		}
	}

	public virtual void SetStormTargetAlpha(float target)
	{
		targetStormAlpha = target;
	}

	public virtual void SetStormTargetDistanceFallOff(float target)
	{
		targetDistanceFallOff = target;
	}

	public virtual void SetStormTargetDistance(float target)
	{
		targetStormDistance = target;
	}

	/// <summary>
	/// deltaValue is the blend fraction from fromSetting to toSetting for the per-property Lerps,
	/// while deltaTime scales the rate-based steps that chase the current values toward targets.
	/// </summary>
	public virtual void HandleTimeOfDay(DynamicFogPresetSceneSetting fromSetting, DynamicFogPresetSceneSetting toSetting, float deltaValue, float deltaTime)
	{
		// The enabled state follows toSetting before the scene-change check, so it still changes
		// while the fog is fading out.
		if (toSetting.presetSetting.volumetricFogEnabled)
		{
			if (!volumetricFog.enabled)
				volumetricFog.enabled = true;
		}
		else
		{
			if (volumetricFog.enabled)
				volumetricFog.enabled = false;
		}

		if (isSceneChanging)
		{
			// Each call removes deltaTime * 10 of the remaining alpha; at deltaTime 0.02 that is
			// 20% per frame.
			volumetricFog.alpha = Mathf.Lerp(volumetricFog.alpha, 0, deltaTime * 10);
			dynamicFog.alpha = Mathf.Lerp(dynamicFog.alpha, 0, deltaTime * 10);
		}
		else if (Enabled)
		{
			if (volumetricFog.enabled)
			{
				if (!Mathf.Approximately(volumetricFog.density, toSetting.presetSetting.density))
				{
					// Density and noise strength move by a fixed amount per call instead of a
					// fraction, and are skipped once approximately equal to the target.
					volumetricFog.density = Mathf.MoveTowards(volumetricFog.density, toSetting.presetSetting.density, expensiveAttrModifier * deltaTime);
				}
				if (!Mathf.Approximately(volumetricFog.noiseStrength, toSetting.presetSetting.noiseStrength))
				{
					volumetricFog.noiseStrength = Mathf.MoveTowards(volumetricFog.noiseStrength, toSetting.presetSetting.noiseStrength, expensiveAttrModifier * deltaTime);
				}
				if (!Mathf.Approximately(volumetricFog.color.r, toSetting.presetSetting.albedo.r) || !Mathf.Approximately(volumetricFog.color.g, toSetting.presetSetting.albedo.g) || !Mathf.Approximately(volumetricFog.color.b, toSetting.presetSetting.albedo.b) || !Mathf.Approximately(volumetricFog.color.a, toSetting.presetSetting.albedo.a))
				{
					volumetricFog.color = Color.Lerp(volumetricFog.color, toSetting.presetSetting.albedo, expensiveAttrModifier * deltaTime);
				}
				if (!Mathf.Approximately(volumetricFog.lightColor.r, toSetting.presetSetting.lightColor.r) || !Mathf.Approximately(volumetricFog.lightColor.g, toSetting.presetSetting.lightColor.g) || !Mathf.Approximately(volumetricFog.lightColor.b, toSetting.presetSetting.lightColor.b) || !Mathf.Approximately(volumetricFog.lightColor.a, toSetting.presetSetting.lightColor.a))
				{
					volumetricFog.lightColor = Color.Lerp(volumetricFog.lightColor, toSetting.presetSetting.lightColor, expensiveAttrModifier * deltaTime);
				}

				// Indoors in an outdoor level, both distances ease toward twice their targets,
				// pushing the fog farther away.
				if (playerHelmet.IsIndoors() && !playerHelmet.IsInIndoorLevel())
				{
					volumetricFog.distance = Mathf.Lerp(volumetricFog.distance, targetStormDistance * 2, deltaValue);
					dynamicFog.distance = Mathf.Lerp(dynamicFog.distance, toSetting.presetSetting.dynamicFogDistance * 2, deltaValue);
				}
				else
				{
					// Outdoors the volumetric distance starts from the preset and reaches
					// targetStormDistance once deltaValue hits 0.1; at deltaValue 0.05 it sits
					// halfway between the two.
					volumetricFog.distance = Mathf.Lerp(fromSetting.presetSetting.distance, targetStormDistance, deltaValue * 10);
					dynamicFog.distance = Mathf.Lerp(fromSetting.presetSetting.dynamicFogDistance, toSetting.presetSetting.dynamicFogDistance, deltaValue * 5);
				}
				UpdatePlayerAmbientDustParticles();
				volumetricFog.maxFogLength = Mathf.Lerp(fromSetting.presetSetting.maxDistance, toSetting.presetSetting.maxDistance, deltaValue);
				volumetricFog.maxFogLengthFallOff = Mathf.Lerp(fromSetting.presetSetting.maxDistanceFallOff, toSetting.presetSetting.maxDistanceFallOff, deltaValue);
				volumetricFog.noiseScale = Mathf.Lerp(fromSetting.presetSetting.noiseScale, toSetting.presetSetting.noiseScale, deltaValue);
				if (toSetting.presetSetting.relativeToCamera)
				{
					volumetricFog.baselineRelativeToCamera = true;
					volumetricFog.baselineRelativeToCameraDelay = toSetting.presetSetting.delay;
				}
				else
					volumetricFog.baselineRelativeToCamera = false;
				volumetricFog.height = Mathf.Lerp(fromSetting.presetSetting.height, toSetting.presetSetting.height, deltaValue);
				volumetricFog.baselineHeight = Mathf.Lerp(fromSetting.presetSetting.baselineHeight, toSetting.presetSetting.baselineHeight, deltaValue);
				// Uses the current initialized flag: on the first pass after a scene load, alpha
				// and falloff come from the presets; afterwards alpha chases targetStormAlpha and
				// falloff blends toward targetDistanceFallOff.
				if (!initialized)
				{
					volumetricFog.alpha = Mathf.Lerp(fromSetting.presetSetting.alpha, toSetting.presetSetting.alpha, deltaValue);
					volumetricFog.distanceFallOff = Mathf.Lerp(fromSetting.presetSetting.distanceFallOff, toSetting.presetSetting.distanceFallOff, deltaValue);
				}
				else
				{
					volumetricFog.alpha = Mathf.Lerp(volumetricFog.alpha, targetStormAlpha, deltaTime * 10);
					volumetricFog.distanceFallOff = Mathf.Lerp(fromSetting.presetSetting.distanceFallOff, targetDistanceFallOff, deltaValue * 10.0f);
				}
				debugCounter += Time.deltaTime;
				volumetricFog.specularColor = Color.Lerp(fromSetting.presetSetting.specularColor, toSetting.presetSetting.specularColor, deltaValue);
				volumetricFog.specularThreshold = Mathf.Lerp(fromSetting.presetSetting.specularThreshold, toSetting.presetSetting.specularThreshold, deltaValue);
				volumetricFog.specularIntensity = Mathf.Lerp(fromSetting.presetSetting.specularIntensity, toSetting.presetSetting.specularIntensity, deltaValue);
				volumetricFog.lightIntensity = Mathf.Lerp(fromSetting.presetSetting.lightIntensity, toSetting.presetSetting.lightIntensity, deltaValue);
				volumetricFog.speed = Mathf.Lerp(fromSetting.presetSetting.windSpeed, toSetting.presetSetting.windSpeed, deltaValue);
				volumetricFog.skyHaze = Mathf.Lerp(fromSetting.presetSetting.skyHaze, toSetting.presetSetting.skyHaze, deltaValue);
				volumetricFog.skyColor = Color.Lerp(fromSetting.presetSetting.skyColor, toSetting.presetSetting.skyColor, deltaValue);
				volumetricFog.skySpeed = Mathf.Lerp(fromSetting.presetSetting.skySpeed, toSetting.presetSetting.skySpeed, deltaValue);
				volumetricFog.skyNoiseStrength = Mathf.Lerp(fromSetting.presetSetting.skyNoiseStrength, toSetting.presetSetting.skyNoiseStrength, deltaValue);
				volumetricFog.skyAlpha = Mathf.Lerp(fromSetting.presetSetting.skyAlpha, toSetting.presetSetting.skyAlpha, deltaValue);
				volumetricFog.skyDepth = Mathf.Lerp(fromSetting.presetSetting.skyDepth, toSetting.presetSetting.skyDepth, deltaValue);
				volumetricFog.fogVoidRadius = Mathf.Lerp(fromSetting.presetSetting.fogVoidRadius, toSetting.presetSetting.fogVoidRadius, deltaValue);
				volumetricFog.fogVoidHeight = Mathf.Lerp(fromSetting.presetSetting.fogVoidHeight, toSetting.presetSetting.fogVoidHeight, deltaValue);
				volumetricFog.fogVoidDepth = Mathf.Lerp(fromSetting.presetSetting.fogVoidDepth, toSetting.presetSetting.fogVoidDepth, deltaValue);
				volumetricFog.fogVoidFallOff = Mathf.Lerp(fromSetting.presetSetting.fogVoidFallOff, toSetting.presetSetting.fogVoidFallOff, deltaValue);
			}
			// The dynamic fog is switched on or off from toSetting, and its properties are blended
			// only while it is enabled.
			if (toSetting.presetSetting.dynamicFogEnabled)
			{
				if (!dynamicFog.enabled)
					dynamicFog.enabled = true;
			}
			else
			{
				if (dynamicFog.enabled)
					dynamicFog.enabled = false;
			}
			
			if (dynamicFog.enabled)
			{
				dynamicFog.alpha = Mathf.Lerp(fromSetting.presetSetting.dynamicFogAlpha, toSetting.presetSetting.dynamicFogAlpha, deltaValue);
				dynamicFog.noiseStrength = Mathf.Lerp(fromSetting.presetSetting.dynamicFogNoiseStrength, toSetting.presetSetting.dynamicFogNoiseStrength, deltaValue);
				dynamicFog.distanceFallOff = Mathf.Lerp(fromSetting.presetSetting.dynamicFogDistanceFallOff, toSetting.presetSetting.dynamicFogDistanceFallOff, deltaValue);
				dynamicFog.maxDistance = Mathf.Lerp(fromSetting.presetSetting.dynamicFogMaxDistance, toSetting.presetSetting.dynamicFogMaxDistance, deltaValue);
				dynamicFog.maxDistanceFallOff = Mathf.Lerp(fromSetting.presetSetting.dynamicFogMaxDistanceFallOff, toSetting.presetSetting.dynamicFogMaxDistanceFallOff, deltaValue);
				dynamicFog.height = Mathf.Lerp(fromSetting.presetSetting.dynamicFogHeight, toSetting.presetSetting.dynamicFogHeight, deltaValue);
				dynamicFog.heightFallOff = Mathf.Lerp(fromSetting.presetSetting.dynamicFogHeightFallOff, toSetting.presetSetting.dynamicFogHeightFallOff, deltaValue);
				dynamicFog.baselineHeight = Mathf.Lerp(fromSetting.presetSetting.dynamicFogBaselineHeight, toSetting.presetSetting.dynamicFogBaselineHeight, deltaValue);
				dynamicFog.turbulence = Mathf.Lerp(fromSetting.presetSetting.dynamicFogTurbulence, toSetting.presetSetting.dynamicFogTurbulence, deltaValue);
				dynamicFog.speed = Mathf.Lerp(fromSetting.presetSetting.dynamicFogSpeed, toSetting.presetSetting.dynamicFogSpeed, deltaValue);
				dynamicFog.color = Color.Lerp(fromSetting.presetSetting.dynamicFogColor1, toSetting.presetSetting.dynamicFogColor1, deltaValue);
				dynamicFog.color2 = Color.Lerp(fromSetting.presetSetting.dynamicFogColor2, toSetting.presetSetting.dynamicFogColor2, deltaValue);
				dynamicFog.skyHaze = Mathf.Lerp(fromSetting.presetSetting.dynamicFogSkyHaze, toSetting.presetSetting.dynamicFogSkyHaze, deltaValue);
				dynamicFog.skySpeed = Mathf.Lerp(fromSetting.presetSetting.dynamicFogSkyHazeSpeed, toSetting.presetSetting.dynamicFogSkyHazeSpeed, deltaValue);
				dynamicFog.skyNoiseStrength = Mathf.Lerp(fromSetting.presetSetting.dynamicFogSkyHazeNoiseStrength, toSetting.presetSetting.dynamicFogSkyHazeNoiseStrength, deltaValue);
				dynamicFog.skyAlpha = Mathf.Lerp(fromSetting.presetSetting.dynamicFogSkyHazeAlpha, toSetting.presetSetting.dynamicFogSkyHazeAlpha, deltaValue);
				// Lets other code skip the per-call material refresh by clearing
				// DoUpdateMaterialProperties.
				if (DoUpdateMaterialProperties)
					dynamicFog.UpdateMaterialProperties();
			}
		}
	}

	/// <summary>
	/// True only when all four channels are approximately equal; the checks stop at the first
	/// channel that differs.
	/// </summary>
	public virtual bool IsCloseEnough(Color v1, Color v2)
	{
		bool val = Mathf.Approximately(v1.r, v2.r);
		if (val)
			val = Mathf.Approximately(v1.g, v2.g);
		if (val)
			val = Mathf.Approximately(v1.b, v2.b);
		if (val)
			val = Mathf.Approximately(v1.a, v2.a);
		return val;
	}
}
