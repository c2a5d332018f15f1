using System;
using Autofac;
using Autofac.Core.Registration;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using Tomato;
using UnityEngine;
using Xunit;

namespace Tests.Container
{
    public class DependencyInjectionTests
    {
        // Marked as the parts mark their managers and element factories.
        [Register(Singleton = true)]
        public class Selection
        {
            public static int Made;

            public Selection()
            {
                Made++;
            }
        }

        [Register(Singleton = true, As = typeof(IElementFactory), Key = "TestElement")]
        public class TestElementFactory : IElementFactory
        {
            public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
            {
                callback(null);
            }
        }

        public interface INotMade
        {
        }

        public interface IPersistence
        {
        }

        public class Persistence : IPersistence
        {
        }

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

        private static StartWithoutModules Start()
        {
            var start = new StartWithoutModules();
            start.SetAssemblies(new[] { typeof(DependencyInjectionTests).Assembly });
            start.Run();
            return start;
        }

        [Fact]
        public void StartContainerMakesSingletonOnceAndFindsFactoryByTag()
        {
            var start = Start();
            Selection.Made = 0;

            var first = DependencyInjection.Container.Resolve<Selection>();
            Assert.Same(first, start.Container.Resolve<Selection>());
            Assert.Same(first, Autofac.ResolutionExtensions.Resolve<Selection>(DependencyInjection.Container));
            Assert.Equal(1, Selection.Made);

            DependencyInjection.Init();
            Assert.Same(first, DependencyInjection.Container.Resolve<Selection>());
            Assert.True(DependencyInjection.Container.IsRegisteredWithKey<IElementFactory>("TestElement"));
            Assert.IsType<TestElementFactory>(DependencyInjection.Container.ResolveKeyed<IElementFactory>("TestElement"));
        }

        [Fact]
        public void ObjectAddedAfterStartIsGivenToConstructors()
        {
            Start();
            var persistence = new Persistence();

            AutofacHelper.Update<IPersistence>(persistence);

            Assert.Same(persistence, DependencyInjection.Container.Resolve<PanelData>().Persistence);
        }

        [Fact]
        public void ClassNotRegisteredIsNotFound()
        {
            Start();

            Assert.False(DependencyInjection.Container.IsRegisteredWithKey<IElementFactory>("PPTPage"));
            Assert.Throws<ComponentNotRegisteredException>(() => DependencyInjection.Container.Resolve<INotMade>());
        }
    }
}
