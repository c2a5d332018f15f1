namespace AgentSystem
{
    /// <summary>
    /// The tag the Lua gives a global table (LuaTable.GetSubTableTag): 0 a plain table, else an agent class;
    /// Game and playerControl name the game manager's and the player controller's classes.
    /// </summary>
    public enum IsInCSharp : byte
    {
        None = 0,
        Agent = 1,
        Game = 2,
        playerControl = 3,
    }
}
