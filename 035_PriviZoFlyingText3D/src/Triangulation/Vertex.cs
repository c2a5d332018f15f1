// The 3D text engine's own glyph triangulation: a point of a glyph outline (its missing file, written from its callers).
namespace PriviZo.FlyingText3D.Triangulation
{
    public struct Vertex
    {
        public double x;
        public double y;
        public double z;

        public Vertex(double x, double y)
            : this(x, y, 0)
        {
        }

        public Vertex(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
