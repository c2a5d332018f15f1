namespace PriviZo.ActionComponent
{
    /// <summary>
    /// The direction an action turns or moves in: the camera's axes when the host gives a camera, else the target's local axes.
    /// </summary>
    public enum ActionRotateAxis
    {
        Forward,
        Back,
        Up,
        Down,
        Left,
        Right,
    }
}
