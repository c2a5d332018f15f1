namespace QUASABEX.MediaPlayer {

    /// <summary>
    /// What a media player is doing: nothing (loaded, stopped or ended), playing, paused.
    /// </summary>
    public enum MediaPlayStates {
        mpsNone,
        mpsPlay,
        mpsPause,
        Unkown // not yet known: the editor's preview before its movie reports ready
    }
}
