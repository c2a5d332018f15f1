using System.Collections.Generic;

namespace Tomato.Modularity
{
    /// <summary>
    /// The modules the program knows of; Initialize fills the list once.
    /// </summary>
    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void Initialize();
    }
}
