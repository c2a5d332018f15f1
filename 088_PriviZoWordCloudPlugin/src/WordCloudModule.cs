/*
 * Declares the WordCloudPlugin module with OnDemand off; its initialization does nothing.
 */
using Tomato.Modularity;

namespace PriviZo.WordCloudPlugin
{
    [Module(ModuleName = "WordCloudPlugin", OnDemand = false)]
    public class WordCloudModule : IModule
    {
        public void Initialize(object parameter)
        {
        }
    }
}
