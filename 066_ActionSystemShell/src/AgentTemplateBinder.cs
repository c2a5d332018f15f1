/*
 * Adapts a BaseAgentTemplateBinder to ILuaScriptBinder by forwarding script reads, reloads and Lua
 * calls to it.
 */
namespace ActionSystemShell
{
    internal class AgentTemplateBinder : ILuaScriptBinder
    {
        private BaseAgentTemplateBinder _baseAgentTemplateBinder;

        public AgentTemplateBinder(BaseAgentTemplateBinder baseBinder)
        {
            _baseAgentTemplateBinder = baseBinder;
        }

        public string luaScript
        {
            get
            {
                return  _baseAgentTemplateBinder.luaScript;
            }
            // Reloads through LoadAgent under the class name already stored in the wrapped binder,
            // so the script can change but the name stays the same.
            set
            {
                _baseAgentTemplateBinder.LoadAgent(value);
            }
        }

        public void Execute()
        {

        }

        public void Execute(string method)
        {
            _baseAgentTemplateBinder.Execute(method);
        }

        public void Execute(string method, params object[] args)
        {
            _baseAgentTemplateBinder.Execute(method,args);
        }

        public void DestroyBinder()
        {
            _baseAgentTemplateBinder = null;
        }

    }
}
