namespace BasicOperation
{
    /// <summary>
    /// The face of the bounds a 3D scale point sits on.
    /// </summary>
    public enum ScalePointDir
    {
        Left,
        Right,
        Top,
        Bottom,
        Front,
        Back,
    }
}
