/*
 * Module bootstrapper whose catalog is a StaticModuleCatalog over mAssemblies and whose module
 * manager is a StaticLoadModuleManager; ConfigureModuleCatalog builds that manager, and
 * InitializeModules registers it as IModuleManager before the base initialization runs.
 */
using Tomato;
using Tomato.Modularity;
using UnityEngine;

namespace RenleNix.TomatoModule
{
    public class UIEditorBootstrapper : FrameworkBootstrapper
    {
        private IModuleManager _moduleManager;
        protected override IModuleCatalog CreateModuleCatalog()
        {
            return new StaticModuleCatalog(mAssemblies);
        }

        protected override void ConfigureModuleCatalog()
        {
            StaticLoadModuleInitializer mModuleInitializer = new StaticLoadModuleInitializer(this.Container);

            _moduleManager = new StaticLoadModuleManager(mModuleInitializer, this.ModuleCatalog);
        }

        protected override void InitializeModules()
        {
            // Needs ConfigureModuleCatalog to have run first, since _moduleManager is assigned
            // only there.
            this.RegisterInstance<IModuleManager>(_moduleManager, typeof(IModuleManager), "", false);
            base.InitializeModules();
        }
    }
}
