namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// Demuxes and decodes one stream of a media file; loading runs on a worker thread and its end is
    /// reported to the init dispatcher, seeks to the seek dispatcher.
    /// </summary>
    public interface IDecoder
    {
        bool Initialized { get; }
        StreamInfo mediaInfo { get; set; }
        IDecoderEventDispather eventDispather { set; }
        IDecoderInitEventDispatcher initEventDispatcher { set; }
        IDecoderSeekEventDispatcher seekEventDispatcher { set; }
        IDecoderGetFirstFrameEventDispatcher getFirstFrameEventDispatcher { set; }
        int seekID { get; }
        void Load(string filePath);
        void UnLoad();
        void OnLoadFinished(object exception);
        void SeekFrame(float seekTimeS);
    }
}
