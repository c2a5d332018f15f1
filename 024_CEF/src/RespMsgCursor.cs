using System;

namespace CEF
{
    /// <summary>
    /// The page changed the mouse cursor: eventData.CursorType is the page engine's cursor type
    /// (HsCursor.CeHCursor).
    /// </summary>
    [Serializable]
    internal class RespMsgCursor
    {
        public int id;
        public CursorData eventData;

        [Serializable]
        public class CursorData
        {
            public int CursorType;
        }
    }
}
