namespace BasicOperation
{
    /// <summary>
    /// The look of a gizmo menu button.
    /// </summary>
    public enum GizmoButtonStyle
    {
        Normal,
        Hover,
        Clicked,
        gray,
    }
}
