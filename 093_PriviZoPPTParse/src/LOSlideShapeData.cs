/*
 * General shape item: geometry strings, text rotation and area, SVG data, a hyperlink, text and
 * the shared graphic and image-adjustment properties. Text items, word art and lines derive from
 * it.
 */
using System.Xml.Serialization;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
	public class LOSlideShapeData : LOSlideItemData, ISvger, IGraphicInfo, IHyperlinker, ITexter
	{
		// 形状类型
		public string shapeType;
        public string drawPrstgeomPrst;
		// 形状形变量
		public string modifier;
		// 形状的文本旋转角度
		public float txtRot;
        // 数学排版开关状态
        public bool mathSkip;
        // 形状的文本区的位置和大小
        public UnityEngine.Rect textArea;
        public string OrigionService;

        public SvgInfo SvgInfo { get; set; }

        public HyperlinkInfo HyperlinkInfo { get; set; }

        /// <summary>
        /// Starts as a new TextStandardInfo so a fresh shape never has a null TextInfo; the setter
        /// can still replace it with null.
        /// </summary>
        private TextStandardInfo _textInfo = new TextStandardInfo();
        public TextStandardInfo TextInfo
        {
            get { return _textInfo; }
            set { _textInfo = value; }
        }

        public PriviZo.PPTParseRender.LineInfo LineInfo { get; set; }

        public FillInfo FillInfo { get; set; }

        public PaddingInfo PaddingInfo { get; set; }

        public PriviZo.PPTParseRender.MirrorInfo MirrorInfo { get; set; }

        public ClipInfo ClipInfo { get; set; }

        public ImageEffectInfo ImageEffectInfo { get; set; }

        // 是否是艺术字
        public bool isWordArt;

        /// <summary>
        /// contrast, colorMode and luminance repeat the picture adjustments found on
        /// LOSlideImageData.
        /// </summary>
        public float contrast;
        public PriviZo.PPTParseRender.ImageColorMode colorMode;
        public float luminance;
    }
}
