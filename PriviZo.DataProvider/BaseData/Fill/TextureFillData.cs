// The project's own picture (texture) fill description.
namespace PriviZo.DataProvider.BaseData.Fill
{
    /// <summary>
    /// A picture fill: the file, whether it is tiled and how (mirroring, alignment, offsets and
    /// scale of a tile), the stretch insets (ratios of the shape) and its transparency (0 opaque).
    /// </summary>
    public class TextureFillData : FillData
    {
        public string filePath = string.Empty;

        public float transparency;

        public bool tile;

        public MirrorType mirrorType;

        public Alignment alignment;

        public float offsetX;

        public float offsetY;

        public float offsetLeft;

        public float offsetRight;

        public float offsetTop;

        public float offsetBottom;

        public float scaleX;

        public float scaleY;

        public bool rotateWithShape;
    }
}
