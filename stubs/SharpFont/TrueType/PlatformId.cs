// Stands in for SharpFont's SharpFont.TrueType.PlatformId: the platform of an SFNT name record.
namespace SharpFont.TrueType
{
    public enum PlatformId : ushort
    {
        Microsoft = 3
    }
}
