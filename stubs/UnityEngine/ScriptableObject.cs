// Stand-in for Unity's UnityEngine.ScriptableObject and TextAsset: plain data objects; CreateInstance runs Awake and OnEnable.
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineCore.InitSerializedFields(so, 0);
            EngineCore.s_LooseObjects.Add(so);
            EngineCore.Call(so, EngineCore.FindMethod(type, "Awake"), null);
            EngineCore.Call(so, EngineCore.FindMethod(type, "OnEnable"), null);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes, string name)
        {
            m_Bytes = bytes ?? new byte[0];
            this.name = name;
        }

        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }

        public override string ToString() { return text; }
    }
}
