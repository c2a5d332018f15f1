/*
 * Names a player's states: initialization and its outcome, then play, pause and stop.
 */
namespace SmashPlayer.Src.Core.Base
{
    public enum PlayState
    {
        None,
        Initializing,
        Initialized,
        InitializeFailure,
        Play,
        Pause,
        Stop
    }
}
