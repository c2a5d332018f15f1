/*
 * Formatting for one run of characters inside a paragraph, spanning startIndex to endIndex;
 * TextParagraphInfo holds a list of these. The initialisers give the values a run keeps until set:
 * Arial for both fonts, language "en", size 18 and a "0% 100%" position.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// Implements IHyperlinker and IGraphicInfo, so a single run can carry its own link plus line,
    /// fill, padding, mirror, clip and image-effect data.
    /// </summary>
    public class CharAttrSet : IHyperlinker, IGraphicInfo
    {
        // 开始索引
        public int startIndex;
        // 结束索引
        public int endIndex;
        // 西文字体
        public string font = "Arial";
        // 中文字体
        public string asianfont = "Arial";
        // 字体语言
        public string fontLanguage = "en";
        // 文本大小
        public float size = 18f;
        // 背景色
        public string backgroundColor;
        public bool useTowLanguage;
        // 是否阴影
        public bool isShadowed;
        // 是否带有下划线
        public bool isUnderLine;
        /// <summary>
        /// The underline settings stay as raw strings; nothing here parses them.
        /// </summary>
        public string underLineStyle;
        public string underLineType;
        public string underLineWidth;
        public string underLineColor;
        // 是否带有删除线
        public bool isStrikethrough;
        public string strikeLineType;
        // 是否粗体
        public bool isBold;
        // 是否斜体
        public bool isItalic;
        // 字间距
        public float letterSpacing;
        // 上标/下标位置
        public string textPosition = "0% 100%";
        // 文本变换
        public string textTransform = string.Empty;

        public HyperlinkInfo HyperlinkInfo { get; set; }

        public PriviZo.PPTParseRender.LineInfo LineInfo { get; set; }

        public FillInfo FillInfo { get; set; }

        public PaddingInfo PaddingInfo { get; set; }

        public PriviZo.PPTParseRender.MirrorInfo MirrorInfo { get; set; }

        public ClipInfo ClipInfo { get; set; }

        public ImageEffectInfo ImageEffectInfo { get; set; }
    }
}
