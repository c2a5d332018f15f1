namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Clipping by a path (ClipParam's Path kind). The GDI+ clip handler does not support it, so
    /// it carries nothing yet.
    /// </summary>
    public struct PathClipParam
    {
    }
}
