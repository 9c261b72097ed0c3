// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: a part attached to a GameObject, with the lookups and messages Unity gives it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        /// <summary>
        /// The tag is read-only here. Unity's Component.tag can also be set, which sets the tag of
        /// its GameObject.
        /// </summary>
        public string tag { get { return m_GameObject != null ? m_GameObject.tag : "Untagged"; } }

        public bool CompareTag(string tag) { return m_GameObject != null && m_GameObject.CompareTag(tag); }

        /// <summary>
        /// Unity's Component also has GetComponentInParent, TryGetComponent, BroadcastMessage and
        /// SendMessageUpwards, which have no counterparts here.
        /// </summary>
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }

        public Component GetComponentInChildren(Type t) { return m_GameObject.GetComponentInChildren(t); }
        public Component GetComponentInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentInChildren(t, includeInactive); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

        public Component[] GetComponentsInChildren(Type t) { return m_GameObject.GetComponentsInChildren(t); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineCore.OnBehaviourEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed; }
        }
    }
}
