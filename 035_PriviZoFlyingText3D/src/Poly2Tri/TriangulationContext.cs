// The 3D text engine's embedded piece of Poly2Tri: the state of one triangulation run (named by Triangulatable; nothing else of it is called).
using System.Collections.Generic;

namespace PriviZo.FlyingText3D.Poly2Tri
{
    internal class TriangulationContext
    {
        public readonly List<TriangulationPoint> Points = new List<TriangulationPoint>();
        public readonly List<DelaunayTriangle> Triangles = new List<DelaunayTriangle>();
    }
}
