/*
 * Runs one scene light per fixture, found among the children of this object's parent, and keeps
 * its intensity, shadows, light shaft, off-state cover and click sound in step. Awake finds the
 * light, the cover and the player camera. Start registers with the ShadowRenderManager on the
 * CullingManager object and restores the saved on and locked flags. TurnOn, TurnOff, the flicker
 * coroutines and the timed Handle methods only set targetLightIntensity and the on flag; Update
 * eases the light toward that target and enables or disables it. The busy flag stops flicker
 * sequences from overlapping.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ShadowRenderCheck : MonoBehaviour
{
	public bool PulsateLights;

	/// <summary>
	/// When set, TurnOn refuses to light the fixture and HandleOffByPDK keeps turning it off until
	/// gameDataManager reports this key; after that the check is dropped.
	/// </summary>
	[Tooltip("Keep the light off until this PDK is set. This trumps most other functionality, until the light turns on then all functionality works")]
	public string OffUntilPDK;

	/// <summary>
	/// When set, HandleFlickerByPDK starts a 2.5 second flicker every 2.7 to 3.25 seconds while the
	/// key is absent, and TurnOn stays blocked.
	/// </summary>
	[Tooltip("Flicker the light until a PDK is set, then go back to normal")]
	public string FlickerUntilPDK;

	[Tooltip("If true, these lights will attempt to stay on forever")]
	public bool LeaveOn;

	[Tooltip("If true, these lights will only be dimmed when turned off")]
	public bool IsDimLight;

	public bool ShowDebug;
	/// <summary>
	/// Compared against a squared horizontal distance, so 170 means shadows within about 13 units
	/// of the camera.
	/// </summary>
	public float EnableShadowDistance = 170f;
	public float RenderCheckSeconds = 0.3f;
	public float RendererDistanceCheckModifier = 8f;
	public bool IgnoreManagerLightRangeValues;

	[Tooltip("If true, the range of the light will not be changed")]
	public bool LockLightRange;

	[Tooltip("If true, the light intensity will gravitate towards the existing value when on")]
	public bool LockLightIntensity;

	[Tooltip("If true, the light color will not change no matter what")]
	public bool LockLightColor;

	/// <summary>
	/// Rate of shadowStrength change per second in HandleShadows; at 1.5, a change of 1 takes about
	/// 0.67 seconds.
	/// </summary>
	private float shadowModifier = 1.5f;
	private LightShadows LightShadow = LightShadows.Hard;
	private ShadowRenderManager shadowRenderManager;
	private GameDataManager gameDataManager;
	private Camera playerCamera;
	private Transform playerCameraTransform;
	private AudioSource lightAudio;
	private VLB.VolumetricLightBeam volumetricLightBeam;
	private float defaultLightIntensity;
	private Transform lightShaft;
	private bool doFlickerUntilPDK;
	private bool doOffUntilPDK;
	private Light _light;
	private string parentName;
	private bool isOn;
	private Cullee cullee;
	private bool lockLight;
	private Transform _transform;
	/// <summary>
	/// The value Update eases _light.intensity toward every frame; every on, off and flicker path
	/// writes here rather than to the light.
	/// </summary>
	private float targetLightIntensity = 1f;
	private Transform lightOffEmissiveCover;
	private LightFixtureType lightFixtureType = LightFixtureType.None;
	private bool isStaticLight;
	private bool hasCullee;
	private bool handleShadows;
	private bool handleTempShadows;
	private bool wasManuallyActivated;
	private bool isManuallyOn;
	private bool areExtrasOn;
	/// <summary>
	/// The counter and max pairs below drive the timed checks; each max is re-rolled within a small
	/// random range after it fires, so lights that start together drift apart.
	/// </summary>
	private float extraCounter;
	private float extraCounterMax = 0.1f;
	private float lightCulleeCounter;
	private float lightCulleeCounterMax = 2.5f;
	private float handleOffCounter;
	private float handleOffMaxCount = 1.75f;
	private float handleFlickerCounter;
	private float handleFlickerMaxCount = 2.75f;
	/// <summary>
	/// Shared by StartFlicker, StartPDKFlicker and HandleOffByPDK so that only one flicker sequence
	/// runs at a time and the PDK check doesn't interrupt one.
	/// </summary>
	private bool busy;
	private float shadowCounter;
	private float shadowCounterMax = 0.1f;
	private bool doShowShadows;
	private bool handlingTempShadows;
	private float dimPower = 0.75f;

	public Material PulsateMaterial;

	private bool DoHandleShadows()
	{
		// Shadows are handled only for fixtures whose lowercased parent name begins with the
		// manager's configured name, or for LeaveOn lights; it needs Start to have found the
		// manager first.
		return parentName.StartsWith(shadowRenderManager.ShadowEnabledLightTransformName) || LeaveOn;
	}

	public virtual LightFixtureType GetLightFixtureType()
	{
		return lightFixtureType;
	}

	public virtual bool HasLight(Light l)
	{
		// Casting to bool gives false for a null or destroyed Light, so such a light never
		// matches.
		return (bool)l && l == _light;
	}

	public virtual void UpdateLightRangeSettings()
	{
		// The tests go by the lowercased parent name. "clamp" must be checked before "lamp",
		// because every clamp name also contains "lamp". A name like "oldlablightclamp1" misses
		// the three prefix tests and falls through to the clamp case.
		if (parentName.StartsWith("oldlablight2"))
		{
			if (!LockLightRange) _light.range = ShadowRenderManager.CeilingLightFixtureRange;
			lightFixtureType = LightFixtureType.Ceiling;
		}
		else if (parentName.StartsWith("oldlablight1"))
		{
			if (!LockLightRange) _light.range = ShadowRenderManager.WallLightFixtureRange;
			lightFixtureType = LightFixtureType.Wall;
		}
		else if (parentName.StartsWith("oldlablight3"))
		{
			if (!LockLightRange) _light.range = ShadowRenderManager.DoorLightFixtureRange;
			lightFixtureType = LightFixtureType.Door;
		}
		else if (parentName.Contains("clamp"))
		{
			isStaticLight = true;
			if (!LockLightRange) _light.range = ShadowRenderManager.ClampLightRange;
			lightFixtureType = LightFixtureType.Clamp;
		}
		else if (parentName.Contains("lamp"))
		{
			isStaticLight = true;
			if (!LockLightRange) _light.range = ShadowRenderManager.LampLightRange;
			_light.spotAngle = 135f;
			lightFixtureType = LightFixtureType.Lamp;
		}
		else if (parentName.Contains("hanginglightshort1"))
		{
			lightFixtureType = LightFixtureType.Hanging;
		}
		else if (parentName.Contains("hanginglightlong1"))
		{
			lightFixtureType = LightFixtureType.Hanging;
		}
	}

	public virtual void Awake()
	{
		_transform = transform;
		parentName = _transform.parent.name.ToLower();

		// Hanging fixtures sit one level deeper, so their Cullee is looked up on the grandparent
		// instead of the parent.
		if (parentName.StartsWith("hanging"))
			cullee = _transform.parent.parent.GetComponent<Cullee>();
		else
			cullee = _transform.parent.GetComponent<Cullee>();

		if (cullee != null)
			hasCullee = true;
		else
			DebugLogging.LogWarning("ShadowRenderCheck: missing cullee!", _transform.gameObject);

		gameDataManager = GameDataManager.GetInstance();

		// Unlike parentName, this copy keeps its case, so the prefix tests below are
		// case-sensitive.
		string parentObjectName = _transform.parent.name;
		string offCoverResource = null;
		if (parentObjectName.StartsWith("OldLabLight1"))
			offCoverResource = "OldLabLight1Off";
		else if (parentObjectName.StartsWith("OldLabLight2"))
			offCoverResource = "OldLabLight2Off";
		else if (parentObjectName.StartsWith("OldLabLightClamp1"))
			offCoverResource = "OldLabLightClamp1Off";
		else if (parentObjectName.StartsWith("OldLabLight3"))
			offCoverResource = "OldLabLight3Off";
		else if (parentObjectName.StartsWith("Cave1Light"))
			offCoverResource = "Cave1LightOff";
		else if (parentObjectName.StartsWith("HangingLightShort"))
			offCoverResource = "HangingLightShort1Off";
		else if (parentObjectName.StartsWith("HangingLightLong"))
			offCoverResource = "HangingLightLong1Off";
		else if (parentObjectName.StartsWith("Floodlight1"))
			offCoverResource = "Floodlight1Off";

		// The cover is only created for the known fixture names above, and the click sound is
		// added only when a cover exists.
		if (offCoverResource != null)
		{
			Transform offCoverPrefab = Resources.Load(offCoverResource, typeof(Transform)) as Transform;
			lightOffEmissiveCover = Instantiate<Transform>(offCoverPrefab, Vector3.zero, Quaternion.identity);
		}

		if ((bool)lightOffEmissiveCover)
		{
			lightOffEmissiveCover.parent = _transform.parent;
			lightOffEmissiveCover.localRotation = Quaternion.identity;
			lightOffEmissiveCover.localPosition = Vector3.zero;
			lightOffEmissiveCover.localScale = new Vector3(1f, 1f, 1f);
			lightOffEmissiveCover.gameObject.SetActive(false);

			AudioManager audioManager = AudioManager.GetInstance();
			lightAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_srclight");
			lightAudio.volume = 0.3f;
			lightAudio.clip = Resources.Load("Audio/FX/BUTTON_Click_Electric_Sander_Crop_02_stereo", typeof(AudioClip)) as AudioClip;
		}

		int lightCount = 0;
		// Only the count matters in the loop; _light ends up as the last light found, and anything
		// other than exactly one throws below.
		Light[] lights = _transform.parent.GetComponentsInChildren<Light>();
		if (lights != null && lights.Length > 0)
		{
			foreach (Light childLight in lights)
			{
				_light = childLight;
				lightCount++;
			}
		}

		if (lightCount == 0 || lightCount > 1)
			throw new UnityException("Invalid number of lights assigned to ShadowRenderCheck");

		// The light starts without shadows; HandleShadows or ShowTempShadows turn them on later
		// when needed.
		_light.shadows = LightShadows.None;
		_light.renderMode = LightRenderMode.ForceVertex;
		_light.bounceIntensity = 0f;
		_light.shadowStrength = ShadowRenderManager.ShadowStrength;
		// The authored intensity is kept so that LockLightIntensity can always return to it.
		defaultLightIntensity = _light.intensity;
		targetLightIntensity = defaultLightIntensity;
		volumetricLightBeam = _light.transform.GetComponent<VLB.VolumetricLightBeam>();

		if (!IgnoreManagerLightRangeValues) UpdateLightRangeSettings();

		// This assumes a Player-tagged object with a Neck/PlayerCamera child.
		Transform player = GameObject.FindWithTag("Player").transform;
		playerCameraTransform = player.Find("Neck/PlayerCamera").transform;
		playerCamera = playerCameraTransform.GetComponent<Camera>();

		if (!(bool)playerCameraTransform) throw new UnityException("Could not find playerCameraTransform!");
		if (!(bool)playerCamera) throw new UnityException("Could not find playerCamera!");

		lightShaft = FindLightShaft();

		if (!string.IsNullOrEmpty(FlickerUntilPDK)) doFlickerUntilPDK = true;
		if (!string.IsNullOrEmpty(OffUntilPDK)) doOffUntilPDK = true;
	}

	public virtual Transform FindLightShaft()
	{
		foreach (Transform child in _transform.parent)
		{
			if (child.name.StartsWith("Lightshaft"))
				return child;
		}
		return null;
	}

	public virtual void UpdateLightShadows(string val)
	{
		if (val == "soft")
			LightShadow = LightShadows.Soft;
		else
			LightShadow = LightShadows.Hard;
	}

	public virtual void Start()
	{
		LoadShadowRenderManager();
		handleShadows = DoHandleShadows();
		// Only names starting with OldLabLight3 set this flag, and HandleCulleeDisable and
		// HandleCulleeEnable skip temporary shadows for it.
		handleTempShadows = _transform.name.StartsWith("OldLabLight3");

		if (!handleShadows)
		{
			_light.shadows = LightShadows.None;
			_light.shadowStrength = 0f;
		}

		// State is saved under the object's GUID plus a suffix, and a missing entry reads as
		// false. A light that was saved off and locked is turned off again here.
		lockLight = gameDataManager.GetData(gameDataManager.GetGUID(_transform.gameObject) + "_locked", false);
		isOn = gameDataManager.GetData(gameDataManager.GetGUID(_transform.gameObject) + "_is_on", false);

		if (!shadowRenderManager.EnableLights || (!isOn && lockLight)) TurnOff();
		// An OffUntilPDK light that is saved as off but still enabled is turned off at once,
		// without waiting for the first HandleOffByPDK tick.
		if (!isOn && _light.enabled && doOffUntilPDK) TurnOff();
	}

	public virtual void LoadShadowRenderManager()
	{
		// This looks up and registers only once, so it can be called before any use of
		// shadowRenderManager.
		if (!(bool)shadowRenderManager)
		{
			GameObject cullingManager = GameObject.Find("CullingManager");
			if ((bool)cullingManager)
			{
				shadowRenderManager = cullingManager.GetComponent<ShadowRenderManager>();
				shadowRenderManager.AddShadowRenderCheck(this);
			}
		}
	}

	public virtual bool WasManuallyActivated()
	{
		return wasManuallyActivated;
	}

	public virtual bool IsManuallyOn()
	{
		return isManuallyOn;
	}

	private void FlickerTurnOn()
	{
		// Static lights (clamps and lamps) are skipped. Flicker "on" phases use the manager's dim
		// intensity and color rather than the current ones.
		if (!isStaticLight)
		{
			LoadShadowRenderManager();
			if (LockLightIntensity)
				targetLightIntensity = defaultLightIntensity;
			else
				targetLightIntensity = shadowRenderManager.DimIntensity;
			if (!LockLightColor) _light.color = shadowRenderManager.DimColor;
			isManuallyOn = true;
			wasManuallyActivated = true;
			TurnOnExtras();
		}
	}

	/// <summary>
	/// Either pending PDK gate blocks the whole call. Otherwise non-static lights take the
	/// manager's current intensity and color, unless they are locked, and the extras and saved flag
	/// follow.
	/// </summary>
	public virtual void TurnOn()
	{
		bool doTurnOn = true;
		if (doFlickerUntilPDK && !gameDataManager.HasPlayerDataValue(FlickerUntilPDK)) doTurnOn = false;
		if (doOffUntilPDK && !gameDataManager.HasPlayerDataValue(OffUntilPDK)) doTurnOn = false;

		if (ShowDebug)
			Debug.Log("ShadowRenderCheck: doTurnOn = " + doTurnOn + " and doOffUntilPDK = " + doOffUntilPDK + "...");

		if (doTurnOn)
		{
			LoadShadowRenderManager();
			if (!isStaticLight)
			{
				if (LockLightIntensity)
					targetLightIntensity = defaultLightIntensity;
				else
					targetLightIntensity = shadowRenderManager.GetCurrentLightIntensity();
				if (!LockLightColor) _light.color = shadowRenderManager.GetCurrentLightColor();
			}
			isManuallyOn = true;
			wasManuallyActivated = true;
			TurnOnExtras();
		}
	}

	public virtual void TurnOnExtras()
	{
		if ((bool)lightShaft) lightShaft.gameObject.SetActive(true);
		if ((bool)lightOffEmissiveCover) lightOffEmissiveCover.gameObject.SetActive(false);
		if ((bool)lightAudio && lightAudio.enabled) lightAudio.Play();
		isOn = true;
		// Saving the flag here makes the light come back in the same state on reload.
		gameDataManager.SetData(gameDataManager.GetGUID(_transform.gameObject) + "_is_on", isOn);
		areExtrasOn = true;
	}

	public virtual void OnDrawGizmos()
	{
		if (doShowShadows)
			Gizmos.color = Color.white;
		else
			Gizmos.color = Color.black;

		Color gizmoColor = Gizmos.color;
		gizmoColor.a = 0.1f;
		Gizmos.color = gizmoColor;
		Gizmos.DrawWireSphere(transform.position, 1.5f);
	}

	public virtual void TurnOff()
	{
		// Dim lights never go dark here: they only drop to the manager's dim intensity, and their
		// extras stay on.
		if (IsDimLight)
		{
			if (LockLightIntensity)
				targetLightIntensity = defaultLightIntensity;
			else
				targetLightIntensity = shadowRenderManager.DimIntensity;
		}
		else
		{
			// For other lights the result is: turned off unless the FlickerUntilPDK key is still
			// pending and OffUntilPDK is not.
			bool doTurnOff = true;
			if (doFlickerUntilPDK && !gameDataManager.HasPlayerDataValue(FlickerUntilPDK)) doTurnOff = false;
			if (doOffUntilPDK && !gameDataManager.HasPlayerDataValue(OffUntilPDK)) doTurnOff = true;
			if (doTurnOff)
			{
				// Static lights keep their intensity; only their extras and flags change.
				if (!isStaticLight) targetLightIntensity = 0f;
				TurnOffExtras();
				isManuallyOn = false;
				wasManuallyActivated = true;
			}
		}
	}

	public virtual void LockLight()
	{
		lockLight = true;
		gameDataManager.SetData(gameDataManager.GetGUID(_transform.gameObject) + "_locked", lockLight);
	}

	public virtual void UnlockLight()
	{
		lockLight = false;
		gameDataManager.SetData(gameDataManager.GetGUID(_transform.gameObject) + "_locked", lockLight);
	}

	private void FlickerTurnOff()
	{
		// Dim lights go fully dark during a flicker but keep their flags and extras, so
		// HandleExtras won't switch the extras off for them.
		if (IsDimLight)
		{
			targetLightIntensity = 0f;
		}
		else if (!isStaticLight)
		{
			targetLightIntensity = 0f;
			isManuallyOn = false;
			wasManuallyActivated = true;
			TurnOffExtras();
		}
	}

	public virtual void TurnOffExtras()
	{
		if ((bool)lightShaft) lightShaft.gameObject.SetActive(false);
		if ((bool)lightOffEmissiveCover) lightOffEmissiveCover.gameObject.SetActive(true);
		isOn = false;
		gameDataManager.SetData(gameDataManager.GetGUID(_transform.gameObject) + "_is_on", isOn);
		areExtrasOn = false;
	}

	public virtual bool IsNearPlayer()
	{
		// The light's height is replaced with the camera's, so only horizontal distance counts.
		// 1500 squared units is about 38.7 units.
		Vector3 offset = new Vector3(_transform.position.x, playerCameraTransform.position.y, _transform.position.z) - playerCameraTransform.position;
		float sqrDistance = offset.sqrMagnitude;
		return sqrDistance < 1500f;
	}

	public virtual bool IsVisibleByPlayer()
	{
		Vector3 offset = new Vector3(_transform.position.x, playerCameraTransform.position.y, _transform.position.z) - playerCameraTransform.position;
		float sqrDistance = offset.sqrMagnitude;
		// The threshold is half of EnableShadowDistance in squared units; at 170 that is 85, about
		// 9.2 units. The light must also lie within fieldOfView degrees of the camera's forward
		// direction.
		bool visible = sqrDistance < EnableShadowDistance * 0.5f;
		if (visible)
		{
			visible = !(Vector3.Angle(_transform.position - playerCameraTransform.position, playerCameraTransform.forward) > playerCamera.fieldOfView);
		}
		return visible;
	}

	public virtual void HandleExtras(float deltaTime)
	{
		// About every 0.1 seconds the extras are brought into line with the light's real state. A
		// light that is on but dark loses its extras (except dim lights), and a light that is off
		// but lit gets them back.
		if (extraCounter > extraCounterMax)
		{
			extraCounter = 0f;
			extraCounterMax = UnityEngine.Random.Range(0.08f, 0.13f);
			if (isOn && (!_light.enabled || Mathf.Approximately(_light.intensity, 0f)) && !IsDimLight)
				TurnOffExtras();
			if (!isOn && (_light.enabled || _light.intensity > 0f))
				TurnOnExtras();
		}
		extraCounter += deltaTime;
	}

	public virtual void HandleLightCullee(float deltaTime)
	{
		// About every 2.5 seconds the light is checked against isOn. An "on" light that has gone
		// dark is turned on again, and an "off" light that is still lit is turned off.
		if (lightCulleeCounter > lightCulleeCounterMax)
		{
			lightCulleeCounter = 0f;
			lightCulleeCounterMax = UnityEngine.Random.Range(2.2f, 2.7f);
			if (isOn)
			{
				if (!_light.enabled || Mathf.Approximately(_light.intensity, 0f)) TurnOn();
			}
			else if (_light.enabled || _light.intensity > 0f)
			{
				TurnOff();
			}
		}
		lightCulleeCounter += deltaTime;
	}

	public virtual void Update()
	{
		// The enabled flag follows intensity, so fading to zero disables the light and any
		// positive target enables it again; the volumetric beam follows the enabled flag.
		if (_light.enabled && Mathf.Approximately(_light.intensity, 0f)) _light.enabled = false;
		if (!_light.enabled && _light.intensity > 0f) _light.enabled = true;

		if (_light.enabled)
		{
			if ((bool)volumetricLightBeam && !volumetricLightBeam.enabled) volumetricLightBeam.enabled = true;
		}
		else if ((bool)volumetricLightBeam && volumetricLightBeam.enabled)
		{
			volumetricLightBeam.enabled = false;
		}

		// Lerp clamps its factor to 1, so at 60 fps (factor about 1.67) the intensity jumps
		// straight to the target. Only above 100 fps does it fade; at 200 fps it closes half the
		// gap each frame.
		_light.intensity = Mathf.Lerp(_light.intensity, targetLightIntensity, Time.deltaTime * 100f);

		if (hasCullee)
		{
			// While the Cullee is disabled, every timed check is paused and the light fades to
			// zero.
			if (cullee.IsEnabled())
			{
				// LeaveOn lights are turned back on whenever they go dark and skip the extras,
				// lock and PDK handling below.
				if (LeaveOn)
				{
					if (!_light.enabled || Mathf.Approximately(_light.intensity, 0f)) TurnOn();
					if (handleShadows) HandleShadows(Time.deltaTime);
				}
				else
				{
					HandleLightCullee(Time.deltaTime);
					if (handleShadows) HandleShadows(Time.deltaTime);
					if (!lockLight) HandleExtras(Time.deltaTime);
					// OffUntilPDK takes priority: FlickerUntilPDK is only handled when there is no
					// off gate.
					if (doOffUntilPDK)
					{
						if (!lockLight) HandleOffByPDK(Time.deltaTime);
					}
					else if (doFlickerUntilPDK && !lockLight)
					{
						HandleFlickerByPDK(Time.deltaTime);
					}
				}
			}
			else
			{
				targetLightIntensity = 0f;
			}
		}
	}

	public virtual void HandleOffByPDK(float deltaTime)
	{
		if (handleOffCounter > handleOffMaxCount)
		{
			handleOffCounter = 0f;
			handleOffMaxCount = UnityEngine.Random.Range(1.21f, 1.57f);

			if (ShowDebug)
				Debug.Log("ShadowRenderCheck: doOffUntilPDK=" + doOffUntilPDK + ", " + gameDataManager.HasPlayerDataValue(OffUntilPDK) + ", isOn=" + isOn + ", busy=" + busy + ", areExtrasOn=" + areExtrasOn);

			// Once the key appears the light is turned on and doOffUntilPDK is cleared, which
			// stops these checks for good. Until then a lit light is turned off on every tick,
			// unless a flicker is running.
			if (gameDataManager.HasPlayerDataValue(OffUntilPDK))
			{
				if (!isOn && !busy)
				{
					TurnOn();
					doOffUntilPDK = false;
				}
			}
			else if (isOn && !busy)
			{
				TurnOff();
			}
		}
		handleOffCounter += deltaTime;
	}

	public virtual void HandleFlickerByPDK(float deltaTime)
	{
		if (handleFlickerCounter > handleFlickerMaxCount)
		{
			handleFlickerCounter = 0f;
			handleFlickerMaxCount = UnityEngine.Random.Range(2.7f, 3.25f);
			// Each tick starts a new coroutine; overlapping ones wait on busy inside
			// StartPDKFlicker.
			if (doFlickerUntilPDK && !gameDataManager.HasPlayerDataValue(FlickerUntilPDK))
				StartCoroutine(StartPDKFlicker(2.5f));
		}
		handleFlickerCounter += deltaTime;
	}

	public virtual void HandleShadows(float deltaTime)
	{
		// About every 0.1 to 0.15 seconds, shadows are chosen when the squared horizontal distance
		// is below EnableShadowDistance.
		if (shadowCounter > shadowCounterMax)
		{
			doShowShadows = false;
			shadowCounter = 0f;
			shadowCounterMax = UnityEngine.Random.Range(0.1f, 0.15f);
			Vector3 offset = new Vector3(_transform.position.x, playerCameraTransform.position.y, _transform.position.z) - playerCameraTransform.position;
			float sqrDistance = offset.sqrMagnitude;
			if (!(Vector3.Angle(_transform.position - playerCameraTransform.position, playerCameraTransform.forward) > playerCamera.fieldOfView))
			{
				if (sqrDistance < EnableShadowDistance) doShowShadows = true;
			}
			else if (sqrDistance < EnableShadowDistance)
			{
				doShowShadows = true;
			}
		}
		shadowCounter += Time.deltaTime;

		// Strength fades in toward the manager's ShadowStrength and out toward zero at
		// shadowModifier per second. Shadows are turned fully off only after the strength has
		// reached zero.
		if (doShowShadows)
		{
			_light.shadows = LightShadow;
			if (_light.shadowStrength < ShadowRenderManager.ShadowStrength)
				_light.shadowStrength = Mathf.MoveTowards(_light.shadowStrength, ShadowRenderManager.ShadowStrength, deltaTime * shadowModifier);
		}
		else if (_light.shadowStrength > 0f)
		{
			_light.shadowStrength = Mathf.MoveTowards(_light.shadowStrength, 0f, deltaTime * shadowModifier);
		}
		else
		{
			_light.shadows = LightShadows.None;
		}
	}

	public virtual void HandleCulleeDisable()
	{
		if (!handleTempShadows) StartCoroutine(ShowTempShadows());
	}

	public virtual void HandleCulleeEnable()
	{
		if (!handleTempShadows) StartCoroutine(ShowTempShadows());
	}

	/// <summary>
	/// Shadows are forced on at full strength, then faded to zero over 2 seconds with a
	/// smootherstep curve (6t^5 - 15t^4 + 10t^3). At 1 second t is 0.5, which gives a strength of
	/// 0.5.
	/// </summary>
	public virtual IEnumerator ShowTempShadows()
	{
		handlingTempShadows = true;
		_light.shadows = LightShadow;
		_light.shadowStrength = 1f;
		float duration = 2f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		float startVal = 1f;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			_light.shadowStrength = Mathf.Lerp(startVal, 0f, amount);
			yield return null;
		}
		_light.shadows = LightShadows.None;
		_light.shadowStrength = 0f;
		handlingTempShadows = false;
	}

	public virtual bool AreShadowsEnabled()
	{
		return _light.shadows != LightShadows.None;
	}

	public virtual void SetLightColor(Color col)
	{
		if (!LockLightColor) _light.color = col;
	}

	public virtual void SetLightIntensity(float i)
	{
		// Only the target is set; Update moves the actual intensity there.
		if (!LockLightIntensity) targetLightIntensity = i;
	}

	public virtual void SetRange(float r)
	{
		if (!LockLightRange) _light.range = r;
	}

	public virtual IEnumerator DoPulsateLights()
	{
		if (!isStaticLight)
		{
			Color illuminated = shadowRenderManager.GetIlluminatedColor();
			Color dark = shadowRenderManager.GetDarkColor();
			// This loop never ends and runs only while the light is enabled and active. It raises
			// the target to 1 until the intensity reaches the manager's emission gain, then lowers
			// it by 0.25 per second, so a drop from 1 to 0 takes 4 seconds. The material's
			// emission follows the target.
			for (;;)
			{
				if (enabled && (bool)_light && _light.gameObject.activeInHierarchy && _light.gameObject.activeSelf && _light.enabled)
				{
					while (_light.intensity < shadowRenderManager.GetEmissionGain())
					{
						if (LockLightIntensity)
							targetLightIntensity = defaultLightIntensity;
						else
							targetLightIntensity = 1f;
						PulsateMaterial.SetColor("_EmissionColor", illuminated * targetLightIntensity);
						PulsateMaterial.SetFloat("_EmissionGain", shadowRenderManager.GetEmissionGain() * targetLightIntensity);
						yield return null;
					}
					while (_light.intensity > 0f)
					{
						targetLightIntensity = Mathf.Clamp(targetLightIntensity - Time.deltaTime * 0.25f, 0f, 1f);
						PulsateMaterial.SetColor("_EmissionColor", dark * targetLightIntensity);
						PulsateMaterial.SetFloat("_EmissionGain", shadowRenderManager.GetEmissionGain() * targetLightIntensity * 0.5f);
						yield return null;
					}
				}
				yield return null;
			}
		}
	}

	public virtual Transform GetTransform()
	{
		return _transform;
	}

	private IEnumerator StartPDKFlicker(float seconds)
	{
		// Locked or static lights don't flicker. A call that finds busy set waits for the running
		// sequence instead of giving up.
		if (lockLight || isStaticLight) yield break;
		while (busy) yield return null;
		busy = true;
		if ((bool)_light)
		{
			FlickerTurnOff();
			float t = 0f;
			// This always works out to 1/6 second, whatever the duration, so a 2.5 second flicker
			// toggles about 15 times.
			float max = seconds / (seconds * 6f);
			float count = 0f;
			bool flip = false;
			while (t < seconds)
			{
				if (count > max)
				{
					if (flip)
						FlickerTurnOn();
					else
						FlickerTurnOff();
					flip = !flip;
					count = 0f;
				}
				count += Time.deltaTime;
				t += Time.deltaTime;
				yield return null;
			}
		}
		// Every sequence ends in the dim "on" state, and busy is cleared so waiting callers can
		// go.
		FlickerTurnOn();
		busy = false;
	}

	public virtual IEnumerator StartFlicker(float seconds)
	{
		yield return StartCoroutine(StartFlicker(seconds, false));
	}

	public virtual IEnumerator StartFlicker(float seconds, bool bypassStaticCheck)
	{
		// Unlike StartPDKFlicker, this returns at once if a flicker is already running.
		// bypassStaticCheck lets clamps and lamps flicker too.
		if (lockLight) yield break;
		if (isStaticLight && !bypassStaticCheck) yield break;
		if (!busy)
		{
			busy = true;
			if ((bool)_light)
			{
				TurnOff();
				float t = 0f;
				float max = seconds / (seconds * 6f);
				float count = 0f;
				bool flip = false;
				while (t < seconds)
				{
					if (count > max)
					{
						if (flip)
							TurnOn();
						else
							TurnOff();
						flip = !flip;
						count = 0f;
					}
					count += Time.deltaTime;
					t += Time.deltaTime;
					yield return null;
				}
			}
			TurnOn();
			// Static lights aren't changed by TurnOn, so the bypass path sets their intensity back
			// to 1, or to the authored value if it is locked.
			if (bypassStaticCheck)
			{
				if (LockLightIntensity)
					targetLightIntensity = defaultLightIntensity;
				else
					targetLightIntensity = 1f;
			}
			busy = false;
		}
	}

	public virtual bool IsBusy()
	{
		return busy;
	}
}
