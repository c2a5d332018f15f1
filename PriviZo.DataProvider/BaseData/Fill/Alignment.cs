// The project's own anchor of a tiled picture fill.
namespace PriviZo.DataProvider.BaseData.Fill
{
    /// <summary>
    /// Which point of the shape the first tile is lined up with.
    /// </summary>
    public enum Alignment
    {
        LeftTop,
        CenterTop,
        RightTop,
        LeftCenter,
        CenterCenter,
        RightCenter,
        LeftBottom,
        CenterBottom,
        RightBottom,
    }
}
