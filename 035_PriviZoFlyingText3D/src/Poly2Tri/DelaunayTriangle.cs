// The 3D text engine's embedded piece of Poly2Tri: a triangle of the result (named by Triangulatable; nothing else of it is called).
namespace PriviZo.FlyingText3D.Poly2Tri
{
    internal class DelaunayTriangle
    {
        public readonly TriangulationPoint[] Points;

        public DelaunayTriangle(TriangulationPoint p1, TriangulationPoint p2, TriangulationPoint p3)
        {
            Points = new[] { p1, p2, p3 };
        }
    }
}
