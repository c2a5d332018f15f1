namespace BasicOperation
{
    /// <summary>
    /// The kind of object a gizmo controls.
    /// </summary>
    public enum ObjectType
    {
        none,
        Object2D,
        Object3D,
        video,
        ItemsInRunningPage,
    }
}
