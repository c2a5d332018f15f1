namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// The Unity side of a player: keeps the play time and plays the received packets as it passes.
    /// </summary>
    public interface IUnityPlayer
    {
        IUnityPlayerEventDispatcher eventDispatcher { get; set; }
        float playbackSpeed { get; set; }
        float playTimeS { get; set; }
        bool playIndependently { get; set; }
        bool playEnd { get; }
        void Init(StreamInfo mediaInfo);
        void DeInit();
        void Play();
        void Play(float playTimeS);
        void Pause();
        void Reset();
        void Update(float deltaTime);
        void SeekPlay(float playTimeS);
    }
}
