// Stands in for the modified NLua's Lua state: the `agent Name = ...` class declaration (and `replicate Name.key = ...`,
// a replicated member) that its parser knows, read by handing plain Lua on to the served NLua; `luaState`, the native
// state handed to the RPC hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace NLua
{
    public class AgentLua : Lua
    {
        /// <summary>The tag an `agent` declaration gives its class table (AgentSystem's IsInCSharp.Agent).</summary>
        public const byte AgentTag = 1;

        private static readonly Regex AgentDecl = new Regex(@"^(\s*)agent\s+([A-Za-z_]\w*)(\s*=)", RegexOptions.Multiline);
        private static readonly Regex ReplicateDecl = new Regex(@"^(\s*)replicate\s+([A-Za-z_]\w*)\.([A-Za-z_]\w*)(\s*=)", RegexOptions.Multiline);

        private readonly LuaFunction _tagOf;
        private readonly LuaFunction _replicateOf;

        public AgentLua()
        {
            // The tags live beside the tables (weak keys), so a table dropped from Lua drops its tag too.
            object[] ret = base.DoString(@"
local tags, reps = setmetatable({}, {__mode = 'k'}), setmetatable({}, {__mode = 'k'})
__agent_settag = function(t, tag) if type(t) == 'table' then tags[t] = tag end end
__agent_setrep = function(t, key) if type(t) == 'table' then reps[t] = reps[t] or {} reps[t][key] = true end end
return function(t) return tags[t] or 0 end,
       function(t, key) local r = reps[t] if r ~= nil and r[key] then local n = 'OnRep_' .. key
         return true, (type(t[n]) == 'function') and n or '' end return false, '' end", "agentlua");
            _tagOf = (LuaFunction)ret[0];
            _replicateOf = (LuaFunction)ret[1];
        }

        /// <summary>The native lua_State the RPC hooks take.</summary>
        public IntPtr luaState
        {
            get { return State.Handle; }
        }

        public new object[] DoString(string chunk, string chunkName = "chunk")
        {
            return base.DoString(Translate(chunk), chunkName);
        }

        public new object[] DoFile(string fileName)
        {
            return base.DoString(Translate(File.ReadAllText(fileName)), "@" + fileName);
        }

        /// <summary>
        /// `agent Name = expr` becomes `Name = expr`, `replicate Name.key = expr` becomes `Name.key = expr`; the
        /// declared tables are tagged at the end of the chunk.
        /// </summary>
        public static string Translate(string chunk)
        {
            if (string.IsNullOrEmpty(chunk))
                return chunk;
            var tail = new StringBuilder();
            chunk = AgentDecl.Replace(chunk, m =>
            {
                tail.Append("\n__agent_settag(").Append(m.Groups[2].Value).Append(", ").Append(AgentTag).Append(")");
                return m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value;
            });
            chunk = ReplicateDecl.Replace(chunk, m =>
            {
                tail.Append("\n__agent_setrep(").Append(m.Groups[2].Value).Append(", '").Append(m.Groups[3].Value).Append("')");
                return m.Groups[1].Value + m.Groups[2].Value + "." + m.Groups[3].Value + m.Groups[4].Value;
            });
            return tail.Length == 0 ? chunk : chunk + "\n" + tail;
        }

        internal byte TagOf(LuaTable table)
        {
            return Convert.ToByte(_tagOf.Call(table)[0]);
        }

        internal bool IsReplicate(LuaTable table, string key, ref string notifyFunc)
        {
            object[] ret = _replicateOf.Call(table, key);
            if (!(bool)ret[0])
                return false;
            notifyFunc = (string)ret[1];
            return true;
        }
    }
}
