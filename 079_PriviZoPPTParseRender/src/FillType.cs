namespace PriviZo.PPTParseRender
{
    public enum FillType
    {
        /// <summary>
        /// None leaves an image unchanged; Solid paints one colour; other kinds are built as
        /// brushes.
        /// </summary>
        None,
        Solid,//solid fill
        Gradient,//gradient fill
        Texture,//picture fill
        Hatch,
        Background,
    }
}
