namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// Given the first decoded frame of a loaded video.
    /// </summary>
    public interface IDecoderGetFirstFrameEventDispatcher
    {
        void OnGetFirstFrame(Packet packet);
    }
}
