namespace PriviZo.ActionComponent
{
    /// <summary>
    /// Whether an action's sound is still playing.
    /// </summary>
    public enum VoicePlayState
    {
        Playing,
        Complete,
    }
}
