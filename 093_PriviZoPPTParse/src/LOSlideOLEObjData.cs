/*
 * Embedded object item: raw BinaryData, a local resource path, a thumbnail, an icon flag,
 * transparent colours and the shared graphic properties.
 */
using System.Xml.Serialization;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
	public class LOSlideOLEObjData : LOSlideItemData, IGraphicInfo, IBinaryInfo
    {
        public string BinaryData { get; set; }
        // 资源路径，是指可以在本地的资源路径
        public string ResPath;
        /// <summary>
        /// 缩略图
        /// </summary>
        public string ThumbImagePath;
        /// <summary>
        /// 对于特写的特殊为true
        /// </summary>
        public bool ShowIcon;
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
    }
}
