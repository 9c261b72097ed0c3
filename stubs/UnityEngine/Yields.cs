// Stand-in for Unity's coroutine yield types: YieldInstruction, Coroutine, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, WaitUntil, WaitWhile, AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal System.Collections.Generic.List<IEnumerator> m_Stack = new System.Collections.Generic.List<IEnumerator>();
        internal object m_Waiting;
        internal double m_WaitUntil;
        internal bool m_Done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_End = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_End < 0) m_End = Time.s_UnscaledTime + waitTime;
                if (Time.s_UnscaledTime < m_End - 1e-9) return true;
                m_End = -1;
                return false;
            }
        }

        public override void Reset() { m_End = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        internal Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone) { if (value != null) value(this); }
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        internal void Finish()
        {
            m_IsDone = true;
            m_Progress = 1f;
            Action<AsyncOperation> c = m_Completed;
            m_Completed = null;
            if (c != null)
            {
                try { c(this); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
