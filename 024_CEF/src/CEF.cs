/*
 * Drives one off-screen browser view inside Unity and turns the frames it renders into a
 * Texture2D. A WebView either loads a plain URL (LoadUrl) or a word card (LoadWordCard), which is
 * a tool page plus a resource string handed to JavaScript. Every requested URL, size and language
 * is stored before the native core is called. If the core reports an error, the stored request is
 * replayed from OnProcessStartupReady once the process-startup callback fires. Load state comes
 * back as JSON events on Event.System, filtered by view id, while a looping coroutine pulls pixel
 * buffers each update tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Task = ND3DPPTCommon.Task;

namespace CEF
{
    /// <summary>
    /// Concrete, serializable subclasses of the generic UnityEvent, so Unity can serialize them as
    /// fields.
    /// </summary>
    [Serializable]
    public class OnReceiveCopyDataEvent : UnityEngine.Events.UnityEvent<int, string> { }
    [Serializable]
    public class OnUrlResponseEvent : UnityEngine.Events.UnityEvent<UrlResponse> { }
}

namespace CEF
{
    /// <summary>
    /// Owns one native view id and the texture mirroring that view. NdWebContent and ViewCache hand
    /// instances out, and Release returns them for reuse.
    /// </summary>
    public class WebView : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// 800x600 is only the starting request; UpdateTexture overwrites Width and Height with the
        /// size the core actually rendered.
        /// </summary>
        public int Width { get; protected set; } = 800;
        public int Height { get; protected set; } = 600;
        public bool IsFlash { get; protected set; }
        public UnityEngine.Texture2D Texture { get; protected set; }
        public bool IsLoaded { get; protected set; } = false;
        public string Language { get => _language; }
        public bool IsLoadWordcardFist { get => _bJsFirst; }

        /// <summary>
        /// The id is assigned lazily from IDGenerator when the field is 0. After Release resets it
        /// to 0, the next access takes a fresh id, so a reused WebView never keeps its old native
        /// id.
        /// </summary>
        public int ViewId
        {
            get
            {
                if( _viewId == 0 ) _viewId = IDGenerator.Get();
                return _viewId;
            }
        }
        public System.IntPtr Hwnd { get; set; }

        /// <summary>
        /// Subscribing to process startup here lets a view created before the core is ready replay
        /// its load later. The texture polling task starts at once but does nothing while
        /// NdWebCoreKit.IsError is set.
        /// </summary>
        private void Awake()
        {
            _updateTextureManager = UpdateTextureManager.Instance;
            SetProcessStartupReadyFunc();
            _task = new Task(YieldUpdateTexture(), true);
            // ON_LOAD_FINISH, ON_LOAD_ERROR and ON_LOAD_SUCCESS_END all share one handler, so a
            // failed load also ends with IsLoaded true.
            Event.System.AddListener<string>((int) QuariVikRespEvent.ON_CUSTOM_CREATE, OnReceiveOsrHwnd);
            Event.System.AddListener<string>((int) QuariVikRespEvent.ON_LOAD_FINISH, OnReceiveCustomLoadComplete);
            Event.System.AddListener<string>((int) QuariVikRespEvent.ON_LOAD_ERROR, OnReceiveCustomLoadComplete);
            Event.System.AddListener<string>((int) QuariVikRespEvent.ON_LOAD_SUCCESS_END, OnReceiveCustomLoadComplete);
            Event.System.AddListener<string>((int) QuariVikRespEvent.ON_LOAD_END, OnReceiveWordCardLoadComplete);
            Event.System.AddListener<string>((int) QuariVikRespEvent.ON_FIRST_VIEW_PAINT, OnReceiveWordCardLoadComplete);
        }

        /// <summary>
        /// Mirrors Awake: it stops polling and detaches every handler. It also releases any view
        /// that ViewCache still has attached to this id, keeping the core view (false) rather than
        /// destroying it.
        /// </summary>
        private void OnDestroy()
        {
            _task?.Stop();
            RemoveProcessStartupReadyFunc();
            ViewCache.GetAttatchedView(ViewId)?.Release(false);
            Event.System.RemoveListener<string>((int) QuariVikRespEvent.ON_CUSTOM_CREATE, OnReceiveOsrHwnd);
            Event.System.RemoveListener<string>((int) QuariVikRespEvent.ON_LOAD_FINISH, OnReceiveCustomLoadComplete);
            Event.System.RemoveListener<string>((int) QuariVikRespEvent.ON_LOAD_ERROR, OnReceiveCustomLoadComplete);
            Event.System.RemoveListener<string>((int) QuariVikRespEvent.ON_LOAD_SUCCESS_END, OnReceiveCustomLoadComplete);
            Event.System.RemoveListener<string>((int) QuariVikRespEvent.ON_LOAD_END, OnReceiveWordCardLoadComplete);
            Event.System.RemoveListener<string>((int) QuariVikRespEvent.ON_FIRST_VIEW_PAINT, OnReceiveWordCardLoadComplete);
        }

        /// <summary>
        /// Clearing _resUrl and _toolUrl matters: OnProcessStartupReady replays a word card
        /// whenever both are set, so leaving them would replay the wrong content. Zeroing
        /// _realWidth and _realHeight forces UpdateTexture to rebuild the texture on the next frame
        /// it receives.
        /// </summary>
        public void LoadUrl(string url, int w, int h, bool flash, string language)
        {
            _url = url;
            Width = w; _realWidth = 0;
            Height = h; _realHeight = 0;
            IsFlash = flash;
            IsLoaded = false;
            _resUrl = string.Empty;
            _toolUrl = string.Empty;
            _language = language;
            if( NdWebCoreKit.IsError )
            {
                UnityEngine.Debug.Log("等待启动");
                SetProcessStartupReadyFunc();
            }
            else
            {
                // Setting _bJsFirst makes the next LoadWordCard do a full load of the tool page
                // instead of only running JavaScript on the page this URL replaces.
                if( !_bJsFirst ) _bJsFirst = true; //loadurl之后需要load一次js
                // Only issued when a word card script was loaded earlier; the empty string is
                // passed as the script argument.
                if( _bLoadedJs ) NdWebCoreKit.LoadJs(ViewId, "");
                // A view that Release kept cached (releasecore false) is resized to the new
                // request before the URL is loaded.
                if( _bCacheView ) QuariVikLibCore.Instance.ChangeRenderSize(ViewId, 0, 0, Width, Height);
                NdWebCoreKit.LoadUrl(ViewId, url, 0, 0, Width, Height, language);
            }
        }

        /// <summary>
        /// The first call, or any call with refresh true, loads the tool page and then injects
        /// _resUrl via LoadJs. Later calls only run ExecuteJs with the new resource string on the
        /// page already loaded, so size and language changes do not reach the core then.
        /// </summary>
        public void LoadWordCard(string tlUrl, string rsUrl, int w, int h, bool refresh = false, string language = "en-US")
        {
            Width = w; _realWidth = 0;
            Height = h; _realHeight = 0;
            IsFlash = false;
            IsLoaded = false;
            // Clearing _url makes the startup replay pick this word card rather than an older
            // plain URL.
            _url = string.Empty;
            _resUrl = rsUrl;
            _toolUrl = tlUrl;
            _language = language;
            if( refresh ) _bJsFirst = true;
            if( NdWebCoreKit.IsError )
            {
                SetProcessStartupReadyFunc();
            }
            else
            {
                if( _bJsFirst )
                {
                    if( _bCacheView ) QuariVikLibCore.Instance.ChangeRenderSize(ViewId, 0, 0, Width, Height);
                    NdWebCoreKit.LoadUrl(ViewId, tlUrl, 0, 0, Width, Height, language);
                    NdWebCoreKit.LoadJs(ViewId, _resUrl);
                    _bJsFirst = false;
                    _bLoadedJs = true;
                }
                else
                {
                    NdWebCoreKit.ExecuteJs(ViewId, _resUrl);
                }
            }
        }

        /// <summary>
        /// Forces the next LoadWordCard to do a full tool-page load and stops LoadUrl from issuing
        /// LoadJs.
        /// </summary>
        public void ResetWordCard()
        {
            _bJsFirst = true;
            _bLoadedJs = false;
        }

        public bool GoBack()
        {
            return NdWebCoreKit.GoBack(ViewId);
        }

        public bool GoForward()
        {
            return NdWebCoreKit.GoForward(ViewId);
        }

        public void GetSource()
        {
            NdWebCoreKit.GetSource(ViewId);
        }

        public void GetText()
        {
            NdWebCoreKit.GetText(ViewId);
        }

        /// <summary>
        /// The order is: word card state reset, hidden, startup callback removed, texture
        /// destroyed, native view released, then id cleared. releasecore false marks the view as
        /// cached, so the next load resizes it before loading.
        /// </summary>
        public void Release(bool releasecore)
        {
            ResetWordCard();
            IsLoaded = false;
            _bCacheView = !releasecore;
            gameObject.SetActive(false);
            RemoveProcessStartupReadyFunc();
            if( Texture != null )
            {
                UnityEngine.Object.Destroy(Texture);
            }
            NdWebCoreKit.ReleaseView(ViewId, releasecore);
            // After this the ViewId getter allocates a new id on next use.
            _viewId = 0;
        }

        public void Send(uint nMessage, IntPtr wParam, IntPtr lParam)
        {
            NdWebCoreKit.Send(ViewId, nMessage, wParam, lParam);
        }

        public void ClearCookies()
        {
            QuariVikLibCore.Instance.ClearCookies(ViewId);
        }

        public void ClearCookies(string url, string cookie)
        {
            QuariVikLibCore.Instance.ClearCookies(ViewId, url, cookie);
        }

        public void Zoom(int percentage)
        {
            QuariVikLibCore.Instance.Zoom(ViewId, percentage);
        }

        /// <summary>
        /// Ignored until a load-complete event has set IsLoaded.
        /// </summary>
        public void ChangeRendeSize(int width, int height)
        {
            if( !IsLoaded ) return;
            QuariVikLibCore.Instance.ChangeRenderSize(ViewId, 0, 0, width, height);
        }

        public void ChangeUrl(string url, bool flash)
        {
            IsFlash = flash;
            QuariVikLibCore.Instance.ChangeRenderUrl(ViewId, url);
        }

        /// <summary>
        /// Each call pulls one frame from the core. A failed fetch or a zero width or height leaves
        /// the current texture untouched.
        /// </summary>
        private void UpdateTexture()
        {
            int tw = 0, th = 0;
            IntPtr buffer = IntPtr.Zero;
            if( !NdWebCoreKit.GetTexture(ViewId, ref tw, ref th, ref buffer) ) return;
            if( tw == 0 ) return;
            if( th == 0 ) return;
            // The texture is rebuilt only when the frame size differs from the last one seen, or
            // none exists. The public Width and Height follow the rendered size.
            if( Texture == null || tw != _realWidth || th != _realHeight )
            {
                Width = tw;
                Height = th;
                _realWidth = tw;
                _realHeight = th;
                if( Texture != null )
                {
                    UnityEngine.Object.DestroyImmediate(Texture);
                    Texture = null;
                }
                var tex = new UnityEngine.Texture2D(tw, th, UnityEngine.TextureFormat.BGRA32, false, false);
                tex.filterMode = UnityEngine.FilterMode.Bilinear;
                Texture = tex;
            }
            try
            {
                // BGRA32 uses 4 bytes per pixel, so an 800x600 frame copies 800*600*4 = 1,920,000
                // bytes from the native buffer.
                Texture.LoadRawTextureData(buffer, th * tw * 4);
                Texture.Apply();
            }
            catch( Exception ex )
            {
                UnityEngine.Debug.LogWarning("LoadRawTextureData exception: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Stores the native window handle for this view's id. NdWebContent posts typed characters
        /// to it, and malformed JSON is ignored.
        /// </summary>
        private void OnReceiveOsrHwnd(string resp)
        {
            try
            {
                var jdata = UnityEngine.JsonUtility.FromJson<RespMsghWnd>(resp);
                if( jdata.id == ViewId )
                {
                    Hwnd = new IntPtr(jdata.eventData);
                    LogUtil.Info("WebView OnReceiveOsrHwnd, current view id: " + ViewId.ToString() + ", hWnd: " + Hwnd.ToString());
                }
            }
            catch( Exception ) { }
        }

        /// <summary>
        /// Reads the field rather than ViewId, so checking a response never allocates a new id.
        /// </summary>
        private bool IsViewResponse(string resp)
        {
            var jdata = UnityEngine.JsonUtility.FromJson<RespJsonViewid>(resp);
            return _viewId == jdata.id;
        }

        /// <summary>
        /// True after Release(false); LoadUrl and LoadWordCard then resize the kept view before
        /// loading.
        /// </summary>
        private bool _bCacheView = false;
        private int _viewId = 0;
        
        private int _realWidth = 0;
        private int _realHeight = 0;
        
        /// <summary>
        /// Guards against subscribing OnProcessStartupReady twice, since Awake, LoadUrl and
        /// LoadWordCard all call SetProcessStartupReadyFunc.
        /// </summary>
        private bool _bSetProcesStartupReadyFunc = false;
        /// <summary>
        /// True means the next LoadWordCard must load the tool page in full; false means the page
        /// is up and only ExecuteJs is needed.
        /// </summary>
        private bool _bJsFirst = true;
        private bool _bLoadedJs = false;
        private string _language = "";

        private void OnReceiveCustomLoadComplete(string resp)
        {
            if( !IsViewResponse(resp) ) return;
            var task = new Task(YieldWaitforLoadingFlash(), true);
        }

        /// <summary>
        /// Flash content reports loaded 0.1 seconds after the event; other content reports it at
        /// once.
        /// </summary>
        private IEnumerator YieldWaitforLoadingFlash()
        {
            if( IsFlash )
            {
                yield return new UnityEngine.WaitForSeconds(0.1f);
                IsLoaded = true;
            }
            else
            {
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Word card events count only while a tool URL is set, so they cannot mark a plain URL
        /// load as finished.
        /// </summary>
        private void OnReceiveWordCardLoadComplete(string resp)
        {
            if( !IsViewResponse(resp) ) return;
            if( !string.IsNullOrEmpty(_toolUrl) )
            {
                IsLoaded = true;
            }
        }

        /// <summary>
        /// The yield instruction is read once from the manager when the coroutine starts, so later
        /// changes to CurrentUpdateInstruction do not affect this view.
        /// </summary>
        private IEnumerator YieldUpdateTexture()
        {
            var yieldinstruction = _updateTextureManager.CurrentUpdateInstruction;
            while( true )
            {
                if( !NdWebCoreKit.IsError )
                {
                    UpdateTexture();
                }
                yield return yieldinstruction;
            }
        }

        private void SetProcessStartupReadyFunc()
        {
            if( _bSetProcesStartupReadyFunc ) return;
            _bSetProcesStartupReadyFunc = true;
            NdWebCoreKit.OnProcessStartupReadyFunc += new OnProcessStartupDelegate(OnProcessStartupReady);
        }

        private void RemoveProcessStartupReadyFunc()
        {
            if( !_bSetProcesStartupReadyFunc ) return;
            _bSetProcesStartupReadyFunc = false;
            // Removing a new delegate instance works because C# delegate equality compares target
            // and method.
            NdWebCoreKit.OnProcessStartupReadyFunc -= new OnProcessStartupDelegate(OnProcessStartupReady);
        }

        /// <summary>
        /// Replays the last request once the core process is ready. A word card needs both URLs,
        /// and a plain URL is replayed only if no word card is pending.
        /// </summary>
        private void OnProcessStartupReady()
        {
            if( !string.IsNullOrEmpty(_resUrl) && !string.IsNullOrEmpty(_toolUrl) )
            {
                LoadWordCard(_toolUrl, _resUrl, Width, Height, false, _language);
            }
            else if( !string.IsNullOrEmpty(_url) )
            {
                LoadUrl(_url, Width, Height, IsFlash, _language);
            }
        }

        private Task _task;
        private string _url;
        private string _resUrl;
        private string _toolUrl;
        private IUpdateTextureManager _updateTextureManager;
    }
}
