namespace SmashPlayer.Src.Core.Video
{
    /// <summary>
    /// Listens to a video data bus.
    /// </summary>
    public interface IVideoDataBusEventDispather
    {
    }
}
