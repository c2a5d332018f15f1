// Stands in for the native CEF core QuariVikLib3D64.dll's exports, as a managed plug-in: the client is started and
// initialised, then each view id names a BrowserView, made by its first load, which keeps its url, size, history,
// zoom and scripts, reads its pages and reports to the program window as the core does (WM_COPYDATA, JSON with the
// view id). Nothing is drawn: a loaded page's off-screen frame is white.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace NativePlugins
{
    public static class QuariVikLib3D64
    {
        private static readonly Dictionary<int, BrowserView> s_Views = new Dictionary<int, BrowserView>();
        private static bool s_ClientStarted;
        private static bool s_Initialized;
        private static string s_CommandLine;
        private static IntPtr s_MainWindow;

        public static void QuariVikCommandLine(string commandLine)
        {
            s_CommandLine = commandLine;
        }

        public static void QuariVikStartClient(bool start)
        {
            s_ClientStarted = start;
        }

        /// <summary>The core starts only once its client process is started.</summary>
        public static bool QuariVikInit()
        {
            s_Initialized = s_ClientStarted;
            return s_Initialized;
        }

        public static void QuariVikSetPPTMainHwnd(IntPtr hWnd)
        {
            s_MainWindow = hWnd;
        }

        public static bool QuariVikUnInit()
        {
            lock (s_Views)
            {
                foreach (BrowserView view in s_Views.Values)
                {
                    view.Close();
                }
                s_Views.Clear();
            }
            s_Initialized = s_ClientStarted = false;
            return true;
        }

        /// <summary>Loads json's url into its view (made by the first load, which reports its off-screen window).</summary>
        public static bool QuariVikLoadUrl(IntPtr hWnd, string json)
        {
            if (!s_Initialized)
            {
                return false;
            }
            ViewRequest request = JsonUtility.FromJson<ViewRequest>(json);
            BrowserView view;
            lock (s_Views)
            {
                if (!s_Views.TryGetValue(request.id, out view))
                {
                    s_Views[request.id] = view = new BrowserView(request.id);
                    view.Notify(BrowserView.MSG_CEFOSRPARENTHWND, "\"eventData\":" + view.Window);
                }
            }
            view.Resize(request.width, request.height);
            view.Language = request.lang;
            view.Navigate(request.url, true);
            return true;
        }

        public static bool QuariVikCloseByWnd(int viewId)
        {
            BrowserView view;
            lock (s_Views)
            {
                if (!s_Views.TryGetValue(viewId, out view))
                {
                    return false;
                }
                s_Views.Remove(viewId);
            }
            view.Close();
            return true;
        }

        public static bool QuariVikGetOsrData(int viewId, ref int width, ref int height, ref IntPtr data)
        {
            BrowserView view = Find(viewId);
            return view != null && view.GetFrame(ref width, ref height, ref data);
        }

        public static bool QuariVikSizeRenderChange(int viewId, string json)
        {
            BrowserView view = Find(viewId);
            if (view == null)
            {
                return false;
            }
            ViewRequest request = JsonUtility.FromJson<ViewRequest>(json);
            view.Resize(request.width, request.height);
            return true;
        }

        public static bool QuariVikChangeRenderUrl(int viewId, string url)
        {
            BrowserView view = Find(viewId);
            view?.Navigate(url, true);
            return view != null;
        }

        public static bool QuariVikGoBack(int viewId)
        {
            BrowserView view = Find(viewId);
            return view != null && view.Go(-1);
        }

        public static bool QuariVikGoForward(int viewId)
        {
            BrowserView view = Find(viewId);
            return view != null && view.Go(1);
        }

        public static void QuariVikGetSource(int viewId)
        {
            Find(viewId)?.SendContent(false);
        }

        public static void QuariVikGetText(int viewId)
        {
            Find(viewId)?.SendContent(true);
        }

        /// <summary>The script each load of the view's pages runs once loaded ("" for none).</summary>
        public static bool QuariVikExecuteJSLoaded(int viewId, string jsCode)
        {
            BrowserView view = Find(viewId);
            view?.SetLoadScript(jsCode);
            return view != null;
        }

        public static bool QuariVikExecuteJS(int viewId, string jsCode)
        {
            BrowserView view = Find(viewId);
            return view != null && view.Run(jsCode);
        }

        public static bool QuariVikZoom(int viewId, int percentage)
        {
            BrowserView view = Find(viewId);
            if (view != null)
            {
                view.Zoom = percentage;
            }
            return view != null;
        }

        /// <summary>No cookies are kept: a view's cookies are always clear.</summary>
        public static bool QuariVikClearAllCookie(int viewId)
        {
            return Find(viewId) != null;
        }

        public static bool QuariVikClearCookie(int viewId, string url, string cookieName)
        {
            return Find(viewId) != null;
        }

        /// <summary>The page's thumbnail: a blank (white) 320x180 PNG, as pages are not drawn.</summary>
        public static void QuariVikThumbnailSave(string url, string path)
        {
            Texture2D thumbnail = new Texture2D(320, 180, TextureFormat.RGBA32, false);
            Color32[] white = new Color32[320 * 180];
            for (int i = 0; i < white.Length; i++)
            {
                white[i] = new Color32(255, 255, 255, 255);
            }
            thumbnail.SetPixels32(white);
            File.WriteAllBytes(path, thumbnail.EncodeToPNG());
            UnityEngine.Object.DestroyImmediate(thumbnail);
        }

        /// <summary>Mouse and key messages for a view: its page takes no input, as nothing is drawn.</summary>
        public static void QuariVikRenderWndProc(int viewId, uint message, IntPtr wParam, IntPtr lParam)
        {
        }

        private static BrowserView Find(int viewId)
        {
            lock (s_Views)
            {
                BrowserView view;
                s_Views.TryGetValue(viewId, out view);
                return view;
            }
        }
    }
}
