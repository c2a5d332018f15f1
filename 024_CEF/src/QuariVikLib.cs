/*
 * Lazily created singleton around a second native library that owns the window-message hook. Each
 * operation looks up its export by name through DllIAtomicImporter. SetWindowProc and PostChar run
 * only when _bLoaded and _bInitialize are both set, so LoadLibrary and Init must come first.
 * Release calls QuariVik_Release once per initialization, and the player path may also unload the
 * DLL.
 */
using System;
using UnityEngine;

namespace CEF
{
    public class QuariVikLib
    {
        private bool _bLoaded = false;
        private bool _bInitialize = false;

        private readonly DllIAtomicImporter _importer = new DllIAtomicImporter();

        public bool IsQuitting { get; set; } = false;

        private static QuariVikLib _instance;
        public static QuariVikLib Instance => _instance ?? (_instance = new QuariVikLib());

        public bool LoadLibrary(string dllDir, string dllName)
        {
            // After one successful load, later calls return true without loading again, even if a
            // different directory or name is passed.
            if (!_bLoaded)
            {
                _bLoaded = _importer.LoadLibrary(dllDir, dllName);
            }

            return _bLoaded;
        }

        public bool Init(IntPtr hWnd, bool independentWndProc, bool withConsole)
        {
            // If the library is already initialized, this returns true without calling the export
            // again; if it is not loaded, it returns false.
            var success = _bLoaded && _bInitialize;
            if (_bLoaded && !_bInitialize)
            {
                // The flag is set before the export runs, so it stays set even if the export is
                // missing or returns false.
                _bInitialize = true;

                var f = GetLibraryDelegate<QuariVik_Init_Delegate>("QuariVik_Init");
                if (f != null)
                {
                    success = f(hWnd, independentWndProc, withConsole);
                }
            }

            LogUtil.Info("QuariVik_Init_Delegate succ: " + success);
            return success;
        }

        public void SetWindowProc(WindowMessageProcCallback pCallback)
        {
            var success = false;
            if (_bLoaded && _bInitialize)
            {
                var f = GetLibraryDelegate<QuariVik_SetWindowProc_Delegate>("QuariVik_SetWindowProc");
                if (f != null)
                {
                    f(pCallback);
                    success = true;
                }
            }

            LogUtil.Info("QuariVik_SetWindowProc_Delegate succ: " + success);
        }

        public void PostChar(IntPtr hWnd, int wParam)
        {
            if (_bLoaded && _bInitialize)
            {
                var f = GetLibraryDelegate<QuariVik_PostChar_Delegate>("QuariVik_PostChar");
                // Nothing happens if the export is not found.
                f?.Invoke(hWnd, wParam);
            }
        }

        public void ReleaseInUnityEditor()
        {
            // Only acts in the Windows editor; the player uses ReleaseInPlayer.
            if (Application.platform != RuntimePlatform.WindowsEditor)
            {
                return;
            }

            Release();
        }

        /// <summary>
        /// During quit the DLL is left loaded after QuariVik_Release; it is unloaded only when
        /// IsQuitting is false.
        /// </summary>
        public void ReleaseInPlayer()
        {
            if (Application.platform != RuntimePlatform.WindowsPlayer)
            {
                return;
            }

            Release();
            if (_bLoaded)
            {
                if (!IsQuitting)
                {
                    _importer?.Release();
                    _bLoaded = false;
                }
            }
        }

        /// <summary>
        /// The flag is cleared first so QuariVik_Release runs once per Init.
        /// </summary>
        private void Release()
        {
            if (_bInitialize)
            {
                _bInitialize = false;
                var f = GetLibraryDelegate<QuariVik_Release_Delegate>("QuariVik_Release");
                f?.Invoke();
            }
        }

        private T GetLibraryDelegate<T>(string functionName)
        {
            // Returns default(T), which is null for delegate types, when there is no importer or
            // the export is absent.
            var func = _importer != null ? _importer.GetDelegatePtr<T>(functionName) : default(T);

            return func;
        }
    }
}
