namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Canvas parameters
    /// </summary>
    public struct CanvasParam
    {
        /// <summary>
        /// Rect gives the canvas area and angle its rotation.
        /// </summary>
        public PRect rect;
        public float angle;
    }
}
