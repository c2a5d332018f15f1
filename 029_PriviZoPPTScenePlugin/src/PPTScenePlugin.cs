/*
 * Module entry point whose Initialize ignores its parameter and only initializes the shared
 * PPTSceneManager instance.
 */
using PriviZo.PPTSceneModule;
using Tomato.Modularity;

namespace PriviZo.PPTScenePlugin
{
    [Module(ModuleName = "3DPPT_PTSCENE_PLUGIN", OnDemand = false)]
    public class PPTScenePlugin : IModule
    {
        public void Initialize(object parameter)
        {
            PPTSceneManager.Instance.Initialize();
        }
    }
}
