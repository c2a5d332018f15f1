// Stands in for SharpFont's SharpFont.RenderMode: FreeType's FT_Render_Mode.
namespace SharpFont
{
    public enum RenderMode
    {
        Normal = 0
    }
}
