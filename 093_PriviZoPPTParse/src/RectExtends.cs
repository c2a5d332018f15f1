using PriviZo.PPTParseRender;
using UnityEngine;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// A Unity rectangle (x, y from the top-left here) as 079's PRect.
    /// </summary>
    public static class RectExtends
    {
        public static PRect ToPRect(this Rect rect)
        {
            return new PRect(rect.x, rect.y, rect.width, rect.height);
        }
    }
}
