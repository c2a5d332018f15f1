/*
 * Module entry for the PPT page plugin, declared with OnDemand false; its Initialize does nothing.
 */
using Autofac;
using PriviZo.PPTPage;
using Tomato.Modularity;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;

namespace PriviZo.PPTPagePlugin
{
    [Module(ModuleName="PPTPagePlugin", OnDemand = false)]
    public class PageModule : IModule
    {
        public void Initialize(object parameter)
        {
        }
    }
}
