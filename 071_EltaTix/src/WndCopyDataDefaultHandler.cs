/*
 * Copy-data handler that passes each message's id and raw value on to its registered callback
 * unchanged. RegisterCopyDataEvent replaces any previous callback, and Release clears it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ND3DPPTCommon;

namespace EltaTix
{
    public class WndCopyDataDefaultHandler : IWndCopyDataHandler
    {
        public int ExUserID { get; set; }
        public Action<int, object> WndCopyDataCallback { get; set; }

        public void Excute(int id, object val)
        {
            // When no callback is registered, the message is dropped without any error.
            if(WndCopyDataCallback != null)
                WndCopyDataCallback(id, val);
        }

        public void Release()
        {
            WndCopyDataCallback = null;
        }


        public void RegisterCopyDataEvent(Action<int, object> callback)
        {
            WndCopyDataCallback = new Action<int, object>(callback);
        }
    }
}
