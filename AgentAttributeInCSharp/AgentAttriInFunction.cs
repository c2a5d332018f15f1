using System;

namespace AgentAttributeInCSharp
{
    /// <summary>
    /// Marks a C# component method that Lua agents call, with its access and network kind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AgentAttriInFunction : Attribute
    {
        public LUAACCESSTYPE LuaAccess;
        public FUNCNETPRO FuncNetPro;
    }
}
