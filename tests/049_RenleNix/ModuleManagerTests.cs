/*
 * Loads on-demand modules through StaticLoadModuleManager and records each Initialize in the
 * static TestBaseModule.Started list, which checks start order, parameters and single start. Run
 * starts none of them. Loading the dependent module by a lower-case name starts its dependency
 * first and passes "now" only to the dependent module. Loading the base module again adds nothing,
 * and an unknown name throws.
 */
using System;
using System.Collections.Generic;
using Autofac;
using RenleNix.TomatoModule;
using Tomato.Modularity;
using Xunit;

namespace Tests.RenleNix
{
    [Module(ModuleName = "TestBaseModule", OnDemand = true)]
    public class TestBaseModule : IModule
    {
        /// <summary>
        /// Static, so both module types, which the manager creates, write to one shared record.
        /// </summary>
        public static readonly List<string> Started = new List<string>();

        public void Initialize(object parameter)
        {
            Started.Add("TestBaseModule");
        }
    }

    [Module(ModuleName = "TestDependentModule", OnDemand = true)]
    [ModuleDependency("TestBaseModule")]
    public class TestDependentModule : IModule
    {
        public void Initialize(object parameter)
        {
            TestBaseModule.Started.Add("TestDependentModule " + parameter);
        }
    }

    public class ModuleManagerTests
    {
        [Fact]
        public void AModuleLoadedByNameStartsOnceAfterTheModulesItDependsOn()
        {
            StaticModuleCatalog catalog = new StaticModuleCatalog(new[] { typeof(TestBaseModule).Assembly });
            IModuleManager manager = new StaticLoadModuleManager(new StaticLoadModuleInitializer(new ContainerBuilder().Build()), catalog);

            manager.Run();
            Assert.Empty(TestBaseModule.Started);
            manager.LoadModule("testdependentmodule", "now");
            manager.LoadModule("TestBaseModule", null);

            Assert.Equal(new[] { "TestBaseModule", "TestDependentModule now" }, TestBaseModule.Started);
            Assert.Throws<InvalidOperationException>(() => manager.LoadModule("NoSuchModule", null));
        }
    }
}
