using System;
using System.Collections.Generic;
using NLua;

namespace AgentSystem
{
    /// <summary>A replicated Lua table that holds itself (through its sub-tables) cannot be sent.</summary>
    public class CircularException : Exception
    {
        public CircularException(string message) : base(message) { }
    }

    public static class CircularReference
    {
        /// <summary>
        /// Throws CircularException when a sub-table path leads back to a table on it; an agent's table is sent as a
        /// reference, so it is not entered.
        /// </summary>
        public static void CheckForCircular(LuaTable table)
        {
            Check(table, new List<LuaTable>());
        }

        private static void Check(LuaTable table, List<LuaTable> path)
        {
            if (path.Exists(t => t.Equals(table)))
            {
                throw new CircularException("the table holds itself: " + table);
            }
            if (AgentSystem.singleton.TableIsAgent(table))
            {
                return;
            }
            path.Add(table);
            foreach (object value in table.Values)
            {
                LuaTable sub = value as LuaTable;
                if (sub != null)
                {
                    Check(sub, path);
                }
            }
            path.RemoveAt(path.Count - 1);
        }
    }
}
