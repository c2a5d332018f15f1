/*
 * Nine alignment positions ordered row by row: top row, middle row, bottom row.
 */
namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Alignment method
    /// </summary>
    public enum Align
    {
        LeftTop,
        Top,
        RightTop,
        Left,
        Center,
        Right,
        LeftBottom,
        Bottom,
        RightBottom
    }
}
