/*
 * Bridges to two global Lua functions, Run and Abort, through one shared instance. Run is called
 * with a Lua function and its arguments and returns a status table; Abort receives that table to
 * cancel the run. Each lookup is cached once it succeeds.
 */
using System;

using UnityEngine;
using NLua;

namespace AgentSystemAction
{
    public class AgentContext
    {
        static AgentContext instance = new AgentContext();
        public static AgentContext Instance { get { return instance; } }
        private LuaFunction asyncRunFunc;
        private LuaFunction asyncAbortFunc;
        public LuaFunction AsyncRunFunc
        {
            get
            {
                // A null lookup is not cached, so it repeats on each access until Run exists in
                // _G.
                if (asyncRunFunc == null)
                {
                    asyncRunFunc = AgentSystem.AgentSystem.singleton._lua.GetTable("_G")["Run"] as LuaFunction;
                }
                return asyncRunFunc;
            }
        }
        public LuaFunction AsyncAbortFunc
        {
            get
            {
                if (asyncAbortFunc == null)
                {
                    asyncAbortFunc = AgentSystem.AgentSystem.singleton._lua.GetTable("_G")["Abort"] as LuaFunction;
                }
                return asyncAbortFunc;
            }
        }

        public LuaTable AsyncRun(LuaFunction action, object[] luaParams)
        {
            if (action == null) return null;
            object obj = null;
            if (luaParams != null && 0 != luaParams.Length)
            {
                // Puts the function first: luaParams {a, b} become Run(action, a, b).
                object[] paramsToCall = new object[luaParams.Length + 1];
                paramsToCall[0] = action;
                luaParams.CopyTo(paramsToCall, 1);
                obj = AsyncRunFunc?.Call(paramsToCall)[0];
            }
            else
            {
                obj = AsyncRunFunc?.Call(action)[0];
            }

            // A first result that is not a table yields null.
            return obj as LuaTable;
        }

        public void AsyncAbort(LuaTable asyncStatuc)
        {
            if (null == asyncStatuc) return;
            AsyncAbortFunc?.Call(asyncStatuc);
        }
    }
}
