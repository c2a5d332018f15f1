namespace BasicOperation
{
    /// <summary>
    /// The axis or plane a gizmo operation works along.
    /// </summary>
    public enum GizmoControlType
    {
        XAxis,
        YAxis,
        ZAxis,
        XYPanel,
        XZPanel,
        YZPanel,
        Space,
        ShortcutType,
        MoveAlongAxialZ,
        Rotate,
        SCALE,
    }
}
