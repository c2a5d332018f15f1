using System.Collections.Generic;

namespace Tomato.Modularity
{
    /// <summary>
    /// A list of modules; subclasses discover them in InnerLoad, which runs once, on Initialize.
    /// </summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> mModules = new List<ModuleInfo>();
        private bool mLoaded;

        public IEnumerable<ModuleInfo> Modules
        {
            get { return mModules; }
        }

        public void AddModule(ModuleInfo moduleInfo)
        {
            mModules.Add(moduleInfo);
        }

        public void Initialize()
        {
            if (mLoaded)
            {
                return;
            }
            mLoaded = true;
            InnerLoad();
        }

        protected virtual void InnerLoad()
        {
        }
    }
}
