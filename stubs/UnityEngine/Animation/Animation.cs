// Stand-in for Unity's legacy UnityEngine.Animation, AnimationState, AnimationClip and AnimationEvent: states are held by name (a state is made for each clip name asked for); Play/CrossFade/Blend/Stop mark which play; nothing moves.
// A clip holds its length, its wrap mode and its events, which an Animator playing it raises (Animator.cs); the legacy Animation raises none.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip() { }

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events.Clear(); foreach (AnimationEvent e in value) AddEvent(e); }
        }

        // Kept in the order of their times.
        public void AddEvent(AnimationEvent evt)
        {
            int i = 0;
            while (i < m_Events.Count && m_Events[i].time <= evt.time) i++;
            m_Events.Insert(i, evt);
        }
    }

    // A clip's event: at TIME (seconds into the clip) the message FUNCTIONNAME.
    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public int layer { get; set; }

        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();

        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in m_States) if (s.name == name) return s;
            return null;
        }

        // The state of that name; a blank clip of that name is made for it the first time it is asked for.
        AnimationState State(string name)
        {
            AnimationState s = Find(name);
            if (s == null)
            {
                AnimationClip c = new AnimationClip();
                c.name = name;
                s = new AnimationState { name = name, clip = c, wrapMode = wrapMode };
                m_States.Add(s);
            }
            return s;
        }

        public AnimationState this[string name] { get { return State(name); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = Find(name);
            return s != null && s.enabled;
        }

        void Start(string name, PlayMode mode)
        {
            AnimationState target = State(name);
            foreach (AnimationState s in m_States)
            {
                if (s == target) continue;
                if (mode == PlayMode.StopAll || s.layer == target.layer) s.enabled = false;
            }
            if (!target.enabled) target.time = 0f;
            target.enabled = true;
        }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            Start(animation, mode);
            return true;
        }

        public void CrossFade(string animation, float fadeLength) { Start(animation, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Start(animation, mode); }

        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
        // Plays the animation alongside the others.
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            State(animation).enabled = true;
        }

        public void Stop(string name)
        {
            AnimationState s = Find(name);
            if (s != null) { s.enabled = false; s.time = 0f; }
        }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
    }
}
