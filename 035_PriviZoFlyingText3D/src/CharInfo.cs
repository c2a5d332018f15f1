/*
 * Describes one character of a 3D text paragraph: the character itself, its type, an extension
 * string, its position, hyperlink data, and a RichInfo that carries all of its formatting. Nearly
 * every formatting property here is a pass-through that reads and writes the matching member of
 * richInfo, so richInfo must be non-null. The constructor creates a RichInfo and fills it with
 * Text3DSetting defaults. Clone copies the plain fields and clones richInfo and hyperlinkInfo, so
 * a copy can be restyled without touching its source. ResetRichInfo restores the defaults in place
 * on the existing RichInfo.
 */
using System;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    [Serializable]
    [PriviZo.DataProvider.DataConvert.DataStruct]
    public class CharInfo : ICloneable
    {
        /// <summary>
        /// char 对应单个字符数
        /// </summary>
        public char charStr;
        /// <summary>
        /// char类型
        /// </summary>
        public CharType charType;
        /// <summary>
        /// 替代字符
        /// </summary>
        public string extendStr;
        /// <summary>
        /// 在整个段落中的index
        /// </summary>
        public int index;
        #region 富文本属性
        /// <summary>
        /// 富文本信息。
        /// 此属性包括以下属性：
        /// <para>size:字号。</para>
        /// <para>characterSpacing：字符间距。</para>
        /// <para>backgroundColor：字符所在文本框的背景色。</para>
        /// <para>fontFamilyName：字体。</para>
        /// <para>depth:侧厚。</para>
        /// <para>isUnderline：是否显示下划线。</para>
        /// <para>isStrike:是否显示删除线。</para>
        /// <para>isBold:是否加粗。</para>
        /// <para>isItalic：是否斜体。</para>
        /// <para>isShadow：是否显示阴影。</para>
        /// <para>hasOutline：是否显示描边。</para>
        /// <para>TTF字体描边失效。</para>
        /// <para>wordArtType:艺术字类型。</para>
        /// <para>textFilling：文本颜色填充。</para>
        /// <para>outlineFilling：描边填充模式</para>
        /// </summary>
        public RichInfo richInfo;
        /// <summary>
        /// Forwards to richInfo.size. This and every other forwarder below throws
        /// NullReferenceException if the public richInfo field has been set to null.
        /// </summary>
        public float size
        {
            get => richInfo.size;
            set { richInfo.size = value; }
        }
        public float characterSpacing
        {
            get => richInfo.characterSpacing;
            set { richInfo.characterSpacing = value; }
        }
        [Obsolete("Please use textFilling replace.")]
        public Color32 color
        {
            // Returns the text filling's color, or Text3DSetting.FontColor when textFilling is
            // null.
            get
            {
                if (richInfo.textFilling != null)
                    return richInfo.textFilling.color;
                return Text3DSetting.FontColor;
            }
            set
            {
            }
        }
        public Color32 backgroundColor
        {
            get => richInfo.backgroundColor;
            set { richInfo.backgroundColor = value; }
        }
        public string fontFamilyName
        {
            get => richInfo.fontFamilyName;
            set { richInfo.fontFamilyName = value; }
        }
        public float depth
        {
            get => richInfo.depth;
            set { richInfo.depth = value; }
        }
        /// <summary>
        /// Please use richInfo.outlineFilling replace
        /// </summary>
        [Obsolete("Please use richInfo.outlineFilling replace")]
        public Color32 outlineColor
        {
            // Forwards to RichInfo.outlineColor, which RichInfo marks [NonSerialized], so a value
            // set here is not kept by serialization that honours that attribute.
            get => richInfo.outlineColor;
            set { richInfo.outlineColor = value; }
        }
        /// <summary>
        /// Please use richInfo.outlineFilling replace
        /// </summary>
        [Obsolete("Please use richInfo.outlineFilling replace")]
        public float outlineWidth
        {
            get => richInfo.outlineWidth;
            set { richInfo.outlineWidth = value; }
        }
        /// <summary>
        /// Please use richInfo.outlineFilling replace
        /// </summary>
        [Obsolete("Please use richInfo.outlineFilling replace")]
        public bool hasOutline
        {
            get => richInfo.hasOutline;
            set { richInfo.hasOutline = value; }
        }
        public WordArtType wordArtType
        {
            get => richInfo.wordArtType;
            set { richInfo.wordArtType = value; }
        }
        public bool isUnderline
        {
            get => richInfo.isUnderline;
            set { richInfo.isUnderline = value; }
        }
        public UnderLineType underLineType
        {
            get => richInfo.underLineType;
            set { richInfo.underLineType = value; }
        }
        public Color32 underLineColor
        {
            get => richInfo.underLineColor;
            set { richInfo.underLineColor = value; }
        }
        public bool isUnderLineBold
        {
            get => richInfo.isUnderLineBold;
            set { richInfo.isUnderLineBold = value; }
        }
        public bool isStrike
        {
            get => richInfo.isStrike;
            set { richInfo.isStrike = value; }
        }
        public StrikeLineType strikeLineType
        {
            get => richInfo.strikeLineType;
            set { richInfo.strikeLineType = value; }
        }
        public bool isBold
        {
            get => richInfo.isBold;
            set { richInfo.isBold = value; }
        }
        public bool isItalic
        {
            get => richInfo.isItalic;
            set { richInfo.isItalic = value; }
        }
        public bool isShadow
        {
            get => richInfo.isShadow;
            set { richInfo.isShadow = value; }
        }
        /// <summary>
        /// Please use supSubOffsetPercent replace.
        /// </summary>
        [Obsolete("Please use supSubOffsetPercent replace.")]
        public bool isSup
        {
            // Forwards to RichInfo.isSup, which is derived from supSubOffsetPercent. Writing it
            // rewrites that shared offset, so it also changes what isSub, supOffsetPercent and
            // subOffsetPercent return.
            get => richInfo.isSup;
            set { richInfo.isSup = value; }
        }
        /// <summary>
        /// Please use supSubOffsetPercent replace.
        /// </summary>
        [Obsolete("Please use supSubOffsetPercent replace.")]
        public float supOffsetPercent
        {
            get => richInfo.supOffsetPercent;
            set { richInfo.supOffsetPercent = value; }
        }
        /// <summary>
        /// Please use supSubOffsetPercent replace.
        /// </summary>
        [Obsolete("Please use supSubOffsetPercent replace.")]
        public bool isSub
        {
            get => richInfo.isSub;
            set { richInfo.isSub = value; }
        }
        /// <summary>
        /// Please use supSubOffsetPercent replace.
        /// </summary>
        [Obsolete("Please use supSubOffsetPercent replace.")]
        public float subOffsetPercent
        {
            get => richInfo.subOffsetPercent;
            set { richInfo.subOffsetPercent = value; }
        }
        /// <summary>
        /// A single signed offset shared by all the obsolete sup/sub members: a positive value
        /// reads as superscript, a negative value as subscript, and 0 as neither.
        /// </summary>
        public float supSubOffsetPercent
        {
            get => richInfo.supSubOffsetPercent;
            set { richInfo.supSubOffsetPercent = value; }
        }
        #endregion
        /// <summary>
        /// 大写
        /// </summary>
        public bool capital;
        /// <summary>
        /// 小大写
        /// </summary>
        public bool smallCapital;
        /// <summary>
        /// 超链接
        /// </summary>
        public CharHyperlinkInfo hyperlinkInfo;
        /// <summary>
        /// Read-only view of hyperlinkInfo.hasHyperlink; it is changed through hyperlinkInfo.
        /// </summary>
        public bool hasHyperlink => hyperlinkInfo.hasHyperlink;
        /// <summary>
        /// Gives every new CharInfo its own RichInfo loaded with Text3DSetting defaults, so the
        /// forwarding properties work straight after construction.
        /// </summary>
        public CharInfo()
        {
            var rich = new RichInfo();
            rich.SetDefautValue();
            this.richInfo = rich;
        }
        /// <summary>
        /// Produces an independent copy: richInfo and hyperlinkInfo are cloned rather than shared,
        /// while charStr, charType, extendStr, index and the capital flags are copied as values.
        /// ReplaceText in ParagraphHelper clones a template character this way and then changes
        /// only charStr on each clone.
        /// </summary>
        public object Clone()
        {
            var charInfo = new CharInfo();
            charInfo.charStr = this.charStr;
            charInfo.charType = this.charType;
            charInfo.extendStr = this.extendStr;
            charInfo.hyperlinkInfo = (CharHyperlinkInfo)this.hyperlinkInfo.Clone();
            charInfo.index = this.index;
            charInfo.richInfo = (RichInfo)this.richInfo.Clone();
            charInfo.capital = this.capital;
            charInfo.smallCapital = this.smallCapital;
            return charInfo;
        }
        /// <summary>
        /// Resets the existing RichInfo rather than replacing it, so anything else holding the same
        /// RichInfo reference also sees the reset. Members that SetDefautValue does not touch, such
        /// as backgroundColor, keep their values.
        /// </summary>
        public void ResetRichInfo()
        {
            this.richInfo.SetDefautValue();
        }
    }
}
