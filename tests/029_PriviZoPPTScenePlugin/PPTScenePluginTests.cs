using System.Linq;
using Tomato.Modularity;
using Xunit;

namespace Tests.PPTScenePluginParts
{
    // The slides' 3D scene module (3DPPT_PTSCENE_PLUGIN) started with the program, as every module that is not on demand.
    [Collection("Program")]
    public class PPTScenePluginTests
    {
        [Fact]
        public void TheSceneModuleStartsWithTheProgram()
        {
            Tests.FrameworkShell.StartedProgram.Start();

            ModuleInfo module = global::RenleNix.TomatoModule.Bootstrapper.Instance.Get().ModuleCatalog.Modules.Single(m => m.ModuleName == "3DPPT_PTSCENE_PLUGIN");
            Assert.Equal(ModuleState.Initialized, module.State);
        }
    }
}
