using System;

namespace PriviZo.PPTParseRender
{
    public static class FloatExtend
    {
        /// <summary>
        /// The value rounded up to a whole number of at least 1 (a picture's size in pixels).
        /// </summary>
        public static int CeilingPositive(this float value)
        {
            return Math.Max(1, (int)Math.Ceiling(value));
        }
    }
}
