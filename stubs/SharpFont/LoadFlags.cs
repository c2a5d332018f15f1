// Stands in for SharpFont's SharpFont.LoadFlags: FreeType's FT_LOAD_XXX flags.
namespace SharpFont
{
    public enum LoadFlags
    {
        Default = 0
    }
}
