// Stand-in for the TextMeshPro library (TMPro): text components that hold the text, color and values set on them; nothing is drawn.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    /// <summary>What the text holds once laid out: visible characters (rich text tags left out, a sprite tag counts one) and lines.</summary>
    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;

        internal static TMP_TextInfo Of(string text)
        {
            TMP_TextInfo info = new TMP_TextInfo();
            if (string.IsNullOrEmpty(text)) return info;
            info.lineCount = 1;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '<')
                {
                    int end = text.IndexOf('>', i);
                    if (end > i)
                    {
                        if (string.CompareOrdinal(text, i + 1, "sprite", 0, 6) == 0) info.characterCount++;
                        i = end;
                        continue;
                    }
                }
                if (c == '\n') info.lineCount++;
                else if (c != '\r') info.characterCount++;
            }
            return info;
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        protected string m_text = "";

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public bool extraPadding { get; set; }

        public TMP_TextInfo textInfo { get { return TMP_TextInfo.Of(m_text); } }

        public void SetText(string text) { this.text = text; }

        public void ForceMeshUpdate() { }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>The extra mesh a text makes for a second font or sprite asset.</summary>
    public class TMP_SubMesh : MonoBehaviour
    {
    }
}
