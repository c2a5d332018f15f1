using System;

namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// A player's events: initialised, failed to initialise, played to the end.
    /// </summary>
    public interface IPlayerEventDispatcher
    {
        Action initializedEvent { get; set; }
        Action<Exception> initializeFailedEvent { get; set; }
        Action playEndEvent { get; set; }
        void OnInitialized();
        void OnInitializedFailed(Exception exception);
        void OnPlayEnd();
    }
}
