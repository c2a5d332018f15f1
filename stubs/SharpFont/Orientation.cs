// Stands in for SharpFont's SharpFont.Orientation: FreeType's FT_Orientation of an outline's fill.
namespace SharpFont
{
    public enum Orientation
    {
        TrueType = 0,
        PostScript = 1
    }
}
