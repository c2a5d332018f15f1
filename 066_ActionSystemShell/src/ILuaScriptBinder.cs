/*
 * Contract for objects that hold Lua source and call its functions by name.
 */
namespace ActionSystemShell
{
    public interface ILuaScriptBinder
    {
        string luaScript{ get; set; }

        void Execute(string method);
        void Execute(string method, params object[] args);

        void DestroyBinder();
    }
}
