// Stand-in for TMPro.TMP_Text and TMPro.TextMeshProUGUI: UI text with a font size, whose preferred size is
// measured from the text (rich-text tags left out): each character half the font size wide, each line
// 1.2 font sizes high.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex Tag = new Regex("<[^<>]*>");

        string m_text = "";
        float m_fontSize = 36f;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines()) longest = Mathf.Max(longest, line.Length);
                return longest * m_fontSize * 0.5f;
            }
        }

        public float preferredHeight { get { return m_text.Length == 0 ? 0f : Lines().Length * m_fontSize * 1.2f; } }

        string[] Lines() { return Tag.Replace(m_text, "").Replace("\r\n", "\n").Split('\n'); }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
