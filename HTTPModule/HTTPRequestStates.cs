namespace HTTPModule
{
    /// <summary>
    /// Where an NDHttpRequest is in its life.
    /// </summary>
    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }
}
