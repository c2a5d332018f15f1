// The 3D text engine's embedded piece of ClipperLib: an outline point in integer units (named by ExPolygon; nothing else of it is called).
namespace PriviZo.FlyingText3D.ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }
}
