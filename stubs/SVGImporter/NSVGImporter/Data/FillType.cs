// Stands in for the customised SVG Importer's NSVGImporter.Data.FillType: how a shape is filled. The parts use older
// and newer names for the same kinds.
namespace NSVGImporter.Data
{
    public enum FillType
    {
        None = 0,
        Color = 1,
        SolidColor = 1,
        solidColor = 1,
        GradientColor = 2,
        Linear = 2,
        Radial = 3,
        Picture = 4,
        Texture = 5,
        TextureAspectRatioKeep = 6
    }
}
