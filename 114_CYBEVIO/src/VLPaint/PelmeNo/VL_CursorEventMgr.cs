using UnityEngine;

namespace VLPaint.PelmeNo
{
    /// <summary>
    /// Shows the mouse cursor of the current paint tool; the default type gives the system cursor
    /// back.
    /// </summary>
    public class VL_CursorEventMgr : IVLSingleton<VL_CursorEventMgr>
    {
        private const string CursorPath = "DLLInside/UI/Cursor/";

        public VL_CursorType CurCursor { get; private set; } = VL_CursorType.CURSOR_DEFAULT;

        public void SetCursor(VL_CursorType type)
        {
            if (CurCursor == type)
                return;
            CurCursor = type;
            if (type == VL_CursorType.CURSOR_DEFAULT)
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                return;
            }
            Texture2D texture = ResourceLoaderHelper.Instance.LoadAssetByName<Texture2D>(CursorPath + type);
            Cursor.SetCursor(texture, Vector2.zero, CursorMode.Auto);
        }
    }
}
