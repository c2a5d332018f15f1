/*
 * Declares the contract of a player that can attach to another player, register child players,
 * open and close a url, and be driven by Play, Pause, Seek and a per-frame Update, with either
 * independent or attached timing.
 */
using System.Collections.Generic;

namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// A media player: a stream player, or a composite one that plays its registered children together.
    /// </summary>
    public interface IPlayer
    {
        IPlayer playerAttached { get; set; }
        List<IPlayer> childrenPlayers { get; }
        IPlayerEventDispatcher eventDisatcher { get; }
        bool Initialized { get; }
        PlayState playState { get; }
        string url { get; set; }
        float playbackSpeed { get; set; }
        float playTimeS { get; }
        bool playIndependently { get; set; }
        bool playOnLoaded { get; set; }
        bool loop { get; set; }
        bool playEnd { get; }
        StreamInfo mediaInfo { get; }
        bool IsMediaEnable { get; set; }
        void Attach(IPlayer playerAttached);
        void Detach();
        void Register(IPlayer player);
        void DeRegister(IPlayer player);
        void Open(string url);
        void Close();
        void Play();
        void Play(float playTimeS);
        void Pause();
        void Seek(float timeMs);
        void Update(float deltaTime);
    }
}
