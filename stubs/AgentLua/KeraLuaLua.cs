// Stands in for the modified KeraLua's RPC hooks (KeraLua.Lua.cb_CheckNeedRPC/cb_RunRPC/cb_CheckCanExcute), which its
// native Lua answers from the network peers of the state. This Lua has no network peer: an RPC is never needed, none
// is sent, and a call may always run here.
using System;
using System.Collections.Generic;

namespace KeraLua
{
    public static class Lua
    {
        public static int cb_CheckNeedRPC(IntPtr luaState, int index, byte funcNetPro, string funcName, List<object> args)
        {
            return 0;
        }

        public static void cb_RunRPC(IntPtr luaState, int index, byte funcNetPro, string target, string funcName, List<object> args)
        {
        }

        public static int cb_CheckCanExcute(IntPtr luaState, int index, byte funcNetPro, string funcName, List<object> args)
        {
            return 1;
        }
    }
}
