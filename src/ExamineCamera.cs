/*
 * Drives a second camera used while examining an object, along with its own post-processing
 * effects. Awake caches the components and turns them all off. Show switches off the player's
 * matching effects through PlayerImageEffects, copies their settings onto this camera's effects
 * and enables the examine view. Hide switches the player's effects back on and disables everything
 * here again.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[System.Serializable]
public class ExamineCamera : MonoBehaviour {
  private Transform _transform;

  private PlayerImageEffects playerImageEffects;
  private Camera examineCamera;
  private VignetteAndChromaticAberration vignetting;
  private AmplifyBloom.AmplifyBloomBase bloom;
  private DeluxeTonemapper tonemapping;
  private AmplifyColorBase colorLUT;
  private NoiseAndGrain noiseAndGrain;
  private Smaa.SMAA smaa;

  private GameSettingsHandler gameSettingsHandler;

  void Awake() {
    _transform = transform;
    examineCamera = (Camera)_transform.GetComponent(typeof(Camera));
    // Requires this camera to sit three levels below a transform that has a child named
    // PlayerAttributesFeedback; otherwise the lookup chain reaches a null and throws.
    playerImageEffects = (PlayerImageEffects)_transform.parent.parent.parent.Find("PlayerAttributesFeedback").GetComponent(typeof(PlayerImageEffects));
    vignetting = (VignetteAndChromaticAberration)_transform.GetComponent(typeof(VignetteAndChromaticAberration));
    tonemapping = (DeluxeTonemapper)_transform.GetComponent(typeof(DeluxeTonemapper));
    bloom = (AmplifyBloom.AmplifyBloomBase)_transform.GetComponent(typeof(AmplifyBloom.AmplifyBloomBase));
    colorLUT = (AmplifyColorBase)_transform.GetComponent(typeof(AmplifyColorBase));
    noiseAndGrain = (NoiseAndGrain)_transform.GetComponent(typeof(NoiseAndGrain));
    smaa = (Smaa.SMAA)_transform.GetComponent(typeof(Smaa.SMAA));
    gameSettingsHandler = (GameSettingsHandler)_transform.parent.GetComponent(typeof(GameSettingsHandler));

    // Everything starts off, so the examine view renders nothing until Show is called.
    examineCamera.enabled = false;
    vignetting.enabled = false;
    tonemapping.enabled = false;
    bloom.enabled = false;
    colorLUT.enabled = false;
    noiseAndGrain.enabled = false;
    smaa.enabled = false;
  }

  void Start() {
    PlayerImageEffects.InitializeNoiseAndGrainByPlatform(noiseAndGrain);
  }

  public Camera GetCamera() {
    return examineCamera;
  }

  public void Show() {
    playerImageEffects.DisableMatchingExamineCameraEffects();
    playerImageEffects.SyncVignetting(vignetting);
    playerImageEffects.SyncTonemapping(tonemapping);
    playerImageEffects.SyncBloom(bloom);
    playerImageEffects.SyncColorLUT(colorLUT);

    // Set after the sync calls, so any blur values they copied are replaced with these fixed ones.
    vignetting.blur = 0.1f;
    vignetting.blurSpread = 0.1f;

    examineCamera.enabled = true;
    vignetting.enabled = true;
    tonemapping.enabled = true;
    bloom.enabled = true;
    colorLUT.enabled = true;
    noiseAndGrain.enabled = true;
    // SMAA alone follows the player's game settings rather than being forced on.
    smaa.enabled = gameSettingsHandler.GetSMAA().enabled;
  }

  public void Hide() {
    playerImageEffects.EnableMatchingExamineCameraEffects();
    examineCamera.enabled = false;
    vignetting.enabled = false;
    tonemapping.enabled = false;
    bloom.enabled = false;
    colorLUT.enabled = false;
    noiseAndGrain.enabled = false;
    smaa.enabled = false;
  }
}
