namespace BasicOperation
{
    /// <summary>
    /// The 3D gizmos.
    /// </summary>
    public enum Gizmo3DKind
    {
        None,
        Translate,
        Rotate,
        Scale,
        RotateGizmo,
        RotateHand,
        scaleGizmo,
        MoveStepGizmo,
    }
}
