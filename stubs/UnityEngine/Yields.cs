// Stand-in for Unity's coroutine yield types: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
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

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after Finish has run is never called here. Unity calls a handler at once
        /// if it is added after the operation has completed.
        /// </summary>
        public event System.Action<AsyncOperation> completed;

        internal void Finish()
        {
            m_IsDone = true;
            m_Progress = 1f;
            if (completed != null) completed(this);
        }
    }
}
