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
        // The editor's shortcut names (071's ShortcutControlObj) for the same axes: a horizontal turn is about the
        // camera's up, a vertical one about its right, the remaining one about its forward (in the view's plane).
        HORIZONTAL = Up,
        VERTICAL = Right,
        DANGLE = Forward,
    }
}
