namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// The decoding side of a player: opens a file and runs the load, play and seek decoding tasks.
    /// </summary>
    public interface IWorkSites
    {
        IDecoder decoder { get; }
        IWorkSitesEventDispatcher eventDispatcher { get; set; }
        string relativePath { get; set; }
        bool IsMediaEnable { get; set; }
        void Open(string filePath);
        void Close();
        void Play();
        void Pause();
        void Seek(float timeMs);
        void Update();
    }
}
