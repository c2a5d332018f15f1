// The 3D text engine's own glyph triangulation: the closed outlines of one glyph (its missing file, written from its callers).
using System.Collections.Generic;

namespace PriviZo.FlyingText3D.Triangulation
{
    internal class Polygon
    {
        public readonly List<Contour> contours = new List<Contour>();

        public void AddContour(Contour contour)
        {
            contours.Add(contour);
        }
    }
}
