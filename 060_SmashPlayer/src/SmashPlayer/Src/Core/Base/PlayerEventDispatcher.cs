/*
 * Holds one callback each for initialized, initialize-failed and play-end, and each On method
 * invokes its callback only if one is set. Each property holds a single delegate that subscribers
 * combine with += and -=, as CompositePlayer does.
 */
using System;

#pragma warning disable 219
namespace SmashPlayer.Src.Core.Base
{
    public class PlayerEventDisPatcher : IPlayerEventDispatcher
    {
        public Action initializedEvent { get; set; }

        public void OnInitialized()
        {
            if (initializedEvent != null) initializedEvent();
        }

        public Action<Exception> initializeFailedEvent { get; set; }

        public void OnInitializedFailed(Exception exception)
        {
            if (initializeFailedEvent != null) initializeFailedEvent(exception);
        }

        public Action playEndEvent { get; set; }

        public void OnPlayEnd()
        {
            if (playEndEvent != null) playEndEvent();
        }
    }
}
#pragma warning restore 219
