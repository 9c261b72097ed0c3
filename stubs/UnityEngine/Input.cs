// Stand-in for Unity's UnityEngine.Input: keys, buttons, axes and the mouse answer from InputFeed (names case-insensitive: KeyCode names, axis and button names).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Input
    {
        static readonly Dictionary<KeyCode, string[]> s_KeyNames = new Dictionary<KeyCode, string[]>();

        static string[] NamesOf(KeyCode key)
        {
            string[] names;
            if (s_KeyNames.TryGetValue(key, out names)) return names;
            List<string> list = new List<string>();
            foreach (string n in Enum.GetNames(typeof(KeyCode)))
                if ((KeyCode)Enum.Parse(typeof(KeyCode), n) == key) list.Add(n);
            names = list.ToArray();
            s_KeyNames[key] = names;
            return names;
        }

        static bool AnyName(KeyCode key, Func<string, bool> test)
        {
            foreach (string n in NamesOf(key)) if (test(n)) return true;
            return false;
        }

        public static bool GetKey(KeyCode key) { return AnyName(key, InputFeed.IsHeld); }
        public static bool GetKeyDown(KeyCode key) { return AnyName(key, InputFeed.IsDown); }
        public static bool GetKeyUp(KeyCode key) { return AnyName(key, InputFeed.IsUp); }

        // Unity's key name strings ("space", "left shift", "up", "[1]", "mouse 0", "a") to the feed's names.
        static string KeyNameToFeed(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            string n = name.Trim().ToLowerInvariant();
            switch (n)
            {
                case "up": return "UpArrow";
                case "down": return "DownArrow";
                case "left": return "LeftArrow";
                case "right": return "RightArrow";
                case "enter": return "KeypadEnter";
                case "return": return "Return";
                case "space": return "Space";
                case "escape": return "Escape";
                case "backspace": return "Backspace";
                case "tab": return "Tab";
                case "delete": return "Delete";
                case "left shift": return "LeftShift";
                case "right shift": return "RightShift";
                case "left ctrl": return "LeftControl";
                case "right ctrl": return "RightControl";
                case "left alt": return "LeftAlt";
                case "right alt": return "RightAlt";
                case "left cmd": return "LeftCommand";
                case "right cmd": return "RightCommand";
                case "page up": return "PageUp";
                case "page down": return "PageDown";
                case "caps lock": return "CapsLock";
                case "numlock": return "Numlock";
                case "scroll lock": return "ScrollLock";
            }
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return "Alpha" + n;
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return "Keypad" + n[1];
            if (n.StartsWith("mouse ")) return "Mouse" + n.Substring(6);
            if (n.StartsWith("joystick button ")) return "JoystickButton" + n.Substring(16);
            if (n.StartsWith("joystick ") && n.Contains(" button "))
            {
                string[] p = n.Split(' ');
                if (p.Length == 4) return "Joystick" + p[1] + "Button" + p[3];
            }
            return name.Replace(" ", "");
        }

        public static bool GetKey(string name) { return InputFeed.IsHeld(name) || InputFeed.IsHeld(KeyNameToFeed(name)); }
        public static bool GetKeyDown(string name) { return InputFeed.IsDown(name) || InputFeed.IsDown(KeyNameToFeed(name)); }
        public static bool GetKeyUp(string name) { return InputFeed.IsUp(name) || InputFeed.IsUp(KeyNameToFeed(name)); }

        // Unity's default input manager: buttons and axes fall back on their usual keys when the feed has no entry by that name.
        static readonly Dictionary<string, string[]> s_ButtonKeys = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Fire1", new[] { "Mouse0", "LeftControl" } },
            { "Fire2", new[] { "Mouse1", "LeftAlt" } },
            { "Fire3", new[] { "Mouse2", "LeftShift" } },
            { "Jump", new[] { "Space" } },
            { "Submit", new[] { "Return", "KeypadEnter", "Space" } },
            { "Cancel", new[] { "Escape" } },
        };

        static readonly Dictionary<string, string[][]> s_AxisKeys = new Dictionary<string, string[][]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Horizontal", new[] { new[] { "D", "RightArrow" }, new[] { "A", "LeftArrow" } } },
            { "Vertical", new[] { new[] { "W", "UpArrow" }, new[] { "S", "DownArrow" } } },
        };

        static bool AnyKey(string[] keys, Func<string, bool> test)
        {
            foreach (string k in keys) if (test(k)) return true;
            return false;
        }

        public static bool GetButton(string buttonName)
        {
            if (InputFeed.IsHeld(buttonName)) return true;
            string[] keys;
            return s_ButtonKeys.TryGetValue(buttonName, out keys) && AnyKey(keys, InputFeed.IsHeld);
        }

        public static bool GetButtonDown(string buttonName)
        {
            if (InputFeed.IsDown(buttonName)) return true;
            string[] keys;
            return s_ButtonKeys.TryGetValue(buttonName, out keys) && AnyKey(keys, InputFeed.IsDown);
        }

        public static bool GetButtonUp(string buttonName)
        {
            if (InputFeed.IsUp(buttonName)) return true;
            string[] keys;
            return s_ButtonKeys.TryGetValue(buttonName, out keys) && AnyKey(keys, InputFeed.IsUp);
        }

        public static float GetAxisRaw(string axisName)
        {
            if (InputFeed.Has(axisName)) return InputFeed.GetValue(axisName);
            string[][] keys;
            if (s_AxisKeys.TryGetValue(axisName, out keys))
            {
                float v = 0f;
                if (AnyKey(keys[0], InputFeed.IsHeld)) v += 1f;
                if (AnyKey(keys[1], InputFeed.IsHeld)) v -= 1f;
                return v;
            }
            return 0f;
        }

        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static bool GetMouseButton(int button) { return InputFeed.IsHeld("Mouse" + button); }
        public static bool GetMouseButtonDown(int button) { return InputFeed.IsDown("Mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return InputFeed.IsUp("Mouse" + button); }

        /// From the feed names "MousePositionX" and "MousePositionY".
        public static Vector3 mousePosition { get { return new Vector3(InputFeed.GetValue("MousePositionX"), InputFeed.GetValue("MousePositionY"), 0f); } }

        /// From the feed names "MouseScrollX" and "Mouse ScrollWheel".
        public static Vector2 mouseScrollDelta { get { return new Vector2(InputFeed.GetValue("MouseScrollX"), InputFeed.GetValue("Mouse ScrollWheel")); } }

        public static bool mousePresent { get { return true; } }

        public static bool anyKey
        {
            get
            {
                foreach (string n in InputFeed.Names) if (IsKeyName(n) && InputFeed.IsHeld(n)) return true;
                return false;
            }
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (string n in InputFeed.Names) if (IsKeyName(n) && InputFeed.IsDown(n)) return true;
                return false;
            }
        }

        static readonly HashSet<string> s_AllKeyNames = new HashSet<string>(Enum.GetNames(typeof(KeyCode)), StringComparer.OrdinalIgnoreCase);

        static bool IsKeyName(string n) { return s_AllKeyNames.Contains(n) && !string.Equals(n, "None", StringComparison.OrdinalIgnoreCase); }

        public static string inputString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (string n in InputFeed.Names)
                {
                    if (!InputFeed.IsDown(n)) continue;
                    if (n.Length == 1 && char.IsLetter(n[0])) sb.Append(char.ToLowerInvariant(n[0]));
                    else if (n.Length == 6 && n.StartsWith("Alpha", StringComparison.OrdinalIgnoreCase)) sb.Append(n[5]);
                    else if (string.Equals(n, "Space", StringComparison.OrdinalIgnoreCase)) sb.Append(' ');
                    else if (string.Equals(n, "Backspace", StringComparison.OrdinalIgnoreCase)) sb.Append('\b');
                    else if (string.Equals(n, "Return", StringComparison.OrdinalIgnoreCase)) sb.Append('\n');
                }
                return sb.ToString();
            }
        }

        public static string[] GetJoystickNames() { return new string[0]; }
    }
}
