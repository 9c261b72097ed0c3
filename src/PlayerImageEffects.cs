/*
 * Drives the post-processing effects on the player's camera. Initialize finds the camera and its
 * effect components, saves their starting values, and subscribes to scene loads. A caller then
 * runs HandleDefaultEffects or HandleModifiedEffects each frame. Both ease vignette, blur and
 * bloom toward a target, call CheckPlayerState to choose the colour-grading and lens targets, and
 * call HandleCoreEffects to apply glare, colour blend, black bars and tint. The public Enable,
 * Disable and Set methods mostly change target fields or enabled flags that those per-frame passes
 * then follow. The coroutines (blink, panic, screen flash, dream) animate components directly over
 * time. Initialize must run before any other member, because every component reference is assigned
 * there.
 */
using UnityEngine;
using System;
using System.Collections;
using Math = System.Math;
using Array = System.Array;
[System.Serializable]
public class PlayerImageEffects : MonoBehaviour
{
	private Transform _transform;
	/// <summary>
	/// Gates HandleDefaultEffects, HandleModifiedEffects and SetTonemappingColor. When it is false,
	/// the components keep whatever values they last had.
	/// </summary>
	[Tooltip("While effects are still enabled, allows disabling of effects calculations per frame")]
	public bool EnableEffects = true;
	/// <summary>
	/// HandleCoreEffects polls this about once a second and passes any change to
	/// EnablePostProcessingEffects, so a flip in the inspector takes effect within roughly a
	/// second.
	/// </summary>
	[Tooltip("Disables or enables all post processing effects")]
	public bool ToggleEffects = true;
	/// <summary>
	/// The Insane values are the peaks that HandleModifiedEffects moves toward as the adjusted
	/// attribute falls. Initialize divides each one by 100 into a per-point step, so editing them
	/// after Initialize has no effect.
	/// </summary>
	public float InsaneVignetteChromAberr;
	public float InsaneVignetteIntensity;
	public float InsaneVignetteBlur;
	public float InsaneVignetteBlurSpread;
	public float InsaneMotionBlurVelocity;
	public float InsaneBlur;
	public float InsaneBloomIntensity;
	public float InsaneTonemappingExposure;
	/// <summary>
	/// Colour-blend amounts that CheckPlayerState uses when the player is cold and outside any
	/// colour zone, chosen by whether the helmet reports an indoor level.
	/// </summary>
	public float ColorLUTColdBlend = 0.25f;
	public float ColorLUTColdBlendOutdoors = 0.15f;
	/// <summary>
	/// Lens values used only while a helmet is worn closed and is not an oxygen mask. Otherwise the
	/// lens targets are zero.
	/// </summary>
	public float HelmetLensDirt = 2.0f;
	public float HelmetLensStarburst = 1.0f;
	public float HelmetLensFlareHalo = 0.03f;
	/// <summary>
	/// ShowPanic eases the fisheye to 75% of each component. With (0.5, 0.7) it ends at (0.375,
	/// 0.525).
	/// </summary>
	public Vector2 FisheyePanic = new Vector2(0.5f , 0.7f);
	/// <summary>
	/// Glare presets that CheckPlayerState chooses between. Injured is used below 20, Normal
	/// otherwise, and the helmet preset replaces either while the helmet is closed.
	/// </summary>
	public LensGlareEffect HelmetLensGlareEffect;
	public LensGlareEffect NormalLensGlareEffect;
	public LensGlareEffect InjuredLensGlareEffect;
	public UnityEngine.UI.Image TopBlackBar;
	public UnityEngine.UI.Image BottomBlackBar;
	private RectTransform topBlackBarTransform;
	private RectTransform bottomBlackBarTransform;
	/// <summary>
	/// Index 0 is the bar's resting anchored position from the scene and index 1 is its shown
	/// position. The top bar moves 55 units down and the bottom bar 55 units up.
	/// </summary>
	private Vector2[] topBlackBarYPositions;
	private Vector2[] bottomBlackBarYPositions;
	bool showBlackBars = false;
	private float defaultDepthOfFieldFocalDistance;
	private UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration vignetting;
	private UnityStandardAssets.ImageEffects.BlurOptimized blur;
	private AmplifyBloom.AmplifyBloomBase bloom;
	private DeluxeTonemapper tonemapping;
	private AmplifyColorBase colorLUT;
	private AmplifyColorBase examineColorLUT;
	private AmplifyMotionEffectBase motionBlur;
	private UnityStandardAssets.ImageEffects.TiltShift tiltShift;
	private PlayerVocalAudio playerVocalAudio;
	private BlurBehind blurBehind;
	private DeluxeEyeAdaptation deluxeEyeAdaptation;
	private UnityStandardAssets.ImageEffects.NoiseAndGrain noiseAndGrain;
	private UnityStandardAssets.ImageEffects.Fisheye fisheye;
	private UnityStandardAssets.ImageEffects.DepthOfFieldDeprecated depthOfField;
	private GlitchEffect glitchEffect;
	private UnityEngine.AzureSky.AzureSkyFogScattering fogScattering;

	/// <summary>
	/// The default fields hold values read from the components in Initialize. The per-frame passes
	/// ease back to them when no override target is set.
	/// </summary>
	private bool disableTiltShift;
	private float defaultVignetteChromAberr;
	private float defaultVignetteIntensity;
	private float defaultVignetteBlur;
	private float defaultVignetteBlurSpread;
	private float defaultBlur;
	private float defaultMotionBlurVelocity;	
	private float defaultBloomIntensity;	
	private Color defaultTonemappingTint = Color.white;		
	private float defaultAudioLowPassFilter = 22000;	
	private float defaultMotionBlurScale;	
	private float defaultMotionBlurMaxVelocity;	
	private float defaultTiltShiftBlurArea;
	private float defaultTiltShiftMaxBlurSize;
	private float targetTiltShiftBlurArea;
	private float targetTiltShiftMaxBlurSize;
	/// <summary>
	/// The target fields use -1 (in fact any value of 0 or less) to mean no override. The per-frame
	/// passes follow a target only while it is positive.
	/// </summary>
	private float targetVignetteBlur = -1;
	private float targetVignetteBlurSpread = -1;
	private float targetVignetteIntensity = -1;
	/// <summary>
	/// Per-point steps derived in Initialize. For example, an InsaneVignetteIntensity of 5 gives
	/// 0.05 intensity per point of attribute below the threshold.
	/// </summary>
	private float vignetteChromaticAberrationAttrIncrement;
	private float vignetteIntensityAttrIncrement;
	private float vignetteBlurAttrIncrement;
	private float vignetteBlurSpreadAttrIncrement;
	private float vingetteIntensityAttrIncrement;
	private float blurSizeAttrIncrement;
	private float bloomIntensityAttrIncrement;
	private float tonemappingTintAttrIncrement;
	private Camera effectsCamera;
	private PlayerHelmet playerHelmet;
	private bool showVignetting;
	private bool showBlur;
	private bool showBloom;
	private bool showColor;
	private ShadowRenderManager shadowRenderManager;
	/// <summary>
	/// Same convention as the vignette targets: a positive value overrides the blur size, and -1
	/// falls back to the default or the attribute-based size.
	/// </summary>
	private float blurSizeTarget = -1;
	private Texture defaultLUT;
	private Texture defaultBlendLUT;
	/// <summary>
	/// Chosen by CheckPlayerState. HandleCoreEffects swaps it into the colour LUT only after the
	/// current blend amount has reached exactly 0, so texture changes never pop.
	/// </summary>
	private Texture targetBlendLUT;
	/// <summary>
	/// Captured once. Dark mode halves it, and the eye-adaptation reset and fallback return to it.
	/// </summary>
	private float originalDeluxeEyeAdaptationMaxExposure;
	private GameObject cullingManager;
	/// <summary>
	/// Rebuilt in Initialize and on each qualifying scene load. FindObjectsOfType only returns
	/// objects that are active at that moment.
	/// </summary>
	private PlayerImageEffectsZone[] playerImageEffectsZone;
	private PlayerAttributes playerAttributes;
	/// <summary>
	/// While set, HandleDefaultEffects leaves the glitch intensities alone so the fixed investigate
	/// values are not eased back toward radiation levels.
	/// </summary>
	private bool isStartingGlitchForInvestigate;
	private float targetLensFlareHalo;
	private float targetLensGlare;
	private float targetColorBlend;
	private float targetStarburst;
	private float targetLensDirt;
	private bool isShowingReminisceEffects;
	private bool isEnablingDizzyEffect;
	/// <summary>
	/// Holds the motion blur enabled state from before EnableDizzyEffect, so DisableDizzyEffect can
	/// restore it.
	/// </summary>
	private bool wasMotionBlurEnabled;
	private bool handlingBusy;
	private LensGlareEffect targetLensGlareEffect;
	/// <summary>
	/// Cleared by StopPreStartDreamModifications to end that coroutine's loop early. The final
	/// values are still applied when it ends.
	/// </summary>
	public bool isPerformingDreamModifications;
	private bool isDreamScene;
	private bool lockTonemapping;
	/// <summary>
	/// Set while a ResetTonemappingColor coroutine is waiting, so a second SetTonemappingColor call
	/// does not start another one.
	/// </summary>
	private bool isHandlingTonemappingColor;
	private bool isBusyHandlingPanic;
	private float apparitionCounter;
	private BlendLUTState blendLUTState = BlendLUTState.None;
	/// <summary>
	/// Budgets that count down while the current glare fades before its type is switched. They are
	/// filled from the glare's intensity and streak scale at the moment a change is detected.
	/// </summary>
	private float tempGlareIntensity;
	private float tempStreakIntensity;
	private bool tempGlareChange;
	private float workingColorBlend;
	public float GlareEffectZeroModifier = 0.3f;
	/// <summary>
	/// Time accumulated between ToggleEffects checks. It resets to 0 each time it passes 1 second.
	/// </summary>
	private float toggleEffectCounter;
	private bool lastToggle = true;
	/// <summary>
	/// Starts at -1, so the first N press lands on case 0 (a focal point of 2).
	/// </summary>
	private int focalDistanceCount = -1;
	private Color targetTonemappingColor = Color.white;
	/// <summary>
	/// A value of -1 means no custom exposure. HandleEyeAdaptation honours the custom value only
	/// while it is positive.
	/// </summary>
	private float customEyeAdaptationTarget = -1;
	private float eyeAdaptationCounter;
	private float eyeAdaptationTarget;
	/// <summary>
	/// Multiplied by deltaTime to form the Lerp or MoveTowards factor. At 60 fps, 9 × 0.0167 ≈
	/// 0.15, so about 15% of the remaining gap closes each frame. Mathf.Lerp clamps its factor at
	/// 1, so frames longer than about 0.111 s snap straight to the target.
	/// </summary>
	private float effectSpeedModifier = 9;
	/// <summary>
	/// Must run before any other member. It finds the player by tag and the camera at
	/// "Neck/PlayerCamera" under this object's parent, then reads the effect components from that
	/// camera. Glitch, depth of field, motion blur, fisheye, eye adaptation, noise and blur are
	/// used without a presence check, so the camera needs them. Vignette, tilt shift, tonemapping,
	/// bloom and colour LUT defaults are read only if those components exist.
	/// </summary>
	public virtual void  Initialize (){
		_transform = transform;
		var player = ((GameObject)GameObject.FindWithTag ("Player")).GetComponent(typeof(Transform));
		var playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		this.effectsCamera = (Camera)_transform.parent.Find("Neck/PlayerCamera").GetComponent(typeof(Camera));
		this.playerHelmet = playerManager.GetPlayerHelmet();
		this.playerAttributes = playerManager.GetPlayerAttributes();
		this.cullingManager = GameObject.Find("CullingManager");
		// The shadow render manager is optional. HandleEyeAdaptation checks for it before asking
		// for the light state.
		if(cullingManager) shadowRenderManager = (ShadowRenderManager)cullingManager.GetComponent(typeof(ShadowRenderManager));	
		this.vignetting = (UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration)effectsCamera.GetComponent(typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration));
		this.blur = (UnityStandardAssets.ImageEffects.BlurOptimized)effectsCamera.GetComponent(typeof(UnityStandardAssets.ImageEffects.BlurOptimized));
		this.tonemapping = (DeluxeTonemapper)effectsCamera.GetComponent(typeof(DeluxeTonemapper));
		this.bloom = (AmplifyBloom.AmplifyBloomBase)effectsCamera.GetComponent(typeof(AmplifyBloom.AmplifyBloomBase));
		this.colorLUT = (AmplifyColorBase)effectsCamera.GetComponent(typeof(AmplifyColorBase));
		this.motionBlur = (AmplifyMotionEffectBase)effectsCamera.GetComponent(typeof(AmplifyMotionEffectBase));
		this.tiltShift = (UnityStandardAssets.ImageEffects.TiltShift)effectsCamera.GetComponent(typeof(UnityStandardAssets.ImageEffects.TiltShift));
		this.playerVocalAudio = playerManager.GetPlayerVocalAudio();
        this.blurBehind = (BlurBehind)effectsCamera.GetComponent(typeof(BlurBehind));
        this.deluxeEyeAdaptation = (DeluxeEyeAdaptation)effectsCamera.GetComponent(typeof(DeluxeEyeAdaptation));
        this.noiseAndGrain = (UnityStandardAssets.ImageEffects.NoiseAndGrain)effectsCamera.GetComponent(typeof(UnityStandardAssets.ImageEffects.NoiseAndGrain));
        this.fisheye = (UnityStandardAssets.ImageEffects.Fisheye)effectsCamera.GetComponent(typeof(UnityStandardAssets.ImageEffects.Fisheye));
        this.depthOfField = (UnityStandardAssets.ImageEffects.DepthOfFieldDeprecated)effectsCamera.GetComponent(typeof(UnityStandardAssets.ImageEffects.DepthOfFieldDeprecated));
		this.glitchEffect = (GlitchEffect)effectsCamera.GetComponent(typeof(GlitchEffect));
		this.fogScattering = (UnityEngine.AzureSky.AzureSkyFogScattering)effectsCamera.GetComponent(typeof(UnityEngine.AzureSky.AzureSkyFogScattering));
		glitchEffect.enabled = false;
		// The examine camera is found by object name. It starts with the main LUT and no blend,
		// and SyncExamineColorLUT later copies the blend state across.
		this.examineColorLUT = (AmplifyColorBase)GameObject.Find("ExamineCamera").GetComponent(typeof(AmplifyColorBase));
		
        // The focal point is saved before depth of field is disabled. The N-key cycle and
        // DisableForExamineCamera restore it.
        this.defaultDepthOfFieldFocalDistance = depthOfField.focalPoint;

		this.TopBlackBar.enabled = false;
		this.BottomBlackBar.enabled = false;
        this.defaultMotionBlurScale = motionBlur.MotionScale;
        this.defaultMotionBlurMaxVelocity = motionBlur.MaxVelocity;
        this.depthOfField.enabled = false;

		this.topBlackBarTransform = (RectTransform)TopBlackBar.GetComponent(typeof(RectTransform));
		this.bottomBlackBarTransform = (RectTransform)BottomBlackBar.GetComponent(typeof(RectTransform));
		this.topBlackBarYPositions = new Vector2[] { topBlackBarTransform.anchoredPosition , topBlackBarTransform.anchoredPosition + new Vector2( 0 , -55f) };
		this.bottomBlackBarYPositions = new Vector2[] { bottomBlackBarTransform.anchoredPosition , bottomBlackBarTransform.anchoredPosition + new Vector2(0 , 55f) };

		this.defaultLUT = colorLUT.LutTexture;
		this.defaultBlendLUT = colorLUT.LutBlendTexture;
		this.examineColorLUT.LutTexture = defaultLUT;
		this.examineColorLUT.BlendAmount = 0;
        this.fisheye.enabled = false;
        this.originalDeluxeEyeAdaptationMaxExposure = deluxeEyeAdaptation.m_Logic.m_MaximumExposure;
		
		// Each show flag records whether its component exists, and the per-frame passes skip
		// effects whose flag is false.
		if(vignetting) {
            this.showVignetting = true;
            this.defaultVignetteChromAberr = vignetting.chromaticAberration;
            this.defaultVignetteIntensity = vignetting.intensity;
            this.defaultVignetteBlur = vignetting.blur;
            this.defaultVignetteBlurSpread = vignetting.blurSpread;
        }

		if(blur) {
			this.showBlur = true;
			this.defaultBlur = blur.blurSize;
		}

		// The real tilt-shift settings are saved, then zeroed and disabled. EnableTiltShift later
		// builds its values from the saved blur area.
		if(tiltShift) {			
			this.defaultTiltShiftBlurArea = tiltShift.blurArea;
			this.defaultTiltShiftMaxBlurSize = tiltShift.maxBlurSize;
			this.tiltShift.blurArea = 0;
			this.tiltShift.maxBlurSize = 0;
			this.tiltShift.enabled = false;
		}

		// The tint starts black while targetTonemappingColor starts white. HandleCoreEffects
		// therefore fades the view in from black over the first frames.
		if(tonemapping) {			
			this.defaultTonemappingTint = tonemapping.m_Tint;
			this.tonemapping.m_Tint = Color.black;
		}		
	
		if(bloom) {
            this.showBloom = true;
            this.defaultBloomIntensity = bloom.OverallIntensity;
        }

		if(colorLUT) this.showColor = true;

		this.blur.enabled = false;

		// These steps are computed only once, here.
		this.vignetteChromaticAberrationAttrIncrement = InsaneVignetteChromAberr / 100;
		this.vignetteIntensityAttrIncrement = InsaneVignetteIntensity / 100;
		this.vignetteBlurAttrIncrement = InsaneVignetteBlur / 100;
		this.vignetteBlurSpreadAttrIncrement = InsaneVignetteBlurSpread / 100;
		this.vingetteIntensityAttrIncrement = InsaneVignetteIntensity / 100;
		this.blurSizeAttrIncrement = InsaneBlur / 100;
		this.bloomIntensityAttrIncrement = InsaneBloomIntensity / 100;
		this.tonemappingTintAttrIncrement = InsaneTonemappingExposure / 100;
		
		InitializeNoiseAndGrainByPlatform(noiseAndGrain);
		this.playerImageEffectsZone = FindObjectsOfType(typeof(PlayerImageEffectsZone)) as PlayerImageEffectsZone[];
		// Keeps scene-change handling alive across loads. OnSceneLoaded removes this subscription
		// on the Death, ExitGame and EscapeLoadGame scenes.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	public virtual bool IsShowingGlitches (){
		return glitchEffect.enabled;
	}
	/// <summary>
	/// Sets fixed glitch intensities and shows the effect, then waits up to 2.3 seconds of
	/// accumulated frame time. It stops early if HideGlitches turns the effect off. It does not
	/// hide the glitches itself; it only ends the flag that pauses the radiation-driven easing.
	/// </summary>
	public virtual IEnumerator StartGlitchForInvestigate (){
		isStartingGlitchForInvestigate = true;
		glitchEffect.colorIntensity = 0;
		glitchEffect.intensity = 0.5f;
		glitchEffect.flipIntensity = 0.5f;
		ShowGlitches();
		var counter = default(float);
		while(counter < 2.3f){
			if(!IsShowingGlitches()){
				break;
			}
			counter += Time.deltaTime;
			yield return null;
		}
		isStartingGlitchForInvestigate = false;
	}
	public virtual void ShowGlitches (){
		glitchEffect.enabled = true;
	}

	public virtual void HideGlitches (){
		glitchEffect.enabled = false;
	}

	/// <summary>
	/// On Windows editor or player it enables the DX11 grain path with its own strengths. Every
	/// other platform gets the non-DX11 path with higher multiplier and lower general intensity.
	/// </summary>
	public static void InitializeNoiseAndGrainByPlatform (UnityStandardAssets.ImageEffects.NoiseAndGrain nag){
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer){
			nag.dx11Grain = false;
			nag.intensityMultiplier = 0.7f;
			nag.generalIntensity = 0.08f;
			nag.midGrey = 0.032f;
		}else{
			nag.dx11Grain = true; 
			nag.intensityMultiplier = 0.1f;
			nag.generalIntensity = 0.2f;
			nag.midGrey = 0.2f;
		}
	}
	/// <summary>
	/// Shows the flash at full colour for 1 second, then fades its alpha to 0 over duration − 1,
	/// clamped to 0–100. A duration of 3 gives a 2-second fade. A duration of 1 or less skips the
	/// fade, and the flash turns off right after the hold.
	/// </summary>
	public virtual IEnumerator ShowScreenFlash (Color color , float duration ){
		var screenFlash = playerAttributes.GetScreenFlash();
		screenFlash.enabled = true;
		screenFlash.color = color;
		yield return new WaitForSeconds( 1);
		var altDuration = Mathf.Clamp( duration - 1.0f , 0.0f , 100f );
		var startTime = Time.time;
		var timeDiff = Time.time - startTime;
		var amount = default(float);
		var start = color;
		var end = color;
		end.a = 0;
		
		while (timeDiff < altDuration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / altDuration;
			// Smootherstep 6t⁵ − 15t⁴ + 10t³ gives an ease-in-out. Here t = 0.25 gives about 0.10
			// and t = 0.5 gives 0.5. On the last frame t can slightly pass 1, and Color.Lerp
			// clamps it.
			amount = amount * amount * amount * ( amount * ( 6.0f * amount - 15.0f ) + 10.0f );
			screenFlash.color = Color.Lerp( start , end , amount );
			yield return null;
				
		}
		screenFlash.enabled = false;
	}
	
	public virtual void OnDestroy (){}

    /// <summary>
    /// Uses twice the saved blur area (a saved 1 becomes 2) and a fixed maximum blur of 8.1.
    /// </summary>
    public virtual void EnableTiltShift() {
        if (tiltShift) {
            tiltShift.blurArea = defaultTiltShiftBlurArea * 2;
            tiltShift.maxBlurSize = 8.1f;
            tiltShift.enabled = true;
        }
    }

    public virtual void DisableTiltShift() {
        if (tiltShift) tiltShift.enabled = false;
    }

    /// <summary>
    /// Halves the maximum exposure captured in Initialize. HandleEyeAdaptation may later move the
    /// exposure to its own target.
    /// </summary>
    public virtual void EnableDarkMode() {
        deluxeEyeAdaptation.m_Logic.m_MaximumExposure = originalDeluxeEyeAdaptationMaxExposure
            * 0.5f;
	}
    public virtual void DisableDarkMode() {
        deluxeEyeAdaptation.m_Logic.m_MaximumExposure = originalDeluxeEyeAdaptationMaxExposure;
    }

    public virtual bool IsShowingReminisceEffects() {
        return isShowingReminisceEffects;
    }
    
    /// <summary>
    /// Keeps the flag set for the given number of seconds. While it is set, CheckPlayerState forces
    /// a full colour blend of 1.
    /// </summary>
    public virtual IEnumerator EnableReminisceEffects(float duration) {
		isShowingReminisceEffects = true;
		yield return new WaitForSeconds( duration);
		isShowingReminisceEffects = false;
	}

	public virtual void DisableReminisceEffects(){
		isShowingReminisceEffects = false;
	}

    public virtual void EnableBlurEffects() {
        blur.enabled = true;
        Debug.Log("PlayerImageEffects: blur enabled " + blur.enabled);
    }

    public virtual void DisableBlurEffects() {
        blur.enabled = false;
    }

    public virtual bool IsEnablingDizzyEffect() {
        return isEnablingDizzyEffect;
    }

    /// <summary>
    /// Saves the current motion blur state before forcing strong motion-blur settings on, so
    /// DisableDizzyEffect can put back both the settings and the enabled state.
    /// </summary>
    public virtual void EnableDizzyEffect() {
        this.wasMotionBlurEnabled = motionBlur.enabled;
		isEnablingDizzyEffect = true;
		motionBlur.MotionScale = 55.0f;
		motionBlur.MaxVelocity = 25.0f;
		motionBlur.enabled = true;
	}
    
    public virtual void DisableDizzyEffect() {
		
		motionBlur.MotionScale = defaultMotionBlurScale;
		motionBlur.MaxVelocity = defaultMotionBlurMaxVelocity;
		if (wasMotionBlurEnabled) motionBlur.enabled = true; else motionBlur.enabled = false;
		isEnablingDizzyEffect = false;
	}

    /// <summary>
    /// Turns off vignette, tonemapping and bloom, keeps the colour LUT on, and enables the
    /// blur-behind effect. EnableImageEffects reverses this except for the LUT.
    /// </summary>
    public virtual void DisableImageEffects() {
        this.vignetting.enabled = false;
        this.tonemapping.enabled = false;
        this.bloom.enabled = false;
        this.colorLUT.enabled = true;
        this.blurBehind.enabled = true;
    }

    public virtual void EnableImageEffects() {
        this.vignetting.enabled = true;
        this.tonemapping.enabled = true;
        this.bloom.enabled = true;
        this.colorLUT.enabled = true;
        this.blurBehind.enabled = false;
    }

    /// <summary>
    /// A target of 300 overrides the vignette blur in both per-frame passes until
    /// DisableForPlayerDamage sets it back to -1.
    /// </summary>
    public virtual void EnableForPlayerDamage() {
        targetVignetteBlur = 300;
    }

    public virtual void DisableForPlayerDamage() {
        targetVignetteBlur = -1;
    }

    public virtual void EnableForConversation() {
    }

    public virtual void DisableForConversation() {
    }
	
	/// <summary>
	/// Each frame for the given duration, it moves the vignette targets, not the component, toward
	/// 2.0, 2.0 and 3.25 at 3 units per second. Starting from -1, a target only turns positive
	/// after about a third of a second, and the passes use defaults until then. It ends by calling
	/// DisableForExamineCamera.
	/// </summary>
	public virtual IEnumerator HandlePlayerFocusEvent(float duration) {
        var counter = default(float);
        while (counter < duration) {
            this.vignetting.enabled = true;
            this.noiseAndGrain.enabled = true;
            targetVignetteBlur = Mathf.MoveTowards(targetVignetteBlur, 2.0f , Time.deltaTime * 3.0f);
            targetVignetteBlurSpread = Mathf.MoveTowards(targetVignetteBlurSpread, 2.0f, Time.deltaTime * 3.0f);
            targetVignetteIntensity = Mathf.MoveTowards(targetVignetteIntensity, 3.25f, Time.deltaTime * 3.0f);
            this.deluxeEyeAdaptation.enabled = false;
            counter += Time.deltaTime;
            yield return null;
        }
		
        DisableForExamineCamera();
    }

    /// <summary>
    /// Sets the vignette blur on the component and also on its targets, so the per-frame easing
    /// keeps it at 0.1 instead of pulling it back.
    /// </summary>
    public virtual void EnableForExamineCamera() {
        this.vignetting.enabled = true;
        this.vignetting.blur = 0.1f;
        this.vignetting.blurSpread = 0.1f;
        this.targetVignetteBlur = 0.1f;
        this.targetVignetteBlurSpread = 0.1f;
        this.noiseAndGrain.enabled = false;
        this.depthOfField.enabled = true;
        this.depthOfField.focalPoint = 2.0f;
        this.deluxeEyeAdaptation.enabled = false;
    }

    /// <summary>
    /// A vignette intensity target of 4 darkens the edges while HandleCoreEffects slides the bars
    /// in.
    /// </summary>
    public virtual void EnableBlackBars() {
		targetVignetteIntensity = 4;
		showBlackBars = true;
	}

	public virtual void DisableBlackBars() {
		targetVignetteIntensity = -1;
		showBlackBars = false;
	}

    /// <summary>
    /// Copies the defaults into the targets. When those defaults are positive,
    /// HandleModifiedEffects follows them instead of its attribute-derived values until a target is
    /// reset to -1.
    /// </summary>
    public virtual void DisableForExamineCamera() {
        this.vignetting.enabled = true;
        this.noiseAndGrain.enabled = true;
        this.targetVignetteBlur = defaultVignetteBlur;
        this.targetVignetteIntensity = defaultVignetteIntensity;
        this.targetVignetteBlurSpread = defaultVignetteBlurSpread;
        this.deluxeEyeAdaptation.enabled = true;
        this.depthOfField.enabled = false;
        this.depthOfField.focalPoint = this.defaultDepthOfFieldFocalDistance;
    }

    public virtual void DisableMatchingExamineCameraEffects() {
        this.bloom.enabled = false;
        this.colorLUT.enabled = false;
        this.vignetting.enabled = false;
    }

    public virtual void EnableMatchingExamineCameraEffects() {
        this.bloom.enabled = true;
        this.colorLUT.enabled = true;
        this.vignetting.enabled = true;
    }

    /// <summary>
    /// Positive values override the blur size in both per-frame passes. ResetBlurSizeTarget's -1
    /// restores the fallback.
    /// </summary>
    public virtual void SetBlurSizeTarget(float b) {
        this.blurSizeTarget = b;
    }

    public virtual void ResetBlurSizeTarget() {
        this.blurSizeTarget = -1.0f;
    }

    public virtual void HandleOrientExamineObject() {}

    public virtual void HandleDropExamineObject() {}

    // show or hide subtitle present
    public virtual void HandleSubtitles(bool showingSubtitles) {
        if (showingSubtitles) handlingBusy = true; else handlingBusy = false;
    }

    public virtual void HandleStill(ExamineObject examineObject) {
        return;
    }

    public virtual void HandleMoving(ExamineObject examineObject) {
        return;
    }

    /// <summary>
    /// Chooses the colour-blend target by priority: reminisce, then colour zone, then cold, then
    /// none. Zone and cold blends keep the default blend LUT unless the zone supplies one.
    /// HandleModifiedEffects passes in a value already raised by 35, so a raw 10 arrives as 45 and
    /// picks the normal glare.
    /// </summary>
    public virtual void CheckPlayerState(float deltaTime, float attrReference) {
		if(isShowingReminisceEffects) {
			targetColorBlend = 1.0f;
		}else if(playerVocalAudio.IsInColorLUTZone()) {
			targetColorBlend = playerVocalAudio.GetCurrentColorLUTZone().GetBlendAmount();
			if(playerVocalAudio.GetCurrentColorLUTZone().GetBlendLUT()) targetBlendLUT = playerVocalAudio.GetCurrentColorLUTZone().GetBlendLUT(); else targetBlendLUT = defaultBlendLUT;
		}else if(playerVocalAudio.IsCold()) {
			if(playerHelmet.IsInIndoorLevel()) targetColorBlend = ColorLUTColdBlend; else targetColorBlend = ColorLUTColdBlendOutdoors;
			targetBlendLUT = defaultBlendLUT;
		}else{
			targetColorBlend = 0;
			targetBlendLUT = defaultBlendLUT;
		}
        if (attrReference < 20.0f) {
            targetLensGlareEffect = InjuredLensGlareEffect;
        } else {
            targetLensGlareEffect = NormalLensGlareEffect;
		}
		// The helmet branch sets the lens targets. Only a closed helmet that is not an oxygen mask
		// replaces the glare preset. In the other branches the injured-or-normal choice made above
		// stands.
		if(playerHelmet.HasHelmet()) {
            if (playerHelmet.IsClosed() && !playerHelmet.IsOxygenMask()) {
                targetStarburst = HelmetLensStarburst;
                targetLensDirt = HelmetLensDirt;
                targetLensFlareHalo = HelmetLensFlareHalo;
                targetLensGlareEffect = HelmetLensGlareEffect;
            } else {
                targetStarburst = 0;
                targetLensDirt = 0;
                targetLensGlare = 0;
                targetLensFlareHalo = 0;
            }
        } else {
            targetStarburst = 0;
            targetLensDirt = 0;
            targetLensGlare = 0;
            targetLensFlareHalo = 0;
		}
	}

	/// <summary>
	/// Works on the given camera's own fisheye, vignette and blur, which must be present. It saves
	/// their values, then eases the fisheye from 0.5 back to its saved strength, the vignette blur
	/// up from 0, and the blur down from 3. The progress value goes through both smootherstep and
	/// Mathf.SmoothStep.
	/// </summary>
	public virtual IEnumerator HandlePreStartDreamModifications (Camera cam, float duration) {
		isPerformingDreamModifications = true;
        var tmpFish = (UnityStandardAssets.ImageEffects.Fisheye)cam.GetComponent(typeof(UnityStandardAssets.ImageEffects.Fisheye));
        var tmpVn = (UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration)cam.GetComponent(typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration));
        var tmpBlur = (UnityStandardAssets.ImageEffects.BlurOptimized)cam.GetComponent(typeof(UnityStandardAssets.ImageEffects.BlurOptimized));
		tmpFish.enabled = true;
		tmpVn.enabled = true;
		tmpBlur.enabled = true;
        var defaultFishX = tmpFish.strengthX;
        var defaultFishY = tmpFish.strengthY;
        var defaultVnBlur = tmpVn.blur;
        var defaultVnBlurSpread = tmpVn.blurSpread;
        var defaultBlurSize = tmpBlur.blurSize;
		tmpVn.blur = 0.0f;
		tmpVn.blurSpread =  0.0f;
		tmpFish.strengthX = 0.7f;
		tmpFish.strengthY = 0.7f;
		var startTime = Time.time;
		var timeDiff = Time.time - startTime;
        var amount = 0.0f;
        while (timeDiff < duration && isPerformingDreamModifications) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);
            tmpFish.strengthX = Mathf.Lerp(0.5f, defaultFishX, Mathf.SmoothStep(0.0f, 1.0f, amount));
            tmpFish.strengthY = Mathf.Lerp(0.5f, defaultFishY, Mathf.SmoothStep(0.0f, 1.0f, amount));
            tmpVn.blur = Mathf.Lerp(0.0f, defaultVnBlur, Mathf.SmoothStep(0.0f, 1.0f, amount));
            tmpVn.blurSpread = Mathf.Lerp(0.0f, defaultVnBlurSpread, Mathf.SmoothStep(0.0f, 1.0f, amount));
            tmpBlur.blurSize = Mathf.Lerp(3.0f, 0.0f, Mathf.SmoothStep(0.0f, 1.0f, amount));
            yield return null;
        }
		
        // Lerp with a factor of 1 returns the end value. Whether the loop finishes or is stopped,
        // the camera ends on its saved values with blur size 0, and all three effects are
        // disabled.
        tmpFish.strengthX = Mathf.Lerp(0.5f, defaultFishX, 1.0f);
        tmpFish.strengthY = Mathf.Lerp(0.5f, defaultFishY, 1.0f);
        tmpVn.blur = Mathf.Lerp(0.0f, defaultVnBlur, 1.0f);
        tmpVn.blurSpread = Mathf.Lerp(0.0f, defaultVnBlurSpread, 1.0f);
        tmpBlur.blurSize = Mathf.Lerp(3.0f, 0.0f, 1.0f);
		tmpBlur.enabled = false;
		tmpFish.enabled = false;
		tmpVn.enabled = false;
	}

	public virtual void StopPreStartDreamModifications (){
		isPerformingDreamModifications = false;
	}

	/// <summary>
	/// Runs two halves of totalDuration / 2 each; a total of 1 gives 0.5 seconds apiece. The first
	/// half smootherstep-eases the fisheye to 0.5 and the vignette to strong values (blur 300). The
	/// second half moves linearly: the vignette returns to its defaults from wherever it reached,
	/// and the fisheye goes from its starting strength to 0.
	/// </summary>
	public virtual IEnumerator StartBlinkModifications (float totalDuration){
		var val = 100.0f;
		fisheye.enabled = true;
		var duration = totalDuration * 0.5f;
		var startTime = Time.time;
		var timeDiff = Time.time - startTime;
		var amount = default(float);
		var defaultFishX = fisheye.strengthX;
		var defaultFishY = fisheye.strengthY;
		var startFisheyeX = defaultFishX;
		var endFisheyeX = 0.5f;
		var startFisheyeY = defaultFishY;
		var endFisheyeY = 0.5f;
		var startChromAbber = vignetting.chromaticAberration;
		var endChromAbber = 30.0f;
		var startIntensity = vignetting.intensity;
		var endIntensity = 10.0f;
		var startBlur = vignetting.blur;
		var endBlur = 300.0f;
		var startBlurSpread = vignetting.blurSpread;
		var endBlurSpread = 3.5f;
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * ( amount * ( 6.0f * amount - 15.0f ) + 10.0f );
			fisheye.strengthX = Mathf.Lerp( startFisheyeX , endFisheyeX , amount );
			fisheye.strengthY = Mathf.Lerp( startFisheyeY , endFisheyeY , amount );
			vignetting.chromaticAberration = Mathf.Lerp( startChromAbber , endChromAbber , amount );
			vignetting.intensity = Mathf.Lerp( startIntensity , endIntensity , amount );
			vignetting.blur = Mathf.Lerp( startBlur , endBlur , amount );
			vignetting.blurSpread = Mathf.Lerp( startBlurSpread , endBlurSpread , amount );
			yield return null;
		}
		duration = totalDuration * 0.5f;
		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = default(float);
		startFisheyeX = defaultFishX;
		endFisheyeX = 0;
		startFisheyeY = defaultFishY;
		endFisheyeY = 0;
		startChromAbber = vignetting.chromaticAberration;
		endChromAbber = defaultVignetteChromAberr;
		startIntensity = vignetting.intensity;
		endIntensity = defaultVignetteIntensity;
		startBlur = vignetting.blur;
		endBlur = defaultVignetteBlur;
		startBlurSpread = vignetting.blurSpread;
		endBlurSpread = defaultVignetteBlurSpread;
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			fisheye.strengthX = Mathf.Lerp( startFisheyeX , endFisheyeX , amount );
			fisheye.strengthY = Mathf.Lerp( startFisheyeY , endFisheyeY , amount );
			vignetting.chromaticAberration = Mathf.Lerp( startChromAbber , endChromAbber , amount );
			vignetting.intensity = Mathf.Lerp( startIntensity , endIntensity , amount );
			vignetting.blur = Mathf.Lerp( startBlur , endBlur , amount );
			vignetting.blurSpread = Mathf.Lerp( startBlurSpread , endBlurSpread , amount );
			yield return null;
		}
		fisheye.enabled = false;
	}

	/// <summary>
	/// Every scene except Death, ExitGame, Introduction and EscapeLoadGame re-enables the effects.
	/// It also turns tilt shift off, zeroes the vignette intensity so it eases back in, and rescans
	/// the zones. The depth of field and fog settings run for every loaded scene.
	/// </summary>
	public virtual void OnSceneLoaded (UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode){
		if(loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame") UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
		if(loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame") {
			this.EnableEffects = true;
			
			this.EnableImageEffects();
			this.DisableTiltShift();
			if(showVignetting) vignetting.intensity = 0;
			this.playerImageEffectsZone = FindObjectsOfType(typeof(PlayerImageEffectsZone)) as PlayerImageEffectsZone[];
		}
		this.isDreamScene = loadedScene.name == "Dream";
		if(isDreamScene) depthOfField.enabled = true; else depthOfField.enabled = false;
		HandleAzureFogScattering(loadedScene.name);
	}

	/// <summary>
	/// Fog scattering is on only in the three named scenes and off everywhere else.
	/// </summary>
	public virtual void HandleAzureFogScattering (string sceneName){
		if( sceneName == "Canyon" || sceneName == "LandingSite" || sceneName == "EmptyTest") this.fogScattering.enabled = true; else this.fogScattering.enabled = false;
	}
	/// <summary>
	/// Turns dark mode on only for the two cave scene names. Nothing here turns it off for other
	/// scenes.
	/// </summary>
	public virtual void SetLevelSpecificSettings (){
		if(Array.IndexOf(new string[] { "CaveMain", "CaveSmall" }, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name) >= 0) EnableDarkMode();
	}
	public virtual void LockTonemapping (){
		lockTonemapping = true;
	}
	public virtual void UnlockTonemapping (){
		lockTonemapping = false;
	}
	public virtual Color GetDefaultTonemappingColor (){
		return defaultTonemappingTint;
	}
	/// <summary>
	/// Ignored while effects are off or the tint is locked. The tint is applied at once and also
	/// becomes the easing target. A negative duration keeps it. Otherwise a reset to the default
	/// tint is scheduled, but if a reset is already pending, that earlier timer decides when the
	/// reset happens.
	/// </summary>
	public virtual void SetTonemappingColor (Color col , float duration ){
		if(EnableEffects && !lockTonemapping){
            this.tonemapping.enabled = true;
			if( duration < 0 ) {
				targetTonemappingColor = col;
			 	tonemapping.m_Tint = col;
			}else{
			 	tonemapping.m_Tint = col;
				targetTonemappingColor = col;
				if(!isHandlingTonemappingColor) StartCoroutine(ResetTonemappingColor(duration));
			}
		}
	}
	public virtual IEnumerator ResetTonemappingColor (float duration){
		isHandlingTonemappingColor = true;
		yield return new WaitForSeconds( duration);
		targetTonemappingColor = defaultTonemappingTint;
		isHandlingTonemappingColor = false;
	}
	/// <summary>
	/// Copies the live chromatic aberration, but the saved default blur, spread and intensity, onto
	/// another camera's vignette.
	/// </summary>
	public virtual void SyncVignetting (UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration v){
		v.chromaticAberration = vignetting.chromaticAberration;
		v.blur = defaultVignetteBlur;
		v.blurSpread = defaultVignetteBlurSpread;
		v.intensity = defaultVignetteIntensity;
	}
	public virtual void SyncBloom (AmplifyBloom.AmplifyBloomBase b){
		b.OverallIntensity = bloom.OverallIntensity;
		b.LensStarburstStrength = bloom.LensStarburstStrength;
		b.LensDirtStrength = bloom.LensDirtStrength;
	}
	public virtual void SyncTonemapping (DeluxeTonemapper t){
		t.m_Tint = tonemapping.m_Tint;
	}
	public virtual void SyncColorLUT (AmplifyColorBase l){
		l.LutTexture = colorLUT.LutTexture;
		l.LutBlendTexture = colorLUT.LutBlendTexture;
		l.BlendAmount = colorLUT.BlendAmount;
	}
	/// <summary>
	/// Raises the attribute by 35, then scales the gap to 100 by the per-point steps. An input of
	/// 40 becomes 75, giving 25 steps. An input of 65 gives 0, and anything above 65 gives a
	/// negative target. Chromatic aberration, blur size and bloom ease at plain deltaTime; the
	/// vignette factors ease nine times faster.
	/// </summary>
	public virtual void HandleModifiedEffects (float deltaTime , float attrReference ){
		var anon = this;
		if(EnableEffects){
			attrReference += 35;
			if(showVignetting){
				vignetting.chromaticAberration = Mathf.Lerp( vignetting.chromaticAberration , (100 - attrReference) * vignetteChromaticAberrationAttrIncrement , deltaTime );
				if(this.targetVignetteIntensity > 0) vignetting.intensity = Mathf.Lerp( vignetting.intensity , targetVignetteIntensity, deltaTime * effectSpeedModifier ); else vignetting.intensity = Mathf.Lerp( vignetting.intensity , (100- attrReference) * vignetteIntensityAttrIncrement , deltaTime * effectSpeedModifier );
				if(this.targetVignetteBlur > 0) vignetting.blur = Mathf.Lerp( vignetting.blur , targetVignetteBlur , deltaTime * effectSpeedModifier ); else vignetting.blur = Mathf.Lerp( vignetting.blur , (100 - attrReference) * vignetteBlurAttrIncrement , deltaTime * effectSpeedModifier );
				if(this.targetVignetteBlurSpread > 0) vignetting.blurSpread = Mathf.Lerp( vignetting.blurSpread , targetVignetteBlurSpread , deltaTime * effectSpeedModifier ); else vignetting.blurSpread = Mathf.Lerp( vignetting.blurSpread , (100 - attrReference) * vignetteBlurSpreadAttrIncrement , deltaTime * effectSpeedModifier );	
			}
			if(showBlur) if(blurSizeTarget > 0) blur.blurSize = Mathf.Lerp( blur.blurSize , blurSizeTarget , deltaTime ); else blur.blurSize = Mathf.Lerp( blur.blurSize , (100 - attrReference) * blurSizeAttrIncrement , deltaTime );
			if(showBloom){
				bloom.OverallIntensity = Mathf.Lerp( bloom.OverallIntensity , (100 - attrReference) * bloomIntensityAttrIncrement , deltaTime );
				bloom.LensStarburstStrength = Mathf.Lerp( bloom.LensStarburstStrength , targetStarburst , deltaTime );
				bloom.LensDirtStrength = Mathf.Lerp( bloom.LensDirtStrength , targetLensDirt , deltaTime );
			}
			// Receives the raised value, which shifts the injured-glare threshold in
			// CheckPlayerState.
			CheckPlayerState( deltaTime , attrReference );
			anon.HandleCoreEffects(deltaTime);
		}
	}
	/// <summary>
	/// Checks each component for presence first, so missing effects are skipped. Eye adaptation and
	/// blur-behind are included, while fisheye, glitch and depth of field are not.
	/// </summary>
	public virtual void EnablePostProcessingEffects (bool enable){
		if(vignetting) vignetting.enabled = enable;
		if(blur) blur.enabled = enable;
		if(bloom) bloom.enabled = enable;
		if(tonemapping) tonemapping.enabled = enable;
		if(colorLUT) colorLUT.enabled = enable;
		if(tiltShift) tiltShift.enabled = enable;
		if(blurBehind) blurBehind.enabled = enable;
		if(deluxeEyeAdaptation) deluxeEyeAdaptation.enabled = enable;
	}
	public virtual bool IsBusyHandlingPanic (){
		return isBusyHandlingPanic;
	}
	public virtual void SetFisheyeEnabled (bool doShow , float strengthX , float strengthY ){
		fisheye.enabled = doShow;
		fisheye.strengthX = strengthX;
		fisheye.strengthY = strengthY;
	}
	/// <summary>
	/// Reports the fisheye's enabled state, so blink or SetFisheyeEnabled also count as showing
	/// panic.
	/// </summary>
	public virtual bool IsShowingPanic (){
        return fisheye.enabled;
	}
	/// <summary>
	/// Uses the elapsed fraction of MaxSovitenEffectDuration to shrink the vignette targets, with
	/// floors of 0.2 and 0.4. A ratio of 0.5 aims blur at 1.75 and intensity at 3. Each target is
	/// stepped from the component's current value, and the counter stays clamped to the maximum.
	/// </summary>
	public virtual void HandleForApparition (float deltaTime ){
		var ratio = apparitionCounter / PlayerAttributesFeedback.MaxSovitenEffectDuration;
		targetVignetteBlur = Mathf.Lerp( vignetting.blur , Mathf.Max( 3.5f * ( 1.0f - ratio ) , 0.2f ) , deltaTime * 5 );
		targetVignetteIntensity = Mathf.Lerp( vignetting.intensity , Mathf.Max( 6.0f * ( 1.0f - ratio ) , 0.4f ) , deltaTime * 5 );
		targetVignetteBlurSpread = Mathf.Lerp( vignetting.blurSpread , Mathf.Max( 3.5f * ( 1.0f - ratio ) , 0.2f ) , deltaTime * 5 );
		apparitionCounter = Mathf.Clamp( apparitionCounter + deltaTime , 0f , PlayerAttributesFeedback.MaxSovitenEffectDuration);
	}
	public virtual void EnableForApparition (){
		apparitionCounter = 0;
	}
	public virtual void DisableForApparition (){
		this.targetVignetteBlur = defaultVignetteBlur;
		this.targetVignetteIntensity = defaultVignetteIntensity;
		this.targetVignetteBlurSpread = defaultVignetteBlurSpread;
		apparitionCounter = 0;
	}
	/// <summary>
	/// Keeps the busy flag set across both phases. It eases the fisheye from 0 to the panic
	/// strength over the given duration, then waits for HidePanic's 0.2-second ease back to 0,
	/// which disables the fisheye.
	/// </summary>
	public virtual IEnumerator ShowPanic (float duration){
		isBusyHandlingPanic = true;
		var startX = 0.0f;
		var startY = 0.0f;
        fisheye.enabled = true;
        var startTime = Time.time;
		var timeDiff = Time.time - startTime;
		var amount = default(float);
		while( timeDiff < duration){
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * ( amount * ( 6.0f * amount - 15.0f ) + 10.0f );
			fisheye.strengthX = Mathf.Lerp( startX , FisheyePanic.x * 0.75f , amount );
			fisheye.strengthY = Mathf.Lerp( startY , FisheyePanic.y * 0.75f , amount );
			yield return null;
		}
		yield return StartCoroutine(HidePanic());
		isBusyHandlingPanic = false;
	}
	private IEnumerator HidePanic(){
		var startX = fisheye.strengthX;
		var startY = fisheye.strengthY;
		var duration = 0.2f;
		var startTime = Time.time;
		var timeDiff = Time.time - startTime;
		var amount = default(float);
		while( timeDiff < duration){
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * ( amount * ( 6.0f * amount - 15.0f ) + 10.0f );
			fisheye.strengthX = Mathf.Lerp( startX , 0.0f , amount );
			fisheye.strengthY = Mathf.Lerp( startY , 0.0f , amount );
			yield return null;
		}
        fisheye.enabled = false;
	}

    /// <summary>
    /// Copies only the blend texture and blend amount. The base LUT was set once in Initialize.
    /// </summary>
    public virtual void SyncExamineColorLUT() {
        examineColorLUT.LutBlendTexture = colorLUT.LutBlendTexture;
        examineColorLUT.BlendAmount = colorLUT.BlendAmount;
    }

    /// <summary>
    /// Pressing N outside the dream scene cycles the depth-of-field focal point through 2, 5, 12,
    /// 22 and the default. The sixth press disables it and resets the counter to -1.
    /// </summary>
    private void HandleCoreEffects(float deltaTime) {
		if(Input.GetKeyDown(KeyCode.N) && !isDreamScene){
			focalDistanceCount++;
			switch(focalDistanceCount){
				case 0:
					depthOfField.enabled = true;
					depthOfField.focalPoint = 2.0f;
					break;
				case 1:
					depthOfField.enabled = true;
					depthOfField.focalPoint = 5.0f;
					break;
				case 2:
					depthOfField.enabled = true;
					depthOfField.focalPoint = 12.0f;
					break;
				case 3:
					depthOfField.enabled = true;
					depthOfField.focalPoint = 22.0f;
					break;
				case 4:
					depthOfField.enabled = true;
					depthOfField.focalPoint = defaultDepthOfFieldFocalDistance;
					break;
				default:
					depthOfField.enabled = false;
					depthOfField.focalPoint = defaultDepthOfFieldFocalDistance;
					focalDistanceCount = -1;
				break;
			}
		}

		// The counter is checked before being advanced, so the toggle is applied on the first
		// frame after 1 second has accumulated.
		if(this.toggleEffectCounter > 1) {
			if(ToggleEffects != lastToggle) {
				EnablePostProcessingEffects(ToggleEffects);
				lastToggle = ToggleEffects;
			}
			toggleEffectCounter = 0;
		}
		toggleEffectCounter += deltaTime;
        if (showBloom) {
            // A glare type change records the current intensity and streak scale as fade budgets.
            // While a budget stays positive, that value eases toward 0 and the budget drops by
            // deltaTime × 0.3. An intensity of 1 therefore fades for about 3.3 seconds before the
            // new type is set and eased to its preset.
            if ((int)bloom.LensGlareInstance.CurrentGlare != targetLensGlareEffect.glareType && !tempGlareChange) {
                tempGlareIntensity = bloom.LensGlareInstance.Intensity;
                tempStreakIntensity = bloom.LensGlareInstance.OverallStreakScale;
                tempGlareChange = true;
            }
            if (tempGlareIntensity > 0) {
                bloom.LensGlareInstance.Intensity = Mathf.Lerp(bloom.LensGlareInstance.Intensity, 0, deltaTime * GlareEffectZeroModifier);
                tempGlareIntensity -= deltaTime * GlareEffectZeroModifier;
            }else{
                 if((int)bloom.LensGlareInstance.CurrentGlare != targetLensGlareEffect.glareType) {
                    bloom.LensGlareInstance.CurrentGlare = (AmplifyBloom.GlareLibType)targetLensGlareEffect.glareType;
                     tempGlareChange = false;
                 }
                if(bloom.LensGlareInstance.Intensity != targetLensGlareEffect.intensity) bloom.LensGlareInstance.Intensity = Mathf.Lerp( bloom.LensGlareInstance.Intensity , targetLensGlareEffect.intensity , deltaTime );
            }
            if (tempStreakIntensity > 0) {
                bloom.LensGlareInstance.OverallStreakScale = Mathf.Lerp(bloom.LensGlareInstance.OverallStreakScale, 0, deltaTime * GlareEffectZeroModifier);
                tempStreakIntensity -= deltaTime * GlareEffectZeroModifier;
            }else{
                if((int)bloom.LensGlareInstance.CurrentGlare != targetLensGlareEffect.glareType) {
                    bloom.LensGlareInstance.CurrentGlare = (AmplifyBloom.GlareLibType)targetLensGlareEffect.glareType;
                    tempGlareChange = false;
                }
                if(bloom.LensGlareInstance.OverallStreakScale != targetLensGlareEffect.streakIntensity) bloom.LensGlareInstance.OverallStreakScale = Mathf.Lerp( bloom.LensGlareInstance.OverallStreakScale , targetLensGlareEffect.streakIntensity , deltaTime );
            }
            bloom.LensFlareInstance.LensFlareHaloIntensity = Mathf.Lerp(bloom.LensFlareInstance.LensFlareHaloIntensity , targetLensFlareHalo , deltaTime );
        }

        var blendModifier = deltaTime * 4.0f;
        // When the blend texture must change, the blend amount is first driven to 0 at 5 per
        // second. MoveTowards lands exactly on 0, which meets the equality test, and then the
        // texture is swapped and the new blend amount applied. A blend of 0.25 needs 0.05 seconds
        // to clear.
        if (showColor) {
            if(colorLUT.LutBlendTexture != targetBlendLUT) { 
				workingColorBlend = 0;
				if(colorLUT.BlendAmount == 0) { 
					colorLUT.LutBlendTexture = targetBlendLUT;
					workingColorBlend = targetColorBlend;
				}
			}else workingColorBlend = targetColorBlend;
            colorLUT.BlendAmount = Mathf.MoveTowards(colorLUT.BlendAmount, workingColorBlend, deltaTime * 5.0f);
        }

		// The bars move at 100 units per second using Time.deltaTime, so the 55-unit slide takes
		// about 0.55 seconds. When hiding, both bars are disabled once the top bar's y reaches its
		// rest position.
		if(showBlackBars){
			if(!TopBlackBar.enabled) TopBlackBar.enabled = true;
			if(!BottomBlackBar.enabled) BottomBlackBar.enabled = true;
			topBlackBarTransform.anchoredPosition = Vector3.MoveTowards( topBlackBarTransform.anchoredPosition , topBlackBarYPositions[1] , Time.deltaTime * 100);
			bottomBlackBarTransform.anchoredPosition = Vector3.MoveTowards( bottomBlackBarTransform.anchoredPosition , bottomBlackBarYPositions[1], Time.deltaTime * 100);
		}else if(TopBlackBar.enabled){
			topBlackBarTransform.anchoredPosition = Vector3.MoveTowards( topBlackBarTransform.anchoredPosition , topBlackBarYPositions[0] , Time.deltaTime * 100);
			bottomBlackBarTransform.anchoredPosition = Vector3.MoveTowards( bottomBlackBarTransform.anchoredPosition , bottomBlackBarYPositions[0] , Time.deltaTime * 100);
			if(Mathf.Approximately(topBlackBarTransform.anchoredPosition.y , topBlackBarYPositions[0].y)) {
				if(TopBlackBar.enabled) TopBlackBar.enabled = false;
				if(BottomBlackBar.enabled) BottomBlackBar.enabled = false;
			}
		}
		if(!lockTonemapping) tonemapping.m_Tint = Color.Lerp( tonemapping.m_Tint , targetTonemappingColor , deltaTime * effectSpeedModifier );
	}

    /// <summary>
    /// Applies the exposure at once and stores it as the custom target. HandleEyeAdaptation keeps
    /// using it while it stays positive, unless a zone or the dark light state overrides it.
    /// </summary>
    public virtual void SetEyeAdaptationMaxExposure(float ex) {
        customEyeAdaptationTarget = ex;
        this.eyeAdaptationTarget = this.customEyeAdaptationTarget;
        deluxeEyeAdaptation.m_Logic.m_MaximumExposure = this.eyeAdaptationTarget;
    }

    public virtual void ResetEyeAdaptationExposure() {
        this.customEyeAdaptationTarget = -1;
        this.eyeAdaptationTarget = originalDeluxeEyeAdaptationMaxExposure;
        deluxeEyeAdaptation.m_Logic.m_MaximumExposure = this.eyeAdaptationTarget;
    }

    /// <summary>
    /// Every 0.5 seconds it rebuilds the target. It starts from the custom or original exposure.
    /// The last enabled zone that adjusts eye adaptation and contains the player then replaces it,
    /// and a Dark light state finally sets it to half the original. Between rebuilds the exposure
    /// moves toward the target by deltaTime × 9 per frame.
    /// </summary>
    private void HandleEyeAdaptation(float deltaTime) {
        if (eyeAdaptationCounter > 0.5f) {
            this.eyeAdaptationCounter = 0;
            if (this.customEyeAdaptationTarget > 0) {
                this.eyeAdaptationTarget = this.customEyeAdaptationTarget;
                deluxeEyeAdaptation.m_Logic.m_MaximumExposure = this.eyeAdaptationTarget;
            } else this.eyeAdaptationTarget = originalDeluxeEyeAdaptationMaxExposure;
            if(playerImageEffectsZone != null && playerImageEffectsZone.Length > 0){
                for(var i=0;i<playerImageEffectsZone.Length;i++){
                   if(playerImageEffectsZone[i].enabled && playerImageEffectsZone[i].AdjustEyeAdaptation && playerImageEffectsZone[i].IsPlayerInZone()) {
                        this.eyeAdaptationTarget = playerImageEffectsZone[i].EyeAdaptationMaxExposure;
                   }
                }
            }
            if(shadowRenderManager && shadowRenderManager.GetLightState() == LightState.Dark) this.eyeAdaptationTarget = originalDeluxeEyeAdaptationMaxExposure * 0.5f; 
        }
        if(!Mathf.Approximately(this.deluxeEyeAdaptation.m_Logic.m_MaximumExposure , eyeAdaptationTarget)) this.deluxeEyeAdaptation.m_Logic.m_MaximumExposure = Mathf.MoveTowards(this.deluxeEyeAdaptation.m_Logic.m_MaximumExposure , eyeAdaptationTarget, deltaTime * effectSpeedModifier  );
        eyeAdaptationCounter += deltaTime;
    }

    public virtual void SetBloomIntensity(float intensity) {
        this.bloom.OverallIntensity = intensity;
    }

    public virtual void SetBlurSize(float size) {
        this.blur.blurSize = size;
    }

    /// <summary>
    /// Radiation drives all three glitch intensities at 1% per unit, so a radiation of 50 aims at
    /// 0.5. The glitch effect itself is only switched on or off elsewhere. Vignette, blur and bloom
    /// ease back toward their saved defaults unless a positive target overrides them. Unlike the
    /// modified pass, this one also runs eye adaptation.
    /// </summary>
    public virtual void HandleDefaultEffects(float deltaTime, float health) {
		var anon = this;
		if(EnableEffects){
			if(!isStartingGlitchForInvestigate){
				glitchEffect.colorIntensity = Mathf.Lerp( glitchEffect.colorIntensity , playerAttributes.GetRadiation() * 0.01f , deltaTime * effectSpeedModifier);
				glitchEffect.flipIntensity = Mathf.Lerp( glitchEffect.flipIntensity , playerAttributes.GetRadiation() * 0.01f , deltaTime * effectSpeedModifier);
				glitchEffect.intensity = Mathf.Lerp( glitchEffect.intensity , playerAttributes.GetRadiation() * 0.01f , deltaTime * effectSpeedModifier);
			}
			if(showVignetting){
				vignetting.chromaticAberration = Mathf.Lerp( vignetting.chromaticAberration , defaultVignetteChromAberr , deltaTime );
				if(this.targetVignetteBlur > 0) vignetting.blur = Mathf.Lerp( vignetting.blur , targetVignetteBlur , deltaTime * effectSpeedModifier); else vignetting.blur = Mathf.Lerp( vignetting.blur , defaultVignetteBlur , deltaTime * effectSpeedModifier );
				if(this.targetVignetteBlurSpread > 0) vignetting.blurSpread = Mathf.Lerp( vignetting.blurSpread , targetVignetteBlurSpread , deltaTime * effectSpeedModifier); else vignetting.blurSpread = Mathf.Lerp( vignetting.blurSpread , defaultVignetteBlurSpread , deltaTime * effectSpeedModifier );	
				if(this.targetVignetteIntensity > 0) vignetting.intensity = Mathf.Lerp( vignetting.intensity , targetVignetteIntensity , deltaTime * effectSpeedModifier ); else vignetting.intensity = Mathf.Lerp( vignetting.intensity , defaultVignetteIntensity , deltaTime * effectSpeedModifier );
				
			}
			if(showBlur)  if(blurSizeTarget > 0) blur.blurSize = Mathf.Lerp( blur.blurSize , blurSizeTarget , deltaTime );else blur.blurSize = Mathf.Lerp( blur.blurSize , defaultBlur , deltaTime );
			if(showBloom){
				bloom.OverallIntensity = Mathf.Lerp( bloom.OverallIntensity , defaultBloomIntensity , deltaTime );
				bloom.LensStarburstStrength = Mathf.Lerp( bloom.LensStarburstStrength , targetStarburst , deltaTime );
				bloom.LensDirtStrength = Mathf.Lerp( bloom.LensDirtStrength , targetLensDirt , deltaTime );
			}
			CheckPlayerState( deltaTime , health );
            anon.HandleEyeAdaptation(deltaTime);
            anon.HandleCoreEffects(deltaTime);
		}
	}
	public virtual void Main (){}
}
