// Stands in for one page view of the CEF core: its url and history, size, zoom and scripts. A navigation reads the
// page (an http(s) GET, or a local file) on a worker thread, from the frame after it was asked for, and reports to the program window: the url change and
// loading state at once, then loaded (or failed, when the page cannot be read), the load script's run (the word card
// info message) and the loading state again. Its off-screen frame is a white BGRA page of its size once loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace NativePlugins
{
    internal class BrowserView
    {
        // The notification ids the core sends (CEF.NotifyMsg).
        internal const int MSG_CEFINFO = 8;
        internal const int MSG_URLCHANGE = 30001;
        internal const int MSG_URLFAILED = 30002;
        internal const int MSG_CEFLOADED = 30005;
        internal const int MSG_CEFOSRPARENTHWND = 1026;
        internal const int MSG_CEF_LOADING_STATE = 40006;
        internal const int MSG_CEF_GETSOURCE = 50003;
        internal const int MSG_CEF_GETTEXT = 50004;

        private static long s_NextWindow = 0x10000;

        private readonly object _lock = new object();
        private readonly List<string> _history = new List<string>();
        private int _historyIndex = -1;
        private int _navigation;
        private bool _loading;
        private bool _loaded;
        private string _source = string.Empty;
        private string _loadScript = string.Empty;
        private int _width;
        private int _height;
        private IntPtr _frame = IntPtr.Zero;
        private int _frameWidth;
        private int _frameHeight;

        public readonly int Id;
        public readonly long Window = Interlocked.Add(ref s_NextWindow, 0x10);
        public string Language;
        public int Zoom = 100;

        public BrowserView(int id)
        {
            Id = id;
        }

        public void Resize(int width, int height)
        {
            lock (_lock)
            {
                _width = width;
                _height = height;
            }
        }

        public void SetLoadScript(string script)
        {
            lock (_lock)
            {
                _loadScript = script ?? string.Empty;
            }
        }

        /// <summary>Goes to url; with addToHistory, the pages after the current one are dropped and url follows it.</summary>
        public void Navigate(string url, bool addToHistory)
        {
            int navigation;
            lock (_lock)
            {
                if (addToHistory)
                {
                    _history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
                    _history.Add(url);
                    _historyIndex = _history.Count - 1;
                }
                navigation = ++_navigation;
                _loading = true;
                _loaded = false;
            }
            Notify(MSG_URLCHANGE, "\"eventData\":" + Quote(url));
            NotifyLoadingState();
            // The core takes the navigation from its queue once the caller's frame is over (after the calls made with it).
            int frame = UnityEngine.Time.frameCount;
            new Thread(() =>
            {
                while (UnityEngine.Time.frameCount == frame)
                {
                    Thread.Sleep(1);
                }
                Load(navigation, url);
            }) { IsBackground = true }.Start();
        }

        /// <summary>Moves through the history by step (-1 back, 1 forward); false at its end.</summary>
        public bool Go(int step)
        {
            string url;
            lock (_lock)
            {
                int index = _historyIndex + step;
                if (index < 0 || index >= _history.Count)
                {
                    return false;
                }
                _historyIndex = index;
                url = _history[index];
            }
            Navigate(url, false);
            return true;
        }

        /// <summary>A script run in the loaded page; the word card page (one with a load script) reports it ran.</summary>
        public bool Run(string script)
        {
            bool wordCard;
            lock (_lock)
            {
                if (!_loaded)
                {
                    return false;
                }
                wordCard = _loadScript.Length > 0;
            }
            if (wordCard)
            {
                Notify(MSG_CEFINFO, "\"eventData\":" + Quote(script));
            }
            return true;
        }

        /// <summary>Sends the page's source, or its text (tags, scripts and styles left out), as the reply's info.</summary>
        public void SendContent(bool text)
        {
            string content;
            lock (_lock)
            {
                content = _source;
            }
            if (text)
            {
                content = Regex.Replace(content, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                content = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(content, "<[^>]*>", " ")), @"\s+", " ").Trim();
            }
            Notify(text ? MSG_CEF_GETTEXT : MSG_CEF_GETSOURCE, "\"info\":" + Quote(content));
        }

        /// <summary>The loaded page's frame (a white page of the view's size), made again when the size changed.</summary>
        public bool GetFrame(ref int width, ref int height, ref IntPtr data)
        {
            lock (_lock)
            {
                if (!_loaded || _width <= 0 || _height <= 0)
                {
                    return false;
                }
                if (_frame == IntPtr.Zero || _frameWidth != _width || _frameHeight != _height)
                {
                    FreeFrame();
                    byte[] white = new byte[_width * _height * 4];
                    for (int i = 0; i < white.Length; i++)
                    {
                        white[i] = 255;
                    }
                    _frame = Marshal.AllocHGlobal(white.Length);
                    Marshal.Copy(white, 0, _frame, white.Length);
                    _frameWidth = _width;
                    _frameHeight = _height;
                }
                width = _frameWidth;
                height = _frameHeight;
                data = _frame;
                return true;
            }
        }

        public void Close()
        {
            lock (_lock)
            {
                _navigation++;
                _loaded = false;
                FreeFrame();
            }
        }

        public void Notify(int message, string fields)
        {
            AppWindow.SendCopyData(message, "{\"id\":" + Id + "," + fields + "}");
        }

        private void Load(int navigation, string url)
        {
            string source;
            bool read = Read(url, out source);
            string script;
            lock (_lock)
            {
                if (navigation != _navigation)
                {
                    return;
                }
                _loading = false;
                _loaded = read;
                _source = source;
                script = _loadScript;
            }
            Notify(read ? MSG_CEFLOADED : MSG_URLFAILED, "\"eventData\":" + Quote(url));
            if (read && script.Length > 0)
            {
                Notify(MSG_CEFINFO, "\"eventData\":" + Quote(script));
            }
            NotifyLoadingState();
        }

        private void NotifyLoadingState()
        {
            string fields;
            lock (_lock)
            {
                fields = "\"isLoading\":" + (_loading ? "true" : "false")
                    + ",\"canGoBack\":" + (_historyIndex > 0 ? "true" : "false")
                    + ",\"canGoForward\":" + (_historyIndex < _history.Count - 1 ? "true" : "false");
            }
            Notify(MSG_CEF_LOADING_STATE, fields);
        }

        /// <summary>A page as a browser reads it: about:blank is empty, a file its text, an http(s) page its body
        /// (an error status still shows its page); false when it cannot be read.</summary>
        private static bool Read(string url, out string source)
        {
            source = string.Empty;
            Uri uri;
            if (url == "about:blank")
            {
                return true;
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return false;
            }
            try
            {
                if (uri.IsFile)
                {
                    source = File.ReadAllText(uri.LocalPath);
                    return true;
                }
                WebRequest request = WebRequest.Create(uri);
                request.Timeout = 15000;
                try
                {
                    using (WebResponse response = request.GetResponse())
                    {
                        source = ReadBody(response);
                    }
                }
                catch (WebException e) when (e.Response != null)
                {
                    source = ReadBody(e.Response);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string ReadBody(WebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static string Quote(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value ?? string.Empty, true);
        }

        private void FreeFrame()
        {
            if (_frame != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_frame);
                _frame = IntPtr.Zero;
            }
        }
    }
}
