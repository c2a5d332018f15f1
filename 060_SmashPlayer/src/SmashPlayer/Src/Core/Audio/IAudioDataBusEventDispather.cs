namespace SmashPlayer.Src.Core.Audio
{
    /// <summary>
    /// Listens to an audio data bus.
    /// </summary>
    public interface IAudioDataBusEventDispather
    {
    }
}
