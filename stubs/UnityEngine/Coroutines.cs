// Stand-in for Unity's coroutine scheduler: runs IEnumerator coroutines with Unity's yield rules.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        enum Wait { NextFrame, Seconds, Fixed, EndOfFrame, Routine, Async }

        sealed class State
        {
            public Wait kind;
            public int frame;
            public long fixedStep;
            public long endPass;
        }

        static readonly List<Coroutine> s_All = new List<Coroutine>();
        static readonly Dictionary<Coroutine, State> s_State = new Dictionary<Coroutine, State>();
        internal static long s_FixedStep;
        internal static long s_EndPass;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!Object.IsAlive(owner)) return null;
            if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_MethodName = name;
            c.m_Stack.Add(routine);
            s_All.Add(c);
            s_State[c] = new State();
            Advance(c);
            return c;
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            s_All.Remove(c);
            s_State.Remove(c);
        }

        static void Advance(Coroutine c)
        {
            State st;
            if (!s_State.TryGetValue(c, out st)) return;
            for (int guard = 0; guard < 100000; guard++)
            {
                if (c.m_Done) return;
                if (c.m_Stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.m_Stack[c.m_Stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.RemoveAt(c.m_Stack.Count - 1);
                    continue;
                }
                object y = top.Current;
                st.frame = Time.frameCount;
                st.fixedStep = s_FixedStep;
                st.endPass = s_EndPass;
                c.m_Waiting = y;
                if (y == null) { st.kind = Wait.NextFrame; return; }
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) { st.kind = Wait.Seconds; c.m_WaitUntil = Time.s_Time + ws.m_Seconds; return; }
                if (y is WaitForFixedUpdate) { st.kind = Wait.Fixed; return; }
                if (y is WaitForEndOfFrame) { st.kind = Wait.EndOfFrame; return; }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_Done || other == c) continue;
                    st.kind = Wait.Routine;
                    return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    if (op.isDone) continue;
                    st.kind = Wait.Async;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    c.m_Stack.Add(nested);
                    continue;
                }
                st.kind = Wait.NextFrame;
                return;
            }
        }

        static bool OwnerAlive(Coroutine c)
        {
            MonoBehaviour o = c.m_Owner;
            return Object.IsAlive(o) && o.m_GameObject != null && o.m_GameObject.activeInHierarchy;
        }

        // Resumes the coroutines waiting for the Update pass (null, WaitForSeconds, nested waits).
        internal static void RunUpdatePass()
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (!OwnerAlive(c)) { Finish(c); continue; }
                State st;
                if (!s_State.TryGetValue(c, out st)) continue;
                if (st.frame >= Time.frameCount) continue;
                bool ready;
                switch (st.kind)
                {
                    case Wait.NextFrame: ready = true; break;
                    case Wait.Seconds: ready = Time.s_Time >= c.m_WaitUntil - 1e-7; break;
                    case Wait.Routine: ready = ((Coroutine)c.m_Waiting).m_Done; break;
                    case Wait.Async: ready = ((AsyncOperation)c.m_Waiting).isDone; break;
                    default: ready = false; break;
                }
                if (ready) Advance(c);
            }
        }

        internal static void RunFixedPass()
        {
            s_FixedStep++;
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                State st;
                if (!s_State.TryGetValue(c, out st) || st.kind != Wait.Fixed || st.fixedStep >= s_FixedStep) continue;
                if (!OwnerAlive(c)) { Finish(c); continue; }
                Advance(c);
            }
        }

        internal static void RunEndOfFramePass()
        {
            s_EndPass++;
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                State st;
                if (!s_State.TryGetValue(c, out st) || st.kind != Wait.EndOfFrame || st.endPass >= s_EndPass) continue;
                if (!OwnerAlive(c)) { Finish(c); continue; }
                Advance(c);
            }
        }

        internal static void StopByName(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in s_All.ToArray())
                if (c.m_Owner == (object)owner && c.m_MethodName == name) Finish(c);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, owner)) Finish(routine);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (s_All.Count == 0) return;
            foreach (Coroutine c in s_All.ToArray())
                if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_All) c.m_Done = true;
            s_All.Clear();
            s_State.Clear();
            s_FixedStep = 0;
            s_EndPass = 0;
        }
    }
}
