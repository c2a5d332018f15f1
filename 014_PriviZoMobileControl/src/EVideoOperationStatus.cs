namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "pcback" of the PC's ETpye.VideoOperation message: what a video command from the phone did.
    /// </summary>
    public enum EVideoOperationStatus
    {
        /// <summary>
        /// The page has no video to take the command.
        /// </summary>
        NoVideo = 0,
        Paused = 1,
        Started = 2,
        Replay = 3,
        /// <summary>
        /// Forwarded to the end: the video stopped.
        /// </summary>
        Finish = 4,
        Forward = 5,
        /// <summary>
        /// Rewound to the start: played again from there.
        /// </summary>
        Rewind = 6,
        /// <summary>
        /// Rewound, not as far as the start.
        /// </summary>
        Void = 7,
        /// <summary>
        /// Already at the loudest: not raised.
        /// </summary>
        MaximumVolume = 8,
        Raise = 9,
        /// <summary>
        /// Already at the quietest: not lowered.
        /// </summary>
        MinimumVolume = 10,
        Reduce = 11,
        BigScreen = 12,
        SmallScreen = 13,
    }
}
