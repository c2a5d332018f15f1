/*
 * Starts the bootstrapper with no modules over two assemblies. It then checks that every way of
 * reaching the container gives the same singleton. It also checks that an object added after start
 * is injected into constructors, and that an unregistered interface throws
 * `ComponentNotRegisteredException`.
 */
using System;
using Autofac;
using Autofac.Core.Registration;
using ForegroundComponent;
using Tomato;
using Xunit;

namespace Tests.Container
{
    public class DependencyInjectionTests
    {
        /// <summary>
        /// Nothing registers this interface, so resolving it must fail.
        /// </summary>
        public interface INotMade
        {
        }

        public interface IPersistence
        {
        }

        public class Persistence : IPersistence
        {
        }

        /// <summary>
        /// `Register(Singleton = true)` marks the class for the assembly scan; its constructor
        /// takes `IPersistence` from the container.
        /// </summary>
        [Register(Singleton = true)]
        public class PanelData
        {
            public readonly IPersistence Persistence;

            public PanelData(IPersistence persistence)
            {
                Persistence = persistence;
            }
        }

        // The start without modules: the bootstrapper's container is all that is looked at.
        public class StartWithoutModules : FrameworkBootstrapper
        {
            protected override void InitializeModules()
            {
            }
        }

        // The assemblies the program's start gives the bootstrapper, with the tests' marked classes.
        internal static StartWithoutModules Start()
        {
            var start = new StartWithoutModules();
            // The second assembly is this test assembly, which is how `PanelData` gets picked up
            // by the scan.
            start.SetAssemblies(new[] { typeof(ForegroundManager).Assembly, typeof(DependencyInjectionTests).Assembly });
            start.Run();
            return start;
        }

        [Fact]
        public void StartContainerMakesSingletonOnce()
        {
            var start = Start();

            // Three routes (`DependencyInjection.Container`, `start.Container` and the Autofac
            // extension call) must all yield one instance.
            var first = DependencyInjection.Container.Resolve<ForegroundManager>();
            Assert.Same(first, start.Container.Resolve<ForegroundManager>());
            Assert.Same(first, Autofac.ResolutionExtensions.Resolve<ForegroundManager>(DependencyInjection.Container));

            // Calling `Init` again must not replace the existing singleton.
            DependencyInjection.Init();
            Assert.Same(first, DependencyInjection.Container.Resolve<ForegroundManager>());
        }

        [Fact]
        public void ObjectAddedAfterStartIsGivenToConstructors()
        {
            Start();
            var persistence = new Persistence();

            // `Update` puts the object into the already built container; `PanelData`, resolved
            // only afterwards, receives that same object.
            AutofacHelper.Update<IPersistence>(persistence);

            Assert.Same(persistence, DependencyInjection.Container.Resolve<PanelData>().Persistence);
        }

        [Fact]
        public void ClassNotRegisteredIsNotFound()
        {
            Start();

            Assert.Throws<ComponentNotRegisteredException>(() => DependencyInjection.Container.Resolve<INotMade>());
        }
    }
}
