namespace BasicOperation
{
    /// <summary>
    /// The gizmo menu buttons.
    /// </summary>
    public enum GizmoButton
    {
        BtnMove,
        BtnRotate,
        BtnScale,
    }
}
