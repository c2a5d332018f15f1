namespace BasicOperation
{
    /// <summary>
    /// The gizmo kinds of the gizmo system.
    /// </summary>
    public enum GizmoType
    {
        Custom,
    }
}
