/*
 * Picture item: image path, opacity, size, colour adjustments, transparent colours and the shared
 * graphic and hyperlink properties.
 */
using System.IO;
using System.Xml.Serialization;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
	public class LOSlideImageData : LOSlideItemData, IGraphicInfo, IHyperlinker
	{

		// 图片资源路径，指向在svm/asset的可唯一标识图片资源路径（注意是标识符，有别于文件路径）
		public string imagePath;

        /// <summary>
        /// Checks the disk on every read and is true only when imagePath is non-empty and names an
        /// existing file; LOSlideBackgroundData overrides it to return true always.
        /// </summary>
        public virtual bool IsValid
        {
            get { return !string.IsNullOrEmpty(imagePath) && File.Exists(imagePath); }
        }
        /// <summary>
        /// Opacity is a plain float with no clamping here, so keeping it within 0–1 is up to
        /// whoever sets it.
        /// </summary>
        public float imageOpacity; // 透明度，取值范围：0-1浮点
		public float width; // 图片宽度
		public float height; // 图片高度

        /// <summary>
        /// 用于判断OLE数据是否是用于播放的图片
        /// 是用于播放的图片， 编辑时，需要走双击播放
        /// </summary>
        public bool isOleThumb;

        /// <summary>
        /// 透明颜色尽量与fill独立
        /// </summary>
        public TransparentColors transparentColors;

        public PriviZo.PPTParseRender.LineInfo LineInfo { get; set; }

        public FillInfo FillInfo { get; set; }

        public PaddingInfo PaddingInfo { get; set; }

        public PriviZo.PPTParseRender.MirrorInfo MirrorInfo { get; set; }

        public ClipInfo ClipInfo { get; set; }

        public ImageEffectInfo ImageEffectInfo { get; set; }
        public HyperlinkInfo HyperlinkInfo { get; set; }
        public float contrast;
        public PriviZo.PPTParseRender.ImageColorMode colorMode;
        public float luminance;
	}
}
