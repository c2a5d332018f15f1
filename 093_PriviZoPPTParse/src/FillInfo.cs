/*
 * A parsed fill of any kind (solid, gradient, bitmap texture or hatch) in one flat struct, which
 * ToFillParam turns into the renderer's FillParam. The conversion builds all four sub-parameter
 * blocks every time, whatever type says, so readers of the result go by fillType to pick the block
 * that counts.
 */
using UnityEngine;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// Being a struct, it is copied on assignment: ImageDataReader passes it to
    /// FillInfoParser.Parse by ref so the parser's writes reach the caller, and the FillInfo
    /// properties of the item classes hand back copies, so change one by reading, editing and
    /// assigning it back.
    /// </summary>
    public struct FillInfo
    {
        public FillType type;
        public FillType overlay;
        public bool dontRotateWithShape;
        public ColorInfo colorInfo;
        public GradientInfo gradientInfo;
        public RepeatType repeat;
        public string imageName;
        public string imagePath;
        public float imageWidth;
        public float imageHeight;
        public float offsetLeft;
        public float offsetRight;
        public float offsetTop;
        public float offsetBottom;
        public float offsetX;
        public float offsetY;
        public float scaleX;
        public float scaleY;
        public float bitmapTransparency;
        public Align align;
        public MirrorInfo mirrorInfo;
        public string hatchStyle;
        public ColorInfo foreColorInfo;
        public ColorInfo backColorInfo;

        /// <summary>
        /// imageName, imageWidth, imageHeight and dontRotateWithShape are not copied into the
        /// result, while mirrorInfo goes into both the gradient and the texture block.
        /// </summary>
        public FillParam ToFillParam()
        {
            return new FillParam
            {
                fillType = type,
                overlay = overlay,
            
                solidFillParam = new SolidFillParam
                {
                    solidColor = colorInfo.RealColor.ToPColor(),
                },
            
                gradientFillParam = new GradientFillParam
                {
                    gradientType = gradientInfo.gradient,
                    angle = gradientInfo.angle,
                    centerRect = gradientInfo.centerRect.ToPRect(),
                    gradientPropList = gradientInfo.gradientPropList,
                    mirrorInfo = mirrorInfo,
                    titleRect = gradientInfo.titleRect.ToPRect(),
                },
            
                textureFillParam = new TextureFillParam
                {
                    repeat = repeat,
                    imagePath = imagePath,
                    bitmapTransparency = bitmapTransparency,
                    offsetLeft = offsetLeft,
                    offsetRight = offsetRight,
                    offsetTop = offsetTop,
                    offsetBottom = offsetBottom,
                    offsetX = offsetX,
                    offsetY = offsetY,
                    scaleX = scaleX,
                    scaleY = scaleY,
                    align = align,
                    mirrorInfo = mirrorInfo,
                },
            
                hatchFillParam = new HatchFillParam
                {
                    hatchStyle = hatchStyle,
                    foreColorInfo = foreColorInfo.RealColor.ToPColor(),
                    backColorInfo = backColorInfo.RealColor.ToPColor(),
                },
            };
        }
    }
}
