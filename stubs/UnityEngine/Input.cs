// Stand-in for Unity's UnityEngine.Input: keys, buttons and axes answer from InputFeed (names case-insensitive: KeyCode names, axis and button names).
using System;
using System.Collections.Generic;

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

        // Unity's default input manager: buttons and axes fall back on their usual keys when the feed has no entry by that name.
        static readonly Dictionary<string, string[]> s_ButtonKeys = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Jump", new[] { "Space" } },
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
            // An unknown button name gives false here, while Unity throws an ArgumentException for
            // a button that is not set up in the Input Manager.
            return s_ButtonKeys.TryGetValue(buttonName, out keys) && AnyKey(keys, InputFeed.IsHeld);
        }

        public static float GetAxis(string axisName)
        {
            if (InputFeed.Has(axisName)) return InputFeed.GetValue(axisName);
            string[][] keys;
            if (s_AxisKeys.TryGetValue(axisName, out keys))
            {
                // The value jumps straight to -1, 0 or 1, without the sensitivity and gravity
                // smoothing of Unity's default keyboard axes.
                float v = 0f;
                if (AnyKey(keys[0], InputFeed.IsHeld)) v += 1f;
                if (AnyKey(keys[1], InputFeed.IsHeld)) v -= 1f;
                return v;
            }
            // An unknown axis gives 0 here, while Unity throws an ArgumentException.
            return 0f;
        }
    }
}
