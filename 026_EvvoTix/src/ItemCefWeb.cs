/*
 * Shows a web page inside the scene by placing an NdrWebUIComponent on a Root object under a given
 * parent. Create builds and configures Root, then calls Play, which opens urlPath at the stored
 * width and height. Text from the page is fetched in two steps: a POST URL response makes the item
 * call GetText, and the reply comes back as a GETTEXT message whose JSON "info" value goes to
 * OnReceiveContent. A LOADED message starts a background thread that waits one second and raises
 * ItemCefModuleEvent.OnICLoadedEvent. Create must run before Play, because Play uses Root. Stop
 * closes the page, and OnEnterPlay reopens it with the same component.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriviZo.DataProvider.DataConvert;
using PriviZo.DataProvider.BaseData;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CEF;
using System.Threading;
using EvvoTix.CefHelper;
namespace EvvoTix
{
    /// <summary>
    /// Per-item data; Play opens urlPath, and CreateLotteryURL fills it with uckey appended.
    /// </summary>
    public class ItemDataCefWeb : BaseData
    {
        public string urlPath = string.Empty;
        public string uckey = string.Empty;

    }

    /// <summary>
    /// Scene item wrapping one browser view; its size and transform live in the ItemDataCefWeb held
    /// in Data.
    /// </summary>
    public class ItemCefWeb : BaseInstance
    {

        [RegardlessAttribute]
        private NdrWebUIComponent _webComponent;

        [RegardlessAttribute]
        private GraphicRaycaster _raycaster;

        [RegardlessAttribute]
        private string _speekId = string.Empty;


        /// <summary>
        /// Last load-notification thread, kept so that a repeat LOADED message or Destroy can abort
        /// it.
        /// </summary>
        private Thread _threadLoaded;

        //    必须基类构造方法要有 
        public ItemCefWeb() : base()
        {
            // Starts with empty urlPath, so Play opens nothing until a URL is set.
            Data = new ItemDataCefWeb();
        }

        public ItemCefWeb(BaseData data) : base()
        {
            // The as-cast turns any BaseData that is not ItemDataCefWeb into null, so callers must
            // pass that type.
            Data = data as ItemDataCefWeb;
        }

        /// <summary>
        /// 获取Item data 
        /// </summary>
        /// <value></value>
        private ItemDataCefWeb ItemCefWebData
        {
            get { return Data as ItemDataCefWeb; }
        }

        public string WebUrl
        {
            get { return ItemCefWebData.urlPath; }
        }

        public GraphicRaycaster Raycaster
        {
            get
            {
                return _raycaster;
            }
            set
            {
                _raycaster = value;
            }
        }

        // event
        public UnityAction<string> OnReceiveContent;

        // 注册交互方法
        private void InitListener()
        {

        }

        // 注销交互方法
        private void RemoveListener()
        {

        }
        /// <summary>
        /// 实例化一个Cef对象
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="callback"></param>
        public override void Create(GameObject parent, Action callback)
        {
            //**** 调用基类方法，该回调函数最先执行，创建_rootObject作用
            base.Create(parent, callback);

            // 基础方法
            try
            {
                // Cef is initialised before any NdrWebUIComponent is added to Root.
                CefHelper.CefHelper.InitializeCef();
                // Reuses Root when base.Create already made one; otherwise a new object is created
                // here.
                if (!Root)
                {
                    Root = new GameObject("CefWebItem");
                }
                // Puts Root at the parent's origin with unit scale; SyncData later copies these
                // values back into Data.
                Root.transform.SetParent(parent.transform);
                Root.transform.localPosition = Vector3.zero;
                Root.transform.localScale = Vector3.one;
                if (_webComponent == null)
                {
                    // The component is kept across Stop and Play, so it is added only once per
                    // Create.
                    _webComponent = Root.AddComponent<NdrWebUIComponent>();
                }
                _webComponent.SetColorSpace(ColorSpace.Linear);
                // Both handlers are attached only here; a component re-added later in Play gets
                // neither.
                _webComponent.OnReceiveCopyData.AddListener(OnReceiveCopyData);
                _webComponent.OnUrlResponse.AddListener(OnUrlResponse);
                // Reuses an existing raycaster, exposed through the Raycaster property.
                _raycaster = Root.GetComponent<GraphicRaycaster>();
                if (!_raycaster)
                {
                    _raycaster = Root.AddComponent<GraphicRaycaster>();
                }
                GameObject WebUIGo = _webComponent.gameObject;

                // 3.7新增
                if (WebUIGo != null)
                {
                    Canvas canvas = WebUIGo.GetComponent<Canvas>();
                    if (canvas == null)
                        canvas = WebUIGo.AddComponent<Canvas>();
                    // overrideSorting lets this canvas take its own sort order rather than its
                    // parent canvas's.
                    canvas.overrideSorting = true;
                }
                BoxCollider colider = WebUIGo.GetComponent<BoxCollider>();
                if (colider == null)
                {
                    colider = WebUIGo.AddComponent<BoxCollider>();
                }
                // The collider exists on the object but with zero extent.
                colider.size = Vector3.zero;
            }
            catch (Exception e)
            {
                // Setup errors are only logged; Play and the callback below still run.
                Debug.LogError(e);
            }
            Play();
            // Runs after Play has asked for the page, not after the page has loaded; load
            // completion comes through OnICLoadedEvent.
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Copies Root's live transform into Data so that the next Play uses it. For example, a
        /// RectTransform whose rect is 800×600 stores Width 800 and Height 600.
        /// </summary>
        public override void SyncData()
        {
            base.SyncData();

            if (Root != null)
            {
                Transform transformer = Root.transform;
                ItemCefWebData.LocalPosition = transformer.localPosition;
                ItemCefWebData.LocalRotation = transformer.localRotation.eulerAngles;
                ItemCefWebData.LocalScale = transformer.localScale;



                if (transformer is RectTransform)
                {
                    ItemCefWebData.Width = (transformer as RectTransform).rect.width;
                    ItemCefWebData.Height = (transformer as RectTransform).rect.height;
                }
            }
        }

        /// <summary>
        /// Closes the page first, then aborts any pending load thread, and only then runs base
        /// teardown and destroys Root.
        /// </summary>
        public override void Destroy()
        {
            Stop();
            ThreadDestroy();
            base.Destroy();
            UnityEngine.Object.Destroy(Root);
            RemoveListener();
        }
        public void Play()
        {
            // The int casts drop fractions, e.g. a Width of 1280.7 opens at 1280.
            Play((int)Data.Width, (int)Data.Height);
        }



        // 启动播放
        public void Play(int width, int height)
        {

            if (_webComponent == null)
            {
                // A component added here has no message handlers.
                _webComponent = Root.AddComponent<NdrWebUIComponent>();
            }
            // The rect uses the sizes stored in Data, while the browser renders at the width and
            // height arguments.
            if (Root.transform is RectTransform)
            {
                (Root.transform as RectTransform).sizeDelta = new Vector2(Data.Width, Data.Height);
            }

            // An empty URL, for example one left unset because the user was not logged in, leaves
            // the view blank.
            if (!string.IsNullOrEmpty(WebUrl))
            {
                _webComponent.OpenUrl(WebUrl, width, height, UrlType.Custom);
            }
        }

        // 停止播放
        public void Stop()
        {
            ReleaseWebComponent();
        }

        public void OnEnterEditor()
        {

            ReleaseWebComponent();
        }
        public void OnEnterPlay()
        {
            Play();
        }


        /// <summary>
        /// The field is not cleared, so a later Play reopens on the same component.
        /// </summary>
        private void ReleaseWebComponent()
        {
            if (_webComponent != null)
            {
                _webComponent.OnReceiveCopyData.RemoveListener(OnReceiveCopyData);
                Debug.Log("##Close NdrWebUIComponent");
                _webComponent.Close();
            }
        }
        // 获取请求数据
        private void OnReceiveCopyData(int msgId, string resp)
        {
            // Empty replies are ignored for every message type.
            if (string.IsNullOrEmpty(resp))
                return;

            // A GETTEXT reply must be a JSON object with "info": {"info":"abc"} passes "abc" on. A
            // missing key makes ToString throw, and that error is logged below.
            if (msgId == (int)CefMsgType.CEE_MSG_GETTEXT)
            {

                try
                {

                    Debug.Log("## Uni Output ## cls:" + "ItemPublicNum" + " func:OnReceiveCopyData info:" + resp);
                    JObject jsonResp = JsonConvert.DeserializeObject<JObject>(resp);
                    if (jsonResp != null)
                    {
                        string info = jsonResp["info"].ToString();
                        ProcessContent(info);
                    }
                }
                catch (Exception ecp)
                {
                    Debug.LogError("## Uni Error ## cls:" + "ItemPublicNum" + " func:OnReceiveCopyData info:" + ecp.ToString());
                }
            }
            else if (msgId == (int)CefMsgType.CEE_MSG_LOADED)
            {
                // Each LOADED message restarts the one-second wait.
                OnCefLoadedThread();
                Debug.Log("func:OnCefLoadedThread info:");
            }
        }

        /// <summary>
        /// 启动加载线程
        /// </summary>
        private void OnCefLoadedThread()
        {
            if (_threadLoaded != null)
            {
                // Aborting the earlier thread leaves only the latest notification pending.
                _threadLoaded.Abort();
            }
            _threadLoaded = new Thread(new ThreadStart(CefWebLoaded));
            _threadLoaded.IsBackground = true;
            _threadLoaded.Start();
        }

        private void ThreadDestroy()
        {
            if (_threadLoaded != null)
            {
                _threadLoaded.Abort();
                _threadLoaded = null;
            }
        }

        /// <summary>
        /// 加载完成
        /// </summary>
        private void CefWebLoaded()
        {
            // Waits one second before raising the event; handlers run on this background thread.
            Thread.Sleep(1000);
            ItemCefModuleEvent.OnICLoadedEvent.Invoke(this);
        }


        // 处理内容
        private void ProcessContent(string content)
        {
            // Empty info strings and the case of no subscriber are both dropped.
            if (!string.IsNullOrEmpty(content))
            {
                if (OnReceiveContent != null)
                {
                    OnReceiveContent(content);
                }

            }
        }


        private void OnUrlResponse(UrlResponse resp)
        {
            // Only POST responses trigger a text fetch; its result returns as a GETTEXT message.
            if (resp.action == ResponseAct.POST)
            {
                GetPublicNumText();
            }

        }

        /// <summary>
        /// 修改viewport宽高
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void ChangeRenderSize(int width, int height)
        {
            // Changes only the browser's render size; Root's rect and Data keep their values, so
            // the next Play uses the stored size again.
            Debug.Log("change " + Root + " size:" + width + "," + height);
            _webComponent.ChangeRenderSize(width, height);
        }

        private void GetPublicNumText()
        {
            // Does nothing before Create has made the component.
            if (_webComponent != null)
            {
                _webComponent.GetText();
            }
        }

    }
}
