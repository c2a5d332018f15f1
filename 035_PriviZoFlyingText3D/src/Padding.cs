// The 3D text engine's own inner margins of a text box (its missing file, written from its callers).
using System;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    [Serializable]
    [DataStruct]
    public class Padding : ICloneable
    {
        public float left;
        public float right;
        public float top;
        public float bottom;
        /// <summary>
        /// Whether the left and right, and the top and bottom margins are kept.
        /// </summary>
        public bool hasHorizontalPadding = true;
        public bool hasVerticalPadding = true;

        [Regardless]
        public float Horizontal
        {
            get { return hasHorizontalPadding ? left + right : 0; }
            set { left = right = value / 2; }
        }

        [Regardless]
        public float Vertical
        {
            get { return hasVerticalPadding ? top + bottom : 0; }
            set { top = bottom = value / 2; }
        }

        /// <summary>
        /// The default margins of Text3DSetting.
        /// </summary>
        public void Init()
        {
            left = right = Text3DSetting.PaddingWidth;
            top = bottom = Text3DSetting.PaddingHeight;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
