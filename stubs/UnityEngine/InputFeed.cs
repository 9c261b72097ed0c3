// Stand-in-only host API: the feed of keys, buttons and axes by frame that Input, Rewired and CrossPlatformInputManager answer from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class InputFeed
    {
        sealed class Track
        {
            public readonly List<KeyValuePair<int, float>> sets = new List<KeyValuePair<int, float>>();
            public readonly Dictionary<int, float> presses = new Dictionary<int, float>();
        }

        static readonly Dictionary<string, Track> s_Tracks = new Dictionary<string, Track>(StringComparer.OrdinalIgnoreCase);

        /// Reads lines "FRAME NAME VALUE" (NAME holds VALUE from that frame on; 0 releases) and "FRAME NAME" (pressed for that one frame).
        /// Blank lines and lines starting with # are skipped. A name may be quoted to hold spaces ("Mouse X").
        public static void Load(string file)
        {
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                List<string> parts = Split(line);
                if (parts.Count < 2) continue;
                int frame;
                if (!int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out frame)) continue;
                float value;
                if (parts.Count >= 3 && float.TryParse(parts[parts.Count - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    string name = string.Join(" ", parts.GetRange(1, parts.Count - 2));
                    Add(frame, name, value);
                }
                else Add(frame, string.Join(" ", parts.GetRange(1, parts.Count - 1)));
            }
        }

        static List<string> Split(string line)
        {
            List<string> parts = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                if (i >= line.Length) break;
                if (line[i] == '"')
                {
                    int end = line.IndexOf('"', i + 1);
                    if (end < 0) end = line.Length;
                    parts.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else
                {
                    int start = i;
                    while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
                    parts.Add(line.Substring(start, i - start));
                }
            }
            return parts;
        }

        static Track TrackOf(string name)
        {
            Track t;
            if (!s_Tracks.TryGetValue(name, out t)) { t = new Track(); s_Tracks[name] = t; }
            return t;
        }

        /// NAME holds VALUE from FRAME on (0 releases it).
        public static void Add(int frame, string name, float value)
        {
            Track t = TrackOf(name);
            int i = t.sets.Count;
            while (i > 0 && t.sets[i - 1].Key > frame) i--;
            t.sets.Insert(i, new KeyValuePair<int, float>(frame, value));
        }

        /// NAME is pressed (1) for FRAME only.
        public static void Add(int frame, string name) { TrackOf(name).presses[frame] = 1f; }

        public static void Clear() { s_Tracks.Clear(); }

        internal static float GetValueAt(string name, int frame)
        {
            Track t;
            if (name == null || !s_Tracks.TryGetValue(name, out t)) return 0f;
            float v;
            if (t.presses.TryGetValue(frame, out v)) return v;
            float held = 0f;
            foreach (KeyValuePair<int, float> kv in t.sets)
            {
                if (kv.Key > frame) break;
                held = kv.Value;
            }
            return held;
        }

        /// Value of NAME in the current frame (Time.frameCount).
        public static float GetValue(string name) { return GetValueAt(name, Time.frameCount); }

        /// NAME became non-zero this frame.
        public static bool IsDown(string name) { return GetValueAt(name, Time.frameCount) != 0f && GetValueAt(name, Time.frameCount - 1) == 0f; }

        /// NAME became zero this frame.
        public static bool IsUp(string name) { return GetValueAt(name, Time.frameCount) == 0f && GetValueAt(name, Time.frameCount - 1) != 0f; }

        /// NAME is non-zero this frame.
        public static bool IsHeld(string name) { return GetValueAt(name, Time.frameCount) != 0f; }

        internal static bool Has(string name) { return name != null && s_Tracks.ContainsKey(name); }
    }
}
