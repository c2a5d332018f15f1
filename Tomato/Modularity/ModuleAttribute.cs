using System;

namespace Tomato.Modularity
{
    /// <summary>
    /// Marks an IModule class. ModuleName is the name Launcher.config and LoadModule use; an OnDemand
    /// module starts only when loaded by name, the others when the bootstrapper runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }

        public bool OnDemand { get; set; }
    }
}
