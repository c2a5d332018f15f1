// Stands in for Unity's UnityEngine.TextGenerator: lays text out in lines (wrapping at the width when asked) with the plain advances of Font, and reports the characters, lines and size.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Widths come from Font.Advance and resizeTextForBestFit is ignored, where Unity measures the
    /// font's glyphs and shrinks text to fit under best fit.
    /// </summary>
    public sealed class TextGenerator
    {
        private readonly List<UICharInfo> m_Characters = new List<UICharInfo>();

        private readonly List<UILineInfo> m_Lines = new List<UILineInfo>();

        private Vector2 m_Size;

        private int m_CharacterCountVisible;

        public IList<UICharInfo> characters
        {
            get { return m_Characters; }
        }

        public IList<UILineInfo> lines
        {
            get { return m_Lines; }
        }

        public int lineCount
        {
            get { return m_Lines.Count; }
        }

        /// <summary>The characters on the lines that fit in the height (all of them when lines may overflow).</summary>
        public int characterCountVisible
        {
            get { return m_CharacterCountVisible; }
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            settings.verticalOverflow = VerticalWrapMode.Overflow;
            Populate(str, settings);
            return m_Size.x;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            settings.verticalOverflow = VerticalWrapMode.Overflow;
            Populate(str, settings);
            return m_Size.y;
        }

        /// <summary>Lays str out: one UICharInfo a character plus one for the end, lines broken at newlines and, when wrapping, at the last space (or character) that fits.</summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            str = str ?? string.Empty;
            m_Characters.Clear();
            m_Lines.Clear();
            float scale = settings.scaleFactor > 0.0f ? settings.scaleFactor : 1.0f;
            int size = Mathf.RoundToInt(settings.fontSize * scale);
            float lineSpacing = settings.lineSpacing == 0.0f ? 1.0f : settings.lineSpacing;
            int lineHeight = Mathf.RoundToInt(size * lineSpacing);
            float wrapWidth = settings.horizontalOverflow == HorizontalWrapMode.Wrap ? settings.generationExtents.x : 0.0f;

            float[] xs = new float[str.Length + 1];
            float[] widths = new float[str.Length + 1];
            List<int> lineStarts = new List<int> { 0 };
            List<float> lineWidths = new List<float>();
            float x = 0.0f;
            int lastSpace = -1;
            bool inTag = false;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                // With richText on, every run from '<' to '>' is hidden, while Unity still shows
                // text that is not a tag it knows.
                if (settings.richText && (c == '<' || inTag))
                {
                    inTag = c != '>';
                    xs[i] = x;
                    continue;
                }
                if (c == '\n')
                {
                    xs[i] = x;
                    lineWidths.Add(x);
                    lineStarts.Add(i + 1);
                    x = 0.0f;
                    lastSpace = -1;
                    continue;
                }
                float w = Font.Advance(c, size);
                if (wrapWidth > 0.0f && x + w > wrapWidth && x > 0.0f)
                {
                    int start = lastSpace >= lineStarts[lineStarts.Count - 1] ? lastSpace + 1 : i;
                    float shift = start < i ? xs[start] : x;
                    lineWidths.Add(start < i ? xs[lastSpace] : x);
                    lineStarts.Add(start);
                    for (int j = start; j < i; j++)
                    {
                        xs[j] -= shift;
                    }
                    x -= shift;
                    lastSpace = -1;
                }
                if (c == ' ')
                {
                    lastSpace = i;
                }
                xs[i] = x;
                widths[i] = w;
                x += w;
            }
            xs[str.Length] = x;
            lineWidths.Add(x);

            float maxWidth = 0.0f;
            foreach (float width in lineWidths)
            {
                maxWidth = Mathf.Max(maxWidth, width);
            }
            m_Size = new Vector2(maxWidth, lineStarts.Count * lineHeight);

            Vector2 extents = settings.generationExtents;
            int anchor = (int)settings.textAnchor;
            float left = -settings.pivot.x * extents.x;
            float top = (1.0f - settings.pivot.y) * extents.y - (anchor / 3) * 0.5f * (extents.y - m_Size.y);
            m_CharacterCountVisible = 0;
            for (int line = 0; line < lineStarts.Count; line++)
            {
                int start = lineStarts[line];
                int end = line + 1 < lineStarts.Count ? lineStarts[line + 1] : str.Length + 1;
                float lineTop = top - line * lineHeight;
                float offset = left + (anchor % 3) * 0.5f * (extents.x - lineWidths[line]);
                m_Lines.Add(new UILineInfo { startCharIdx = start, height = lineHeight });
                for (int i = start; i < end; i++)
                {
                    m_Characters.Add(new UICharInfo { cursorPos = new Vector2(offset + xs[i], lineTop), charWidth = widths[i] });
                }
                bool fits = settings.verticalOverflow == VerticalWrapMode.Overflow || (line + 1) * lineHeight <= extents.y;
                if (fits)
                {
                    m_CharacterCountVisible = Mathf.Min(end, str.Length);
                }
            }
            return true;
        }
    }
}
