/*
 * A polygon with one outer contour and any number of hole contours.
 */
using System.Collections.Generic;

namespace PriviZo.FlyingText3D.ClipperLib
{
    public struct ExPolygon
    {
        public List<IntPoint> outer;
        public List<List<IntPoint>> holes;
    }
}
