using System;
using Autofac;
using Tomato.Modularity;

namespace RenleNix.TomatoModule
{
    /// <summary>
    /// Makes a catalog entry's module through the container, so that a module's constructor can ask
    /// for registered services, and initialises it.
    /// </summary>
    public class StaticLoadModuleInitializer
    {
        private readonly IContainer mContainer;

        public StaticLoadModuleInitializer(IContainer container)
        {
            mContainer = container;
        }

        public void Initialize(ModuleInfo moduleInfo, object parameter)
        {
            Type moduleType = Type.GetType(moduleInfo.ModuleType, true);
            // The module lives as long as the program, so its scope is never disposed.
            ILifetimeScope scope = mContainer.BeginLifetimeScope(builder => builder.RegisterType(moduleType).ExternallyOwned());
            IModule module = (IModule)scope.Resolve(moduleType);
            module.Initialize(parameter);
        }
    }
}
