/*
 * Bundles a rectangle crop and a path crop description with a ClipType tag naming which of the two
 * kinds is meant.
 */
using System.Drawing.Drawing2D;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Cropping parameters
    /// </summary>
    public struct ClipParam
    {
        public enum ClipType
        {
            Rectangle,
            Path
        }
        public ClipType clipType;
        public RectClipParam rectClipParam;
        public PathClipParam pathClipParam;  
    }
}
