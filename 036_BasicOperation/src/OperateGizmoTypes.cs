namespace BasicOperation
{
    /// <summary>
    /// Which gizmos are shown for the selection. The gizmo camera's 2D frame (CameraGizmo) is the default
    /// gizmo and the 2D one: EasyGizmoManager and CustomGizmo give its handles to Type2D objects, and
    /// ItemSelection's 2D items (Default) are the ones those handles record for undo.
    /// </summary>
    public enum OperateGizmoTypes
    {
        None,
        Type2D,
        Default = Type2D,
        Type3D,
        Model3D,
        CameraGizmo = Type2D,
        OperateMF_Scale,
        All,
        HideAll,
    }
}
