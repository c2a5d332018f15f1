/*
 * Wraps the core browser DLL. A static DllIAtomicImporter resolves each export by name on every
 * call, and instance methods pack view parameters, as JSON for loading and resizing, before
 * calling it. Init stores the app window and kit directory, ensures a log directory exists and
 * starts AsyncInitialize on a new thread. asysnInitializeFinsihed, written under Lock, tells
 * polling callers that thread is done. Most view methods throw ArgumentException when their export
 * is missing, and Release uninitializes the core and drops both the importer and the instance.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using System.Security.Permissions;

namespace CEF
{
    class QuariVikLibCore
    {
        private static QuariVikLibCore _instance = null;

        private IntPtr _hAppWnd;
        private string _webKitDir = string.Empty;

        private static bool _asyncInitializeFinished = false;
        private static readonly object Lock = new object();

        /// <summary>
        /// Static so LoadLibrary can run before Instance exists; Release sets it to null.
        /// </summary>
        private static DllIAtomicImporter _dllImporter = new DllIAtomicImporter();

        public static QuariVikLibCore Instance => _instance ?? (_instance = new QuariVikLibCore());
        public static bool asysnInitializeFinsihed => _asyncInitializeFinished;

        private string GetWebKitDir()
        {
            // An empty kit directory falls back to CefWebKit/CoursePlayer under streaming assets.
            return string.IsNullOrEmpty(_webKitDir) ? UnityEngine.Application.streamingAssetsPath + "/CefWebKit/CoursePlayer" : _webKitDir;
        }

        public static bool LoadLibrary(string dllDir, string dllName)
        {
            // Recreated here because Release sets the importer to null, which lets the library be
            // loaded again after a teardown.
            if (_dllImporter == null)
                _dllImporter = new DllIAtomicImporter();

            return _dllImporter.LoadLibrary(dllDir, dllName);
        }

        private static T GetLibraryDelegate<T>(string functionName)
        {
            var func = _dllImporter != null ? _dllImporter.GetDelegatePtr<T>(functionName) : default(T);

            return func;
        }

        /// <summary>
        /// Must be set before Init for the command line to be passed; an empty value skips the
        /// export.
        /// </summary>
        public string InitializeCommamnd { get; set; }

        /// <summary>
        /// Called from AsyncInitialize, so it runs on the worker thread.
        /// </summary>
        public void InitCommmandLine()
        {
            if (string.IsNullOrEmpty(InitializeCommamnd))
                return;

            var fun = GetLibraryDelegate<QuariVikCommandLineDelegate>("QuariVikCommandLine");
            fun?.Invoke(InitializeCommamnd);
            if (fun == null)
                Debug.LogError("Errir...........");
        }

        public bool Init(IntPtr hAppWnd, string kitDir)
        {
            this._hAppWnd = hAppWnd;
            this._webKitDir = kitDir;

            // "../log" is appended with no separator: "C:/Kit/" becomes "C:/Kit/../log", while
            // "C:/Kit" becomes "C:/Kit../log".
            var logDir = GetWebKitDir() + @"../log";
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            lock (Lock)
            {
                // Cleared before the thread starts, so pollers cannot see a finished flag left
                // from an earlier run.
                _asyncInitializeFinished = false;
            }

            var asyncInitialize = new Thread(AsyncInitialize);
            // The window handle is boxed as the thread argument and unboxed in AsyncInitialize.
            asyncInitialize.Start(_hAppWnd);

            return true;
        }
       
        
        /// <summary>
        /// Worker thread. The order is command line, QuariVikStartClient, QuariVikInit, then the main
        /// window handle. The finished flag is set only after all four.
        /// </summary>
        private void AsyncInitialize(object args)
        {
            var hAppWnd = (IntPtr)args;

            InitCommmandLine();

            var func3 = GetLibraryDelegate<QuariVikStartClientDelegate>("QuariVikStartClient");
            func3?.Invoke(true);

            var func = GetLibraryDelegate<QuariVikInitDelegate>("QuariVikInit");
            var ret = func();

            var func2 = GetLibraryDelegate<QuariVikSetPPTMainHwnd>("QuariVikSetPPTMainHwnd");
            func2?.Invoke(hAppWnd);

            lock (Lock)
            {
                _asyncInitializeFinished = true;
            }
        }

        /// <summary>
        /// Static, so it works without Instance. On return, width, height and data hold the values
        /// filled in by QuariVikGetOsrData.
        /// </summary>
        public static bool GetTexture(int viewId, ref int width, ref int height, ref IntPtr data)
        {
            var func = GetLibraryDelegate<QuariVikGetOsrDataDelegate>("QuariVikGetOsrData");
            if (func == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikGetOsrDataDelegate> is null");

            var result = func(viewId, ref width, ref height, ref data);
            return result;
        }

        /// <summary>
        /// Does nothing if Instance was never used. If QuariVikUnInit is missing, it throws before the
        /// importer is released. Afterwards LoadLibrary must run again before any export can be
        /// found.
        /// </summary>
        public static void Release()
        {
            // If Instance was never created, the importer is not released either.
            if (_instance == null)
                return;

            lock (Lock)
            {
                // Cleared first so a later startup poll waits for a new AsyncInitialize run.
                _asyncInitializeFinished = false;
            }
            var fun = GetLibraryDelegate<QuariVikUnInitDelegate>("QuariVikUnInit");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikUnInitDelegate> is null");

            var result = fun();
            LogUtil.Info("==> NdCoreWebKit UnInitDelegate, " + result);
            if (_dllImporter != null)
            {
                _dllImporter.Release();
                _dllImporter = null;
            }

            _instance = null;
        }

        /// <summary>
        /// With releasecore true, the native view is closed through QuariVikCloseByWnd and that
        /// result is returned. Otherwise LoadJs runs with an empty script and the method returns
        /// true.
        /// </summary>
        public bool ReleaseView(int viewId, bool releasecore = true)
        {
            var result = true;
            if(releasecore)
            {
				var fun = GetLibraryDelegate<QuariVikCloseByWndDelegate>("QuariVikCloseByWnd");
				if (fun == null)
					throw new ArgumentException("GetLibraryDelegate<QuariVikCloseByWndDelegate> is null");

				result = fun(viewId);
				LogUtil.Info("==> NdCoreWebKit CloseView: " + viewId + ", result: " + result);
			}
            else
            {
                LoadJs(viewId, "");
            }

            return result;
        }

        /// <summary>
        /// The parameters go out as JSON built by GetParam, together with the window handle saved
        /// in Init. The native result is only logged.
        /// </summary>
        public void LoadUrl(int viewId, string url, int x, int y, int width, int height, string language)
        {
            string param = GetParam(viewId, url, x, y, width, height, language);
            var fun = GetLibraryDelegate<QuariVikLoadUrlDelegate>("QuariVikLoadUrl");

            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikLoadUrlDelegate> is null");

            Debug.Log("===>>> " + language);

            var ret = fun(_hAppWnd, param);
            LogUtil.Info("NdCoreWebKit LoadUrl viewId: " + viewId + ", result: " + ret + ", strParam: " + param);
        }

        public bool GoForward(int viewId)
        {
            var fun = GetLibraryDelegate<QuariVikGoForwardFun>("QuariVikGoForward");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikGoForward> is null");

            return fun(viewId);
        }

        public bool GoBack(int viewId)
        {
            var fun = GetLibraryDelegate<QuariVikGoBackFun>("QuariVikGoBack");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikGoBack> is null");

            return fun(viewId);
        }

        public void GetSource(int viewId)
        {
            var fun = GetLibraryDelegate<QuariVikGetSource>("QuariVikGetSource");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikGetSource> QuariVikGetSource is null");

            fun(viewId);
        }

        public void GetText(int viewId)
        {
            var fun = GetLibraryDelegate<QuariVikGetText>("QuariVikGetText");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikGetText> is null");

            fun(viewId);
        }

        public void ChangeRenderUrl(int viewId, string url)
        {
            var fun = GetLibraryDelegate<QuariVikChangeRenderUrlDelegate>("QuariVikChangeRenderUrl");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikChangeRenderUrlDelegate> is null");

            var result = fun(viewId, url);
            LogUtil.Info("NdCoreWebKit ChangeRenderUrl viewId: " + viewId + ", result: " + result + ", url: " + url);
        }

        public void ChangeRenderSize(int viewId, int x, int y, int width, int height)
        {
            var fun = GetLibraryDelegate<QuariVikSizeRenderChangeDelegate>("QuariVikSizeRenderChange");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikSizeRenderChangeDelegate> is null");

            // JsonUtility serializes the four values into the JSON string the export expects.
            var param = JsonUtility.ToJson(new ReqJsonRenderSize(){ x = x, y = y, width = width, height = height});
            var result = fun(viewId, param);
            LogUtil.Info("NdCoreWebKit QuariVikSizeRenderChange viewId: " + viewId + ", result: " + result + ", strParam: " + param);
        }

        public void ThumbnailSave(string url, string path)
        {
            var fun = GetLibraryDelegate<QuariVikThumbnailSaveDelegate>("QuariVikThumbnailSave");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikThumbnailSaveDelegate> is null");

            fun(url, path);
            LogUtil.Info("NdCoreWebKit ThumbnailSave url: " + url + ", savePath: " + path);
        }

        /// <summary>
        /// Always returns true; the export's own result is not read.
        /// </summary>
        public bool RenderWndProc(int viewId, uint nMessage, IntPtr wParam, IntPtr lParam)
        {
            var fun = GetLibraryDelegate<QuariVikRenderWndProc>("QuariVikRenderWndProc");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikRenderWndProc> is null");

            fun(viewId, nMessage, wParam, lParam);
            return true;
        }

        /// <summary>
        /// Uses QuariVikExecuteJSLoaded, a different export from the one ExecuteJs calls.
        /// </summary>
        public void LoadJs(int viewId, string jsCode)
        {
            var fun = GetLibraryDelegate<QuariVikExecuteJSLoaded>("QuariVikExecuteJSLoaded");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikExecuteJSLoaded> is null");

            var result = fun(viewId, jsCode);
            LogUtil.Info("==> NdCoreWebKit LoadJs viewID: " + viewId + ", result: " + result + ", jsonCode:" + jsCode);
        }

        public void ExecuteJs(int viewId, string jsCode)
        {
            bool result = false;
            var fun = GetLibraryDelegate<QuariVikExecuteJS>("QuariVikExecuteJS");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikExecuteJS> is null");

            result = fun(viewId, jsCode);
            LogUtil.Info("==> NdCoreWebKit ExecuteJs viewID: " + viewId + "result: " + result + ", jsCode:" + jsCode);
        }

        /// <summary>
        /// show, osr and render are fixed at false, true and true. For view 3 at 0,0 sized 1024x768
        /// with language "en", the JSON carries id 3, those bounds, the url and lang "en". With an
        /// empty language, lang keeps the default value of ReqJsonUrl.
        /// </summary>
        private string GetParam(int viewId, string url, int x, int y, int width, int height, string language)
        {
            var req = new ReqJsonUrl()
            {
                x = x,
                y = y,
                url = url,
                width = width,
                height = height,
                show = false,
                osr = true,
                render = true,
                id = viewId
            };

            if (!string.IsNullOrEmpty(language))
                req.lang = language;

            return UnityEngine.JsonUtility.ToJson(req);
        }

        /// <summary>
        /// This overload clears all cookies for the view; the overload below clears one named
        /// cookie for a url.
        /// </summary>
        public void ClearCookies(int viewId)
        {
            var fun = GetLibraryDelegate<QuariVikClearAllCookie>("QuariVikClearAllCookie");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikClearAllCookie> is null");

            var result = fun(viewId);
            LogUtil.Info("==> NdCoreWebKit ClearAllCookies viewID: " + viewId + ", result: " + result);
        }

        public void ClearCookies(int viewId, string url, string cookiesName)
        {
            var fun = GetLibraryDelegate<QuariVikClearCookie>("QuariVikClearCookie");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikClearCookie> is null");

            var result = fun(viewId, url, cookiesName);
            LogUtil.Info("==> NdCoreWebKit QuariVikClearCookie url: " + url + ", result: " + result);
        }

        /// <summary>
        /// The percentage is passed through unchecked.
        /// </summary>
        public void Zoom(int viewId, int percentage)
        {
            var fun = GetLibraryDelegate<QuariVikZoomDelegate>("QuariVikZoom");
            if (fun == null)
                throw new ArgumentException("GetLibraryDelegate<QuariVikZoom> is null");

            fun(viewId, percentage);
            LogUtil.Info("==> NdCoreWebKit QuariVikZoom percentage: " + percentage);
        }
    }
}
