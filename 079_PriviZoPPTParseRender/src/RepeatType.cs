namespace PriviZo.PPTParseRender
{
    public enum RepeatType
    {
        /// <summary>
        /// How a texture covers its area.
        /// </summary>
        None,
        Repeat,
        Stretch,
    }
}
