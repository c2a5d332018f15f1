/*
 * Base class for Unity components that show a pooled WebView and feed it mouse and keyboard input
 * as Windows-style messages. Open calls take a view from ViewCache on first use, record the URLs
 * for Reload, then delegate to WebView. Release hands the view back by id and clears the
 * reference. Once a view has loaded, the host calls OnEvent each frame: modifier flags are updated
 * first, then button, wheel and text input are turned into messages. Subclasses supply hit testing
 * and the per-gesture handlers. InternalPluginHelper and WebPluginMgrHelper keep one persistent
 * object that tracks whether any web component holds focus and uninitializes the plugin on quit.
 */
using System;
using UnityEngine;

namespace CEF
{
    internal abstract class NdWebContent : MonoBehaviour, IWebContent
    {
        public abstract void Render();

        /// <summary>
        /// Null until the first Open call and again after Release; most forwarding methods return
        /// quietly while it is null.
        /// </summary>
        protected WebView webView;

        /// <summary>
        /// Bit set of MK_ flags sent as the low word of wParam. For example, Ctrl held with the
        /// left button gives 0x0008 | 0x0001 = 0x0009.
        /// </summary>
        protected uint mkState = 0;
        protected int wheelScaletor = 50;


        protected Vector3 lastMousePosition = Vector3.zero;
        protected bool bMouseDownValid = false;
        protected bool bActiveInput = false;
        protected bool _bFocus = false;
        protected bool bScrollActive = false;


        /// <summary>
        /// Kept so Reload can repeat the last open. SetUrls overwrites all three together, so only
        /// one kind of content is remembered.
        /// </summary>
        protected string webUrl = string.Empty;
        protected string toolUrl = string.Empty;
        protected string resUrl = string.Empty;

        private ContentType _contentType = ContentType.Unknown;
        public ContentType ContentType
        {
            get { return _contentType; }
        }

        public  int Width
        {
            get { return webView != null ? webView.Width : 0; }
        }

        public int Height
        {
            get { return webView != null ? webView.Height : 0; }
        }

        public int ViewID
        {
            get { return webView != null ? webView.ViewId : 0; }
        }

        public bool isFocus
        {
            get { return _bFocus; }
        }

        public bool IsLoaded
        {
            get { return webView != null && webView.IsLoaded; }
        }

        protected virtual void ViewClear() { }

        public  virtual bool IsValidTexture
        {
            get { return false; }
        }

        public virtual Texture MainTexture { get; }
        #region WebEvents
        /// <summary>
        /// Standard Win32 window message and key-state codes. The core expects them in its
        /// RenderWindowProc call.
        /// </summary>
        private const uint WM_SETFOCUS = 0x0007;
        private const uint WM_KILLFOCUS = 0x0008;
        private const uint WM_MOUSEMOVE = 0x0200;
        private const uint WM_LBUTTONDOWN = 0x0201;
        private const uint WM_LBUTTONUP = 0x0202;
        private const uint WM_RBUTTONDOWN = 0x0204;
        private const uint WM_RBUTTONUP = 0x0205;
        private const uint WM_MBUTTONDOWN = 0x0207;
        private const uint WM_MBUTTONUP = 0x0208;
        private const uint WM_MOUSEWHEEL = 0x020A;
        private const uint WM_MOUSELEAVE = 0x02A3;
        //mouse and key status
        private const uint MK_LBUTTON = 0x0001;
        private const uint MK_RBUTTON = 0x0002;
        private const uint MK_SHIFT = 0x0004;
        private const uint MK_CONTROL = 0x0008;
        private const uint MK_MBUTTON = 0x0010;

        public bool IsFocus { get { return _bFocus; } }

        protected virtual void OnWordcardLoadReady(bool set) { }
        public bool OpenUrl(string url, int browserWidth, int browserHeight, bool flash, string language)
        {
            _contentType = ContentType.CustomUrl;
            return InternalOpenUrl(url, browserWidth, browserHeight, flash, language);
        }

        /// <summary>
        /// A view is taken from the cache even when url is empty, and the method then returns false
        /// with the view held but not shown.
        /// </summary>
        private bool InternalOpenUrl(string url, int browserWidth, int browserHeight, bool flash, string language)
        {
            SetUrls(url, string.Empty, string.Empty);
            if (webView == null) webView = ViewCache.Get();
            if (webView == null)
            {
                Debug.LogError("NdWebContent webView is null!");
                return false;
            }
            if (string.IsNullOrEmpty(url)) return false;
            webView.gameObject.SetActive(true);
            webView.LoadUrl(url, browserWidth, browserHeight, flash, language);
            return true;
        }

        /// <summary>
        /// The URLs are recorded before validation, so a failed call still changes what Reload
        /// would use. The raycast filter is added once and later lets WebPluginMgrHelper test the
        /// pointer against it.
        /// </summary>
        public bool OpenWordCard(string tUrl, string rsUrl, int browserWidth, int browserHeight, string language)
        {
            SetUrls(string.Empty, rsUrl, tUrl);
            if (webView == null) webView = ViewCache.Get();
            if (webView == null) return false;
            if (string.IsNullOrEmpty(tUrl) || string.IsNullOrEmpty(rsUrl)) return false;
            var filter = gameObject.GetComponent<RawImageRaycastFilter>();
            if( filter == null )
            {
                gameObject.AddComponent<RawImageRaycastFilter>();
            }
            _contentType = ContentType.WordCard;
            webView.gameObject.SetActive(true);
            // Subclasses learn whether this open will be a full tool-page load (true) or only a
            // script run.
            OnWordcardLoadReady(webView.IsLoadWordcardFist);
            webView.LoadWordCard(toolUrl, resUrl, browserWidth, browserHeight, false, language);
            return true;
        }

        /// <summary>
        /// call when reload wordcard
        /// </summary>
        public bool OpenReadAound(string tUrl, string rsUrl, int browserWidth, int browserHeight, string language)
        {
            ResetWordCard();
            return OpenWordCard(tUrl, rsUrl, browserWidth, browserHeight, language);
        }

        public bool GoForward()
        {
            return webView.GoForward();
        }

        public bool GoBack()
        {
            return webView.GoBack();
        }

        public void GetSource()
        {
            webView.GetSource();
        }

        public void GetText()
        {
            webView.GetText();
        }

        /// <summary>
        /// Repeats the last open on the current view. Word cards are forced to a full load via
        /// refresh and OnWordcardLoadReady(true), while plain URLs keep the view's Flash flag and
        /// language.
        /// </summary>
        public void Reload()
        {
            if (webView == null || webView.Width <= 0 || webView.Height <= 0)
            {
                var localwidth = webView == null ? 0 : webView.Width;
                var localheight = webView == null ? 0 : webView.Height;
                Debug.LogError("RefreshWordCard Args Error, webView == null ? : " 
                    +(webView == null).ToString() + ", width: " + localwidth 
                    +", height: " + localheight);
                return;
            }
            if((ContentType == ContentType.WordCard && (string.IsNullOrEmpty(toolUrl) || string.IsNullOrEmpty(resUrl)))
                || (ContentType != ContentType.WordCard && string.IsNullOrEmpty(webUrl)))
            {
                Debug.LogError("RefreshWordCard Args Error, wbType: " + ContentType
                    + "toolUrl: " + toolUrl + ", resUrl: " + resUrl + ", webUrl: " + webUrl);
                return;
            }
            // Width reads webView.Width here, and the guard above rejected zero, so both values
            // resolve to the view's current size.
            int realWidth = Width == 0 ? webView.Width : Width;
            int realHeight = Height == 0 ? webView.Height : Height;
            
            webView.gameObject.SetActive(true);
            if (ContentType == ContentType.WordCard)
            {
                OnWordcardLoadReady(true);
                webView.LoadWordCard(toolUrl, resUrl, realWidth, realHeight, true, webView.Language);
            }
            else
            {
                webView.LoadUrl(webUrl, realWidth, realHeight, webView.IsFlash, webView.Language);
            }
        }

        public void ResetWordCard()
        {
            if (webView != null) webView.ResetWordCard();
        }

        public void ClearCookies()
        {
            if (webView == null) return;
            webView.ClearCookies();
        }

        public void ClearCookies(string url, string cookies)
        {
            if (webView == null) return;
            webView.ClearCookies(url, cookies);
        }

        public void Zoom(int percentage)
        {
            if (webView == null) return;
            webView.Zoom(percentage);
        }

        public void Send(uint nMessage, IntPtr wParam, IntPtr lParam)
        {
            if (webView == null) return;
            webView.Send(nMessage, wParam, lParam);
        }

        private void SetUrls(string url, string resUrl, string toolUrl)
        {
            webUrl = url;
            this.resUrl = resUrl;
            this.toolUrl = toolUrl;
        }

        /// <summary>
        /// Input is ignored until the view has loaded. SetMkState runs first so every message sent
        /// this frame carries up-to-date modifier and button flags.
        /// </summary>
        public virtual void OnEvent()
        {
            if (webView == null || !webView.IsLoaded) return;
            SetMkState();
            OnMouseKeyEvents();
            if(IsMousePositionInRectangle()) OnMouseWheelEvents();
            OnKeyInputEvent();
        }

        public void ChangeUrl(string url, bool flash)
        {
            if (webView == null) return;
            webView.ChangeUrl(url, flash);
        }

        public void ChangeRenderSize(int width, int height)
        {
            if (webView == null) return;
            webView.ChangeRendeSize(width, height);
        }

        /// <summary>
        /// The WebView goes back to ViewCache, which decides whether to keep the core view.
        /// ViewClear runs after the reference is dropped so subclasses can reset their own state.
        /// </summary>
        public virtual void Release(bool releasecore)
        {
            if (webView == null) return;
            ViewCache.Release(webView.ViewId, releasecore);
            webView = null;
            ViewClear();
        }

        public void SetViewVisible(bool active)
        {
            if (webView == null) return;
            webView.gameObject.SetActive(active);
        }
        
        public bool IsReleasedView()
        {
            return webView == null;
        }
        #endregion

        #region Unity Helper
        public virtual Vector2 GetComponentSize()
        {
            return Vector2.zero;
        }

        public virtual bool IsMousePositionInRectangle()
        {
            return false;
        }

        #endregion

        #region AutoMouseKeyEvent
        /// <summary>
        /// Packs two values the Win32 way: low in bits 0-15, high shifted into bits 16 and up. For
        /// x=10 and y=20 the result is (20&lt;&lt;16) | 10 = 1310730.
        /// </summary>
        protected IntPtr MakeParam(int low, int high)
        {
            return new IntPtr(LOWORD(low) | HIWORD(high));
        }

        protected int LOWORD(int value)
        {
            return ((value) & 0xFFFF);
        }

        /// <summary>
        /// Places the value into the high word rather than extracting it, and does not mask it
        /// first.
        /// </summary>
        protected int HIWORD(int value)
        {
            return ((value) << 16);
        }

        /// <summary>
        /// Left and Middle map to their own messages; any other button value, None included, sends
        /// the right-button message.
        /// </summary>
        protected void SendMouseKeyEvent(int x, int y, Mouse_Button btnType, bool mouseUp, int clickCount)
        {
            var wparam = MakeParam((int)mkState, 0);
            var lparam = MakeParam(x, y);
            var nmessage = mouseUp ? (btnType == Mouse_Button.Left ? WM_LBUTTONUP : btnType == Mouse_Button.Middle ? WM_MBUTTONUP : WM_RBUTTONUP)
                                    : (btnType == Mouse_Button.Left ? WM_LBUTTONDOWN : btnType == Mouse_Button.Middle ? WM_MBUTTONDOWN : WM_RBUTTONDOWN);
            var rs = SendMessageToPlugin(nmessage, wparam, lparam);
        }

        protected void SendMouseMoveEvent(int x, int y)
        {
            var wparam = MakeParam((int)mkState, 0);
            var lparam = MakeParam(x, y);
            var ret = SendMessageToPlugin(WM_MOUSEMOVE, wparam, lparam);
        }

        protected void SendMouseWheelEvent(int x, int y, Vector2 delta)
        {
            // The wheel delta travels in the high word of wParam: delta.y = 120 with no flags
            // gives 120<<16 = 7864320.
            var wparam = MakeParam((int)mkState, (int)delta.y);
            var lparam = MakeParam(x, y);
            SendMessageToPlugin(WM_MOUSEWHEEL, wparam, lparam);
        }

        protected bool SendMessageToPlugin(uint nMessage, IntPtr wParam, IntPtr lParam)
        {
            return NdWebCoreKit.RenderWindowProc(webView.ViewId, nMessage, wParam, lParam);
        }

        /// <summary>
        /// Characters are forwarded only while this content has focus and no IME composition is in
        /// progress. Each character of the frame's input string is posted to the view's native
        /// window handle.
        /// </summary>
        private void OnKeyInputEvent()
        {
            if (!_bFocus) return;
            var compStr = Input.compositionString;
            if (string.IsNullOrEmpty(compStr))
            {
                if (!string.IsNullOrEmpty(Input.inputString))
                {
                    var c = Input.inputString;
                    foreach(var i in c)
                    {
                        QuariVikLib.Instance.PostChar(webView.Hwnd, i);
                    }
                }
            }
        }

        /// <summary>
        /// When no key or button is held, the flags reset to 0. Ctrl and Shift are tracked
        /// independently, but the mouse buttons share one else-if chain, so at most one button
        /// change is recorded per frame, checked left, then right, then middle.
        /// </summary>
        protected void SetMkState()
        {
            if (!Input.anyKey) mkState = 0;
            if (Input.GetKeyDown(KeyCode.RightControl) || Input.GetKeyDown(KeyCode.LeftControl))
            {
                mkState |= MK_CONTROL;
            }
            else if ((Input.GetKeyUp(KeyCode.RightControl) || Input.GetKeyUp(KeyCode.LeftControl)))
            {
                mkState &= ~MK_CONTROL;
            }
            //
            if (Input.GetKeyDown(KeyCode.RightShift) || Input.GetKeyDown(KeyCode.LeftShift))
            {
                mkState |= MK_SHIFT;
            }
            else if ((Input.GetKeyUp(KeyCode.RightShift) || Input.GetKeyUp(KeyCode.LeftShift)))
            {
                mkState &= ~MK_SHIFT;
            }
            //
            if (Input.GetKeyDown(KeyCode.Mouse0)) mkState |= MK_LBUTTON;
            else if (Input.GetKeyUp(KeyCode.Mouse0)) mkState &= ~MK_LBUTTON;
            else if (Input.GetKeyDown(KeyCode.Mouse1)) mkState |= MK_RBUTTON;
            else if (Input.GetKeyUp(KeyCode.Mouse1)) mkState &= ~MK_RBUTTON;
            else if (Input.GetKeyDown(KeyCode.Mouse2)) mkState |= MK_MBUTTON;
            else if (Input.GetKeyUp(KeyCode.Mouse2)) mkState &= ~MK_MBUTTON;
            
        }

        /// <summary>
        /// When several buttons change in the same frame, left wins over right, and right over
        /// middle.
        /// </summary>
        protected Mouse_Button GetMouseButton()
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)) return Mouse_Button.Left;
            if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(1)) return Mouse_Button.Right;
            if (Input.GetMouseButtonDown(2) || Input.GetMouseButtonUp(2)) return Mouse_Button.Middle;
            return Mouse_Button.None;
        }

        /// <summary>
        /// mouse key move
        /// </summary>
        private void OnMouseKeyEvents()
        {
            //mouse key down
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
            {
                if (IsMousePositionInRectangle())
                {
                    _bFocus = true;
                    bActiveInput = true;
                    SendMessageToPlugin(WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);
                    OnMouseKeyDown();
                }
            }
            //mouse key up
            else if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            {
                if (bActiveInput) OnMouseKeyUp();
                bActiveInput = false;
                if (!IsMousePositionInRectangle())
                {
                    _bFocus = false;
                    bScrollActive = false;
                    SendMessageToPlugin(WM_KILLFOCUS, IntPtr.Zero, IntPtr.Zero);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    bScrollActive = true;
                }
            }
            //mouse move
            else
            {
                OnMouseKeyMoving();
            }
        }

        protected abstract void OnMouseKeyDown();
        protected abstract void OnMouseKeyUp();
        protected abstract void OnMouseKeyMoving();
        protected abstract void OnMouseWheelEvents();
        #endregion

        /// <summary>
        /// Removes only this component, not its GameObject.
        /// </summary>
        public void Destroy()
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Creates the persistent PluginMgrHelper object once per run; later Init calls return
    /// immediately.
    /// </summary>
    internal class InternalPluginHelper
    {
        private static bool _bInit = false;
        public static bool UntializeOnApplicationQuit { get; set; } = false;
        public static bool ActiveFocus { get; set; } = false;
        public static void Init()
        {
            if (_bInit) return;
            _bInit = true;
            var mono = new GameObject("PluginMgrHelper");
            var helper = mono.AddComponent<WebPluginMgrHelper>();
            UnityEngine.Object.DontDestroyOnLoad(mono);
        }
    }


    public class WebPluginMgrHelper : MonoBehaviour
    {
        /// <summary>
        /// Checks the first active component whose rectangle contains the pointer. If it has a
        /// RawImageRaycastFilter, the filter decides using the main camera; otherwise the pointer
        /// counts as inside.
        /// </summary>
        public static bool IsMouseInputActiveInWebComponent
        {
            get
            {
                bool ret = false;
                var lsActiveComps = WebComponentsMgr.Instance.GetActiveInHierarchyComponents();
                for (int i = 0; i < lsActiveComps.Count; i++)
                {
                    var comp = lsActiveComps[i];
                    if (comp.WebComponent.WebContent.IsMousePositionInRectangle())
                    {
                        var filter = comp.gameObject.GetComponent<RawImageRaycastFilter>();
                        if( filter != null )
                        {
                            ret = filter.IsRaycastLocationValid(Input.mousePosition, Camera.main);
                        }
                        else
                        {
                            ret = true;
                        }
                        break;
                    }
                }
                return ret;
            }
        }

        public static bool IsAnyWebComponentActiveFocus
        {
            get
            {
                return InternalPluginHelper.ActiveFocus;
            }
        }

        /// <summary>
        /// On any mouse release, ActiveFocus is recomputed as whether the pointer lies over an
        /// active web component, so presses alone never change it.
        /// </summary>
        void Update()
        {
            if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            {
                //check is web focus
                bool bFocus = false;
                var lsActiveComps = WebComponentsMgr.Instance.GetActiveInHierarchyComponents();
                for (int i = 0; i < lsActiveComps.Count; i++)
                {
                    var comp = lsActiveComps[i];
                    if (comp.WebComponent.WebContent.IsMousePositionInRectangle())
                    {
                        bFocus = true;
                        break;
                    }
                }
                InternalPluginHelper.ActiveFocus = bFocus;
            }
        }

        /// <summary>
        /// IsQuitting is set before WebPluginMgr.UnInit runs; the editor-only release follows only
        /// if the WebPluginMgr setting enables it.
        /// </summary>
        private void OnApplicationQuit()
        {
            QuariVikLib.Instance.IsQuitting = true;
            WebPluginMgr.UnInit();
            if(WebPluginMgr.DefaultReleaseWindowProcInUnityEditorOnApplicationQuit) QuariVikLib.Instance.ReleaseInUnityEditor(); 
        }
    }
}
