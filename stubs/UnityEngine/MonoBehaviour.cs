// Stand-in for Unity's UnityEngine.MonoBehaviour: lifecycle methods found by reflection and run by EngineLoop; coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_AwakeCalled;
        internal bool m_StartCalled;
        internal bool m_Live;
        internal bool m_PendingAwake;
        internal bool m_DestroyCalled;
        internal bool m_StartQueued;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = EngineCore.CallForEnumerator(this, methodName, value);
            if (routine == null) return null;
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { Coroutines.StopByName(this, methodName); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }
    }
}
