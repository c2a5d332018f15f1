using System.Collections.Generic;

namespace Tomato.Modularity
{
    /// <summary>
    /// A catalog entry: the module's name, its class (assembly-qualified name), how it starts, the
    /// modules it depends on and the events it listens to.
    /// </summary>
    public class ModuleInfo
    {
        public ModuleInfo(string moduleName, string moduleType)
        {
            ModuleName = moduleName;
            ModuleType = moduleType;
            DependsOn = new List<string>();
            ModuleEvents = new List<string>();
        }

        public string ModuleName { get; private set; }

        public string ModuleType { get; private set; }

        public InitializationMode InitializationMode { get; set; }

        public List<string> DependsOn { get; private set; }

        public List<string> ModuleEvents { get; private set; }

        public ModuleState State { get; set; }
    }
}
