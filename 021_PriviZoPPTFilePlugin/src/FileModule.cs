/*
 * Declares the PPTFilePlugin module, flagged as not on demand, whose initialization does nothing.
 */
using Tomato.Modularity;

namespace PriviZo.PPTFilePlugin
{
    [Module(ModuleName = "PPTFilePlugin", OnDemand = false)]
    public class FileModule : IModule
    {     
        public void Initialize(object parameter)
        { 
        }
    }
}
