namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Gradient fill type
    /// </summary>
    public enum GradientType
    {
        /// <summary>
        /// Kinds of gradient a gradient fill can use.
        /// </summary>
        Linear,
        Radial,
        Rectangle,
        Path,
        TitleShadowRect,
        TitleShadowEllipse,
    }
}
