using System;
using System.Drawing;
using UnityEngine;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// A rectangle from its top-left corner and size, y growing downwards as in GDI+; fills also
    /// use it for ratios of a canvas (centre and focus rectangles).
    /// </summary>
    public struct PRect
    {
        public PRect(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public PRect(RectangleF rect) : this(rect.X, rect.Y, rect.Width, rect.Height)
        {
        }

        public float X { get; }

        public float Y { get; }

        public float Width { get; }

        public float Height { get; }

        /// <summary>The same rectangle as the slide data keeps it (x, y, width, height as they are).</summary>
        public static implicit operator Rect(PRect rect)
        {
            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public float Left
        {
            get { return X; }
        }

        public float Top
        {
            get { return Y; }
        }

        public float Right
        {
            get { return X + Width; }
        }

        public float Bottom
        {
            get { return Y + Height; }
        }

        public Vector2 Size
        {
            get { return new Vector2(Width, Height); }
        }

        /// <summary>
        /// The smallest rectangle holding both.
        /// </summary>
        public static PRect Union(PRect a, PRect b)
        {
            float left = Math.Min(a.Left, b.Left);
            float top = Math.Min(a.Top, b.Top);
            return new PRect(left, top, Math.Max(a.Right, b.Right) - left, Math.Max(a.Bottom, b.Bottom) - top);
        }

        /// <summary>
        /// Whether the two rectangles share an area (touching edges do not count).
        /// </summary>
        public bool Intersect(PRect other)
        {
            return Left < other.Right && other.Left < Right && Top < other.Bottom && other.Top < Bottom;
        }

        public override string ToString()
        {
            return string.Format("X:{0},Y:{1},W:{2},H:{3}", X, Y, Width, Height);
        }
    }
}
