namespace AgentSystem
{
    /// <summary>An agent message's second flag: a property update, an RPC, or the barrier after the first properties.</summary>
    public enum AgentMessageType : byte
    {
        Property = 1,
        RPC = 2,
        Barrier = 3,
    }

    public enum eProperty : byte
    {
        RPATE = AgentMessageType.Property,
        BARRIER = AgentMessageType.Barrier,
    }

    public enum eAction : byte
    {
        RPC = AgentMessageType.RPC,
    }
}
