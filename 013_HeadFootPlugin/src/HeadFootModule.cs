/*
 * Registers HeadFootPlugin as a module with OnDemand false; its initialization does nothing.
 */
using Tomato.Modularity;

namespace HeadFootPlugin
{
    [ModuleAttribute(ModuleName = "HeadFootPlugin", OnDemand = false)]
    public class HeadFootModule : IModule
    {
        public void Initialize(object parameter)
        {
        }
    }
}
