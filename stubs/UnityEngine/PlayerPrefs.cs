// Stand-in for Unity's UnityEngine.PlayerPrefs: values kept in memory and saved to a file in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Holds settings in a dictionary that is loaded on first access from a text file whose lines
    /// each give a key, a type tag ("i" for int, "f" for float, anything else for string) and a
    /// value, separated by tabs and with backslash escapes. Save rewrites the whole file from the
    /// dictionary, and a failure to read or write only logs a warning.
    /// </summary>
    public class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        const string FileName = "playerprefs.txt";

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    Load();
                }
                return s_Values;
            }
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        static void Load()
        {
            try
            {
                string path = FilePath;
                if (!File.Exists(path)) return;
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length != 3) continue;
                    string key = Unescape(parts[0]);
                    string val = Unescape(parts[2]);
                    switch (parts[1])
                    {
                        case "i": s_Values[key] = int.Parse(val, CultureInfo.InvariantCulture); break;
                        case "f": s_Values[key] = float.Parse(val, CultureInfo.InvariantCulture); break;
                        default: s_Values[key] = val; break;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs could not be read: " + e.Message);
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// Stand-in extra used by EngineLoop.Reset: forgets the values in memory (the file is read again on next use).
        internal static void ResetMemory() { s_Values = null; }

        internal static void SaveIfLoaded() { if (s_Values != null) Save(); }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string val = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(val)).Append('\n');
            }
            try
            {
                File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs could not be saved: " + e.Message);
            }
        }
    }
}
