/*
 * Tracks which input device the player last used and turns Rewired actions into rich-text sprite
 * tags for on-screen prompts. The static methods share one Rewired player and one static cache,
 * keyed by controller type and action. The object survives scene loads and refreshes the Rewired
 * player after most of them. Update polls the device type about every tenth of a second and tells
 * registered listeners when it changes. A mouse is always reported as Keyboard, so callers only
 * distinguish Keyboard from everything else.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Cache key for descriptions. The sprite field is never set here, so keys differ only by the two
/// ints under default struct equality.
/// </summary>
[Serializable]
public struct InputTypeDescriptionKey
{
	public int controllerType;
	public int rewiredAction;

	public string sprite;
}

[Serializable]
public partial class InputHandler : MonoBehaviour
{

	/// <summary>
	/// Static so the static helpers can reach it. GetInputTypeDescription fills it when it is null;
	/// GetControllerType expects Awake or that method to have set it.
	/// </summary>
	[NonSerialized]
	private static Player replayer;

	//Set by system
	private Transform _transform;

	private List<ControllerDetectionListener> controllerDetectionListeners;

	/// <summary>
	/// Seconds accumulated since the last device check.
	/// </summary>
	private float sensitivityCounter;

	[NonSerialized]
	private static Dictionary<InputTypeDescriptionKey, string> inputTypeDescriptions = new Dictionary<InputTypeDescriptionKey, string>();

	/// <summary>
	/// Starts at the enum's default value, so the first check notifies only if the current type
	/// differs from that default.
	/// </summary>
	private ControllerType lastControllerType;

	public InputHandler()
	{
		controllerDetectionListeners = new List<ControllerDetectionListener>();
	}

	public virtual void Awake()
	{
		_transform = transform;
		replayer = ReInput.players.GetPlayer(0);

		// Subscribed once here; OnSceneLoaded may remove it.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual void Start()
	{
		// Keeps this object, and its sceneLoaded handler, alive across scene loads.
		DontDestroyOnLoad(_transform.gameObject);
	}

	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		// After Death, ExitGame or EscapeLoadGame loads, this instance stops reacting to later
		// scene loads and drops all listeners.
		if (loadedScene.name == "Death" ||
			loadedScene.name == "ExitGame" ||
			loadedScene.name == "EscapeLoadGame")
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			controllerDetectionListeners.Clear();
		}
		// Any other scene except Introduction refreshes the shared Rewired player.
		if (loadedScene.name != "Death" &&
			loadedScene.name != "ExitGame" &&
			loadedScene.name != "Introduction" &&
			loadedScene.name != "EscapeLoadGame")
		{
			replayer = ReInput.players.GetPlayer(0);
		}
	}
	/// <summary>
	/// Returns Keyboard when no controller has been active yet and maps a mouse to Keyboard; other
	/// types pass through unchanged.
	/// </summary>
	public static ControllerType GetControllerType()
	{
		Controller controller = replayer.controllers.GetLastActiveController();

		if (controller == null)
		{
			return ControllerType.Keyboard;
		}

		return controller.type == ControllerType.Mouse ? ControllerType.Keyboard : controller.type;
	}

	/// <summary>
	/// Maps a Rewired element name to a sprite from the "buttons" sprite asset. The keyboard table
	/// is used for keyboard or mouse, and the gamepad table for any other device. Example: with a
	/// keyboard active, "Space" becomes &lt;sprite="buttons" name="Keyboard_White_Space"&gt;.
	/// Unknown names are logged and return null.
	/// </summary>
	private static string GetInputSprite(string elementIdentifierName)
	{
		String sprite = null;

		if (GetControllerType() == ControllerType.Keyboard)
		{
			switch (elementIdentifierName)
			{
				case "A":
					sprite = "Keyboard_White_A";
					break;
				case "B":
					sprite = "Keyboard_White_B";
					break;
				case "C":
					sprite = "Keyboard_White_C";
					break;
				case "D":
					sprite = "Keyboard_White_D";
					break;
				case "E":
					sprite = "Keyboard_White_E";
					break;
				case "F":
					sprite = "Keyboard_White_F";
					break;
				case "G":
					sprite = "Keyboard_White_G";
					break;
				case "H":
					sprite = "Keyboard_White_H";
					break;
				case "I":
					sprite = "Keyboard_White_I";
					break;
				case "J":
					sprite = "Keyboard_White_J";
					break;
				case "K":
					sprite = "Keyboard_White_K";
					break;
				case "L":
					sprite = "Keyboard_White_L";
					break;
				case "M":
					sprite = "Keyboard_White_M";
					break;
				case "N":
					sprite = "Keyboard_White_N";
					break;
				case "O":
					sprite = "Keyboard_White_O";
					break;
				case "P":
					sprite = "Keyboard_White_P";
					break;
				case "Q":
					sprite = "Keyboard_White_Q";
					break;
				case "R":
					sprite = "Keyboard_White_R";
					break;
				case "S":
					sprite = "Keyboard_White_S";
					break;
				case "T":
					sprite = "Keyboard_White_T";
					break;
				case "U":
					sprite = "Keyboard_White_U";
					break;
				case "V":
					sprite = "Keyboard_White_V";
					break;
				case "W":
					sprite = "Keyboard_White_W";
					break;
				case "X":
					sprite = "Keyboard_White_X";
					break;
				case "Y":
					sprite = "Keyboard_White_Y";
					break;
				case "Z":
					sprite = "Keyboard_White_Z";
					break;
				case "1":
					sprite = "Keyboard_White_1";
					break;
				case "2":
					sprite = "Keyboard_White_2";
					break;
				case "3":
					sprite = "Keyboard_White_3";
					break;
				case "4":
					sprite = "Keyboard_White_4";
					break;
				case "5":
					sprite = "Keyboard_White_5";
					break;
				case "6":
					sprite = "Keyboard_White_6";
					break;
				case "7":
					sprite = "Keyboard_White_7";
					break;
				case "8":
					sprite = "Keyboard_White_8";
					break;
				case "9":
					sprite = "Keyboard_White_9";
					break;
				case "0":
					sprite = "Keyboard_White_0";
					break;
				case "Up Arrow":
					sprite = "Keyboard_White_Arrow_Up";
					break;
				case "Down Arrow":
					sprite = "Keyboard_White_Arrow_Down";
					break;
				case "Left Arrow":
					sprite = "Keyboard_White_Arrow_Left";
					break;
				case "Right Arrow":
					sprite = "Keyboard_White_Arrow_Right";
					break;
				case "Tab":
					sprite = "Keyboard_White_Tab";
					break;
				case "Caps Lock":
					sprite = "Keyboard_White_Caps_Lock";
					break;
				case "Left Shift":
					sprite = "Keyboard_White_Shift";
					break;
				case "Right Shift":
					sprite = "Keyboard_White_Shift_Alt";
					break;
				// Mouse buttons sit in the keyboard table because a mouse is reported as Keyboard.
				case "Left Mouse Button":
					sprite = "Keyboard_White_Mouse_Left";
					break;
				case "Right Mouse Button":
					sprite = "Keyboard_White_Mouse_Right";
					break;
				case "Mouse Wheel":
					sprite = "Keyboard_White_Mouse_Middle";
					break;
				case "Space":
					sprite = "Keyboard_White_Space";
					break;
				case "Escape":
					sprite = "Keyboard_White_Esc";
					break;
				case "ESC":
					sprite = "Keyboard_White_Esc";
					break;
				case "Left CTRL":
					sprite = "Keyboard_White_Ctrl";
					break;
				case "Left Control":
					sprite = "Keyboard_White_Ctrl";
					break;
				case "Right CTRL":
					sprite = "Keyboard_White_Ctrl";
					break;
				case "Right Control":
					sprite = "Keyboard_White_Ctrl";
					break;
				case "Left Alt":
					sprite = "Keyboard_White_Alt";
					break;
				case "Right Alt":
					sprite = "Keyboard_White_Alt";
					break;
				case "F1":
					sprite = "Keyboard_White_F1";
					break;
				case "F2":
					sprite = "Keyboard_White_F2";
					break;
				case "F3":
					sprite = "Keyboard_White_F3";
					break;
				case "F4":
					sprite = "Keyboard_White_F4";
					break;
				case "F5":
					sprite = "Keyboard_White_F5";
					break;
				case "F6":
					sprite = "Keyboard_White_F6";
					break;
				case "F7":
					sprite = "Keyboard_White_F7";
					break;
				case "F8":
					sprite = "Keyboard_White_F8";
					break;
				case "F9":
					sprite = "Keyboard_White_F9";
					break;
				case "F10":
					sprite = "Keyboard_White_10";
					break;
				case "F11":
					sprite = "Keyboard_White_11";
					break;
				case "F12":
					sprite = "Keyboard_White_12";
					break;
				case "Semicolon":
					sprite = "Keyboard_White_Semicolon";
					break;
				case "Comma":
					sprite = "Keyboard_White_Comma";
					break;
				case "Tilda":
					sprite = "Keyboard_White_Tilda";
					break;
				case "Backslash":
					sprite = "Keyboard_White_Slash";
					break;
				case "Backspace":
					sprite = "Keyboard_White_Backspace";
					break;
				case "Enter":
					sprite = "Keyboard_White_Enter";
					break;
				case "Return":
					sprite = "Keyboard_White_Enter";
					break;
			}
		}
		else
		{
			//Adding just because of some nasty bugs with the dualshock keybinding
			switch (elementIdentifierName)
			{
				case "Square":
					sprite = "PS4_Square";
					break;
				case "Cross":
					sprite = "PS4_Cross";
					break;
				case "Circle":
					sprite = "PS4_Circle";
					break;
				case "Triangle":
					sprite = "PS4_Triangle";
					break;

				// Names with a trailing " +" map to the PS4 trigger sprites, and the bare names
				// map to the Xbox ones.
				case "Left Trigger +":
					sprite = "PS4_L2";
					break;
				case "Left Trigger":
					sprite = "XboxOne_LT";
					break;
				case "L2 +":
					sprite = "PS4_L2";
					break;
				case "L2":
					sprite = "XboxOne_LT";
					break;

				case "Right Trigger +":
					sprite = "PS4_R2";
					break;
				case "Right Trigger":
					sprite = "XboxOne_RT";
					break;
				case "R2 +":
					sprite = "PS4_R2";
					break;
				case "R2":
					sprite = "XboxOne_RT";
					break;

				case "Left Shoulder":
					sprite = "XboxOne_LB";
					break;
				case "L1":
					sprite = "PS4_L1";
					break;
				case "Right Shoulder":
					sprite = "XboxOne_RB";
					break;
				case "R1":
					sprite = "PS4_R1";
					break;

				case "Left Stick X":
					sprite = "PS4_Left_Stick";
					break;
				case "Left Stick Y":
					sprite = "PS4_Left_Stick";
					break;
				case "Left Stick Button":
					sprite = "PS4_Left_Stick";
					break;

				case "Right Stick X":
					sprite = "PS4_Right_Stick";
					break;
				case "Right Stick Y":
					sprite = "PS4_Right_Stick";
					break;
				case "Right Stick Button":
					sprite = "PS4_Right_Stick";
					break;

				// Letter face buttons map to Xbox sprites, while PS4 face buttons arrive under
				// their shape names.
				case "X":
					sprite = "XboxOne_X";
					break;

				case "A":
					sprite = "XboxOne_A";
					break;
				case "B":
					sprite = "XboxOne_B";
					break;
				case "Y":
					sprite = "XboxOne_Y";
					break;

				case "D-Pad Left":
					sprite = "PS4_Dpad_Left";
					break;

				case "D-Pad Right":
					sprite = "PS4_Dpad_Right";
					break;

				case "D-Pad Up":
					sprite = "PS4_Dpad_Up";
					break;

				case "D-Pad Down":
					sprite = "PS4_Dpad_Down";
					break;

				case "Menu":
					sprite = "XboxOne_Menu";
					break;
				case "Start":
					sprite = "XboxOne_Menu";
					break;

				case "Option":
					sprite = "PS4_Options";
					break;
				case "Options":
					sprite = "PS4_Options";
					break;

				case "Touch":
					sprite = "PS4_Touch_Pad";
					break;
				case "Touchpad Button":
					sprite = "PS4_Touch_Pad";
					break;

				case "Share":
					sprite = "PS4_Share";
					break;

				case "Back":
					sprite = "XboxOne_Windows";
					break;
			}
		}
		

		if (string.IsNullOrEmpty(sprite))
		{
			Debug.Log("InputHandler: <color=red>did not find sprite</color> for elementIdentifierName " + elementIdentifierName);
		}

		// An empty sprite name is treated like a miss and returns null rather than an empty tag.
		return string.IsNullOrEmpty(sprite) ? null : ("<sprite=\"buttons\" name=\"" + sprite + "\">");
	}

	/// <summary>
	/// Looks up the cache under the last active device and the action. On a miss it searches that
	/// device's bindings; a keyboard with no match falls back to the mouse, and a mouse falls back
	/// to the keyboard. Example: action 5 with the keyboard active and only a mouse binding. The
	/// keyboard search returns null, the mouse search finds "Left Mouse Button", and the result is
	/// stored under (Mouse, 5) rather than (Keyboard, 5).
	/// </summary>
	public static string GetInputTypeDescription(int rewiredAction)
	{
		if(replayer == null) replayer = ReInput.players.GetPlayer(0);

		Controller controller = replayer.controllers.GetLastActiveController();

		// With no active controller yet, the first keyboard is searched.
		if(controller == null) controller = replayer.controllers.GetController(ControllerType.Keyboard, 0);

		InputTypeDescriptionKey key = new InputTypeDescriptionKey();
		key.controllerType = (int) controller.type;
		key.rewiredAction = rewiredAction;

		string description = null;
		// A null description can be cached, so an action with no usable binding keeps returning
		// null for that key.
		if (inputTypeDescriptions.ContainsKey(key))
		{
			description = inputTypeDescriptions[key];
		}
		else
		{

			switch (controller.type)
			{
				case ControllerType.Keyboard:

					description = GetInputTypeDescription(controller, rewiredAction);
					if (string.IsNullOrEmpty(description))
					{
						controller = replayer.controllers.GetController(ControllerType.Mouse, 0);
						description = GetInputTypeDescription(controller, rewiredAction);
					}
					break;
				
				case ControllerType.Mouse:

					description = GetInputTypeDescription(controller, rewiredAction);
					if (string.IsNullOrEmpty(description))
					{
						controller = replayer.controllers.GetController(ControllerType.Keyboard, 0);
						description = GetInputTypeDescription(controller, rewiredAction);
					}
					break;

				default:
					description = GetInputTypeDescription(controller, rewiredAction);
					break;
			}

			// The key is rebuilt because the fallback may have replaced the controller.
			key = new InputTypeDescriptionKey();
			key.controllerType = (int)controller.type;
			key.rewiredAction = rewiredAction;

			// The rebuilt key can already be present, for example from an earlier mouse lookup,
			// and Add would throw on a duplicate.
			if (!inputTypeDescriptions.ContainsKey(key))
			{
				inputTypeDescriptions.Add(key, description);
			}
		}

		return description;
	}

	/// <summary>
	/// Walks the element maps bound to the action on the given controller and keeps only the first
	/// one with a known sprite; returns null and logs a warning if none is found.
	/// </summary>
	private static string GetInputTypeDescription(Controller controller, int rewiredAction)
	{
		StringBuilder builder = new StringBuilder();

		foreach (ActionElementMap elementMap in replayer.controllers.maps.ElementMapsWithAction(controller, rewiredAction, true))
		{
			string sprite = GetInputSprite(elementMap.elementIdentifierName);
			if(!string.IsNullOrEmpty(sprite))
			{
				builder.Append(sprite);

				//Found one... adding more is redundant
				break;
			}
		}

		string toReturn = builder.ToString();
		// A StringBuilder never yields null, so this in effect checks for blank output.
		if (toReturn == null || toReturn.Trim() == string.Empty)
		{
			DebugLogging.Log("InputHandler: <color=red>missing input type description</color> for " + rewiredAction.ToString(), DebugLevel.Warning);
			return null;
		}
		else
		{
			return builder.ToString();
		}
	}

	/// <summary>
	/// Duplicate registrations are ignored, so each listener is notified at most once per change.
	/// </summary>
	public virtual void AddControllerDetectionListener(ControllerDetectionListener cdl)
	{
		if (!controllerDetectionListeners.Contains(cdl))
		{
			controllerDetectionListeners.Add(cdl);
		}
	}

	public virtual void RemoveControllerDetectionListener(ControllerDetectionListener cdl)
	{
		if (controllerDetectionListeners.Contains(cdl))
		{
			controllerDetectionListeners.Remove(cdl);
		}
	}

	public virtual void Update()
	{
		HandleControllerDetection(Time.deltaTime);
	}

	public virtual void HandleControllerDetection(float deltaTime)
	{
		// Throttles device checks: the counter resets to 0, then gets this frame's deltaTime
		// added. At 60 fps, about 0.0167 s per frame, a check runs roughly every six to seven
		// frames.
		if (sensitivityCounter > 0.1f)
		{
			sensitivityCounter = 0;

			ControllerType controllerType = GetControllerType();
			if (controllerType != lastControllerType)
			{
				foreach (ControllerDetectionListener cdl in controllerDetectionListeners)
				{
					// Listeners are called synchronously, in registration order, with the new
					// type; a mouse arrives as Keyboard.
					cdl.HandleControllerChange(controllerType);
				}

				// Updated after notifying, so every listener sees the same change exactly once.
				lastControllerType = controllerType;
			}
		}

		sensitivityCounter += deltaTime;
	}
}
