/*
 * Wraps the fill's solidColor in a new SolidBrush that belongs to the caller.
 */
using System.Drawing;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// 纯色画刷factory
    /// </summary>
    internal class SolidBrushFactory
    {
        public static Brush GetBrush(SolidFillParam param)
        {
            return new SolidBrush(param.solidColor);
        }
    }
}
