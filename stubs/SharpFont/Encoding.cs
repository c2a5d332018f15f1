// Stands in for SharpFont's SharpFont.Encoding: FreeType's FT_Encoding tags (four characters packed in an int).
namespace SharpFont
{
    public enum Encoding : uint
    {
        None = 0,
        Unicode = ('u' << 24) | ('n' << 16) | ('i' << 8) | 'c'
    }
}
