// The 3D text engine's own saved data of a text item (its missing file, written from its callers): the text, its
// paragraphs and the settings TextInfo.ParseTextInfo reads back.
using System.Collections.Generic;
using PriviZo.DataProvider.DataConvert;
using PriviZo.Hyperlink;
using UnityEngine;

namespace PriviZo.FlyingText3D.ItemText
{
    public class ItemDataText : PriviZo.DataProvider.BaseData.BaseData
    {
        public int Version;
        public string Text = string.Empty;
        public RichInfo RichInfo = DefaultRichInfo();
        public Color32 BackColor = Text3DSetting.BackColor;
        public bool HasBackColor = Text3DSetting.HasBackColor;
        public TextDirection TextDirection;
        public Padding Padding;
        public Padding DefaultPadding;
        public List<Paragraph> ParagraphInfo = new List<Paragraph>();
        public ParagraphExtend ParagraphExtend = new ParagraphExtend();
        public VerticalAlign VerticalAlign = Text3DSetting.VerticalAlign;
        public float MaxWidth;
        public TextAdaption TextAdaption = Text3DSetting.TextAdaption;
        public Vector2 MinSize;
        public int ColumnCount = 1;
        public float ColumnInterval;
        public int effectBackTypeEnum;
        public float particleValue = 0.5f;
        public bool IsInfinityLineWidth;
        public bool SplitWord = Text3DSetting.SplitWord;
        public float TabWidth = Text3DSetting.TabWidth;
        public float BendAngle;
        public bool FillFull;
        public IHyperlinkData HyperLinkData;

        /// <summary>
        /// A new text starts with the default rich info and margins, which the importer (072's
        /// LOItemInstanceFactory) sets its values on.
        /// </summary>
        public ItemDataText()
        {
            Compatible();
        }

        [Regardless]
        public RichInfo richInfo
        {
            get { return RichInfo; }
            set { RichInfo = value; }
        }

        [Regardless]
        public Padding padding
        {
            get { return Padding; }
            set { Padding = value; }
        }

        [Regardless]
        public Padding defaultPadding
        {
            get { return DefaultPadding; }
            set { DefaultPadding = value; }
        }

        /// <summary>
        /// Takes the text and its settings from a TextInfo (shared, not copied, as TextInfo hands them on).
        /// </summary>
        public void CopyFrom(TextInfo textInfo)
        {
            Text = textInfo.text;
            RichInfo = textInfo.richInfo;
            BackColor = textInfo.backColor;
            HasBackColor = textInfo.hasBackColor;
            Width = textInfo.textWidth;
            Height = textInfo.textHeight;
            TextDirection = textInfo.textDirection;
            Padding = textInfo.padding;
            DefaultPadding = textInfo.defaultPadding;
            ParagraphInfo = textInfo.paragraphInfo;
            ParagraphExtend = textInfo.paragraphExtend;
            VerticalAlign = textInfo.verticalAlign;
            MaxWidth = textInfo.maxWidth;
            TextAdaption = textInfo.textAdaption;
            MinSize = textInfo.minSize;
            ColumnCount = textInfo.columnCount;
            ColumnInterval = textInfo.columnInterval;
            effectBackTypeEnum = textInfo.effectBackTypeEnum;
            particleValue = textInfo.particleValue;
            IsInfinityLineWidth = textInfo.isInfinityLineWidth;
            SplitWord = textInfo.splitWord;
            LocalPosition = textInfo.localPosition;
            TabWidth = textInfo.tabWidth;
            BendAngle = textInfo.bendAngle;
            FillFull = textInfo.fillFull;
        }

        /// <summary>The rich info a new text starts with (as Compatible gives saved data without one).</summary>
        private static RichInfo DefaultRichInfo()
        {
            RichInfo richInfo = new RichInfo();
            richInfo.SetDefautValue();
            return richInfo;
        }

        /// <summary>
        /// Fills what older saved data lacks: the default rich info and margins, the paragraph
        /// settings, and paragraphs made from the plain text.
        /// </summary>
        public void Compatible()
        {
            if (RichInfo == null)
            {
                RichInfo = new RichInfo();
                RichInfo.SetDefautValue();
            }
            if (Padding == null)
            {
                Padding = new Padding();
                Padding.Init();
            }
            if (DefaultPadding == null)
            {
                DefaultPadding = new Padding();
                DefaultPadding.Init();
            }
            if (ParagraphExtend == null)
            {
                ParagraphExtend = new ParagraphExtend();
            }
            if (ParagraphInfo == null)
            {
                ParagraphInfo = new List<Paragraph>();
            }
            if (ParagraphInfo.Count == 0 && !string.IsNullOrEmpty(Text))
            {
                ItemText.ReplaceText(Text, this);
            }
        }
    }
}
