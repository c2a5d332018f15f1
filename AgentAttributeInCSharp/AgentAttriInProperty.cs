using System;

namespace AgentAttributeInCSharp
{
    /// <summary>
    /// Marks a C# component field or property whose value is replicated, with the function told of a new value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class AgentAttriInProperty : Attribute
    {
        public bool isreplicate;
        public string notifyfuncname;
    }
}
