namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "telecontrol" of an ETpye.Video message from the phone: a command to the page's videos.
    /// </summary>
    public enum EVideo
    {
        Pause = 0,
        Play = 1,
        Replay = 2,
        SpeedUp = 3,
        SpeenDown = 4,
        RaiseVoice = 5,
        ReduceVoice = 6,
        /// <summary>
        /// Asks for the page's video state (ETpye.Video); needs no video on the page.
        /// </summary>
        GetInfo = 7,
        SetBigScreen = 8,
        SetWindow = 9,
    }
}
