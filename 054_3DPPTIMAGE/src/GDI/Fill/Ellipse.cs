using System.Collections.Generic;
using Color = System.Drawing.Color;
using UnityEngine;

namespace _3DPPT_IMAGE.GDI.Fill
{
    /// <summary>
    /// One ring of the elliptical title-shadow gradient: centre, semi-axes A and B, and the colour the
    /// ring carries. width is the full width the ring was made from (A times the square root of 3),
    /// height is B.
    /// </summary>
    class Ellipse
    {
        public float CenterX;
        public float CenterY;
        public float A;
        public float B;
        public Color color;

        public float width
        {
            get { return A * Mathf.Sqrt(3); }
        }

        public float height
        {
            get { return B; }
        }

        public Ellipse(float centerX, float centerY, float a, float b)
        {
            CenterX = centerX;
            CenterY = centerY;
            A = a;
            B = b;
        }

        public bool Contains(float x, float y)
        {
            float dx = x - CenterX;
            float dy = y - CenterY;
            return dx * dx / (A * A) + dy * dy / (B * B) <= 1;
        }

        /// <summary>
        /// For rings ordered from the inside out: max is the first ring holding the point and min the
        /// ring just inside it. min is null when the innermost ring holds the point; max is null
        /// (min the outermost ring) when no ring does.
        /// </summary>
        public static void OutEllipse(List<Ellipse> ellipses, float x, float y, out Ellipse min, out Ellipse max)
        {
            min = null;
            max = null;
            for (int i = 0; i < ellipses.Count; i++)
            {
                if (ellipses[i].Contains(x, y))
                {
                    max = ellipses[i];
                    return;
                }
                min = ellipses[i];
            }
        }
    }
}
