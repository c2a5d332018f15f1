using System;

namespace Tomato.Modularity
{
    /// <summary>
    /// Names an event the marked module listens to; the catalog records it in ModuleInfo.ModuleEvents.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RegisterModuleEventAttribute : Attribute
    {
        public RegisterModuleEventAttribute(object eventType)
        {
            EventType = eventType;
        }

        public object EventType { get; private set; }
    }
}
