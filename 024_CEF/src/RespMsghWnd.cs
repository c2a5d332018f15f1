using System;

namespace CEF
{
    /// <summary>
    /// The notification that a view's off-screen window was made: eventData is its window handle.
    /// </summary>
    [Serializable]
    internal class RespMsghWnd
    {
        public int id;
        public long eventData;
    }
}
