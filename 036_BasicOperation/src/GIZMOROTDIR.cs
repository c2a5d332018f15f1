namespace BasicOperation
{
    /// <summary>
    /// The axis a rotation gizmo turns about.
    /// </summary>
    public enum GIZMOROTDIR
    {
        None,
        Right,
        Up,
        Forward,
        HORIZONTAL,
        VERTICAL,
        DANGLE,
    }
}
