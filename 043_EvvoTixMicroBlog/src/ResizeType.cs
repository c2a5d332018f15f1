namespace EvvoTix.MicroBlog
{
    /// <summary>
    /// The resize handles of a panel (ResizePanel): the four edges, one axis each, and the four corners, both axes.
    /// </summary>
    public enum ResizeType
    {
        SingleXRight,
        SingleXLeft,
        SingleYUp,
        SingleYDown,
        DoubleUperLeft,
        DoubleDownRight,
        DoubleUperRight,
        DoubleDownLeft,
    }
}
