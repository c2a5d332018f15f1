namespace BasicOperation
{
    /// <summary>
    /// Which gizmos are shown for the selection.
    /// </summary>
    public enum OperateGizmoTypes
    {
        None,
        Default,
        Type2D,
        Type3D,
        Model3D,
        CameraGizmo,
        OperateMF_Scale,
        All,
        HideAll,
    }
}
