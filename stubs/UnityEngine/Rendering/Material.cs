// Stand-in for Unity's UnityEngine.Material and Shader: a material holds its shader, colors, floats, textures and offsets by property name; Shader.Find gives a shader of that name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public Shader() { }

        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        public Material() { }

        // A copy with the same shader and properties (what a renderer makes when its material is read).
        internal Material(Material source)
        {
            name = source.name + " (Instance)";
            shader = source.shader;
            foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
            foreach (var kv in source.m_Offsets) m_Offsets[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture
        {
            get { Texture t; return m_Textures.TryGetValue("_MainTex", out t) ? t : null; }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        // A color never set reads as white, the default of the color properties of the usual shaders.
        public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : Color.white; }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }

        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }

        public Vector2 GetTextureOffset(string name) { Vector2 v; return m_Offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
    }
}
