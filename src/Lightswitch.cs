/*
 * Drives a light switch that turns groups of Unity lights on and off, with a saved per-switch
 * state and a check for available power. Awake records each light's starting intensity, range and
 * glowing material, and collects the renderers of the lights' parents. Start waits for the shadow
 * renderer to be idle, then applies the saved state at once. Activate plays a click and calls
 * DoSwitch, which starts the HandleLights coroutine to fade or dim the lights, swap shaders and
 * save the result. The busy flag blocks a new switch while one is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[UnityEngine.RequireComponent(typeof(Activatable))]
public class Lightswitch : UnityEngine.MonoBehaviour
{
	public UnityEngine.Light[] Lights;

	public UnityEngine.Light[] DimLights;

	public UnityEngine.Transform[] TransformShaders;

	public string TransformShaderMaterialName;

	/// <summary>
	/// NonSerialized keeps these defaults from being replaced by inspector or scene values.
	/// Switching off multiplies a dim light's range by 0.5 and its intensity by 0.18; the same 0.18
	/// also scales the lightness of glowing materials.
	/// </summary>
	[System.NonSerialized]
	public float RangeModifier = 0.5f;

	[System.NonSerialized]
	public float IntensityModifier = 0.18f;

	public GameDataSerializable GameDataSerial;

	public PowerConsumer PowerCon;

	public ShadowRenderCheck ShadowRender;

	private UnityEngine.Transform _transform;

	private UnityEngine.Shader diffuseShader;

	private UnityEngine.Shader selfIllumShader;

	private bool isOn = true;

	/// <summary>
	/// Intensity added or removed per frame while a full light fades. Fading from 0 to 1.5 gives
	/// 0.6, 1.2, then 1.8 clamped to 1.5, so it takes three frames.
	/// </summary>
	private float switchRate = 0.6f;

	private int doSwitchCounter;

	private bool busy;

	private UnityEngine.Renderer[] renderers;

	private UnityEngine.AudioSource lightswitchAudio;

	/// <summary>
	/// Holds each light's on-state values so they can be restored after dimming. A light can be
	/// added only once.
	/// </summary>
	private Dictionary<UnityEngine.Light,LightConfiguration> lightConfigurations = new Dictionary<UnityEngine.Light, LightConfiguration>();

	private GameDataManager gameDataManager;

	public UnityEngine.AudioClip Click;

	private string lightswitchPrefName;

	/// <summary>
	/// Throws if the light is already registered, so the same light cannot appear in both Lights
	/// and DimLights or appear twice in one array.
	/// </summary>
	public virtual void  AddLight( Light l) {
		if(lightConfigurations.ContainsKey(l))
			throw new UnityException("Light already configured: " + StringUtility.GetPath(l.transform));

		lightConfigurations.Add(l, new LightConfiguration(l.intensity, l.range, GetSelfIllumMaterial(l), false));
	}

	public virtual void  AddDimLight( Light l) {
		if(lightConfigurations.ContainsKey(l))
			throw new UnityException("Dim light already configured: " + StringUtility.GetPath(l.transform));

		lightConfigurations.Add(l, new LightConfiguration(l.intensity, l.range, GetSelfIllumMaterial(l), true));
	}

	public virtual void  Awake() {
		_transform = transform;
		if(!gameDataManager) gameDataManager = GameDataManager.GetInstance();

		var audioManager = AudioManager.GetInstance();
		lightswitchAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_lightswitch");
		lightswitchAudio.playOnAwake = false;			
		lightswitchAudio.clip = Click;
		lightswitchAudio.priority = 50;
		
		diffuseShader = Shader.Find("Diffuse");
		selfIllumShader = Shader.Find("Self-Illumin/Diffuse");

		List<UnityEngine.Renderer> rs = new List<UnityEngine.Renderer>();

		// Dim lights are registered before full lights, and both take their renderer from the
		// light's parent transform. HandleLights uses these renderers to turn shadow casting on
		// and off.
		if(DimLights != null && DimLights.Length > 0) {
			int __index;
			for(__index = 0; __index < DimLights.Length; ++__index) {
				rs.Add(((UnityEngine.Renderer)(DimLights[__index].transform.parent.GetComponent(typeof(UnityEngine.Renderer)))));
				AddDimLight(DimLights[__index]);
			}
		}

		if(Lights != null && Lights.Length > 0) {
			int __index2;
			for(__index2 = 0; __index2 < Lights.Length; ++__index2) {
				rs.Add(((UnityEngine.Renderer)(Lights[__index2].transform.parent.GetComponent(typeof(UnityEngine.Renderer)))));
				AddLight(Lights[__index2]);
			}
		}
		renderers = rs.ToArray();
	}

	/// <summary>
	/// Stores the state under the key built in Start from the serial GUID, so Start and Activate
	/// can read it back later.
	/// </summary>
	public virtual void  SaveState( bool lightOn) {
			gameDataManager.SetData(lightswitchPrefName, lightOn);
	}

	/// <summary>
	/// Returns the first material on the parent's renderer whose shader name starts with
	/// "Self-Illumin", together with its current colour in HSL as the full-brightness baseline.
	/// Returns null if there is no parent, no renderer, or no matching material.
	/// </summary>
	public virtual SelfIllumMaterial GetSelfIllumMaterial(Light l) {
		Transform tempTrans;
		UnityEngine.Renderer tempRenderer;
		if(l.transform.parent) {
			
			tempTrans = l.transform.parent;
			tempRenderer = ((UnityEngine.Renderer)(tempTrans.GetComponent(typeof(UnityEngine.Renderer))));
			
			if(tempRenderer) {
				Material tempMaterial;
				int __index;
				for(__index = 0; __index < tempRenderer.materials.Length; ++__index) {
					tempMaterial = tempRenderer.materials[__index];
					if(tempMaterial.shader.name.StartsWith("Self-Illumin")) {
						return new SelfIllumMaterial(new HSLColor(tempMaterial.color), tempMaterial);
					}
				}
			}
		}

		return null;
	}

	public virtual int GetDoSwitchCounter() {

		return doSwitchCounter;
	}
	
	public virtual void  DoSwitch( bool activate) {
		if(!busy) StartCoroutine(HandleLights(activate));
	}

	/// <summary>
	/// The key is built here, so SaveState and Activate rely on Start having run first.
	/// </summary>
	public virtual IEnumerator Start() {
		_transform = transform;
		lightswitchPrefName = "lightswitch_" + this.GameDataSerial.GUID;
		if(!gameDataManager) gameDataManager = GameDataManager.GetInstance();
		// Waits 0.1 seconds, then waits each frame until the shadow renderer is no longer busy,
		// before touching any lights.
		yield return new UnityEngine.WaitForSeconds(0.1f);
		while(ShadowRender.IsBusy())
			yield return null;
		// Defaults to on when nothing has been saved. Unlike HandleLights, this applies the state
		// at once with no fade.
		isOn = gameDataManager.GetData(lightswitchPrefName, true);

		float hsvModifier = 1.0f;
		busy = true;
		doSwitchCounter++;

		float defaultLightIntensity = 0;
		
		foreach(UnityEngine.Light l in lightConfigurations.Keys) {
			LightConfiguration lightConfiguration = lightConfigurations[l];
			SelfIllumMaterial selfIllumMaterial = lightConfiguration.selfIllumMaterial;
			float intensity = lightConfiguration.lightIntensity;
			
			if(!lightConfiguration.isDim) {
				defaultLightIntensity = lightConfiguration.lightIntensity;
				
				// Full lights are disabled with zero intensity when off. Their glowing material
				// keeps only IntensityModifier of its lightness.
				if(!isOn) {
					hsvModifier = IntensityModifier;
					l.intensity = 0;
					l.enabled = false;
				} else {
					hsvModifier = 1.0f;
					l.intensity = defaultLightIntensity;
					l.enabled = true;
				}
				
				if(selfIllumMaterial != null) {
					HSLColor hsl = selfIllumMaterial.hslColor;
					hsl.l *= hsvModifier;
					selfIllumMaterial.parentMaterial.color = hsl.ToRGBA();
				}
			} else {
				// Dim lights stay enabled even when off. For example, intensity 2 and range 10
				// become 0.36 and 5.
				l.enabled = true;
				if(!isOn) {
					hsvModifier = IntensityModifier;
					l.intensity = intensity * hsvModifier;
					l.range = lightConfiguration.lightRange * RangeModifier;
				} else {
					hsvModifier = 1.0f;
					l.intensity = intensity;
					l.range = lightConfiguration.lightRange;
				}
				
				if(selfIllumMaterial != null) {
					HSLColor hsl = selfIllumMaterial.hslColor;
					hsl.l *= hsvModifier;
					selfIllumMaterial.parentMaterial.color = hsl.ToRGBA();
				}
			}
			
		}

		Shader shader = null;
		Material material;

		int __index;
		// In each TransformShaders renderer, only the first material whose name starts with
		// TransformShaderMaterialName changes shader: self-illuminated when on, Diffuse when off.
		for(__index = 0; __index < TransformShaders.Length; ++__index) {
			if(isOn) shader = selfIllumShader;
			else shader = diffuseShader;
			
			Transform transformShader = TransformShaders[__index];
			UnityEngine.Renderer tShaderRenderer = ((UnityEngine.Renderer)(transformShader.GetComponent(typeof(UnityEngine.Renderer))));
			
			int __indexer;
			for(__indexer = 0; __indexer < tShaderRenderer.materials.Length; ++__indexer) {
				material = tShaderRenderer.materials[__indexer];
				
				if(material.name.StartsWith(TransformShaderMaterialName)) {
					material.shader = shader;
					break;
				}
			}
		}
		// Runs after the saved state is applied, so a switch saved as on still fades off if there
		// is no power.
		CheckBatteryPower();
		busy = false;
	}

	public virtual void  CheckBatteryPower() {
		if(!PowerCon.HasPower())
			StartCoroutine(HandleLights(false));
		
	}

	/// <summary>
	/// Lights are handled one after another. Each full light fades over several frames, and each
	/// dim light is followed by a 0.1 second wait.
	/// </summary>
	public virtual IEnumerator HandleLights( bool doTurnOn) {
		busy = true;
		if(doTurnOn) {
			for(int __indexer1 = 0; __indexer1 < renderers.Length; ++__indexer1) {
				renderers[__indexer1].castShadows = true;
			}
		}
		else {
			for(int __indexer2 = 0; __indexer2 < renderers.Length; ++__indexer2) {
				renderers[__indexer2].castShadows = false;
			}
		}
		doSwitchCounter++;
		
		bool hasPower = PowerCon.HasPower();

		// A request to turn on without power is handled as a turn-off, and that is what gets
		// saved.
		if(doTurnOn && !hasPower)
			doTurnOn = false;
		
		float defaultLightIntensity = 0;
		float hsvModifier = 0;
		foreach(UnityEngine.Light l in lightConfigurations.Keys) {
			LightConfiguration lightConfiguration = lightConfigurations[l];
			SelfIllumMaterial selfIllumMaterial = lightConfiguration.selfIllumMaterial;
			float intensity = lightConfiguration.lightIntensity;
			
			if(!lightConfiguration.isDim) {
				defaultLightIntensity = lightConfiguration.lightIntensity;
				
				if(doTurnOn) {
					hsvModifier = 1.0f;
					while(true) {
						l.intensity = UnityEngine.Mathf.Clamp(l.intensity + switchRate, 0, defaultLightIntensity);

						// Stops once the light reaches its recorded intensity. The light is
						// enabled only after the fade has finished.
						if(l.intensity >= defaultLightIntensity) {
							l.intensity = defaultLightIntensity;
							break;
						}
						yield return null;
					}
					l.enabled = true;
				} else {
					hsvModifier = IntensityModifier;
					while(true) {
						l.intensity = UnityEngine.Mathf.Clamp(l.intensity - switchRate, 0, defaultLightIntensity);
						if(l.intensity <= 0) {
							break;
						}
						yield return null;
					}
					l.enabled = false;
					
				}
				if(selfIllumMaterial != null) {
					HSLColor hsl = selfIllumMaterial.hslColor;
					hsl.l *= hsvModifier;
					selfIllumMaterial.parentMaterial.color = hsl.ToRGBA();
				}
			} else {
				if(doTurnOn) {
					hsvModifier = 1.0f;
					l.intensity = intensity;
					l.range = lightConfiguration.lightRange;
				} else {
					hsvModifier = IntensityModifier;
					l.intensity = intensity * hsvModifier;
					l.range = lightConfiguration.lightRange * RangeModifier;
				}
				if(selfIllumMaterial != null) {
					HSLColor hsl = selfIllumMaterial.hslColor;
					hsl.l *= hsvModifier;
					selfIllumMaterial.parentMaterial.color = hsl.ToRGBA();
				}
				yield return new WaitForSeconds(0.1f);
			}
			
		}

		Shader shader = null;
		Material material;

		int __index;
		for(__index = 0; __index < TransformShaders.Length; ++__index) {
			if(doTurnOn) shader = selfIllumShader;
			else shader = diffuseShader;
			
			Transform transformShader = TransformShaders[__index];
			UnityEngine.Renderer tShaderRenderer = ((UnityEngine.Renderer)(transformShader.GetComponent(typeof(UnityEngine.Renderer))));
			
			int __indexer3;
			for(__indexer3 = 0; __indexer3 < tShaderRenderer.materials.Length; ++__indexer3) {
				material = tShaderRenderer.materials[__indexer3];
				
				if(material.name.StartsWith(TransformShaderMaterialName)) {
					material.shader = shader;
					break;
				}
			}
		}

		// State is saved only after all fades and shader swaps are done. Clearing busy last lets
		// DoSwitch and Activate accept a new switch.
		isOn = doTurnOn;
		SaveState(doTurnOn);
		busy = false;
	}

	public virtual Dictionary<UnityEngine.Light, LightConfiguration>.KeyCollection GetLights() {
		return lightConfigurations.Keys;
	}

	/// <summary>
	/// Reads the saved state instead of isOn and asks for the opposite. The click plays only when
	/// no switch is in progress.
	/// </summary>
	public virtual IEnumerator Activate()
	{
		if (!busy)
		{
			lightswitchAudio.Play();
			bool currentLightOn = gameDataManager.GetData(lightswitchPrefName, true);
			DoSwitch(!currentLightOn);
		}
		yield return null;
	}
}
