/*
 * Shows a word card inside the scene by opening a tool path together with a URL in an
 * NdrWebUIComponent under a parent object. Create builds Root with the component, a raycaster, a
 * sorting-override canvas and a zero-size collider, then calls Play. Play opens the card only when
 * both toolPath and urlPath are set. Page text follows a POST response: GetText is called, and the
 * GETTEXT reply's JSON "info" value is sent to OnReceiveContent. A LOADED message starts a
 * background thread that waits two seconds and raises ItemCefModuleEvent.OnICWordCardLoadedEvent.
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
    /// Word-card data; Play passes both strings to OpenWordCard and opens nothing unless both are
    /// set.
    /// </summary>
    public class ItemDataWordCard : BaseData
    {
        public string toolPath = string.Empty;
        public string urlPath = string.Empty;

    }

    /// <summary>
    /// Scene item for one word card; its size and transform come from the ItemDataWordCard in Data.
    /// </summary>
    public class ItemCefWordCard : BaseInstance
    {

        [RegardlessAttribute]
        private NdrWebUIComponent _webComponent;

        [RegardlessAttribute]
        private GraphicRaycaster _raycaster;

        [RegardlessAttribute]
        private string _speekId = string.Empty;

        // event
        public UnityAction<string> OnReceiveContent;

        /// <summary>
        /// Latest load-notification thread; a new LOADED message or Destroy aborts it.
        /// </summary>
        private Thread _wcThreadLoaded;

        //    必须基类构造方法要有 
        public ItemCefWordCard() : base()
        {
            // Both paths start empty, so Play shows nothing until they are filled.
            Data = new ItemDataWordCard();
        }

        public ItemCefWordCard(BaseData data) : base()
        {
            // Any BaseData other than ItemDataWordCard becomes null through the as-cast, so
            // callers must pass that type.
            Data = data as ItemDataWordCard;
        }

        /// <summary>
        /// 获取Item data 
        /// </summary>
        /// <value></value>
        private ItemDataWordCard ItemWordCardData
        {
            get { return Data as ItemDataWordCard; }
        }

        public string WebUrl
        {
            get { return ItemWordCardData.urlPath; }
        }

        public string ToolPath
        {
            get { return ItemWordCardData.toolPath; }
        }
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
                // Cef is initialised before the component is added.
                CefHelper.CefHelper.InitializeCef();
                // Keeps a Root that base.Create may have made, and names a new one otherwise.
                if (!Root)
                {
                    Root = new GameObject("WordCardItem");
                }
                // Places Root at the parent's origin with unit scale.
                Root.transform.SetParent(parent.transform);
                Root.transform.localPosition = Vector3.zero;
                Root.transform.localScale = Vector3.one;
                if (_webComponent == null)
                {
                    _webComponent = Root.AddComponent<NdrWebUIComponent>();
                }
                // Handlers are attached only here, so a component re-added in Play has none.
                _webComponent.OnReceiveCopyData.AddListener(OnReceiveCopyData);
                _webComponent.OnUrlResponse.AddListener(OnUrlResponse);
                // An existing raycaster is reused and exposed nowhere else in this class.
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
                    // The card's canvas sorts on its own, independently of its parent canvas.
                    canvas.overrideSorting = true;
                }
                BoxCollider colider = WebUIGo.GetComponent<BoxCollider>();
                if (colider == null)
                {
                    colider = WebUIGo.AddComponent<BoxCollider>();
                }
                // The collider is kept on the object but has zero extent.
                colider.size = Vector3.zero;
            }
            catch (Exception e)
            {
                // Setup failures are logged, and Play and the callback still run after them.
                Debug.LogError("--->" + e);
            }
            Play();
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Writes Root's current transform back into Data; a 640×360 rect stores Width 640 and
        /// Height 360 for the next Play.
        /// </summary>
        public override void SyncData()
        {
            base.SyncData();

            if (Root != null)
            {
                Transform transformer = Root.transform;
                ItemWordCardData.LocalPosition = transformer.localPosition;
                ItemWordCardData.LocalRotation = transformer.localRotation.eulerAngles;
                ItemWordCardData.LocalScale = transformer.localScale;



                if (transformer is RectTransform)
                {
                    ItemWordCardData.Width = (transformer as RectTransform).rect.width;
                    ItemWordCardData.Height = (transformer as RectTransform).rect.height;
                }
            }
        }

        /// <summary>
        /// Order is base teardown, then the load thread is aborted, then Root is destroyed; Stop is
        /// not called here.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            WCThreadDestroy();
            UnityEngine.Object.Destroy(Root);
            RemoveListener();
        }
        public void Play()
        {
            // Stored sizes are cut to whole pixels, e.g. 359.9 becomes 359.
            Play((int)Data.Width, (int)Data.Height);
        }



        // 启动播放
        public void Play(int width, int height)
        {

            if (_webComponent == null)
            {
                // A component added here gets no message handlers.
                _webComponent = Root.AddComponent<NdrWebUIComponent>();
            }
            // The rect takes Data's sizes, whereas the card renders at the width and height
            // arguments.
            if (Root.transform is RectTransform)
            {
                (Root.transform as RectTransform).sizeDelta = new Vector2(Data.Width, Data.Height);
            }

            // Both strings are required: a URL without a tool path, or a tool path without a URL,
            // opens nothing.
            if (!string.IsNullOrEmpty(WebUrl) && !string.IsNullOrEmpty(ToolPath))
            {
                _webComponent.OpenWordCard(ToolPath, WebUrl, width, height);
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
        /// Keeps the component reference, so OnEnterPlay reopens on the same instance.
        /// </summary>
        private void ReleaseWebComponent()
        {
            if (_webComponent != null)
            {
                _webComponent.OnReceiveCopyData.RemoveListener(OnReceiveCopyData);
                _webComponent.Close();
            }
        }
        // 获取请求数据
        private void OnReceiveCopyData(int msgId, string resp)
        {
            // Empty replies are ignored whatever the message type.
            if (string.IsNullOrEmpty(resp))
                return;

            // Expects a JSON object with "info": {"info":"hello"} forwards "hello", while a
            // missing key throws and is logged.
            if (msgId == (int)CefMsgType.CEE_MSG_GETTEXT)
            {

                try
                {

                    Debug.LogError("## Uni Output ## cls:" + "ItemPublicNum" + " func:OnReceiveCopyData info:" + resp);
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
                // Every LOADED message restarts the two-second wait.
                OnWCCefLoadedThread();
                Debug.Log("func:OnCefLoadedThread WrodCard:");
            }
        }

        /// <summary>
        /// 启动加载线程
        /// </summary>
        private void OnWCCefLoadedThread()
        {
            if (_wcThreadLoaded != null)
            {
                // Stops the earlier wait so that only the newest load raises the event.
                _wcThreadLoaded.Abort();
            }
            _wcThreadLoaded = new Thread(new ThreadStart(WCCefWebLoaded));
            _wcThreadLoaded.IsBackground = true;
            _wcThreadLoaded.Start();
        }

        private void WCThreadDestroy()
        {
            if (_wcThreadLoaded != null)
            {
                _wcThreadLoaded.Abort();
                _wcThreadLoaded = null;
            }
        }

        /// <summary>
        /// 加载完成 wordCard测量延时更久
        /// </summary>
        private void WCCefWebLoaded()
        {
            // Waits two seconds, twice as long as ItemCefWeb, before raising the event; handlers
            // run on this background thread.
            Thread.Sleep(2000);
            ItemCefModuleEvent.OnICWordCardLoadedEvent.Invoke(this);
        }


        // 处理内容
        private void ProcessContent(string content)
        {
            // Empty text, or no subscriber, means nothing is forwarded.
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
            // A POST response starts a text fetch, and the text returns as a GETTEXT message.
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
            // Resizes only the rendering; Root's rect and Data keep their sizes, so a later Play
            // reverts to them.
            Debug.Log("change " + Root + " size:" + width + "," + height);
            _webComponent.ChangeRenderSize(width, height);
        }

        private void GetPublicNumText()
        {
            // Before Create has run there is no component and the call does nothing.
            if (_webComponent != null)
            {
                _webComponent.GetText();
            }
        }

    }
}
