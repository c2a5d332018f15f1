using System;
using System.Collections.Generic;
using Tomato.Modularity;
using UnityEngine;

namespace RenleNix.TomatoModule
{
    /// <summary>
    /// Starts the catalog's modules, each once and after the modules it depends on: Run starts the
    /// WhenAvailable ones, LoadModule one module by its ModuleName (any case).
    /// </summary>
    public class StaticLoadModuleManager : IModuleManager
    {
        private readonly StaticLoadModuleInitializer mInitializer;
        private readonly IModuleCatalog mCatalog;

        public StaticLoadModuleManager(StaticLoadModuleInitializer initializer, IModuleCatalog catalog)
        {
            mInitializer = initializer;
            mCatalog = catalog;
        }

        /// <summary>
        /// A module that fails is logged, and the others still start.
        /// </summary>
        public void Run()
        {
            mCatalog.Initialize();
            foreach (ModuleInfo moduleInfo in new List<ModuleInfo>(mCatalog.Modules))
            {
                if (moduleInfo.InitializationMode != InitializationMode.WhenAvailable)
                {
                    continue;
                }
                try
                {
                    Load(moduleInfo, null);
                }
                catch (Exception e)
                {
                    Debug.LogError("Module " + moduleInfo.ModuleName + " failed to start: " + e);
                }
            }
        }

        public void LoadModule(string moduleName, object parameter)
        {
            mCatalog.Initialize();
            Load(Find(moduleName), parameter);
        }

        private ModuleInfo Find(string moduleName)
        {
            foreach (ModuleInfo moduleInfo in mCatalog.Modules)
            {
                if (string.Equals(moduleInfo.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase))
                {
                    return moduleInfo;
                }
            }
            throw new InvalidOperationException("No module named " + moduleName + " in the catalog");
        }

        /// <summary>
        /// A module already started, or being started (a dependency cycle), is skipped; one that fails
        /// can be loaded again.
        /// </summary>
        private void Load(ModuleInfo moduleInfo, object parameter)
        {
            if (moduleInfo.State != ModuleState.NotStarted)
            {
                return;
            }
            moduleInfo.State = ModuleState.Initializing;
            try
            {
                foreach (string dependency in moduleInfo.DependsOn)
                {
                    Load(Find(dependency), null);
                }
                mInitializer.Initialize(moduleInfo, parameter);
                moduleInfo.State = ModuleState.Initialized;
            }
            catch (Exception)
            {
                moduleInfo.State = ModuleState.NotStarted;
                throw;
            }
        }
    }
}
