/*
 * Hosts an embedded browser page for editing a formula and turns the page's replies into math
 * items on the slide. OnEnter adds an NdrWebUIComponent to the WebContent child and subscribes to
 * its copy-data messages and to PPT state changes. A caller then uses InitWeb to load the local
 * formula page and keep a starting formula. When the page sends message 30005, the stored formula
 * is pushed back through SetFormula. Message 40001 carries JSON events that either close the
 * dialog or insert or refresh a math image through InsertItemMath, and the dialog also closes
 * itself whenever the editor leaves the Edit state.
 */
using System;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvvoTix.CefHelper;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CEF;
using UnityEngine.Rendering;

using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ND3DPPTCommon.Extension;
using GalroRo;
using UniRx;
using SylaTec;
namespace EltaTix
{
    /// <summary>
    /// The dialog prefab is loaded from this asset bundle path and prefab name.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmathweb.ab", ResName = "DlgMathWeb.prefab")]
    public class DlgMathWeb : DlgModelBase
    {
        /// <summary>
        /// Its rect size gives the browser's pixel size in InitWeb, so it must be bound by
        /// UiBind.AutoSetField in OnEnter before InitWeb runs.
        /// </summary>
        [TransformBindAttribute("WebContent", typeof(RectTransform))]
        private RectTransform _webContentTr;
        private NdrWebUIComponent _webComponent;
        private GameObject _webContent;
        /// <summary>
        /// Starting formula kept by InitWeb and sent to the page only when message 30005 arrives;
        /// an empty value means nothing is sent.
        /// </summary>
        private string _formula;
        protected override void OnEnter()
        {
            base.OnEnter();
            ND3DPPTCommon.Extension.UiBind.AutoSetField(this,transform);
            _webContent = transform.Find("WebContent").gameObject;
            if (_webContent != null)
            {
                _webComponent =
                    _webContent.AddComponent<NdrWebUIComponent>();
                _webComponent.SetColorSpace(ColorSpace.Linear);
                // Every message the page sends back arrives in OnReceiveCopyData as an integer id
                // plus a string payload.
                _webComponent.OnReceiveCopyData.AddListener(OnReceiveCopyData);
            }

            CefHelper.InitializeCef();
            // Unsubscribed again in OnExit, so the state manager stops calling into this dialog
            // once it has left.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // Any transition out of Edit closes the dialog, whatever the new state is.
            if (e.PreState == FSMStateEnum.Edit)//退出编辑状态
            {
                UIManager.Instance.Close(this);
            }
        }

        public void InitWeb(string formula = "" )
        {
            if (_webContentTr != null)
            {
                
                // The page is read from CefTools/formula/index.html in the folder above
                // Application.dataPath and opened at the WebContent rect's size, truncated to
                // whole pixels.
                string path = "file:///" + Application.dataPath +
                              "/../CefTools/formula/index.html";
                _webComponent.OpenUrl(path,
                    (int) _webContentTr.rect.width,
                    (int) _webContentTr.rect.height,UrlType.Custom);
                LogHelper.Log("## InitWeb: "+path, LogHelper.LogType.Info);
            }

            // The formula is stored even when the page was not opened, and it is sent later, on
            // message 30005.
            _formula = formula;
        }

        public void SetFormula(string formula)
        {
            // Observable.Timer emits once, so each call sends the formula a single time after half
            // a second.
            Observable.Timer(TimeSpan.FromSeconds(0.5))
                .Subscribe(_ =>
                {
                    if (_webComponent != null)
                    {
                        // SerializeObject turns the text into a quoted, escaped JavaScript string
                        // literal, so x^2 gives window.SetFormula("x^2") and quotes inside the
                        // formula stay inside the argument.
                        string js = string.Format("window.SetFormula({0})", JsonConvert.SerializeObject(formula));

                        _webComponent.ExecuteJs(js);
                    }
                });
        }

        protected override void Start()
        {
            base.Start();
            AdaptScreenCenter();
        }
        /// <summary>
        /// Unity calls this when the rect's size changes, so the position is recomputed after a
        /// resize.
        /// </summary>
        void OnRectTransformDimensionsChange()
        {
            AdaptScreenCenter();
        }
        /// <summary>
        /// Sets the anchored position to half the screen width right and half the height down, so a
        /// 1920x1080 screen gives (960, -540).
        /// </summary>
        void AdaptScreenCenter()
        {
            if (_webContent)
            {
                RectTransform rectTransform = _webContent.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    // 获取屏幕的宽度和高度
                    int screenWidth = Screen.width;
                    int screenHeight = Screen.height;
                    int halfWidth = screenWidth / 2;
                    int halfHeight = screenHeight / 2;

                    // 设置渲染窗口的锚点位置到屏幕中心
                    rectTransform.anchoredPosition =
                        new Vector2(halfWidth, -halfHeight);
                }
            }
        }
        private void  OnReceiveCopyData(int msgId, string resp)
        {
            // Empty payloads are dropped for every id, including 30005, whose payload is otherwise
            // never read.
            if(string.IsNullOrEmpty(resp)) return;
            // Id 1025 is ignored explicitly, and ids other than 30005 and 40001 fall through with
            // no effect.
            if (msgId == 1025)
            {
                return;
            }
            if (msgId == 30005)
            {
                if (!string.IsNullOrEmpty(_formula))
                {
                    SetFormula(_formula);
                }
            }
            else if (msgId == 40001)
            {
                try
                {
                    // The packet is expected to hold eventName and eventData, with eventData
                    // itself a JSON string; a missing key makes ToString throw, which the catch
                    // below logs.
                    JObject packetJ = JsonConvert.DeserializeObject<JObject>(resp);
                    if (packetJ != null)
                    {
                        string eventName = packetJ["eventName"].ToString();
                        string eventData = packetJ["eventData"].ToString();
                        if (eventName.Equals("CloseWnd"))
                        {
                            UIManager.Instance.Close(this);
                        }
                        else if (eventName.Equals("InsertFormula"))
                        {
                            // eventData is parsed a second time and is expected to hold formula,
                            // formula_img (a base64 PNG) and formula_empty. Convert.ToBoolean
                            // accepts either "false" text or a JSON boolean, whose ToString gives
                            // "False".
                            JObject content =
                                JsonConvert.DeserializeObject<JObject>(eventData);
                            if (content != null)
                            {
                                string formula = content["formula"].ToString();
                                string formula_img = content["formula_img"].ToString();
                                bool formula_empty =
                                    (Convert.ToBoolean(content["formula_empty"].ToString()));


                                // InsertItemMath is resolved from the Autofac container, and
                                // whether an item is currently selected decides between refreshing
                                // that item and inserting a new one.
                                var insertItem =
                                    DependencyInjection.Container
                                        .Resolve<InsertItemMath>();
                                bool isExistItem = insertItem.IsExistSelectItem();
                                // A non-empty formula writes the page's image to a fresh
                                // GUID-named file, while an empty one draws placeholder text
                                // instead.
                                if (!formula_empty)
                                {
                                    string mathFile = MathDataMgr.GetMathFile();
                                    MathTools.GetImageFromBase64(mathFile,formula_img);
                                    if (isExistItem)
                                    {
                                        insertItem.ReflushMathItem(mathFile, formula);
                                    }
                                    else
                                    {
                                        insertItem.InsertMath(mathFile, formula);
                                    }
                                }
                                else
                                {
                                    if (isExistItem)
                                    {
                                        ReflushDefaultMath();
                                    }
                                    else
                                    {
                                        InsertDefaultMath();
                                    }
                                }
                                // The dialog closes after either branch, but not when parsing
                                // throws, because the exception skips this line.
                                UIManager.Instance.Close(this);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("## Uni Error ## cls:DlgMathWeb func:OnReceiveCopyData info:"+e.ToString());
                }
            }
        }

        protected override void OnExit()
        {
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            UIManager.Instance.Close(this);
            // Restores the default system cursor when the dialog exits.
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            // The bool test on a Unity object also treats a destroyed component as absent.
            if (_webComponent)
            {
                _webComponent.Close();
            }
        }
        /// <summary>
        /// Draws the placeholder text into a new PNG and inserts it as a math item with an empty
        /// formula string.
        /// </summary>
        public void InsertDefaultMath()
        {
            //绘制默认公式
            string defaultText = "在此处键入公式";
            
            string mathFile = MathDataMgr.GetMathFile();
            MathTools.CreateTextImage(mathFile,defaultText);
            var insertItem =
                DependencyInjection.Container.Resolve<InsertItemMath>();
            insertItem.InsertMath( mathFile,"");
        }
        /// <summary>
        /// Same as InsertDefaultMath, but it replaces the selected math item instead of adding a
        /// new one.
        /// </summary>
        public void ReflushDefaultMath()
        {
            //绘制默认公式
            string defaultText = "在此处键入公式";
            
            string mathFile = MathDataMgr.GetMathFile();
            MathTools.CreateTextImage(mathFile,defaultText);
            var insertItem =
                DependencyInjection.Container.Resolve<InsertItemMath>();
            insertItem.ReflushMathItem( mathFile,"");
        }
    }
}
