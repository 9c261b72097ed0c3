// Stand-in for the controller of Unity's UnityEngine.Animator (RuntimeAnimatorController, with the states, transitions and conditions that Unity's editor
// builds into it; stand-in-only host API): the start adds its states, each playing a clip, the first added the one entered at first, and the
// transitions out of each, taken when all their conditions on the animator's parameters hold (and, with an exit time, once the state has played
// that many lengths of its clip). One layer; a transition is instant.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimatorState> m_States = new List<AnimatorState>();

        public AnimatorState AddState(string name, AnimationClip motion)
        {
            AnimatorState s = new AnimatorState { name = name, motion = motion };
            m_States.Add(s);
            return s;
        }
    }

    public class AnimatorState
    {
        public string name;
        public AnimationClip motion;
        internal readonly List<AnimatorStateTransition> m_Transitions = new List<AnimatorStateTransition>();

        public AnimatorStateTransition AddTransition(AnimatorState destinationState)
        {
            AnimatorStateTransition t = new AnimatorStateTransition { destinationState = destinationState };
            m_Transitions.Add(t);
            return t;
        }
    }

    public struct AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }

    public class AnimatorStateTransition
    {
        public AnimatorState destinationState;
        public bool hasExitTime;
        public float exitTime;
        internal readonly List<AnimatorCondition> m_Conditions = new List<AnimatorCondition>();

        public void AddCondition(AnimatorConditionMode mode, float threshold, string parameter)
        {
            m_Conditions.Add(new AnimatorCondition { mode = mode, parameter = parameter, threshold = threshold });
        }
    }
}
