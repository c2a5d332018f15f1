/*
 * Carries the full formatting of one character: size, spacing, colors, font name, depth, line
 * decorations, style flags, word-art settings, a signed superscript/subscript offset, and Filling
 * objects for the text and its outline. Obsolete members act as views onto newer state. color
 * reads and writes textFilling.color, and isSup, isSub, supOffsetPercent and subOffsetPercent all
 * read and write supSubOffsetPercent. SetDefautValue loads defaults from Text3DSetting and makes
 * sure both Filling objects exist. ConvertToRichInfo needs that, because it reads both fillings
 * and fontFamilyName without null checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 富文本信息。
    /// 此属性包括以下属性：
    /// <para>size:字号。</para>
    /// <para>characterSpacing：字符间距。</para>
    /// <para>textPref：字符所在文本框的参数。</para>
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
    [Serializable]
    [PriviZo.DataProvider.DataConvert.DataStruct]
    public class RichInfo : ICloneable
    {
        public float size;
        public float characterSpacing;
        public Color32 backgroundColor;
        public string fontFamilyName;
        public float depth;
        /// <summary>
        /// 描边颜色
        /// Please use outlineFilling replace.
        /// </summary>
        [Obsolete("Please use outlineFilling replace.")]
        [NonSerialized] public Color32 outlineColor;
        /// <summary>
        /// 描边宽度
        /// Please use outlineFilling replace.
        /// </summary>
        [Obsolete("Please use outlineFilling replace.")]
        [NonSerialized] public float outlineWidth;
        /// <summary>
        /// 是否有描边
        /// Please use outlineFilling replace.
        /// </summary>
        [Obsolete("Please use outlineFilling replace.")]
        [NonSerialized] public bool hasOutline;
        public WordArtType wordArtType;
        public WordArtGlyphType wordArtGlyphType;
        public bool isUnderline;
        public Color32 underLineColor;
        public UnderLineType underLineType;
        public bool isUnderLineBold;
        public bool isStrike;
        public StrikeLineType strikeLineType;
        public bool isBold;
        public bool isItalic;
        public bool isShadow;
        /// <summary>
        /// Positive values read as superscript, negative values as subscript, and 0 as neither. The
        /// obsolete isSup and isSub setters store 0.3 and -0.25 here.
        /// </summary>
        public float supSubOffsetPercent;

        /// <summary>
        /// 文字填充
        /// </summary>
        public Filling textFilling;
        /// <summary>
        /// 描边填充
        /// </summary>
        public Filling outlineFilling;
        /// <summary>
        /// 文字颜色
        /// </summary>
        [Obsolete("Please use textFilling.color replace.")]
        public Color32 color
        {
            // Falls back to Text3DSetting.FontColor when there is no text filling. The setter
            // likewise does nothing in that case, so a color set before textFilling exists is
            // dropped.
            get
            {
                if (this.textFilling != null)
                    return this.textFilling.color;
                return Text3DSetting.FontColor;
            }
            set
            {
                if (this.textFilling != null)
                    this.textFilling.color = value;
            }
        }
        /// <summary>
        /// 是否是上标,默认缩小30%
        /// </summary>
        [Obsolete("Please use supSubOffsetPercent replace.")]
        public bool isSup
        {
            // Setting isSup to false writes 0, which also clears a subscript. For example, after
            // isSub = true (offset -0.25), setting isSup = false leaves the offset at 0, and isSub
            // then reads false.
            get => supSubOffsetPercent > 0;
            set
            {
                if (value)
                    supSubOffsetPercent = 0.3f;
                else
                    supSubOffsetPercent = 0;
            }
        }
        /// <summary>
        /// 上标Y轴偏移百分比
        /// </summary>
        [Obsolete("Please use supSubOffsetPercent replace.")]
        public float supOffsetPercent
        {
            // Returns the same signed offset as subOffsetPercent, so a subscript reads back here
            // as a negative number.
            get => supSubOffsetPercent;
            set { supSubOffsetPercent = value; }
        }
        /// <summary>
        /// 是否是下标,默认缩小25%
        /// </summary>
        [Obsolete("Please use supSubOffsetPercent replace.")]
        public bool isSub
        {
            get => supSubOffsetPercent < 0;
            set
            {
                if (value)
                    supSubOffsetPercent = -0.25f;
                else
                    supSubOffsetPercent = 0;
            }
        }
        /// <summary>
        /// 下标Y轴偏移百分比
        /// </summary>
        [Obsolete("Please use supSubOffsetPercent replace.")]
        public float subOffsetPercent
        {
            get => supSubOffsetPercent;
            set { supSubOffsetPercent = value; }
        }
        public object Clone()
        {
            // Copies every field. The two Filling objects are cloned when present and left null
            // otherwise, so the copy never shares a Filling with its source.
            var rich = new RichInfo();
            rich.backgroundColor = this.backgroundColor;
            rich.characterSpacing = this.characterSpacing;
            rich.depth = this.depth;
            rich.fontFamilyName = this.fontFamilyName;
            rich.hasOutline = this.hasOutline;
            rich.isBold = this.isBold;
            rich.isItalic = this.isItalic;
            rich.isShadow = this.isShadow;
            rich.isStrike = this.isStrike;
            rich.isUnderline = this.isUnderline;
            rich.isUnderLineBold = this.isUnderLineBold;
            rich.outlineColor = this.outlineColor;
            rich.outlineFilling = this.outlineFilling == null ? null : this.outlineFilling.Clone() as Filling;
            rich.outlineWidth = this.outlineWidth;
            rich.size = this.size;
            rich.strikeLineType = this.strikeLineType;
            rich.supSubOffsetPercent = this.supSubOffsetPercent;
            rich.textFilling = this.textFilling == null ? null : this.textFilling.Clone() as Filling;
            rich.underLineColor = this.underLineColor;
            rich.underLineType = this.underLineType;
            rich.wordArtGlyphType = this.wordArtGlyphType;
            rich.wordArtType = this.wordArtType;
            return rich;
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        public void SetDefautValue()
        {
            // Resets in place. backgroundColor, underLineColor, underLineType, isUnderLineBold and
            // strikeLineType are not touched and keep whatever values they had; on a freshly
            // constructed RichInfo those are the type defaults.
            size = Text3DSetting.FontSize;
            characterSpacing = Text3DSetting.CharacterSpacing;
            fontFamilyName = Text3DSetting.FontName;
            depth = Text3DSetting.Depth;

            isUnderline = false;
            isStrike = false;
            isBold = false;
            isItalic = false;
            isShadow = false;

            outlineColor = Text3DSetting.OutlineColor;
            outlineWidth = 0;
            hasOutline = false;
            wordArtType = Text3DSetting.WordArtType;
            wordArtGlyphType = Text3DSetting.WordArtGlyphType;

            supSubOffsetPercent = 0;

            // Existing Filling objects are reused and overwritten rather than replaced, so
            // anything holding a reference to them sees the reset. Only fillingType, color and
            // expand are set; other Filling members keep their values.
            if (textFilling == null)
            {
                textFilling = new Filling();
            }
            textFilling.fillingType = FillingType.TrueColor;
            textFilling.color = Text3DSetting.FontColor;
            textFilling.expand = 0;

            if (outlineFilling == null)
            {
                outlineFilling = new Filling();
            }
            outlineFilling.fillingType = FillingType.TrueColor;
            outlineFilling.color = Text3DSetting.OutlineColor;
            outlineFilling.expand = 0;
        }

        /// <summary>
        /// 转换成可视化的富文本信息
        /// </summary>
        public List<RichTagInfo> ConvertToRichInfo()
        {
            // Builds one tag per property in a fixed order. Numbers and flags are written with
            // ToString under the current culture, enums as their integer values, colors through
            // MathfHelper.EncodeColor, and gradients and textures as JsonUtility JSON. Sup and Sub
            // are derived from the sign of supSubOffsetPercent, OutlineWidth comes from
            // outlineFilling.expand, and HasOutline is always "True".
            List<RichTagInfo> temp = new List<RichTagInfo>();
            temp.Add(GetRichTag(RichTextTagType.Size, size.ToString()));
            temp.Add(GetRichTag(RichTextTagType.Kerning, characterSpacing.ToString()));
            temp.Add(GetRichTag(RichTextTagType.FillType, ((int)textFilling.fillingType).ToString()));
            temp.Add(GetRichTag(RichTextTagType.EdgeFillType, ((int)outlineFilling.fillingType).ToString()));
            temp.Add(GetRichTag(RichTextTagType.Color, MathfHelper.EncodeColor(textFilling.color)));
            temp.Add(GetRichTag(RichTextTagType.GradientColor, JsonUtility.ToJson(textFilling.gradientColor)));
            temp.Add(GetRichTag(RichTextTagType.Texture, JsonUtility.ToJson(textFilling.texture)));
            temp.Add(GetRichTag(RichTextTagType.EdgeColor, MathfHelper.EncodeColor(outlineFilling.color)));
            temp.Add(GetRichTag(RichTextTagType.EdgeGradientColor, JsonUtility.ToJson(outlineFilling.gradientColor)));
            temp.Add(GetRichTag(RichTextTagType.EdgeTexture, JsonUtility.ToJson(outlineFilling.texture)));
            temp.Add(GetRichTag(RichTextTagType.FontType, fontFamilyName.ToString()));
            temp.Add(GetRichTag(RichTextTagType.Depth, depth.ToString()));
            temp.Add(GetRichTag(RichTextTagType.Underline, isUnderline.ToString()));
            temp.Add(GetRichTag(RichTextTagType.Strike, isStrike.ToString()));
            temp.Add(GetRichTag(RichTextTagType.Bold, isBold.ToString()));
            temp.Add(GetRichTag(RichTextTagType.Italic, isItalic.ToString()));
            temp.Add(GetRichTag(RichTextTagType.Shadow, isShadow.ToString()));
            temp.Add(GetRichTag(RichTextTagType.Sup, (supSubOffsetPercent > 0).ToString()));
            temp.Add(GetRichTag(RichTextTagType.Sub, (supSubOffsetPercent < 0).ToString()));
            temp.Add(GetRichTag(RichTextTagType.SupSub, supSubOffsetPercent.ToString()));
            temp.Add(GetRichTag(RichTextTagType.OutlineColor, MathfHelper.EncodeColor(outlineFilling.color)));
            temp.Add(GetRichTag(RichTextTagType.OutlineWidth, outlineFilling.expand.ToString()));
            temp.Add(GetRichTag(RichTextTagType.HasOutline, "True"));
            temp.Add(GetRichTag(RichTextTagType.WordArtType, ((int)wordArtType).ToString()));
            temp.Add(GetRichTag(RichTextTagType.WordArtGlyphType, ((int)wordArtGlyphType).ToString()));
            return temp;
        }

        private RichTagInfo GetRichTag(RichTextTagType tagType, string tagValue)
        {
            return new RichTagInfo() { tagType = tagType, tagValue = tagValue };
        }

    }
}
