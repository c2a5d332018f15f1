// Stands in for SharpFont's SharpFont.SfntTag: FreeType's FT_Sfnt_Tag naming an SFNT table.
namespace SharpFont
{
    public enum SfntTag
    {
        Os2 = 2
    }
}
