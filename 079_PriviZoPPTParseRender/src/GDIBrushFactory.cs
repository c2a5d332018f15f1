using System.Drawing;
using System.Drawing.Drawing2D;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Chooses the GDI+ brush factory for the fill type, as SKPaintFactory does for Skia; None (or
    /// a factory that cannot make one) gives no brush.
    /// </summary>
    internal class GDIBrushFactory
    {
        public static Brush CreateBrush(FillParam fillParam, int width, int height, GraphicsPath shapePath)
        {
            Brush brush = null;
            switch (fillParam.fillType)
            {
                case FillType.Solid:
                    brush = SolidBrushFactory.GetBrush(fillParam.solidFillParam);
                    break;
                case FillType.Gradient:
                    brush = GradientBrushFactory.GetBrush(fillParam.gradientFillParam, width, height, shapePath);
                    break;
                case FillType.Texture:
                    brush = TextureBrushFactory.GetBrush(fillParam.textureFillParam, width, height);
                    break;
                case FillType.Hatch:
                    brush = HatchBrushFactory.GetBrush(fillParam.hatchFillParam);
                    break;
                case FillType.Background:
                    brush = BackgroundBrushFactory.GetBrush(fillParam.backgroundFillParam, shapePath);
                    break;
            }
            return brush;
        }
    }
}
