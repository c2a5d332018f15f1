/*
 * Declares a module that loads eagerly rather than on demand; initialization does nothing.
 */
using Tomato.Modularity;

namespace HeadFootPlugin
{
	[Module(ModuleName = "AIAssistantPlugin", OnDemand = false)]
	public class AIAssistantModule: IModule
	{
		public void Initialize(object parameter)
		{
		}
	}
}
