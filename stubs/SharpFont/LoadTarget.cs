// Stands in for SharpFont's SharpFont.LoadTarget: FreeType's FT_LOAD_TARGET_XXX hinting targets.
namespace SharpFont
{
    public enum LoadTarget
    {
        Normal = 0,
        Light = 1 << 16
    }
}
