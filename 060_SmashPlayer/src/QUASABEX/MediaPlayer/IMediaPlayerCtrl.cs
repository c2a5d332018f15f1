using SmashPlayer.Src.Core;
using SmashPlayer.Src.Player;
using UnityEngine.Events;

namespace QUASABEX.MediaPlayer {

    /// <summary>
    /// A slide's media player as its items drive it: load, play, pause, stop, rewind and seek, loop and volume,
    /// the state and the events of a load, an error, the end and the progress.
    /// </summary>
    public interface IMediaPlayerCtrl {
        MediaPlayStates CurrentStates { get; set; }
        UnityEvent OnMovieReady { get; }
        ErrorOccurredEvent OnMovieErrorOccurred { get; }
        UnityEvent OnMovieEnd { get; }
        ProgressChangedEvent OnProgressChanged { get; }
        MediaInfo mediaInfo { get; }
        bool Isloop { get; set; }
        float Volume { get; set; }
        float SeekTimeMs { get; set; }
        bool stayInCurrentFrameWhenPlayBackEnds { get; set; }
        bool IsError(ref string errorMsg);
        void Load(string filePath);
        void Play();
        void Pause();
        void Stop();
        void Rewind(bool pause);
    }
}
