namespace AgentAttributeInCSharp
{
    /// <summary>
    /// How a call of a C# component function goes over the network; Nothing runs it locally only.
    /// </summary>
    public enum FUNCNETPRO : byte
    {
        Nothing,
        NULL,
        NONE,
        LOCALAPI,
        ENTERFUNCTION,
        Client,
        Server,
        RUNCLIENT,
    }
}
