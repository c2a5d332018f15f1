// Stands in for SharpFont's SharpFont.BBox: a bounding box in font units.
namespace SharpFont
{
    public struct BBox
    {
        private readonly int left;
        private readonly int bottom;
        private readonly int right;
        private readonly int top;

        internal BBox(int left, int bottom, int right, int top)
        {
            this.left = left;
            this.bottom = bottom;
            this.right = right;
            this.top = top;
        }

        public int Left
        {
            get { return left; }
        }

        public int Bottom
        {
            get { return bottom; }
        }

        public int Right
        {
            get { return right; }
        }

        public int Top
        {
            get { return top; }
        }
    }
}
