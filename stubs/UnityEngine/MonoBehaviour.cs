// Stand-in for Unity's UnityEngine.MonoBehaviour: lifecycle methods found by reflection and run by EngineLoop; coroutines and Invoke.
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

        public bool useGUILayout { get; set; } = true;
        public bool runInEditMode { get; set; }

        public static void print(object message) { Debug.Log(message); }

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

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(string methodName) { Coroutines.StopByName(this, methodName); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { Invoker.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invoker.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invoker.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invoker.Cancel(this, methodName); }
        public bool IsInvoking() { return Invoker.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Invoker.IsInvoking(this, methodName); }
    }
}
