/*
 * Holds paragraph-level layout settings: maximum font size, alignment, special indent format and
 * its measurement, spacing before and after the paragraph, line spacing and its format, left
 * padding, and numbering type. Some obsolete properties are aliases. justifyType and justify share
 * one backing field, as do lineSpacingValue and lineSpacing, so writing either name changes both.
 * paragraphPaddingLeft, by contrast, is a separate value with no link to paddingLeft. Defaults
 * come from Text3DSetting when an instance is created, and Clone builds a fresh instance and
 * copies every property across.
 */
using System;
namespace PriviZo.FlyingText3D
{
    [Serializable]
    [PriviZo.DataProvider.DataConvert.DataStruct]
    public class ParagraphExtend
    {
        /// <summary>
        /// 段落左侧间距(x轴)
        /// Please use paddingLeft replace.
        /// </summary>
        [Obsolete("Please use paddingLeft replace.")]
        [PriviZo.DataProvider.DataConvert.Regardless]
        public float paragraphPaddingLeft { get; set; }

        /// <summary>
        /// Initialised from Text3DSetting.FontSize each time an instance is constructed.
        /// </summary>
        float _maxFontSize = Text3DSetting.FontSize;
        /// <summary>
        /// 段落最大字体
        /// </summary>
        public float maxFontSize
        {
            get => _maxFontSize;
            set
            {
                _maxFontSize = value;
            }
        }

        /// <summary>
        /// Backing field for both justifyType and justify; it starts at Text3DSetting.Justify.
        /// </summary>
        Justify _justifyType = Text3DSetting.Justify;
        /// <summary>
        /// 对齐方式(左右对齐,居中对齐,主要对齐,左对齐,右对齐)
        /// Please use justify replace.
        /// </summary>
        [Obsolete("Please use justify replace.")]
        [PriviZo.DataProvider.DataConvert.Regardless]
        public Justify justifyType
        {
            get => _justifyType;
            set
            {
                _justifyType = value;
            }
        }

        /// <summary>
        /// A new instance starts with no special format (SpecialFormat.Null).
        /// </summary>
        SpecialFormat _specialFormatType = SpecialFormat.Null;
        /// <summary>
        /// 特殊格式(当前支持首行缩进，悬挂缩进)
        /// </summary>
        public SpecialFormat specialFormatType
        {
            get => _specialFormatType;
            set
            {
                _specialFormatType = value;
            }
        }

        /// <summary>
        /// 特殊格式度量
        /// </summary>
        public float measurementsValue { get; set; }

        /// <summary>
        /// 段前距
        /// </summary>
        public float beforeParagraphLineSpacing { get; set; }

        /// <summary>
        /// 段后距
        /// </summary>
        public float afterParagraphLineSpacing { get; set; }

        /// <summary>
        /// Backing field for both lineSpacingValue and lineSpacing; it starts at
        /// Text3DSetting.LineSpacing.
        /// </summary>
        float _lineSpacing = Text3DSetting.LineSpacing;
        /// <summary>
        /// 行间距
        /// Please use lineSpacing replace.
        /// </summary>
        [Obsolete("Please use lineSpacing replace.")]
        [PriviZo.DataProvider.DataConvert.Regardless]
        public float lineSpacingValue
        {
            get => _lineSpacing;
            set
            {
                _lineSpacing = value;
            }
        }
        LineSpacingFormat _lineSpacingFormat = LineSpacingFormat.Ratio_1_0;
        /// <summary>
        /// 行间距格式
        /// </summary>
        public LineSpacingFormat lineSpacingFormat
        {
            get => _lineSpacingFormat;
            set
            {
                _lineSpacingFormat = value;
            }
        }

        /// <summary>
        /// 对齐方式
        /// </summary>
        public Justify justify
        {
            get => _justifyType;
            set
            {
                _justifyType = value;
            }
        }

        /// <summary>
        /// 行间距
        /// </summary>
        public float lineSpacing
        {
            get => _lineSpacing;
            set
            {
                _lineSpacing = value;
            }
        }

        /// <summary>
        /// 段落左侧间距(x轴)
        /// </summary>
        public float paddingLeft { get; set; }

        /// <summary>
        /// 文本编号类型
        /// </summary>
        public TextNumberType numberType { get; set; }

        /// <summary>
        /// Returns a new ParagraphExtend with every property copied. justify and lineSpacing are
        /// written through both their obsolete and current names, but both names reach the same
        /// field, so the result is the same either way. paragraphPaddingLeft and paddingLeft are
        /// copied separately because they are independent. The result is typed as object, so
        /// callers must cast it.
        /// </summary>
        public object Clone()
        {
            var paraExtend = new ParagraphExtend();
            paraExtend.maxFontSize = this.maxFontSize;
            paraExtend.justifyType = this.justifyType;
            paraExtend.paragraphPaddingLeft = this.paragraphPaddingLeft;
            paraExtend.specialFormatType = this.specialFormatType;
            paraExtend.measurementsValue = this.measurementsValue;
            paraExtend.beforeParagraphLineSpacing = this.beforeParagraphLineSpacing;
            paraExtend.afterParagraphLineSpacing = this.afterParagraphLineSpacing;
            paraExtend.lineSpacingFormat = this.lineSpacingFormat;
            paraExtend.justify = this.justify;
            paraExtend.lineSpacing = this.lineSpacing;
            paraExtend.paddingLeft = this.paddingLeft;
            paraExtend.numberType = this.numberType;
            return paraExtend;
        }
    }
}
