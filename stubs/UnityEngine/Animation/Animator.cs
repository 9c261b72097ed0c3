// Stand-in for Unity's UnityEngine.Animator: parameters (bool, int) are held by name; no state machine runs and nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // No state machine runs here, so no state is current: it has no name and has not started.
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get { return 0f; } }

        public bool IsName(string name) { return false; }
    }

    public class Animator : Behaviour
    {
        // Parameters are kept in a list (copied with the component when it is instantiated).
        struct Entry
        {
            public string Key;
            public float Value;
        }

        List<Entry> m_Params = new List<Entry>();
        public float speed { get; set; } = 1f;

        float Get(string kind, string name)
        {
            string key = kind + ":" + name;
            foreach (Entry e in m_Params) if (e.Key == key) return e.Value;
            return 0f;
        }

        void Set(string kind, string name, float value)
        {
            string key = kind + ":" + name;
            for (int i = 0; i < m_Params.Count; i++)
                if (m_Params[i].Key == key) { m_Params[i] = new Entry { Key = key, Value = value }; return; }
            m_Params.Add(new Entry { Key = key, Value = value });
        }

        public void SetBool(string name, bool value) { Set("b", name, value ? 1f : 0f); }
        public bool GetBool(string name) { return Get("b", name) != 0f; }

        public void SetInteger(string name, int value) { Set("i", name, value); }
        public int GetInteger(string name) { return (int)Get("i", name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }
}
