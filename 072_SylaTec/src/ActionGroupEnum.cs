namespace SylaTec
{
    /// <summary>
    /// Action groups beyond ActionComponent's ActionGroup (None 0 to Path 4): the audio and video play effects.
    /// </summary>
    public enum ActionGroupEnum
    {
        EffectMedia = 5
    }
}
