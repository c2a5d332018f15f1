/*
 * Wraps a global Lua function that builds new tables. Init looks it up once from _G, and
 * CreateTable calls it and returns its first result as a LuaTable, so Init must run first.
 */
using NLua;

namespace AgentSystem
{
    public static class TableFactory
    {
        public static LuaFunction CreateTableFunc; // 创建一个新的lua table

        public static void Init()
        {
            LuaTable globalTable = (LuaTable)AgentSystem.singleton._lua["_G"];
            CreateTableFunc = globalTable["CreateNewTable"] as LuaFunction;
            globalTable.Dispose();
        }

        public static LuaTable CreateTable()
        {
            var ret = CreateTableFunc.Call();
            return ((object[])ret)[0] as LuaTable;
        }

    }
}
