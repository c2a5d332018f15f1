namespace SmashPlayer.Src.Core.Video
{
    /// <summary>
    /// Told what becomes of each video packet: received, dropped, played.
    /// </summary>
    public interface IVideoPacketEventDispatcher
    {
        void OnReceived(VideoPacket packet);
        void OnRemoved(VideoPacket packet);
        void OnPlayed(VideoPacket packet);
    }
}
