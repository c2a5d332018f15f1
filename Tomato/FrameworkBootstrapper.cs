using System;
using System.Reflection;
using Autofac;
using Tomato.Modularity;

namespace Tomato
{
    /// <summary>
    /// Starts the module system: Run builds the program's one Autofac container, the module catalog
    /// (from the assemblies given by SetAssemblies) and the module manager, then starts the modules.
    /// Subclasses choose the catalog and the manager.
    /// </summary>
    public abstract class FrameworkBootstrapper
    {
        protected Assembly[] mAssemblies;

        /// <summary>
        /// The container, built by Run; RegisterInstance adds to it afterwards.
        /// </summary>
        public IContainer Container { get; private set; }

        public IModuleCatalog ModuleCatalog { get; private set; }

        public void SetAssemblies(Assembly[] assemblies)
        {
            mAssemblies = assemblies;
        }

        public void Run()
        {
            Container = CreateContainer();
            ModuleCatalog = CreateModuleCatalog();
            RegisterInstance<IModuleCatalog>(ModuleCatalog, typeof(IModuleCatalog), "", false);
            ConfigureModuleCatalog();
            InitializeModules();
        }

        protected virtual IContainer CreateContainer()
        {
            // Holds the [Register] classes of the assemblies; DependencyInjection.Container gives it out.
            return DependencyInjection.Build(mAssemblies);
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        /// <summary>
        /// Runs the registered IModuleManager, which starts the modules that start when available.
        /// </summary>
        protected virtual void InitializeModules()
        {
            Container.Resolve<IModuleManager>().Run();
        }

        /// <summary>
        /// Registers the instance in the built container as the service type, under the name when one
        /// is given. A later registration replaces an earlier default unless preserveExistingDefaults.
        /// </summary>
        public void RegisterInstance<T>(T instance, Type serviceType, string name, bool preserveExistingDefaults) where T : class
        {
            ContainerBuilder builder = new ContainerBuilder();
            var registration = builder.RegisterInstance(instance);
            if (string.IsNullOrEmpty(name))
            {
                registration.As(serviceType);
            }
            else
            {
                registration.Named(name, serviceType);
            }
            if (preserveExistingDefaults)
            {
                registration.PreserveExistingDefaults();
            }
            builder.Update(Container);
        }
    }
}
