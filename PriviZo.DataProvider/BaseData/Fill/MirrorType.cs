// The project's own mirroring of a tiled picture fill.
namespace PriviZo.DataProvider.BaseData.Fill
{
    public enum MirrorType
    {
        None,
        Horizontal,
        Vertical,
        Both,
    }
}
