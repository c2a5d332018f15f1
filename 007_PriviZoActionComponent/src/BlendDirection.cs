namespace PriviZo.ActionComponent
{
    /// <summary>
    /// The side text bends towards.
    /// </summary>
    public enum BlendDirection
    {
        Forward,
        Back,
        Left,
        Right,
    }
}
