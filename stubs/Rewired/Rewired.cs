// Stand-in for the Rewired input library (ReInput, Player, controllers, maps): buttons and axes answer from UnityEngine.InputFeed by action name.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }

    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();
        internal static readonly ControllerHelper controllers = new ControllerHelper();
        public static readonly MappingHelper mapping = new MappingHelper();

        public class PlayerHelper
        {
            private readonly Player player0 = new Player();

            public Player GetPlayer(int playerId) { return playerId == 0 ? player0 : null; }
        }

        internal class ControllerHelper
        {
            private readonly Controller keyboard = new Controller(ControllerType.Keyboard);
            private readonly Controller mouse = new Controller(ControllerType.Mouse);
            private readonly List<Joystick> joysticks = new List<Joystick>();

            public IList<Joystick> Joysticks { get { return joysticks; } }

            public Controller GetController(ControllerType type, int id)
            {
                if (type == ControllerType.Keyboard) return keyboard;
                if (type == ControllerType.Mouse) return mouse;
                if (type == ControllerType.Joystick) return id >= 0 && id < joysticks.Count ? joysticks[id] : null;
                return null;
            }

            /// <summary>
            /// The keyboard, unless the feed's "LastActiveController" holds another ControllerType number:
            /// 1 the mouse, 2 the first joystick (one is plugged in when none is).
            /// </summary>
            public Controller GetLastActiveController()
            {
                ControllerType type = (ControllerType)(int)InputFeed.GetValue("LastActiveController");
                if (type == ControllerType.Mouse) return mouse;
                if (type == ControllerType.Joystick)
                {
                    if (joysticks.Count == 0) joysticks.Add(new Joystick());
                    return joysticks[0];
                }
                return keyboard;
            }
        }

        /// <summary>
        /// Stand-in only: the input manager's data, which the game never reads itself. An action id is fed
        /// by the name given here and always by "Action" + id; bindings give the element names shown in prompts.
        /// </summary>
        public class MappingHelper
        {
            private readonly Dictionary<int, string> names = new Dictionary<int, string>();
            private readonly List<ActionElementMap> bindings = new List<ActionElementMap>();

            public void AddAction(int id, string name) { names[id] = name; }

            public void AddBinding(ControllerType controllerType, int actionId, string elementIdentifierName)
            {
                bindings.Add(new ActionElementMap(controllerType, actionId, elementIdentifierName));
            }

            internal string[] FeedNames(int actionId)
            {
                string name;
                string plain = "Action" + actionId;
                return names.TryGetValue(actionId, out name) && !string.IsNullOrEmpty(name) ? new[] { name, plain } : new[] { plain };
            }

            internal IEnumerable<ActionElementMap> Bindings(ControllerType type, int actionId)
            {
                foreach (ActionElementMap m in bindings)
                    if (m.controllerType == type && m.actionId == actionId) yield return m;
            }
        }
    }

    /// <summary>A player: an axis action is also a button, positive above zero and negative below.</summary>
    public class Player
    {
        public readonly ControllerHelper controllers = new ControllerHelper();

        internal Player() { }

        private static float Value(int actionId)
        {
            foreach (string n in ReInput.mapping.FeedNames(actionId))
            {
                float v = InputFeed.GetValue(n);
                if (v != 0f) return v;
            }
            return 0f;
        }

        private static bool Down(int actionId, bool positive)
        {
            foreach (string n in ReInput.mapping.FeedNames(actionId))
                if (InputFeed.IsDown(n) && (InputFeed.GetValue(n) > 0f) == positive) return true;
            return false;
        }

        public float GetAxis(int actionId) { return Value(actionId); }
        public bool GetButton(int actionId) { return Value(actionId) > 0f; }
        public bool GetButtonDown(int actionId) { return Down(actionId, true); }
        public bool GetNegativeButton(int actionId) { return Value(actionId) < 0f; }
        public bool GetNegativeButtonDown(int actionId) { return Down(actionId, false); }

        public bool GetButtonUp(int actionId)
        {
            foreach (string n in ReInput.mapping.FeedNames(actionId))
                if (InputFeed.IsUp(n)) return true;
            return false;
        }

        public class ControllerHelper
        {
            public readonly MapHelper maps = new MapHelper();

            public IList<Joystick> Joysticks { get { return ReInput.controllers.Joysticks; } }

            public Controller GetLastActiveController() { return ReInput.controllers.GetLastActiveController(); }
            public Controller GetController(ControllerType controllerType, int controllerId) { return ReInput.controllers.GetController(controllerType, controllerId); }

            public class MapHelper
            {
                public IEnumerable<ActionElementMap> ElementMapsWithAction(Controller controller, int actionId, bool skipDisabledMaps)
                {
                    if (controller == null) return new ActionElementMap[0];
                    return ReInput.mapping.Bindings(controller.type, actionId);
                }
            }
        }
    }

    public class Controller
    {
        public readonly ControllerType type;

        internal Controller(ControllerType type) { this.type = type; }
    }

    /// <summary>A joystick: the vibration levels set are held, nothing shakes.</summary>
    public sealed class Joystick : Controller
    {
        private readonly float[] motors = new float[2];

        internal Joystick() : base(ControllerType.Joystick) { }

        public bool supportsVibration { get { return true; } }
        public int vibrationMotorCount { get { return motors.Length; } }

        public void SetVibration(int motorIndex, float motorLevel) { motors[motorIndex] = motorLevel; }

        public void SetVibration(float leftMotorLevel, float rightMotorLevel)
        {
            motors[0] = leftMotorLevel;
            motors[1] = rightMotorLevel;
        }

        public void StopVibration() { motors[0] = 0f; motors[1] = 0f; }
    }

    /// <summary>One binding of an action to an element of a controller.</summary>
    public sealed class ActionElementMap
    {
        internal readonly ControllerType controllerType;
        internal readonly int actionId;
        public readonly string elementIdentifierName;

        internal ActionElementMap(ControllerType controllerType, int actionId, string elementIdentifierName)
        {
            this.controllerType = controllerType;
            this.actionId = actionId;
            this.elementIdentifierName = elementIdentifierName;
        }
    }

    /// <summary>The input manager component that carries Rewired's data in a scene.</summary>
    public class InputManager : MonoBehaviour
    {
    }
}

namespace Rewired.Data
{
    /// <summary>Rewired's input data: the game only imports the namespace; it holds one internal marker.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Rewired.UI.ControlMapper
{
    /// <summary>The key remapping screen: opens and closes, nothing is drawn.</summary>
    public class ControlMapper : MonoBehaviour
    {
        private bool open;

        public Rewired.InputManager rewiredInputManager;

        public bool isOpen { get { return open; } }

        public void Open() { open = true; }

        public void Close(bool save) { open = false; }
    }
}
