/*
 * Shows a questionnaire page in an embedded browser dialog, after fetching the page address from a
 * remote key/value store. OnEnter wires up the buttons and the browser component, then IsLoadWep
 * shows the loading panel and calls LoadWeb. LoadWeb gets login data, logging in silently if
 * needed, and Request then sends a GET with an Authorization header. The success or error handler
 * passes one string back to IsLoadWep's lambda, which either shows the no-network panel or opens
 * the first item's value through InitWeb. The page reports through OnReceiveCopyData, and
 * LoadingRunner animates the loading panel meanwhile.
 */
using System;
using ND3DPPTCommon.Extension;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PriviZo.Network.ContentManager;
using EvvoTix.CefHelper;
using BestHTTP;
using PriviZo.Network;
using PriviZo.Network.Login;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.EventSystems;

namespace EltaTix
{
    [UIResInfo (ResPath = "ThirdPlugins/3DPPTEditor/dlgpsqweb.ab", ResName = "DlgPSQWeb.prefab")]
    public class DlgPSQWeb : DlgModelBase
    {
        /// <summary>
        /// Nothing in this class assigns this field except through its attribute; InitWeb sizes the
        /// browser from this rect and does nothing while it is null.
        /// </summary>
        [TransformBind ("Background/WebContent", typeof (RectTransform))]
        private RectTransform _webContentTr;
        
        /// <summary>
        /// AdaptScreenCenter skips positioning while this is null.
        /// </summary>
        [TransformBind ("Background")]
        private RectTransform _showTransformRect; // 设置窗口位置的目标gameObject

        private NdrWebUIComponent _webComponent;
        private GameObject _webContent;

        private Button btnClose;
        private Button btnFlash;

        /// <summary>
        /// IsLoadWep returns early while this flag is set.
        /// </summary>
        private bool _isLoad = false;

        /// <summary>
        /// Refreshed from ContentManager on every LoadWeb and used by Request to build the
        /// Authorization header.
        /// </summary>
        private LoginData loginData;

        private GameObject _NetlessObj;
        private GameObject _webLoadingBg;

        protected override void OnEnter ()
        {
            base.OnEnter ();

            this.AutoSetField (transform);
            _webContent = transform.Find ("Background/WebContent").gameObject;

            _NetlessObj = transform.Find ("Background/NetLess").gameObject;

            _webLoadingBg = transform.Find ("Background/LoadingBg").gameObject;
            // LoadingRunner resets its wave whenever this panel is disabled, so each showing
            // restarts the animation.
            _webLoadingBg.AddComponent<LoadingRunner>();

            btnClose = transform.Find ("Background/BtnClose").GetComponent<Button> ();
            btnClose.onClick.AddListener (OnBtnClose);


            btnFlash = transform.Find ("Background/NetLess/BtnFlash").GetComponent<Button> ();
            btnFlash.onClick.AddListener (OnBtnFlash);

            if (_webContent != null)
            {
                _webComponent = _webContent.AddComponent<NdrWebUIComponent> ();
                _webComponent.SetColorSpace (ColorSpace.Linear);
                // Messages posted by the page arrive here; this is how the dialog learns the
                // questionnaire is visible.
                _webComponent.OnReceiveCopyData.AddListener (OnReceiveCopyData);
            }

            // The component and CEF are set up before IsLoadWep, because a successful fetch ends
            // in InitWeb calling OpenUrl on that component.
            CefHelper.InitializeCef();

            // OnExit removes this handler again, so a closed dialog stops reacting to state
            // changes.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

            IsLoadWep();
            // Positions the window once here; OnRectTransformDimensionsChange repeats it after
            // later size changes.
            AdaptScreenCenter();
        }

        private void OnBtnClose()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Retry from the no-network panel: hides it and runs the fetch again, which shows the
        /// loading panel anew.
        /// </summary>
        private void OnBtnFlash()
        {
            if(_NetlessObj != null)
            {
                _NetlessObj.SetActive(false);
                IsLoadWep();
            }
        }

        /// <summary>
        /// The lambda receives either the raw response body from CommonCallback or the
        /// StatusCode:-1 marker from CommonCallBackError.
        /// </summary>
        private void IsLoadWep()
        {
            if (_isLoad)
            {
                LogHelper.Log("问卷已经在加载中...", LogHelper.LogType.Info);
                return;
            }

            _webLoadingBg.gameObject.SetActive(true); //显示loading页面

            _isLoad = true;
            LoadWeb((string mes) =>
            {
                // CommonCallBackError formats StatusCode:{0} with -1, which gives exactly this
                // string.
                if (mes == "StatusCode:-1")
                {
                    LogHelper.Log("问卷加载失败", LogHelper.LogType.Info);
                    SetNetlessTip();
                }
                else
                {
                    // Fields map by name onto WebDdataList, so a body with "items":[{"key":...,
                    // "value":"<page address>"}] gives items[0].value as the address; with an
                    // empty list nothing is opened and the loading panel stays.
                    WebDdataList webList = JObject.Parse(mes).ToObject<WebDdataList>();
                    if (webList != null && webList.items.Count > 0)
                    {
                        string url = webList.items[0].value;
                        InitWeb(url);
                    }

                }
            });
            _isLoad = false;
        }

        /// <summary>
        /// Needs both panels present; the no-network panel's refresh button leads back to
        /// OnBtnFlash.
        /// </summary>
        private void SetNetlessTip()
        {
            if (_NetlessObj != null && _webLoadingBg != null)
            {
                _webLoadingBg.SetActive(false);
                _NetlessObj.SetActive(true);
            }
        }

        /// <summary>
        /// PreState is the state being left, so any transition out of Edit closes the dialog.
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            if (e.PreState == FSMStateEnum.Edit)
            {
                UIManager.Instance.Close(this);
            }
        }

        /// <summary>
        /// Uses cached login data when present; otherwise sends the request from the silent-login
        /// success callback. On login failure the no-network panel is shown and callback is never
        /// called, and if login succeeds but still yields no data, nothing is sent.
        /// </summary>
        public void LoadWeb(UnityAction<string> callback)
        {
            loginData = ContentManager.Instance._loginData;
            if (loginData != null)
            {
                Request(callback);
            }
            else
            {
                ContentManager.Instance.SilnetLogin(
                delegate ()
                {//无感登录成功回调
                    loginData = ContentManager.Instance._loginData;
                    if (loginData != null)
                    {
                        Request(callback);
                    }
                },
                delegate ()
                {//无感登录失败回调
                    SetNetlessTip();
                });
            }
        }

        /// <summary>
        /// The Authorization header is computed from the same GET method, path and host the request
        /// uses, so these must change together. The query asks for the first 20 keys from offset 0,
        /// plus a total count.
        /// </summary>
        private void Request(UnityAction<string> callback)
        {

            string host = "object-store.example";
            string requestPath = "/v0.1/c/components/8/objects/1/datas/keys?$offset=0&$limit=20&$count=true";
            string Authorization = LoginModule.Instance.GetLoginSHeader(loginData, HTTPMethods.Get, requestPath, host);
            NetworkRequest networkRequest = new NetworkRequest(host, requestPath, CommonCallback, HTTPMethods.Get);
            networkRequest.Headers.Add("Authorization", Authorization);
            networkRequest.Headers.Add("taldanex-app-id", "YOUR_TALDANEX_APP_ID");
            networkRequest.Headers.Add("Content-Type", "application/json");
            networkRequest.onRequestFinishedError = CommonCallBackError;
            // Both result handlers look for callback at index 0 of their args.
            networkRequest.Connect(callback);
        }

        /// <summary>
        /// Decodes the body as UTF-8 and passes the text to the UnityAction&lt;string&gt; found at
        /// args[0]; if none is there the result is dropped.
        /// </summary>
        public void CommonCallback(HTTPRequest request, params object[] args)
        {
            string str = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            if (str != null)
            {
                UnityAction<string> arg = GetArg<UnityAction<string>>(args, 0);
                if (arg != null)
                {
                    arg(str);
                }
            }
        }

        /// <summary>
        /// Every failure collapses to the single StatusCode:-1 marker, so the caller cannot tell
        /// one cause from another.
        /// </summary>
        private void CommonCallBackError(HTTPRequest request, params object[] args)
        {
            Debug.LogError("request = " + request);
            string s = string.Format("StatusCode:{0}", -1);
            UnityAction<string> arg = GetArg<UnityAction<string>>(args, 0);
            if (arg != null)
            {
                arg(s);
            }
        }

        /// <summary>
        /// Returns args[index] cast to T, or default(T) when args is null, too short, or holds no T
        /// at that index; for a delegate type that default is null, which the callers check.
        /// </summary>
        private T GetArg<T>(object[] args, int index)
        {
            if (args != null && args.Length > index)
            {
                object obj = args[index];
                if (obj != null && obj is T)
                {
                    return (T)obj;
                }
            }
            return default(T);
        }

        /// <summary>
        /// The rect size is cut to whole pixels, e.g. 800.7 x 450.2 opens an 800 x 450 page.
        /// </summary>
        public void InitWeb(string url) {
            if (_webContentTr != null)
            {
                LogHelper.Log("## InitWeb: " + url, LogHelper.LogType.Info);
                _webComponent.OpenUrl(url, (int) (_webContentTr.rect.width), (int) (_webContentTr.rect.height), CEF.UrlType.Custom);
            }
        }

        /// <summary>
        /// Undoes OnEnter: drops the state listener, restores the default cursor and closes the
        /// browser if one was created.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();

            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            UIManager.Instance.Close(this);
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

            // Unity's bool conversion treats a destroyed component as false, so a destroyed
            // component is skipped as well.
            if (_webComponent && _webComponent.WebComponent != null)
            {
                _webComponent.Close();
            }
        }

        /// <summary>
        /// Only message 30005 changes the UI; it swaps the loading panel for the page, and
        /// disabling the panel makes LoadingRunner reset its wave.
        /// </summary>
        private void OnReceiveCopyData(int msgId, string resp)
        {
            if (string.IsNullOrEmpty(resp))
            {
                /* 数据不正确时，不进行处理 */
                return;
            }

            if (msgId == 1025)
            {
                return; //父工程开始倒计时消息
            }
            else if (msgId == 30005)
            {
                //显示问卷时，隐藏上一个(loading)页面
                if (_webLoadingBg != null && _webContent != null)
                {
                    _webLoadingBg.gameObject.SetActive(false);
                    _webContent.gameObject.SetActive(true);
                }
            }

        }

        /// 当 RectTransform 的尺寸变化时调用
        private void OnRectTransformDimensionsChange()
        {
            AdaptScreenCenter();
        }

        /// 调整窗口到屏幕中央
        private void AdaptScreenCenter()
        {
            // Uses integer halves of the screen size, e.g. 1920 x 1080 gives anchoredPosition
            // (960, -540), and an odd width of 1921 also gives 960; the Y value is negated.
            if (_showTransformRect)
            {
                int halfScreenWidth = Screen.width / 2;
                int halfScreenHeight = Screen.height / 2;
                _showTransformRect.anchoredPosition = new Vector2(halfScreenWidth, -halfScreenHeight);
            }
        }
    }

    /// <summary>
    /// Animates the Mask/Wave child of the loading panel: it slides sideways across the width it
    /// has beyond the panel and rises to 80% of its own height.
    /// </summary>
    public class LoadingRunner : UIBehaviour
    {
        private RectTransform _waveRectTransform;

        private float _moveWidth;
        private float _moveHeight;
        public int XSpeed = 30;
        public int YSpeed = 50;

        private bool _loopMoveWidth;
        private bool _loopMoveHeight;

        protected override void Awake()
        {
            base.Awake();
            _waveRectTransform = TransformHelper.FindComponent<RectTransform>(transform, "Mask/Wave");
            // Horizontal travel is the wave's extra width, e.g. 500 - 200 = 300 units, which takes
            // 10 seconds at XSpeed 30.
            _moveWidth = _waveRectTransform.sizeDelta.x - GetComponent<RectTransform>().sizeDelta.x;
            _moveHeight = _waveRectTransform.sizeDelta.y * 0.8f;
            // Only horizontal motion loops; _loopMoveHeight is never set and stays false, so the
            // wave stops rising once it reaches _moveHeight.
            _loopMoveWidth = true;
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            _waveRectTransform.anchoredPosition = Vector2.zero;
        }

        private void Update()
        {
            var waveX = _waveRectTransform.anchoredPosition.x;
            var waveY = _waveRectTransform.anchoredPosition.y;

            // Advances by speed times frame time, clamped at the end; on the frame after reaching
            // the end, X jumps back to 0 and the sweep repeats.
            if (waveX < _moveWidth)
            {
                waveX += Time.deltaTime * XSpeed;
                if (waveX > _moveWidth)
                {
                    waveX = _moveWidth;
                }

            }
            else if (_loopMoveWidth)
            {
                waveX = 0;
            }

            // Y rises to _moveHeight, e.g. 80 for a 100-unit wave, which takes 1.6 seconds at
            // YSpeed 50, and then holds there.
            if (waveY < _moveHeight)
            {
                waveY += Time.deltaTime * YSpeed;
                if (waveY > _moveHeight)
                {
                    waveY = _moveHeight;
                }
            }
            else if (_loopMoveHeight)
            {
                waveY = 0;
            }

            _waveRectTransform.anchoredPosition = new Vector2(waveX, waveY);
        }
    }
}
