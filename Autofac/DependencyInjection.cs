// The project's own holder of the program's one Autofac container, built with every [Register] class.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Autofac
{
    /// <summary>
    /// The start (the Tomato FrameworkBootstrapper) builds the container with Build; Init builds it
    /// from the loaded assemblies only when no container exists yet, so every caller shares one.
    /// </summary>
    public static class DependencyInjection
    {
        private static readonly object locker = new object();

        /// <summary>
        /// Null until Build or Init has run.
        /// </summary>
        public static IContainerEx Container { get; private set; }

        public static void Init()
        {
            lock (locker)
            {
                if (Container == null)
                {
                    Build(AppDomain.CurrentDomain.GetAssemblies());
                }
            }
        }

        /// <summary>
        /// Builds a container holding the [Register] classes of the assemblies and makes it the one
        /// that Container gives out.
        /// </summary>
        public static IContainer Build(IEnumerable<Assembly> assemblies)
        {
            ContainerBuilder builder = new ContainerBuilder();
            Register(builder, assemblies);
            IContainer container = builder.Build();
            Container = new ContainerEx(container);
            return container;
        }

        /// <summary>
        /// A class marked with As is registered as that service only (keyed when Key is set),
        /// otherwise as itself and its interfaces. Abstract and static classes are skipped, since
        /// none can be made.
        /// </summary>
        public static void Register(ContainerBuilder builder, IEnumerable<Assembly> assemblies)
        {
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in GetLoadableTypes(assembly))
                {
                    RegisterAttribute mark = (RegisterAttribute)Attribute.GetCustomAttribute(type, typeof(RegisterAttribute), false);
                    if (mark == null || type.IsAbstract)
                    {
                        continue;
                    }
                    var registration = builder.RegisterType(type);
                    if (mark.As == null)
                    {
                        registration.AsSelf().AsImplementedInterfaces();
                    }
                    else if (mark.Key == null)
                    {
                        registration.As(mark.As);
                    }
                    else
                    {
                        registration.Keyed(mark.Key, mark.As);
                    }
                    if (mark.Singleton)
                    {
                        registration.SingleInstance();
                    }
                }
            }
        }

        /// <summary>
        /// An assembly whose types cannot all be loaded still gives the ones that can.
        /// </summary>
        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }
    }
}
