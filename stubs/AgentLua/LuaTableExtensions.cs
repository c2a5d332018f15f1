// Stands in for the modified NLua's LuaTable members: GetSubTableTag (the tag of the table held at a key, 0 for an
// untagged one), IsVarReplicate (a member declared replicated, with its OnRep_ notify function when the table has one)
// and GetTableMembers (its pairs, as the served NLua's Lua.GetTableDict gives them).
using System.Collections.Generic;
using System.Reflection;

namespace NLua
{
    public static class LuaTableExtensions
    {
        private static readonly FieldInfo OwnerField = typeof(LuaBase).GetField("_lua", BindingFlags.NonPublic | BindingFlags.Instance);

        public static byte GetSubTableTag(this LuaTable table, string key)
        {
            var lua = OwnerField.GetValue(table) as AgentLua;
            var sub = table[key] as LuaTable;
            if (lua == null || sub == null)
                return 0;
            using (sub)
                return lua.TagOf(sub);
        }

        public static bool IsVarReplicate(this LuaTable table, string key, ref string notifyFunc)
        {
            var lua = OwnerField.GetValue(table) as AgentLua;
            return lua != null && lua.IsReplicate(table, key, ref notifyFunc);
        }

        public static Dictionary<object, object> GetTableMembers(this LuaTable table)
        {
            return ((Lua)OwnerField.GetValue(table)).GetTableDict(table);
        }
    }
}
