/*
 * Loads and starts the embedded browser libraries, and acts as the scene object that parents every
 * WebView. Init starts the package server when enabled and loads three native libraries. It then
 * starts the core on a worker thread and initializes the window-message library, which installs
 * KitMessageHandler. A coroutine task then polls until the core reports it has started, clears
 * IsError and raises OnProcessStartupReadyFunc. Most other static methods pass a view id straight
 * to QuariVikLibCore, and UnInit tears everything down and clears the instance so Init can run
 * again.
 */
using System;
using System.Collections;
using UnityEngine;
using Task = ND3DPPTCommon.Task;

namespace CEF
{
    /// <summary>
    /// Scene object that owns every WebView game object. Its static methods forward to
    /// QuariVikLibCore.
    /// </summary>
    public class NdWebCoreKit : MonoBehaviour
    {
        /// <summary>
        /// Guards the lazy find-or-create in Instance.
        /// </summary>
        private static object _lock = new object();

        private static NdWebCoreKit _instance = null;
        public static NdWebCoreKit Instance
        {
            get
            {
                if (Application.isPlaying)
                {

                    // Once OnDestroy has set the flag, play mode gets null here instead of a fresh
                    // object being spawned during shutdown.
                    if (applicationIsQuitting)
                    {
                        Debug.LogWarning("[Singleton] Instance '" + typeof(NdWebCoreKit) +
                                         "' already destroyed on application quit. Won't create again - returning null.");
                        return null;
                    }
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (NdWebCoreKit)FindObjectOfType(typeof(NdWebCoreKit));

                        // With duplicates in the scene, it logs an error and returns the first one
                        // found without creating anything.
                        if (FindObjectsOfType(typeof(NdWebCoreKit)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong " +
                                " - there should never be more than 1 singleton!" +
                                " Reopening the scene might fix it.");
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            // No instance exists in the scene, so a new game object is built to
                            // host the component.
                            var singleton = new GameObject();
                            _instance = singleton.AddComponent<NdWebCoreKit>();

                            singleton.name = "(singleton) NdWebCoreKit";

                            // make instance persistent.
                            if (Application.isPlaying)
                                DontDestroyOnLoad(singleton);
                        }
                        else
                        {
                            Debug.Log("[Singleton] Using instance already created: " + _instance.gameObject.name);
                        }
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Set by OnDestroy; nothing in this class sets it back to false.
        /// </summary>
        public static bool applicationIsQuitting = false;

        private KitMessageHandler _handler = null;

        public void OnDestroy()
        {
            applicationIsQuitting = true;
        }

        public static event OnProcessStartupDelegate OnProcessStartupReadyFunc;
        /// <summary>
        /// Starts true and becomes false only when WaitForProcessStartup sees the core finish
        /// starting.
        /// </summary>
        public static bool IsError = true;

        public static bool Init(IntPtr hAppWnd, string webkitDir, string packageDir, string coursePlayerDir)
        {
            // A second Init returns false and does nothing; only UnInit clears _instance.
            if (_instance != null)
                return false;

            // The package server is started before any native library is loaded.
            if (KitProcessHandler.DefaultStartPackageNodeServer)
                KitProcessHandler.Start(packageDir);

            // Instance finds or creates the host object, which also sets _instance.
            Instance.Initialize(hAppWnd, webkitDir, coursePlayerDir);

            // Keeps Unity updating while the window is unfocused, and turns on IME composition so
            // text can be entered into pages.
            Application.runInBackground = true;
            Input.imeCompositionMode = IMECompositionMode.On;
            return true;
        }

        /// <summary>
        /// Views are released first while the core is still loaded, then the core, then the package
        /// process. The host game object is not destroyed.
        /// </summary>
        public static void UnInit()
        {
            ViewCache.ReleaseCache();
            QuariVikLibCore.Release();
            KitProcessHandler.Close();
            _instance = null;
        }

        /// <summary>
        /// Unlike UnInit, it leaves the core loaded and _instance set.
        /// </summary>
        public static void Release()
        {
            ViewCache.ReleaseCache();
            KitProcessHandler.Close();
        }

        public static WebView CreateView()
        {
            // Views can only be created after Init, because they are parented under the host
            // object.
            if(_instance == null)
                return null;

            var go = new GameObject();
            var view = go.AddComponent<WebView>();
            go.name = "View_" + view.ViewId;
            go.transform.parent = _instance.transform;
            return view;
        }

        /// <summary>
        /// With releasecore false the native view is not closed; see QuariVikLibCore.ReleaseView.
        /// </summary>
        public static void ReleaseView(int viewId, bool releasecore = true)
        {
            QuariVikLibCore.Instance.ReleaseView(viewId, releasecore);
        }

        public static void LoadUrl(int viewId, string url, int x, int y, int width, int height, string language)
        {
            QuariVikLibCore.Instance.LoadUrl(viewId, url, x, y, width, height, language);
        }

        public static void LoadJs(int viewId, string jsCode)
        {
            QuariVikLibCore.Instance.LoadJs(viewId, jsCode);
        }

        public static void ExecuteJs(int viewId, string jsCode)
        {
            QuariVikLibCore.Instance.ExecuteJs(viewId, jsCode);
        }

        public static bool GoForward(int viewId)
        {
            return QuariVikLibCore.Instance.GoForward(viewId);
        }

        public static bool GoBack(int viewId)
        {
            return QuariVikLibCore.Instance.GoBack(viewId);
        }

        public static void GetSource(int viewId)
        {
            QuariVikLibCore.Instance.GetSource(viewId);
        }

        public static void GetText(int viewId)
        {
            QuariVikLibCore.Instance.GetText(viewId);
        }

        public static bool GetTexture(int viewID, ref int width, ref int height, ref System.IntPtr data)
        {
            // Static call into the core; it throws ArgumentException if the export is missing.
            return QuariVikLibCore.GetTexture(viewID, ref width, ref height, ref data);
        }
	
        public static void ChangeRenderSize(int viewId, int x, int y, int width, int height)
        {
            QuariVikLibCore.Instance.ChangeRenderSize(viewId, x,y, width, height);
        }

        /// <summary>
        /// Same native call as RenderWindowProc, but it logs every message.
        /// </summary>
        public static void Send(int viewId, uint nMessage, IntPtr wParam, IntPtr lParam)
        {
            Debug.Log("NdWebCoreKit Send message: "+nMessage+" to core!");
            QuariVikLibCore.Instance.RenderWndProc(viewId, nMessage, wParam, lParam);
        }

        public static void ThumbnailSave(string url, string path)
        {
            QuariVikLibCore.Instance.ThumbnailSave(url, path);
        }

        public static bool RenderWindowProc(int viewId, uint nMessage, IntPtr wParam, IntPtr lParam)
        {
            return QuariVikLibCore.Instance.RenderWndProc(viewId, nMessage, wParam, lParam);
        }


        /// <summary>
        /// Errors are logged, not rethrown, so Init still returns true and IsError stays true. The
        /// message handler is created only after QuariVikLib.Init succeeds, because its constructor
        /// installs the window callback.
        /// </summary>
        private void Initialize(System.IntPtr hAppWnd, string kitDir, string coursePlayerDir)
        {
            // Reset on each call; only the startup coroutine sets it to false.
            IsError = true;
            try
            {
                if (!LoadLibraries(kitDir, coursePlayerDir))
                {
                    throw new System.Exception("===> NdWebCoreKit Load Failed!!!");
                }
                if (!QuariVikLibCore.Instance.Init(hAppWnd, kitDir))
                {
                    throw new System.Exception("===> NdWebCore NdWebCoreKit.Init Failed!!!");
                }
                // Arguments are hAppWnd, independentWndProc true and withConsole false.
                if (QuariVikLib.Instance.Init(hAppWnd, true, false))
                {
                    _handler = new KitMessageHandler();

                    LogUtil.Info("===> NdWebCore NdWebCoreKit init messageHandler!");
                }
                else
                {
                    throw new System.Exception("===> NdWebCore QuariVikLib.Init Failed!!!");
                }
            

                // Runs WaitForProcessStartup as a coroutine task after all native initialization
                // succeeded.
                new Task(WaitForProcessStartup(), true);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Loads three libraries in order and stops at the first failure. Pointer size picks the
        /// bitness: in a 64-bit process IntPtr.Size is 8, so QuariVikLib3D64.dll comes from
        /// coursePlayerDir and NdLibCef.dll and HardCursor.dll come from webkitDir +
        /// "/vlc-lib/x64".
        /// </summary>
        private bool LoadLibraries(string webkitDir, string coursePlayerDir)
        {
            bool ret = true;

            ret = QuariVikLibCore.LoadLibrary(coursePlayerDir, IntPtr.Size == 8 ? "QuariVikLib3D64.dll" : "QuariVikLib3D.dll");

            if (!ret)
                return false;

            var dllPath = IntPtr.Size == 8 ? webkitDir + "/vlc-lib/x64" : webkitDir + "/vlc-lib/x86";
            ret = QuariVikLib.Instance.LoadLibrary(dllPath, "NdLibCef.dll");
            if (!ret)
                return false;

            ret = HsCursor.HardCursor.Instance.LoadLibrary(dllPath, "HardCursor.dll");
            return ret;
        }

        /// <summary>
        /// Polls once per yield with no timeout; if the core never finishes, IsError stays true and
        /// the event never fires.
        /// </summary>
        private IEnumerator WaitForProcessStartup()
        {
            while (true)
            {
                if (QuariVikLibCore.asysnInitializeFinsihed)
                {
                    break;
                }
                yield return 1;
            }

            IsError = false;
            OnProcessStartupReadyFunc?.Invoke();
        }
    }
}
