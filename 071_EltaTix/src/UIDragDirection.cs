namespace EltaTix
{
    /// <summary>
    /// UI的可拖动方向
    /// </summary>
    public enum UIDragDirection
    {
        /// <summary> 不可拖动 </summary>
        None,
        /// <summary>
        /// The four edges come first, then the four corners. None is zero, so default means not
        /// draggable.
        /// </summary>
        East,
        West,
        North,
        South,
        SouthEast,
        SouthWest,
        NorthWest,
        NorthEast,

    }
}
