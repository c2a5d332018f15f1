/*
 * Drives an embedded web view shown through a RawImage by wrapping an IWebComponent. Awake creates
 * the component, which adds a SymeVanUIRawImage and registers this object with WebComponentsMgr
 * under its hash code. The open methods subscribe a fixed set of native event handlers and then
 * open content. Update and LateUpdate call the component's OnEvent and Render each frame while the
 * object is active. Each handler reads the view id from its JSON, drops events for other views,
 * and forwards the rest through OnUrlResponse. Most public operations do nothing, or return false,
 * until WebPluginMgr reports it is initialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using HsCursor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Task = ND3DPPTCommon.Task;

namespace CEF
{
    /// <summary>
    /// UI版的web插件，支持url格式和网页链接
    /// </summary>
    public class NdWebUIComponent : MonoBehaviour
    {
        /// <summary>
        /// Index arguments for the GetSystemMetrics import below.
        /// </summary>
        private const int SmCxscreen = 0;
        private const int SmCyscreen = 1;
        [SerializeField]
        private bool _loadOnStart = false;
        [SerializeField]
        private UrlType _urlType = UrlType.Custom;
        [SerializeField]
        private string _url = "https://www.baidu.com";
        [SerializeField]
        private string _resUrl = "";

        /// <summary>
        /// Passed unchanged to every open call on the web component.
        /// </summary>
        [SerializeField]
        public string Language { get; set; } = "";//简繁转换

        /// <summary>
        /// Receives every UrlResponse that passes a handler's view-id check, including load
        /// failures, which are marked unsuccessful.
        /// </summary>
        [SerializeField]
        public OnUrlResponseEvent OnUrlResponse = new OnUrlResponseEvent();

        /// <summary>
        /// Receives the message id and the raw JSON of copy-data events addressed to this view.
        /// </summary>
        [SerializeField]
        public OnReceiveCopyDataEvent OnReceiveCopyData =
            new OnReceiveCopyDataEvent();

        /// <summary>
        /// Null until InitializeComponent runs and again after DoDestroy; GoBack, GoForward,
        /// IsFocus and viewID dereference it without a check.
        /// </summary>
        protected IWebComponent _webComponent;

        public IWebComponent WebComponent => _webComponent;
        public UrlType urlType => _urlType;

        public bool IsFocus => _webComponent.IsFocus;

        public int viewID => _webComponent.ViewID;

        /// <summary>
        /// False whenever no web content exists yet, for example before any open call.
        /// </summary>
        public bool IsLoaded => (_webComponent.WebContent != null) && _webComponent.WebContent.IsLoaded;

        [DllImport("user32")]
        private static extern int GetSystemMetrics(int nIndex);

        //缩略图存储
        public static void ThumbnailSave(string url, string path)
        {
            // Static, so it needs no component instance; it silently does nothing before the
            // plugin is initialized.
            if (!WebPluginMgr.IsInitialize) return;
            QuariVikLibCore.Instance.ThumbnailSave(url, path);
        }

        /// <summary>
        /// Linear color space gets the web material from Resources; any other space sets null,
        /// which restores the default UI material. Nothing happens without a RawImage.
        /// </summary>
        public void SetColorSpace(ColorSpace colorSpace)
        {
            var rawImg = GetComponent<RawImage>();
            if (rawImg == null) return;
            if (colorSpace == ColorSpace.Linear)
            {
                rawImg.material = Resources.Load<Material>("LorveRex/UI-WebMaterial");
            }
            else
            {
                rawImg.material = null;
            }
        }

        /// <summary>
        /// Order matters: RegisterEvent also creates the component, so it must precede the open
        /// call. Backslashes become forward slashes, e.g. "C:\pages\a.html" becomes
        /// "C:/pages/a.html". The Swf flag is true only for UrlType.Swf.
        /// </summary>
        public virtual bool OpenUrl(string url, int width, int height, UrlType type)
        {
            if (!WebPluginMgr.IsInitialize) return false;
            if (!IsSizeValid(width, height)) return false;

            RegisterEvent();
            SetInputImeComposition();
            _urlType = type;

            TryDeleteRaycastFilter();
            return _webComponent.OpenUrl(url.Replace("\\", "/"), width, height, type == UrlType.Swf, Language);
        }

        //打开微词卡
        public virtual bool OpenWordCard(string toolUrl, string resUrl, int width, int height)
        {
            if (!WebPluginMgr.IsInitialize) return false;
            if (!IsSizeValid(width, height)) return false;

            // Unlike OpenUrl, this path leaves any RawImageRaycastFilter in place.
            RegisterEvent();
            SetInputImeComposition();
            // An existing word card is reused. One is reset only when the previous content was of
            // another type.
            if (urlType != UrlType.WorldCard)
            {
                //先关闭微词卡
                ResetWordCard();
            }

            _urlType = UrlType.WorldCard;
            return _webComponent.OpenWordCard(toolUrl, resUrl, width, height, Language);
        }

        /// <summary>
        /// 加载Js执行，在页面加载前
        /// </summary>
        public void LoadJs(string jscode)
        {
            // Skips the plugin-initialization check that most other calls make; it only needs the
            // component to exist.
            if (_webComponent == null) return;
            NdWebCoreKit.LoadJs(_webComponent.ViewID, jscode);
        }

        /// <summary>
        /// 在页面加载完成后，执行js
        /// </summary>
        public void ExecuteJs(string jscode)
        {
            if (_webComponent == null) return;
            NdWebCoreKit.ExecuteJs(_webComponent.ViewID, jscode);
        }

        protected virtual void OnPopupUrl(string resp)
        {
            // Only an absolute http or https eventData is passed to the system browser; anything
            // else is ignored.
            UrlPopupInfo info = JsonUtility.FromJson<UrlPopupInfo>(resp);
            if (info == null || !IsWebUrl(info.eventData)) return;
            Application.OpenURL(info.eventData);
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri)) return false;
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }

        //返回
        public bool GoBack()
        {
            // Returns whatever the component reports; it does no initialization check of its own.
            return _webComponent.GoBack();
        }

        //前进
        public bool GoForward()
        {
            return _webComponent.GoForward();
        }

        //获取页面源码
        public void GetSource()
        {
            _webComponent.GetSource();
        }

        //获取页面文本
        public void GetText()
        {
            _webComponent.GetText();
        }

        //关闭微词卡
        public void ResetWordCard()
        {
            if (!WebPluginMgr.IsInitialize) return;
            _webComponent.ResetWordCard();
        }

        //全局清理cookies
        public void ClearCookies()
        {
            if (!WebPluginMgr.IsInitialize) return;
            _webComponent.ClearCookies();
        }

        //按域名清理cookies
        public void ClearCookies(string url, string cookies)
        {
            if (!WebPluginMgr.IsInitialize) return;
            _webComponent.ClearCookies(url, cookies);
        }

        //页面内容缩放
        public void Zoom(int percentage)
        {
            // The percentage is forwarded unchanged, with no range check here.
            if (!WebPluginMgr.IsInitialize) return;
            _webComponent.Zoom(percentage);
        }

        /// <summary>
        /// 朗读
        /// </summary>
        public virtual bool OpenReadAloud(string toolUrl, string resUrl, int width, int height)
        {
            // Unlike OpenUrl, this does not switch IME composition on, and it removes the raycast
            // filter after opening instead of before.
            if (!WebPluginMgr.IsInitialize) return false;
            if (!IsSizeValid(width, height)) return false;

            RegisterEvent();
            _urlType = UrlType.Reading;
            var ret = _webComponent.OpenReadAound(toolUrl, resUrl, width, height, Language);
            TryDeleteRaycastFilter();
            return ret;
        }

        private void TryDeleteRaycastFilter()
        {
            // Unity's Destroy takes effect at the end of the frame, so the filter is still present
            // for the rest of this frame.
            var filter = gameObject.GetComponent<RawImageRaycastFilter>();
            if ((filter != null))
            {
                Destroy(filter);
            }
        }

        #region WebComponent方法重载

        /// <summary>
        /// 转到路由
        /// </summary>
        public void ChangeUrl(string url, bool falsh)
        {
            if (!WebPluginMgr.IsInitialize) return;
            // Handlers are subscribed again, so a component that was closed gets its callbacks
            // back when navigating.
            RegisterEvent();
            _webComponent.ChangeUrl(url, falsh);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void Reload()
        {
            if (!WebPluginMgr.IsInitialize) return;
            RegisterEvent();
            _webComponent.Reload();
        }

        //关闭
        public void Close()
        {
            if (!WebPluginMgr.IsInitialize) return;
            // Handlers are removed before closing, so no callbacks reach this object for the
            // closed view. The component object itself is kept for reuse.
            UnRegisterEvent();
            _webComponent.Close();
        }

        //修改渲染显示大小 :注意纹理的大小最好设置2的幂
        public void ChangeRenderSize(int width, int height)
        {
            if (!WebPluginMgr.IsInitialize) return;
            if (!IsSizeValid(width, height)) return;
            // Resizing needs existing web content, so it is ignored until something has been
            // opened.
            if (_webComponent == null || _webComponent.WebContent == null)
                return;
            _webComponent.ChangeRenderSize(width, height);
        }

        /// <summary>
        /// TSaccessToken传递
        /// </summary>
        public void SendData(uint nMessage, IntPtr wParam, IntPtr lParam)
        {
            if (!WebPluginMgr.IsInitialize) return;
            _webComponent.Send(nMessage, wParam, lParam);
        }

        #endregion

        private bool IsSizeValid(int width, int height)
        {
            // Returns true for any width and height, including zero or negative values, so the
            // size checks in the callers never stop them.
            return true;
        }

        /// <summary>
        /// Subclass hook; it runs in Awake before InitializeComponent, so _webComponent is still
        /// null on the first Awake.
        /// </summary>
        protected virtual void OnAwake()
        {
        }

        protected virtual void DoStart()
        {
            if (_loadOnStart)
            {
                // The rect size is truncated to ints, e.g. 800.7 x 450.2 becomes 800 x 450.
                var size = GetComponent<RectTransform>().rect;
                var width = (int) size.width;
                var height = (int) size.height;
                if (_urlType == UrlType.WorldCard)
                {
                    OpenWordCard(_url, _resUrl, width, height);
                }
                else if (_urlType == UrlType.Reading)
                {
                    OpenReadAloud(_url, _resUrl, width, height);
                }
                else
                {
                    OpenUrl(_url, width, height, _urlType);
                }
            }
        }

        private void SetInputImeComposition()
        {
            // Turns on IME composition so text typed with an input method can reach the page.
            Input.imeCompositionMode = IMECompositionMode.On;
        }
 
        /// <summary>
        /// Adds a SymeVanUIRawImage the first time only; later calls reuse the existing component
        /// and registration.
        /// </summary>
        protected void InitializeComponent()
        {
            if (_webComponent == null)
            {
                _webComponent = new WebComponent(gameObject.AddComponent<SymeVanUIRawImage>());
                WebComponentsMgr.Instance.Add(GetHashCode(), this);
            }
        }

        public virtual void DoDestroy()
        {
            // Close returns early while the plugin is uninitialized, so in that case handlers stay
            // registered. The component is still destroyed and nulled, which makes Update and
            // LateUpdate skip afterwards.
            Close();
            _webComponent?.Destroy();
            _webComponent = null;
        }

        protected virtual void RegisterEvent()
        {
            // Creates the component if needed, then subscribes twelve handlers. This runs on every
            // open, ChangeUrl and Reload call.
            InitializeComponent();
            //加载失败
            _webComponent.RegisterEvent(30002,
                OnLoadUrlFailed);

            //加载完成
            _webComponent.RegisterEvent(30005,
                OnCompleteUrlLoaded);

            //URL切换
            _webComponent.RegisterEvent(30001, OnUrlChanged);

            //弹窗提示
            _webComponent.RegisterEvent(30003, OnUrlPopup);

            //课程播放
            _webComponent.RegisterEvent(30004,
                OnCompleteCoursePlayerLoaded);

            //交互题反馈
            _webComponent.RegisterEvent(1024, OnQuestionAction);

            //微词卡完成
            _webComponent.RegisterEvent(8,
                OnCompleteWordCardLoaded);

            //MicroBit完成
            _webComponent.RegisterEvent(40001,
                OnCompleteWordCardLoaded);

            //接受客户端发送过来的数据
            _webComponent.RegisterEvent(74,
                OnReceiveCopyDataCallback);

            //光标变化
            _webComponent.RegisterEvent(1025,
                OnReceiveCursorChange);

            //前端加载状态
            _webComponent.RegisterEvent(40006,
                OnReceiveLoadingState);

            // Other notifications are forwarded as ResponseAct.Invoke.
            _webComponent.RegisterEvent(40003,
                OnReceiveInvokeNotify);
        }

        protected virtual void UnRegisterEvent()
        {
            // Each removal mirrors a registration in RegisterEvent, using the same event id and
            // handler.
            if (_webComponent == null)
                return;
            _webComponent.RemoveEvent(30002, OnLoadUrlFailed);
            _webComponent.RemoveEvent(30005,
                OnCompleteUrlLoaded);
            _webComponent.RemoveEvent(30001, OnUrlChanged);
            _webComponent.RemoveEvent(30003, OnUrlPopup);
            _webComponent.RemoveEvent(30004,
                OnCompleteCoursePlayerLoaded);
            _webComponent.RemoveEvent(1024, OnQuestionAction);
            _webComponent.RemoveEvent(8,
                OnCompleteWordCardLoaded);
            _webComponent.RemoveEvent(40001,
                OnCompleteWordCardLoaded);
            _webComponent.RemoveEvent(74,
                OnReceiveCopyDataCallback);
            _webComponent.RemoveEvent(1025,
                OnReceiveCursorChange);
            _webComponent.RemoveEvent(40006,
                OnReceiveLoadingState);
            _webComponent.RemoveEvent(40003,
                OnReceiveInvokeNotify);
        }

        #region MonoBehaviour

        // Use this for initialization
        void Awake()
        {
            OnAwake();
            InitializeComponent();
        }

        private void OnEnable()
        {
            // Puts back the registration that OnDisable removes. Unity runs Awake first, so
            // _webComponent exists here on the first enable.
            WebComponentsMgr.Instance.Add(GetHashCode(), this);
            _webComponent.SetViewVisible(true);
        }

        private void OnDisable()
        {
            WebComponentsMgr.Instance.Remove(GetHashCode());
            // Null-conditional because DoDestroy may already have cleared the component.
            _webComponent?.SetViewVisible(false);
        }

        void Start()
        {
            DoStart();
        }

        private void OnDestroy()
        {
            DoDestroy();
        }

        private void LateUpdate()
        {
            // Rendering in LateUpdate runs after Update has pumped events in the same frame.
            if (_webComponent == null || !gameObject.activeInHierarchy)
                return;
            _webComponent.Render();
        }

        // Update is called once per frame
        void Update()
        {
            if (_webComponent == null || !gameObject.activeInHierarchy)
                return;
            _webComponent.OnEvent();
        }

        #endregion

        private int GetViewIdFromResp(string resp)
        {
            RespJsonViewid entity = JsonUtility.FromJson<RespJsonViewid>(resp);
            // Every handler relies on this to route events. A JSON without an id field yields the
            // default 0.
            return entity.id;
        }

        protected void OnReceiveCursorChange(string val)
        {
            try
            {
                var entity = JsonUtility.FromJson<RespMsgCursor>(val);
                // The cursor changes only when the event belongs to this view and the mouse is
                // over its content.
                if (entity.id == viewID &&
                    _webComponent.WebContent.IsMousePositionInRectangle())
                {
                    HardCursor.SetCursor(HardCursor.ConvertCursorID(entity.eventData.CursorType));
                }
            }
            finally
            {
            }
        }

        //拉齐统一的回调处理
        protected virtual void OnReceiveLoadingState(string resp)
        {
            var viewId = GetViewIdFromResp(resp);
            if (viewId == viewID)
            {
                // Unlike the other handlers, this passes the parsed RespLoadingState rather than
                // the raw string.
                var info = JsonUtility.FromJson<RespLoadingState>(resp);
                OnCompleteActionCall(new UrlResponse(gameObject, true, ResponseAct.UpdateLoadingState, info),
                    $"===> OnReceiveLoadingState, viewID: {viewId}");
            }
        }

        protected virtual void OnLoadUrlFailed(string resp)
        {
            var viewId = GetViewIdFromResp(resp);
            if (viewId == viewID)
            {
                // Reported as UrlLoaded with success false, so listeners tell failures from
                // completions by that flag.
                OnCompleteActionCall(new UrlResponse(gameObject, false, ResponseAct.UrlLoaded, resp),
                    $"===> OnLoadUrlFailed, viewID: {viewId}");
            }
        }

        private void OnUrlPopup(string resp)
        {
            var viewId = GetViewIdFromResp(resp);
            if (viewId == viewID)
            {
                OnCompleteActionCall(new UrlResponse(gameObject,
                        true,
                        ResponseAct.UrlPopup, resp),
                    $"=====> OnUrlPopup, viewID: {viewId}");
            }
        }

        private void OnCompleteUrlLoaded(string resp)
        {
            var viewId = GetViewIdFromResp(resp);
            // Word card views are excluded here; OnCompleteWordCardLoaded reports their completion
            // instead. Either way only one path raises UrlLoaded.
            if (viewId == viewID && urlType != UrlType.WorldCard)
            {
                OnCompleteActionCall(new UrlResponse(gameObject,
                        true,
                        ResponseAct.UrlLoaded, resp),
                    $"=====> OnCompleteUrlLoaded, viewID: {viewId}");
            }
        }

        private void OnUrlChanged(string resp)
        {
            var viewId = GetViewIdFromResp(resp);
            if (viewId == viewID)
            {
                OnCompleteActionCall(new UrlResponse(gameObject,
                        true,
                        ResponseAct.UrlChange, resp),
                    $"==> OnUrlChanged, viewID: {viewID}");
            }
        }

        private void OnCompleteCoursePlayerLoaded(string resp)
        {
            var viewId = GetViewIdFromResp(resp);
            if (viewId == viewID && urlType != UrlType.WorldCard)
            {
                OnCompleteActionCall(new UrlResponse(gameObject,
                        true,
                        ResponseAct.UrlLoaded,
                        resp),
                    $"==> OnCompleteCoursePlayerLoaded, viewID: {viewId}");
            }
        }

        //交互题响应结果
        private void OnQuestionAction(string resp)
        {
            var respViewId = GetViewIdFromResp(resp);
            if (viewID == respViewId)
            {
                OnCompleteActionCall(new UrlResponse(gameObject,
                        true, ResponseAct.QuestionAction,
                        resp),
                    $"==> OnQuestionAction, viewID: {viewID}, val: {resp}");
            }
        }

        private void OnCompleteWordCardLoaded(string resp)
        {
            var viewId = GetViewIdFromResp(resp);
            // Serves both the word card and MicroBit completion events, but only for a view
            // currently in word card mode.
            if (viewId == viewID && urlType == UrlType.WorldCard)
            {
                OnCompleteActionCall(new UrlResponse(gameObject,
                        true,
                        ResponseAct.UrlLoaded,
                        resp),
                    $"==> OnInvokeCEFInfo, viewID: {viewId}");
            }
        }

        private void OnReceiveInvokeNotify(string resp)
        {
            var viewId = GetViewIdFromResp(resp);
            if (viewId == viewID)
            {
                OnCompleteActionCall(new UrlResponse(gameObject,
                        true, ResponseAct.Invoke,
                        resp),
                    $"==> OnJsInvoke, viewID: {viewId}");
            }
        }

        protected void OnCompleteActionCall(UrlResponse data, string log)
        {
            // The response goes through an ND3DPPTCommon Task wrapping the CompleteActionCall
            // enumerator, not through a direct call.
            var task = new Task(CompleteActionCall(data, log), true);
        }

        IEnumerator CompleteActionCall(UrlResponse data, string log)
        {
            // Popup responses are logged and invoked only after the enumerator yields once. Every
            // other action is logged and invoked in the first step.
            if (data.action == ResponseAct.UrlPopup)
            {
                yield return 1;
                LogUtil.Info(log);
                OnUrlResponse.Invoke(data);
            }
            else
            {
                LogUtil.Info(log);
                OnUrlResponse.Invoke(data);
            }
        }

        /// <summary>
        /// OnReceiveCopyData.Invoke  监听数据回调
        /// </summary>
        private void OnReceiveCopyDataCallback(int nMessage, string json)
        {
            // Copy data bypasses OnUrlResponse. The message id and the untouched JSON go to
            // OnReceiveCopyData.
            var respViewId = GetViewIdFromResp(json);
            if (respViewId == viewID)
            {
                OnReceiveCopyData.Invoke(nMessage, json);
            }
        }
    }
}
