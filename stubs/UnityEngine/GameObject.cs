// Stand-in for Unity's UnityEngine.GameObject: a node of the scene graph holding components, with name, tag, layer and active flags.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal int m_SceneHandle;
        string m_Tag = "Untagged";
        int m_Layer;

        public GameObject() : this("New Game Object", null) { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineCore.RegisterGameObject(this, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0);
            if (components != null)
                foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            EngineCore.RegisterGameObject(this, rectTransform);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return m_Transform; } }

        public int layer
        {
            get { return m_Layer; }
            // Any integer is stored here, while Unity accepts only layers 0 to 31 and logs an
            // error for any other value.
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is kept and null or empty becomes "Untagged", while Unity throws a
            // UnityException when the tag is not defined in the Tag Manager.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool isStatic { get; set; }

        public Scene scene { get { return SceneManager.GetSceneByHandle(m_SceneHandle); } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_IsAsset || m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            EngineCore.SetActive(this, value);
        }

        public void SetActiveRecursively(bool state)
        {
            SetActive(state);
            foreach (Transform c in m_Transform.m_Children.ToArray()) c.m_GameObject.SetActiveRecursively(state);
        }

        /// <summary>
        /// This is a plain string comparison, so an undefined tag simply gives false here, while
        /// Unity logs an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        // ---- components ----
        public Component AddComponent(Type componentType) { return EngineCore.AddComponent(this, componentType); }

        public T AddComponent<T>() where T : Component { return (T)EngineCore.AddComponent(this, typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (Object.IsAlive(c) && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (Object.IsAlive(c) && TypeNameMatches(c.GetType(), type)) return c;
            return null;
        }

        static bool TypeNameMatches(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.Name == name || t.FullName == name) return true;
            return false;
        }



        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_Components)
                if (Object.IsAlive(c) && type.IsInstanceOfType(c)) list.Add(c);
            return EngineCore.TypedArray<Component>(type, list);
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> result, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy && !m_IsAsset) return;
            if (!includeInactive && !m_ActiveSelf) return;
            foreach (Component c in m_Components)
            {
                if (Object.IsAlive(c) && type.IsInstanceOfType(c))
                {
                    result.Add(c);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.CollectInChildren(type, includeInactive, result, firstOnly);
                if (firstOnly && result.Count > 0) return;
            }
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list, false);
            return EngineCore.TypedArray<Component>(type, list);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren<T>(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            List<Component> list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list, false);
            foreach (Component c in list) results.Add((T)(object)c);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy && !go.m_IsAsset) continue;
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            Component c = GetComponentInParent(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }


        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = EngineCore.SendMessageTo(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- static lookups ----
        public static GameObject Find(string name) { return EngineCore.FindGameObject(name); }

        public static GameObject FindWithTag(string tag)
        {
            // Any tag string is searched for, so an undefined tag gives null here, while Unity
            // throws a UnityException for a tag that is not defined.
            foreach (GameObject go in EngineCore.LiveGameObjects())
                if (go.activeInHierarchy && go.m_Tag == tag) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            // An undefined tag gives an empty array here, while Unity throws a UnityException for
            // a tag that is not defined.
            foreach (GameObject go in EngineCore.LiveGameObjects())
                if (go.activeInHierarchy && go.m_Tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}
