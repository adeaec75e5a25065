// Stand-in for UnityEngine.UI's Text: keeps its text and alignment; the preferred size is estimated from the text length.
using System;

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        // A character is taken as half the font size wide, a line as 1.2 times it high.
        private const int FontSize = 14;

        public string text = "";
        public TextAnchor alignment;

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines())
                {
                    longest = Math.Max(longest, line.Length);
                }
                return longest * FontSize * 0.5f;
            }
        }

        public float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width;
                int line_count = 0;
                foreach (string line in Lines())
                {
                    float line_width = line.Length * FontSize * 0.5f;
                    line_count += width > 0f ? Math.Max(1, (int)Math.Ceiling(line_width / width)) : 1;
                }
                return line_count * FontSize * 1.2f;
            }
        }

        private string[] Lines()
        {
            return (text ?? "").Split('\n');
        }
    }
}
