/*
 * Copy-data handler that passes each message's id and raw value to one callback.
 * RegisterCopyDataEvent replaces that callback, and Release clears it.
 */
using System;
using ND3DPPTCommon;

namespace EltaTix
{
    public class WndCopyDataLauncherHandler : IWndCopyDataHandler
    {
        public int ExUserID { get; set; }
        public Action<int, object> WndCopyDataCallback { get; set; }

        public void Excute(int id, object val)
        {
            // Messages that arrive while no callback is set are dropped.
            if (WndCopyDataCallback != null)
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
