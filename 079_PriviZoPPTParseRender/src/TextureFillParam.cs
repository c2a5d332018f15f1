/*
 * Plain data for picture fills: image path, transparency, repeat mode, edge offsets, scale,
 * alignment, mirroring and image adjustments, each with a ToString for logging.
 */
namespace PriviZo.PPTParseRender
{
    public struct TextureFillParam
    {
        /// <summary>
        /// The SkiaSharp texture paint factory reads this as a file path.
        /// </summary>
        public string imagePath;
        public float bitmapTransparency;
        /// <summary>
        /// Repeat tiles the image, while the SkiaSharp factory draws both None and Stretch
        /// stretched to the canvas.
        /// </summary>
        public RepeatType repeat;
        public float offsetLeft;//左边距
        public float offsetRight;//右边距
        public float offsetTop;//上边距
        public float offsetBottom;//下边距
        public float offsetX;
        public float offsetY;
        public float scaleX;
        public float scaleY;
        public Align align;
        public MirrorInfo mirrorInfo; //镜像翻转信息
        public PImageEffect imageEffect; //图片效果，包括亮度，对比度等
        public  override string ToString()
        {
            return string.Format("ImagePath:{0},Transparency:{1},Repeat:{2},OffsetLeft:{3},OffsetRight:{4},OffsetTop:{5},OffsetBottom:{6}OffsetX:{7},OffsetY:{8},ScaleX:{9},ScaleY:{10},Align:{11},MirrorInfo:{12},ImageEffect:{13}"
                ,imagePath,bitmapTransparency,repeat,offsetLeft,offsetRight,offsetTop,offsetBottom,offsetX,offsetY,scaleX,scaleY,align,mirrorInfo,imageEffect);
        }
    }

    public struct PImageEffect
    {
        /// <summary>
        /// GDIShapeDrawer writes this from a sub-path's brightness letter, and it is kept separate
        /// from the picture's own luminance.
        /// </summary>
        public float svgLuminance;
        public float luminance;          //亮度              
        public float contrast;           //对比度
        public ImageColorMode imageColorMode;    //颜色模式。

        public override string ToString()
        {
            return string.Format("svgLuminance:{0},luminance:{1},contrast:{2},imageColorMode:{3}",svgLuminance,luminance,contrast,imageColorMode);
        }
    }

    /// <summary>
    /// Flip flags used by both gradient and texture fills.
    /// </summary>
    public struct MirrorInfo
    {
        public bool horizontal; // 水平
        public bool vertical; // 垂直

        public override string ToString()
        {
            return "horizontal:" + horizontal + ",vertical:" + vertical;
        }
    }
}
