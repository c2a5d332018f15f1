namespace BasicOperation
{
    /// <summary>
    /// The axis of a 3D rotation handle.
    /// </summary>
    public enum ROTATION_HANDLE_DIR
    {
        DIR_RIGHT,
        DIR_UP,
        DIR_FRONT,
    }
}
