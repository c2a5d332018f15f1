// Stands in for Unity's UnityEngine.UI.Text: a label (nothing is drawn); keeps the string and font settings, and measures itself with TextGenerator for layout.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        private string m_Text = string.Empty;

        [System.NonSerialized]
        private TextGenerator m_TextCache;

        [System.NonSerialized]
        private TextGenerator m_TextCacheForLayout;

        private int m_FontSize = 14;

        private float m_LineSpacing = 1.0f;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text != newText)
                {
                    m_Text = newText;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        public Font font { get; set; }

        public int fontSize
        {
            get { return m_FontSize; }
            // Unity's Text marks its mesh and layout dirty when the size changes, but this stub
            // only stores it.
            set { m_FontSize = value; }
        }

        public FontStyle fontStyle { get; set; }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { m_LineSpacing = value; }
        }

        public TextAnchor alignment { get; set; }

        internal bool supportRichText { get; set; } = true;

        internal HorizontalWrapMode horizontalOverflow { get; set; }

        internal VerticalWrapMode verticalOverflow { get; set; }

        /// <summary>The canvas scale: the generator works in screen pixels.</summary>
        public float pixelsPerUnit
        {
            get
            {
                Canvas c = canvas;
                return c != null ? c.scaleFactor : 1.0f;
            }
        }

        /// <summary>The text laid out in the current rectangle.</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_TextCache == null)
                {
                    m_TextCache = new TextGenerator();
                }
                // Unity's Text only creates the generator here and fills it when it rebuilds its
                // mesh, but this stub fills it with the current text and rect size on every read.
                m_TextCache.Populate(m_Text, GetGenerationSettings(rectTransform.rect.size));
                return m_TextCache;
            }
        }

        private TextGenerator cachedTextGeneratorForLayout
        {
            get { return m_TextCacheForLayout ?? (m_TextCacheForLayout = new TextGenerator()); }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            // Unlike Unity's Text, these settings carry no font, font style or colour.
            return new TextGenerationSettings
            {
                generationExtents = extents,
                fontSize = m_FontSize,
                lineSpacing = m_LineSpacing,
                richText = supportRichText,
                scaleFactor = pixelsPerUnit,
                textAnchor = alignment,
                verticalOverflow = verticalOverflow,
                horizontalOverflow = horizontalOverflow,
                pivot = rectTransform.pivot
            };
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth
        {
            get { return 0.0f; }
        }

        public virtual float preferredWidth
        {
            get { return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; }
        }

        public virtual float flexibleWidth
        {
            get { return -1.0f; }
        }

        public virtual float minHeight
        {
            get { return 0.0f; }
        }

        /// <summary>The height of the text wrapped at the current width.</summary>
        public virtual float preferredHeight
        {
            get
            {
                TextGenerationSettings settings = GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0.0f));
                return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, settings) / pixelsPerUnit;
            }
        }

        public virtual float flexibleHeight
        {
            get { return -1.0f; }
        }

        public virtual int layoutPriority
        {
            get { return 0; }
        }
    }
}
