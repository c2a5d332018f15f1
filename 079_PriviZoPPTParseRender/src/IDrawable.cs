namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// drawable object
    /// </summary>
    public interface IDrawable
    {
        /// <summary>
        /// draw
        /// </summary>
        /// <returns></returns>
        PImage Draw();

        /// <summary>
        /// Validity attribute
        /// </summary>
        bool IsValid { get; }
    }
}
