namespace AgentAttributeInCSharp
{
    /// <summary>
    /// Who may call a C# member from Lua.
    /// </summary>
    public enum LUAACCESSTYPE
    {
        Public,
        PublicAccess,
        SERVERANDCLIENT,
        OWNER,
        EREADWRITE,
    }
}
