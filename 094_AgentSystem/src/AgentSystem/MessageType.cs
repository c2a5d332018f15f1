namespace AgentSystem
{
    /// <summary>
    /// A message's first flag: control messages (channels, agents made and destroyed) or an agent channel's own
    /// (its property updates and RPCs, sent as PROPERTY and ACTION, received as AGENT).
    /// </summary>
    public enum MessageType : byte
    {
        NONE = 0,
        CONTROL = 1,
        AGENT = 2,
        PROPERTY = AGENT,
        ACTION = AGENT,
    }
}
