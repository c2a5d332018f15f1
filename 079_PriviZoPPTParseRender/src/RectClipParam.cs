/*
 * Immutable set of four edges (left, top, right and bottom) describing a rectangular clip.
 */
using UnityEngine;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// RectClipRatio
    /// </summary>
    public struct RectClipParam
    {
        /// <summary>
        /// Arguments come in left, top, right, bottom order, while ToString prints right before
        /// top.
        /// </summary>
        public RectClipParam(float left, float top, float right, float bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public RectClipParam(PRect rect)
        {
            Left = rect.Left;
            Right = rect.Right;
            Top = rect.Top;
            Bottom = rect.Bottom;
        }

        public float Left { get; }

        public float Right { get; }

        /// <summary>
        /// top
        /// </summary>
        public float Top { get; }

        /// <summary>
        /// Bottom
        /// </summary>
        public float Bottom { get; }

        public bool IsValid
        {
            get
            {
                // Only the all-zero case is invalid; any single non-zero edge makes it valid, even
                // when right is less than left.
                return !(this.Left == 0 && this.Right == 0 && this.Top == 0 && this.Bottom == 0);
            }
        }

        public PRect ToPRect()
        {
            // Edges become position and size: left 10, top 20, right 110, bottom 70 gives x 10, y
            // 20, width 100, height 50.
            return new PRect(Left, Top, Right - Left, Bottom - Top);
        }

        public override string ToString()
        {
            return string.Format("Left:{0},Right:{1},Top:{2},Bottom:{3}", Left, Right, Top, Bottom);
        }
    }
}
