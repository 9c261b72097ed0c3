/*
 * Turns look input from Rewired player 0 into pitch on this transform and yaw on the Player-tagged
 * transform. A sensitivity vector is built from the stored look setting, the active controller
 * type and a frame-rate factor, and it is rebuilt whenever the detection listener reports a
 * controller change. Update eases the raw axes, scales them by that sensitivity, lerps them into a
 * smoothed per-frame delta, and accumulates the delta into absolute angles. Those angles are
 * clamped and combined with stored target orientations. Rotation happens only while control is
 * enabled or a manual direction is set, and PlayerManager is not locking the mouse.
 */
using UnityEngine;
using System;
using Rewired;
using UnityEngine.SceneManagement;
using System.Text;

[Serializable]
public class MouseController : MonoBehaviour
{
	/// <summary>
	/// These are Rewired action ids read through GetAxis in Update.
	/// </summary>
	private const int LookHorizontalAction = 15;
	private const int LookVerticalAction = 14;

	public Vector2 DefaultSensitivity = new Vector2(2f, 2f);
	public Vector2 MediumSensitivity = new Vector2(2.5f, 2.5f);
	public Vector2 FastSensitivity = new Vector2(3f, 3f);
	[Tooltip("The smoothing value to use for Vector2.scale when adjusting to the current X/Y values")]
	public Vector2 Smoothing = new Vector2(2.7f, 2.7f); // the larger this value, the less jerky the mouse movement
	
	/// <summary>
	/// _selectedSensitivity holds the preset chosen in settings. _sensitivity is that preset after
	/// the controller and frame-rate modifiers, and it is the value Update uses.
	/// </summary>
	private Vector2 _sensitivity;
	private Vector2 _selectedSensitivity;
	
	[Tooltip("Adjust the current sensitivity for use with analog joystick controllers")]
	public float JoystickSensitivityModifier = 3f;
	[Tooltip("Adjust the sensitivity modifier for keyboard and mouse")]
	public float KeyboardMouseSensitivityModifier = 0.3f;
	
	private bool canControl = false;
		
	public float MinRotation = -70f;
	public float MaxRotation = 80f;
				
	private Rewired.Player replayer;
	private Transform _transform;
		
	private Quaternion mouseRotation; 

	private GameDataManager gameDataManager;
	private PlayerManager playerManager;
		
	private Transform player;
	
	private MouseControllerDetectionListener mouseControllerDetectionListener = new MouseControllerDetectionListener();
		
	private float frameRateModifier = 1f;
	public float MouseFrameRateModifier30 = 1f;
	public float MouseFrameRateModifier60 = 0.8f;	
	public float JoystickFrameRateModifier30 = 1f;
	public float JoystickFrameRateModifier60 = 0.8f;
	
	private ControllerType lastControllerType;
	
	private float sensitivityModifier = 1f;
	
	private bool invertedLook = false;
	
    // Assisting with mouse movement smoothing while the tracking speed remains
    // high, while still allowing precise tracking and minimal deviation with 
    // fast mouse movements. See http://answers.unity3d.com/answers/1468898/view.html
    // for more information
    private Vector2 _mouseAbsolute = Vector2.zero; // the actual mouse values
    private Vector2 _smoothMouse = Vector2.zero; // current smoothed mouse values
    
    /// <summary>
    /// These are the limits for the accumulated angles. An axis value of 360 or more disables that
    /// axis's clamp, so with these defaults only y is clamped, to ±90 when clampReduction is 0.5.
    /// </summary>
    private Vector2 clampInDegrees = new Vector2(360, 180); // X/Y
	
	private bool lockCursor = false;
	
	/// <summary>
	/// These lerp factors are 1/Smoothing and are set in ResetMouse. A Smoothing of 2.7 gives about
	/// 0.37, so each frame the smoothed value moves about 37% of the way toward the new input.
	/// </summary>
	private float smoothingModifierX;
	private float smoothingModifierY;
	
	private Vector2 targetDirection; // this is used to prevent camera orientation problems when both the camera and character are controlled with one mouse
	/// <summary>
	/// This is the Euler offset composed after the player's yaw in Update; targetDirection plays
	/// the same role for this transform's pitch.
	/// </summary>
	private Vector2 targetCharacterDirection;
	
	private PhysicsFPSWalker physicsFPSWalker;
	
	/// <summary>
	/// When true, manualControl replaces the axis input, and Update keeps running even if
	/// canControl is false.
	/// </summary>
	private bool manuallyControlled = false;
	private Vector2 manualControl;
	
	private float clampReduction = 0.5f;	
	
	private float horizontal;
	private float vertical;
	
	private bool isLooking;
	
	public float GlobalRotateModification = 10f;
	public float JoystickSmoothingModifier = 1.25f;
	
	/// <summary>
	/// This multiplier is applied to both axes; manual control bypasses it.
	/// </summary>
	private float playerManagerModifier = 1f;
		
	public virtual void Awake ()
	{
		_transform = transform;
	
		replayer = Rewired.ReInput.players.GetPlayer(0);
		gameDataManager = GameDataManager.GetInstance();
					
		// Requires an object tagged Player with PhysicsFPSWalker and PlayerManager. It must come
		// before ResetTargets, which reads the player's rotation.
		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		physicsFPSWalker = (PhysicsFPSWalker) player.GetComponent(typeof(PhysicsFPSWalker));
		
		playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));

		ResetTargets();
		
		mouseControllerDetectionListener.mouseController = this;
		
		// This subscribes to a static event. OnSceneLoaded unsubscribes only when the Death,
		// ExitGame or EscapeLoadGame scene loads.
		SceneManager.sceneLoaded += (OnSceneLoaded);
		
	}
	
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
		if (
			loadedScene.name == "Death" ||
			loadedScene.name == "ExitGame" ||
			loadedScene.name == "EscapeLoadGame"
			) SceneManager.sceneLoaded -= (OnSceneLoaded);
		
		//removed introduction here because there think the scene is loaded before the input control is present
		if (
			loadedScene.name != "Death" &&
			loadedScene.name != "ExitGame" &&
			loadedScene.name != "Introduction" &&
			loadedScene.name != "EscapeLoadGame"
		) {
			replayer = Rewired.ReInput.players.GetPlayer(0);
		}
		
			
	}

	public virtual void Start ()
	{		
		InputHandler input = (InputHandler)GameObject.FindWithTag("RewiredInputManager").GetComponent(typeof(InputHandler));
		
		input.AddControllerDetectionListener(mouseControllerDetectionListener);
		
		// Both fields are seeded with MediumSensitivity; ApplySensitivityAdjustments then replaces
		// them using the stored setting.
		_sensitivity = MediumSensitivity;
		_selectedSensitivity = MediumSensitivity;
		ApplySensitivityAdjustments();
		
	}
	
	private void HandleUpdateSensitivity() {
		// The setting falls back to "medium" when it is absent. Any value other than "medium" or
		// "fast" selects DefaultSensitivity.
		UpdateSensitivity(gameDataManager.GetGameSettings("settings_look_sensitivity", "medium"));
	}
	
	private void UpdateSensitivity(string val) {
		switch(val) {
			case "medium":
				_selectedSensitivity = MediumSensitivity;
				break;
			case "fast":
				_selectedSensitivity = FastSensitivity;
				break;
			default:
				_selectedSensitivity = DefaultSensitivity;
				break;
		}	
	}

	/// <summary>
	/// The values 30 and 60 map to their own fields. Any other value uses
	/// JoystickFrameRateModifier30 for a joystick and MouseFrameRateModifier60 otherwise.
	/// </summary>
	public virtual void ApplyFrameRateAdjustments(int val)
	{
		ControllerType ct = InputHandler.GetControllerType();
         
        switch (val) 
		{
            case 30:
			if (ct == ControllerType.Joystick) frameRateModifier = JoystickFrameRateModifier30;
			else frameRateModifier = MouseFrameRateModifier30;
				break;
			case 60:
			if (ct == ControllerType.Joystick) frameRateModifier = JoystickFrameRateModifier60;
			else frameRateModifier = MouseFrameRateModifier60;
				break;
			default:
			if (ct == ControllerType.Joystick) frameRateModifier = JoystickFrameRateModifier30;
			else frameRateModifier = MouseFrameRateModifier60;
				break;
        }
		
		DebugLogging.Log(Time.time  + " <color=orange>*** MouseController ***</color>: <color=yellow>updating frameRateModifier </color> to " + frameRateModifier + " for frame rate " + val, DebugLevel.WARNING);
		
	}
	
	/// <summary>
	/// A joystick uses JoystickSensitivityModifier, and every other controller type uses
	/// KeyboardMouseSensitivityModifier. The detected type is kept for GetSettingsSummary.
	/// </summary>
	private void UpdateSensitivityModifierByInput() {	
	
		lastControllerType = InputHandler.GetControllerType();
		
		if (lastControllerType == ControllerType.Joystick) 			sensitivityModifier = JoystickSensitivityModifier;
		else 														sensitivityModifier = KeyboardMouseSensitivityModifier;
			
		
	}
	
	/// <summary>
	/// The three calls must finish before the product below. Example with defaults and a 60 fps
	/// target on mouse: 2.5 × 0.3 × 0.8 gives 0.6 per axis, or 1.05 when vSyncCount is above 1.
	/// </summary>
	public virtual void ApplySensitivityAdjustments() {
		UpdateSensitivityModifierByInput();

		HandleUpdateSensitivity();
				
		ApplyFrameRateAdjustments(Application.targetFrameRate);
		
		if (QualitySettings.vSyncCount > 1)
		{
			_sensitivity = _selectedSensitivity * sensitivityModifier * frameRateModifier * 1.75f;
		}
		else 
		{
			_sensitivity = _selectedSensitivity * sensitivityModifier * frameRateModifier;
		}
	}
	
	public virtual void InvertLook(bool doInvert) {
		invertedLook = doInvert;
	}
	
	/// <summary>
	/// Builds one key=value pair per line, starting with a newline.
	/// </summary>
	public virtual string GetSettingsSummary() {
		StringBuilder sb = new StringBuilder();
		
		sb.Append("\n");
		sb.Append("_selectedSensitivity=");
		sb.Append(_selectedSensitivity.ToString());
		sb.Append("\n");
		sb.Append("controllerType=");
		sb.Append(lastControllerType.ToString());
		sb.Append("\n");
		sb.Append("frameRateModifier=");
		sb.Append(frameRateModifier.ToString());
		sb.Append("\n");
		sb.Append("sensitivityModifier=");
		sb.Append(sensitivityModifier.ToString());
		sb.Append("\n");
		sb.Append("_sensitivity=");
		sb.Append(_sensitivity.ToString());
		sb.Append("\n");
		sb.Append("settings frame rate=");
		sb.Append(gameDataManager.GetGameSettings("settings_frame_rate", "30"));
		sb.Append("\n");
		sb.Append("settings look sensitivity=");
		sb.Append(gameDataManager.GetGameSettings("settings_look_sensitivity", "medium"));
		sb.Append("\n");
		
		return sb.ToString();
	}
	
	public virtual void SetTargetCharacterDirection (Vector2 dir) {
		targetCharacterDirection = dir;
	}
	
	/// <summary>
	/// Only x and y survive the implicit conversion to Vector2. Update rebuilds the rotation with z
	/// set to 0.
	/// </summary>
	public virtual void SetTargetDirection (Vector3 dir) {
		targetDirection = dir;
	}
	
	public virtual bool CanControl() {
		return canControl;
	}
	
	public virtual void SetCanControl(bool ctrl) {

		DebugLogging.Log("MouseController: set canControl=" + ctrl , DebugLevel.WARNING);
		
		canControl = ctrl;
	}
	
	public virtual Transform GetTransform () {
		return _transform;
	}
	
	/// <summary>
	/// Clears the accumulated angles and recomputes the lerp factors from Smoothing.
	/// </summary>
	public virtual void ResetMouse() {
		_smoothMouse = Vector2.zero;
        _mouseAbsolute = Vector2.zero;
		
		smoothingModifierX = 1.0f / Smoothing.x;
		smoothingModifierY = 1.0f / Smoothing.y;
	}
	
	/// <summary>
	/// Captures the current orientations as base offsets, so while the accumulated angles are zero,
	/// Update reproduces about the current view.
	/// </summary>
	public virtual void ResetTargets() {
		
		ResetMouse();
		
		targetDirection = _transform.localRotation.eulerAngles;
		targetCharacterDirection = player.localRotation.eulerAngles;
	}
	
	/// <summary>
	/// The manual direction replaces the look axes every frame until StopManualControl. It skips
	/// inversion and playerManagerModifier, but sensitivity and smoothing still scale it.
	/// </summary>
	public virtual void SetManualControl(Vector2 dir) {
		manualControl = dir;
		manuallyControlled = true;
	}
	
	public virtual void StopManualControl() {
		manuallyControlled = false;
	}
	
	public virtual void SetClampReduction(float f) {
		clampReduction = f;
	}
	
	public virtual float GetHorizontal() {
		return horizontal;
	}
	
	public virtual float GetVertical() {
		return vertical;
	}
	
	public virtual bool IsLooking() {
		return isLooking;
	}
	
	public virtual void Update () {
		// If neither flag is set, or PlayerManager locks the mouse, execution falls through to the
		// end and isLooking is cleared.
		if (canControl || manuallyControlled){
			if (!playerManager.DoLockMouseController()){
				Cursor.lockState = lockCursor ? CursorLockMode.Locked : CursorLockMode.None;
				Cursor.visible = !lockCursor;
				
				Quaternion look_target_quaternion = Quaternion.Euler(targetDirection);
				Quaternion character_target_quaternion = Quaternion.Euler(targetCharacterDirection);
				
				
				float horiz = replayer.GetAxis(LookHorizontalAction);
				float vert = replayer.GetAxis(LookVerticalAction);
				// Keyboard axes apply at once. Other controller types move toward the input at
				// JoystickSmoothingModifier per second, so with 1.25 a full deflection takes about
				// 0.8 seconds.
				if (InputHandler.GetControllerType() == ControllerType.Keyboard){
					horizontal = horiz;
					vertical = vert;
				}
				else{
					horizontal = Mathf.MoveTowards (horizontal, horiz, (Time.deltaTime * JoystickSmoothingModifier));
					vertical = Mathf.MoveTowards (vertical, vert, (Time.deltaTime * JoystickSmoothingModifier));
				}
				
				// horizontal feeds rver_abs, which later becomes the x component used for yaw;
				// vertical feeds rhor_abs, the y component used for pitch.
				float rver_abs = horizontal * playerManagerModifier;
				float rhor_abs = vertical * playerManagerModifier;
				
				// Inversion flips only pitch.
				if (invertedLook) {
					rhor_abs *= -1;
				}
				
				if (manuallyControlled) {
					rver_abs = manualControl.x;
					rhor_abs = manualControl.y;
				}
				
				if (!Mathf.Approximately(rver_abs, 0) || !Mathf.Approximately(rhor_abs, 0)) {
					isLooking = true;
				}
				else {
					isLooking = false;
				}
				
				Vector2 smooth = new Vector2(rver_abs, rhor_abs);
				// The per-frame delta is input × sensitivity × Smoothing × deltaTime ×
				// GlobalRotateModification. For example, input 1, sensitivity 0.6, Smoothing 2.7,
				// deltaTime 1/60 and modifier 10 give 0.27 degrees. The lerp by 1/2.7 passes about
				// 0.1 on the first frame and approaches 0.27 under steady input.
				smooth = Vector2.Scale(smooth, new Vector2( _sensitivity.x * Smoothing.x * Time.deltaTime * GlobalRotateModification, _sensitivity.y * Smoothing.y * Time.deltaTime * GlobalRotateModification));
		        _smoothMouse.x = Mathf.Lerp(_smoothMouse.x, smooth.x, smoothingModifierX);
				_smoothMouse.y = Mathf.Lerp(_smoothMouse.y, smooth.y, smoothingModifierY);
					
		        // With the default clampInDegrees, yaw (x) accumulates without bound.
		        _mouseAbsolute += _smoothMouse;
					
		        if (clampInDegrees.x < 360)
		            _mouseAbsolute.x = Mathf.Clamp(_mouseAbsolute.x, -clampInDegrees.x * clampReduction, clampInDegrees.x * clampReduction);
					

				// Pitch turns about the target orientation's right axis and is then composed with
				// that orientation.
				Quaternion _xRotation = Quaternion.AngleAxis(-_mouseAbsolute.y, look_target_quaternion * Vector3.right);
				_transform.localRotation = _xRotation;
		
		        // This clamp runs after the pitch above has used the value, so the limit takes
		        // effect from the next frame.
		        if (clampInDegrees.y < 360)
					_mouseAbsolute.y = Mathf.Clamp(_mouseAbsolute.y, -clampInDegrees.y * clampReduction, clampInDegrees.y * clampReduction);
					

				_transform.localRotation = _transform.localRotation * look_target_quaternion;		
				// Yaw turns about player.up, and the character target offset is composed after it.
				Quaternion _yRotation = Quaternion.AngleAxis(_mouseAbsolute.x, player.up);
				
				player.localRotation = _yRotation;
				player.localRotation = player.localRotation * character_target_quaternion;
				
				// stop player from rotating on the x and z axes
				Vector3 eulerAngles = player.localEulerAngles;
				eulerAngles.x = 0;
				player.localEulerAngles = eulerAngles;
		        
				eulerAngles = player.localEulerAngles;
		        eulerAngles.z = 0;
		        player.localEulerAngles = eulerAngles;
				
		      	// Returning here skips the isLooking reset below.
		      	return;
				
			}
		}
		
		isLooking = false;
    }
	
	public virtual Vector3 GetLocalEulerAngles() {
		return _transform.localEulerAngles;
	}
	
	public virtual Vector2 GetClampInDegrees() {
		return clampInDegrees;
	}
	
	public virtual void SetPlayerManagerModifier(float mod) {
		playerManagerModifier = mod;
	}
	
	/// <summary>
	/// Returns this transform's current local rotation rather than the mouseRotation field.
	/// </summary>
	public virtual Quaternion GetMouseRotation() {
		return _transform.localRotation;
	}
}
