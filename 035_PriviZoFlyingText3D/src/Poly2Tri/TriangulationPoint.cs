// The 3D text engine's embedded piece of Poly2Tri: a point to triangulate (named by Triangulatable; nothing else of it is called).
namespace PriviZo.FlyingText3D.Poly2Tri
{
    internal class TriangulationPoint
    {
        public double X;
        public double Y;

        public TriangulationPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
