using System;
using System.Collections.Generic;
using CEF;
using UnityEngine;

namespace HsCursor
{
    /// <summary>
    /// The mouse cursor the pages ask for, as the system draws it: the native HardCursor library gives the
    /// image of a Win32 cursor, which becomes the Unity cursor. Nothing changes until the library is loaded.
    /// </summary>
    internal class HardCursor
    {
        private static HardCursor _instance;
        public static HardCursor Instance => _instance ?? (_instance = new HardCursor());

        private readonly DllIAtomicImporter _importer = new DllIAtomicImporter();
        private bool _loaded;
        private int _currentCursorID;
        private Texture2D _texture;

        public bool LoadLibrary(string dllDir, string dllName)
        {
            if (!_loaded)
            {
                _loaded = _importer.LoadLibrary(dllDir, dllName);
            }
            return _loaded;
        }

        /// <summary>
        /// Shows the Win32 cursor cursorID (HCursor), its hotspot at the top left; the same cursor again
        /// changes nothing.
        /// </summary>
        public static void SetCursor(int cursorID)
        {
            Instance.Set(cursorID);
        }

        /// <summary>
        /// The Win32 cursor (HCursor) for a page engine cursor type (CeHCursor), by the same table as the
        /// microblog panel's HardCursor (EvvoTix.MicroBlog); the arrow for any other.
        /// </summary>
        public static int ConvertCursorID(int cursorType)
        {
            int cursorID;
            return CursorsMap.TryGetValue(cursorType, out cursorID) ? cursorID : (int)HCursor.IDC_ARROW;
        }

        private static readonly Dictionary<int, int> CursorsMap = new Dictionary<int, int>
        {
            { 0x0, 32512 }, { 0x4, 32514 }, { 0x1, 32515 }, { 0x9, 32642 }, { 0xB, 32642 },
            { 0x8, 32643 }, { 0xC, 32643 }, { 0xF, 32644 }, { 0xE, 32645 }, { 0x10, 32646 },
            { 0x11, 32646 }, { 0x26, 32648 }, { 0x25, 32648 }, { 0x2, 32649 }, { 0x5, 32651 },
        };

        private void Set(int cursorID)
        {
            if (!_loaded || cursorID == _currentCursorID)
            {
                return;
            }
            var getCursor = _importer.GetDelegatePtr<GetHardCursor_Delegate>("GetHardCursor");
            if (getCursor == null)
            {
                return;
            }
            int width, height;
            var image = getCursor(cursorID, out width, out height);
            if (image == IntPtr.Zero || width <= 0 || height <= 0)
            {
                return;
            }
            _currentCursorID = cursorID;
            if (_texture != null)
            {
                UnityEngine.Object.DestroyImmediate(_texture);
            }
            // The image is RGBA, 4 bytes a pixel; the library keeps it until Release.
            _texture = new Texture2D(width, height, TextureFormat.RGBA32, false, false);
            _texture.LoadRawTextureData(image, width * height * 4);
            _texture.Apply();
            _importer.GetDelegatePtr<Release_Delegate>("Release")?.Invoke();
            Cursor.SetCursor(_texture, Vector2.zero, CursorMode.Auto);
        }
    }
}
