namespace CharacterComponent
{
    /// <summary>
    /// How a played animation ended: cut off by the next one, or played to its end.
    /// </summary>
    public enum AnimationEndType
    {
        interrupt,
        complete
    }
}
