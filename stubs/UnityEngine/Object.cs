// Stand-in for Unity's UnityEngine.Object: instance ids, names, Destroy (deferred to the frame's end), Instantiate (clones hierarchies), lookups; a destroyed object reads as null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_InstanceID;
        internal bool m_Destroyed;
        internal bool m_MarkedForDestroy;
        string m_Name;

        public Object()
        {
            m_InstanceID = ++s_NextId;
        }

        public virtual string name
        {
            // The name of a destroyed object can still be read here, while in Unity that read
            // throws.
            get { return m_Name ?? ""; }
            set { m_Name = value; }
        }

        public int GetInstanceID() { return m_InstanceID; }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, other as Object);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = !IsAlive(a);
            bool bNull = !IsAlive(b);
            if (aNull && bNull) return true;
            if (aNull || bNull) return false;
            return ReferenceEquals(a, b);
        }

        public static implicit operator bool(Object exists) { return IsAlive(exists); }
        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

        // ---- destruction ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (t > 0f) { EngineCore.ScheduleDestroy(obj, Time.time + t); return; }
            if (obj.m_MarkedForDestroy) return;
            obj.m_MarkedForDestroy = true;
            EngineCore.MarkDestroy(obj);
        }

        internal Object CloneShallow()
        {
            Object o = (Object)MemberwiseClone();
            o.m_InstanceID = ++s_NextId;
            o.m_Destroyed = false;
            o.m_MarkedForDestroy = false;
            return o;
        }

        // ---- instantiation ----
        public static Object Instantiate(Object original)
        {
            return EngineCore.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineCore.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)EngineCore.Clone(original, null, false, position, rotation);
        }

        // ---- lookups ----
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineCore.FindObjects(type, false)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineCore.TypedArray<Object>(type, EngineCore.FindObjects(type, false));
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Resources.FindObjectsOfTypeAll(type);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<Object> found = EngineCore.FindObjects(typeof(T), includeInactive);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = (T)found[i];
            return result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> found = EngineCore.FindObjects(typeof(T), false);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = (T)found[i];
            return result;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            EngineCore.DontDestroyOnLoad(target);
        }
    }
}
