// Stand-in for Unity's UnityEngine.Animator: parameters (bool, float, int, trigger) are held by name; Play/CrossFade set the current state; nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public float normalizedTime { get; internal set; }
        public float speed { get; internal set; }

        public bool IsName(string name) { return m_Name != null && m_Name == name; }
    }

    public class Animator : Behaviour
    {
        // Parameters and the current state are kept in lists (copied with the component when it is instantiated).
        struct Entry
        {
            public string Key;
            public float Value;
        }

        List<Entry> m_Params = new List<Entry>();
        List<string> m_Triggers = new List<string>();
        string m_State;
        float m_StateStartedAt;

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

        public void SetFloat(string name, float value) { Set("f", name, value); }
        public float GetFloat(string name) { return Get("f", name); }

        public void SetInteger(string name, int value) { Set("i", name, value); }
        public int GetInteger(string name) { return (int)Get("i", name); }

        // A trigger stays set (no state machine here consumes it).
        public void SetTrigger(string name) { if (!m_Triggers.Contains(name)) m_Triggers.Add(name); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = stateName;
            m_StateStartedAt = Time.time;
        }

        public void CrossFade(string stateName, float transitionDuration) { Play(stateName, -1, 0f); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Name = m_State;
            info.speed = speed;
            info.normalizedTime = m_State != null ? (Time.time - m_StateStartedAt) * speed : 0f;
            return info;
        }
    }
}
