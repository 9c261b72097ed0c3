// Stand-in for Unity's UnityEngine.Animator: parameters (bool, int) are held by name; given a controller (the start's, as the scene's would be), it plays
// its states: the first is entered, a state's transitions are taken as their conditions (and exit time) say, and as the playing state's time passes an
// event of its clip, the event is sent by name to the animator's GameObject (a looping clip repeats); nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // The playing state (none before a controller's first state is entered): its name and its time in lengths of its clip.
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime;

        public float normalizedTime { get { return m_NormalizedTime; } }

        public bool IsName(string name) { return m_Name != null && m_Name == name; }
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

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // The playing state (its index in the controller, -1 before the first) and its time in seconds.
        int m_State = -1;
        float m_Time;
        bool m_Entered;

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

        AnimatorState Current
        {
            get { return runtimeAnimatorController != null && m_State >= 0 ? runtimeAnimatorController.m_States[m_State] : null; }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorState s = Current;
            if (s == null) return new AnimatorStateInfo();
            float length = s.motion != null ? s.motion.length : 0f;
            return new AnimatorStateInfo { m_Name = s.name, m_NormalizedTime = length > 0f ? m_Time / length : 1f };
        }

        bool Holds(AnimatorCondition c)
        {
            switch (c.mode)
            {
                case AnimatorConditionMode.If: return GetBool(c.parameter);
                case AnimatorConditionMode.IfNot: return !GetBool(c.parameter);
                case AnimatorConditionMode.Greater: return GetInteger(c.parameter) > c.threshold;
                case AnimatorConditionMode.Less: return GetInteger(c.parameter) < c.threshold;
                case AnimatorConditionMode.Equals: return GetInteger(c.parameter) == c.threshold;
                default: return GetInteger(c.parameter) != c.threshold;
            }
        }

        void Enter(AnimatorState s)
        {
            m_State = runtimeAnimatorController.m_States.IndexOf(s);
            m_Time = 0f;
            m_Entered = true;
        }

        // One frame of the animator, after Update and its coroutines: a transition whose conditions hold (and whose exit time has come) is taken,
        // then the state's time goes on by the frame's time and the animator's speed, and its clip's events passed are raised in turn.
        void Step(float deltaTime)
        {
            if (runtimeAnimatorController == null || runtimeAnimatorController.m_States.Count == 0) return;
            if (m_State < 0) Enter(runtimeAnimatorController.m_States[0]);
            foreach (AnimatorStateTransition t in Current.m_Transitions)
            {
                if (t.hasExitTime && GetCurrentAnimatorStateInfo(0).normalizedTime < t.exitTime) continue;
                if (t.m_Conditions.TrueForAll(Holds)) { Enter(t.destinationState); break; }
            }
            AnimationClip clip = Current.motion;
            float from = m_Entered ? -1f : m_Time;
            m_Entered = false;
            m_Time += deltaTime * speed;
            if (clip == null) return;
            float to = m_Time;
            if (clip.wrapMode == WrapMode.Loop && clip.length > 0f)
                while (to > clip.length)
                {
                    Raise(clip, from, clip.length);
                    from = -1f;
                    to -= clip.length;
                    m_Time = to;
                }
            Raise(clip, from, Mathf.Min(to, clip.length));
        }

        // Sends each event of CLIP after FROM up to TO, as Unity does, to the components of the animator's GameObject.
        void Raise(AnimationClip clip, float from, float to)
        {
            foreach (AnimationEvent e in clip.events)
                if (e.time > from && e.time <= to && !EngineCore.SendMessageTo(gameObject, e.functionName, null))
                    Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver! Are you missing a component?");
        }

        // The player loop's animation step: each active and enabled animator with a controller.
        internal static void StepAll()
        {
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
                if (a.isActiveAndEnabled) a.Step(Time.deltaTime);
        }
    }
}
