/*
 * Connects the buttons and toggles of an EvvoTixPanel to actions. These actions open an AI corpus
 * editor, a microblog dialog, a login panel, and video, emoji and mobile QR dialogs; insert web
 * items into the page; and switch birds, the brush, the eraser, a desktop tool and a touch effect.
 * Init(EvvoTixPanel) is the entry point: it stores the panel, takes the panel's grandparent
 * transform as the parent for the panels it builds, attaches the listeners and subscribes to state
 * and page events. Several actions sit behind a login gate that either runs them at once or runs
 * them from the login callback. The state handler hides dialogs and tears down drawing and the
 * touch effect on entering Edit, and recreates the touch effect on entering Play if its static
 * flag is set.
 */
using PriviZo.Network.Login;
using PriviZo.PPTPage;
using System.Collections;
using System.IO;
using UnityEngine.SceneManagement;
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.Painter;
using PriviZo.Statistic;
using BasicOperation;
using EvvoTix;
using EvvoTix.MicroBlog;
using UnityEngine;
using UnityEngine.UI;
using CameraManager = SylaTec.CameraManager;

namespace EltaTix
{
    /// <summary>
    /// Registered with Singleton set. Fields such as _uiAICorpusPanel, _mLight and _thirdToolModule
    /// cache objects that are built once, so later calls reuse them instead of building new ones.
    /// </summary>
    [Autofac.Register(Singleton = true)]
    public class DlgEvvoTixBtnPanel
    {
        private GameObject _root;
        /// <summary>
        /// Set by Init to the panel's grandparent; it is the parent for the AI corpus editor, the
        /// login panel and the microblog dialog. It stays null until Init receives a non-null
        /// panel, so those actions need Init to have run first.
        /// </summary>
        public Transform targetCanvas;
        // 界面成员
        private EvvoTixPanel _evvoTixPanel;
        /// <summary>
        /// Built on the first OpenAICorpusEditor call and kept; later clicks only switch its
        /// visibility.
        /// </summary>
        private UIDlgAICorpusEditorPanel _uiAICorpusPanel;
        private GameObject _uiAICorpusPfb;
        /// <summary>
        /// The drawing tool module, created by InitPainter. Every use of it here is null-checked,
        /// so while it is null the brush, eraser and page-index calls do nothing.
        /// </summary>
        private ThirdToolModule _thirdToolModule;
        /// <summary>
        /// Color selector instance. It starts hidden, is shown only while the brush toggle is on,
        /// and is hidden again on entering Edit.
        /// </summary>
        private GameObject _colorSelectorGo;
        /// <summary>
        /// Set by ShowTouchFX and cleared by CancelTouchFX after that method destroys its
        /// GameObject.
        /// </summary>
        private GestureFX.GestureInteractive _gestureInteractive;

        public Text mTxtBtnName;
        /// <summary>
        /// Created on the first weather click on a new GameObject named lightGo. The check uses
        /// Unity's object bool, so a destroyed light counts as missing and is created again.
        /// </summary>
        private Light _mLight;
        private string msWeather;
        /// <summary>
        /// Set after the first weather click and never reset here, so later clicks skip the weather
        /// setup.
        /// </summary>
        private bool mbWeatherSysOpened;
        private string mstrBtnName;
        /// <summary>
        /// Starts true. OnBtnCloseBirdClick flips it before applying it, so the first click hides
        /// the birds and the second shows them again.
        /// </summary>
        private bool mbShowBirds = true;

        /// <summary>
        /// The parameterless Init does nothing; the panel only becomes usable after
        /// Init(EvvoTixPanel) is called with a panel.
        /// </summary>
        public DlgEvvoTixBtnPanel()
        {
            Init();
        }

        private void Init()
        {
        }

        /// <summary>
        /// With a null panel, only the field is cleared and nothing is wired or subscribed. Each
        /// button or toggle is optional, and a missing one is skipped.
        /// </summary>
        public void Init(EvvoTixPanel evvoTixPanel)
        {
            _evvoTixPanel = evvoTixPanel;
            if (_evvoTixPanel != null)
            {
                // The panel's grandparent, so the panel must sit two levels below the canvas. If
                // either parent is missing, reading .parent on null throws.
                targetCanvas = evvoTixPanel.transform.parent.parent;

                if (_evvoTixPanel.BtnShowAICorpusEditor != null)
                {
                    _evvoTixPanel.BtnShowAICorpusEditor.onClick.AddListener(ShowAICorpusEditorPanel);
                }

                if (_evvoTixPanel.BtnLottery != null)
                {
                    _evvoTixPanel.BtnLottery.onClick.AddListener(OnLotteryClick);
                }
                if (_evvoTixPanel.BtnWeChat != null)
                {
                    _evvoTixPanel.BtnWeChat.onClick.AddListener(OnWeChatClick);
                }
                if (_evvoTixPanel.BtnPublicAccount != null)
                {
                    _evvoTixPanel.BtnPublicAccount.onClick.AddListener(OnPublicAccountClick);
                }
                if (_evvoTixPanel.BtnMicroBlog != null)
                {
                    _evvoTixPanel.BtnMicroBlog.onClick.AddListener(OpenMBUI);
                }
                if (_evvoTixPanel.BtnOpenWebImage != null)
                {
                    _evvoTixPanel.BtnOpenWebImage.onClick.AddListener(OnBtnShowWebImageClick);
                }

                if (_evvoTixPanel.BtnLogin != null)
                {
                    _evvoTixPanel.BtnLogin.onClick.AddListener(OnLoginClick);
                }
                if (_evvoTixPanel.BtnVideoBackground != null)
                {
                    _evvoTixPanel.BtnVideoBackground.onClick.AddListener(OnBtnVideoBackgroundClick);
                }
                if (_evvoTixPanel.BtnDynamicSkyVideo != null)
                {
                    _evvoTixPanel.BtnDynamicSkyVideo.onClick.AddListener(OnBtnDynamicVideoClick);
                }
                if (_evvoTixPanel.BtnEmoji != null)
                {
                    _evvoTixPanel.BtnEmoji.onClick.AddListener(OnBtnEmojiClick);
                }
                if (_evvoTixPanel.BtnWeather != null)
                {
                    _evvoTixPanel.BtnWeather.onClick.AddListener(OnBtnWeatherClick);
                }
                if (_evvoTixPanel.BtnLoadImg != null)
                {
                    _evvoTixPanel.BtnLoadImg.onClick.AddListener(OnBtnLoadImgClick);
                }
                if (_evvoTixPanel.BtnCancel != null)
                {
                    _evvoTixPanel.BtnCancel.onClick.AddListener(OnBtnCancelClick);
                }
                if (_evvoTixPanel.BtnSwitchBird != null)
                {
                    _evvoTixPanel.BtnSwitchBird.onClick.AddListener(OnBtnSwitchBirdClick);
                }
                if (_evvoTixPanel.BtnCloseBird != null)
                {
                    _evvoTixPanel.BtnCloseBird.onClick.AddListener(OnBtnCloseBirdClick);
                }
                if (_evvoTixPanel.TglBrush != null)
                {
                    _evvoTixPanel.TglBrush.onValueChanged.AddListener(OnTglBrushClick);
                }
                if (_evvoTixPanel.TglEraser != null)
                {
                    _evvoTixPanel.TglEraser.onValueChanged.AddListener(OnTglEraserClick);
                }
                if (_evvoTixPanel.TglDesktopApp != null)
                {
                    _evvoTixPanel.TglDesktopApp.onValueChanged.AddListener(OnTglDesktopAppClick);
                }
                if (_evvoTixPanel.BtnConnectMobile != null)
                {
                    _evvoTixPanel.BtnConnectMobile.onClick.AddListener(OnbtnConnectMobileClick);
                }
                if (_evvoTixPanel.BtnQuitPlayMode != null)
                {
                    _evvoTixPanel.BtnQuitPlayMode.onClick.AddListener(OnBtnQuitPlayModeClick);
                }
                if (_evvoTixPanel.BtnTouchInteractive != null)
                {
                    _evvoTixPanel.BtnTouchInteractive.onClick.AddListener(OnBtnTouchFX);
                    // Sets the label from the static flag, so a panel wired after the effect was
                    // turned on starts with the "effect on" label.
                    ShowTouchFXButtonTip(_isOpenGestureInteractive);
                }

                // Both drawing tools start switched off; this step is skipped while the tool
                // module does not exist.
                if (_thirdToolModule != null)
                    _thirdToolModule.SetBrushToolEnable(false);
                if (_thirdToolModule != null)
                    _thirdToolModule.SetEraserEnable(false);

                // Removing the handler before adding it leaves one subscription on these shared
                // managers even when Init runs more than once.
                PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
                PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

                FileManager.Instance.OnSwitchPage -= OnSwitchPage;
                FileManager.Instance.OnSwitchPage += OnSwitchPage;

                if (_evvoTixPanel.BtnCancel != null)
                {
                }
            }
            
        }

        /// <summary>
        /// Login gate. When logged in, the editor toggles at once. Otherwise the login panel opens,
        /// and the editor opens from its success callback, which ignores the user info.
        /// OnLotteryClick and OpenMBUI follow the same pattern.
        /// </summary>
        public void ShowAICorpusEditorPanel()
        {
            if (PriviZo.Network.Login.LoginModule.Instance.isLogin)
            {
                OpenAICorpusEditor();
            }
            else
            {
                OpenLoginPanel((userInfo) =>
                {
                    OpenAICorpusEditor();
                });
            }
        }

        /// <summary>
        /// The first call instantiates _uiAICorpusPfb under targetCanvas, then initialises and
        /// shows the dialog and passes it to AICorpusEditorMgr.CreateWebImage. Later calls close
        /// the dialog if its root is active and show it otherwise.
        /// </summary>
        private void OpenAICorpusEditor()
        {
            if (_uiAICorpusPanel == null)
            {
                _uiAICorpusPanel = new UIDlgAICorpusEditorPanel();
                GameObject obj = GameObject.Instantiate(_uiAICorpusPfb, targetCanvas);
                _uiAICorpusPanel.uiPanel = obj.transform as RectTransform; //界面初始化

                _uiAICorpusPanel.Init();
                _uiAICorpusPanel.ShowDialog();
                AICorpusEditorMgr.Instance.CreateWebImage(_uiAICorpusPanel);
            }
            else
            {
                if (_uiAICorpusPanel.uiPanel.gameObject.activeSelf)
                {
                    _uiAICorpusPanel.CloseDialog();
                }
                else
                {
                    _uiAICorpusPanel.ShowDialog();
                }
            }
        }

        private void OnLotteryClick()
        {
            if (PriviZo.Network.Login.LoginModule.Instance.isLogin)
            {
                InsertLottery();
            }
            else
            {
                OpenLoginPanel((userInfo) =>
                {
                    InsertLottery();
                });
            }
        }

        /// <summary>
        /// Builds a 1000 x 700 web item and passes it to ItemCefManager.CreateLotteryURL. It then
        /// resolves InsertItemCef from the container to insert it into the page.
        /// </summary>
        private void InsertLottery()
        {
            var item = new ItemDataCefWeb();
            item.Width = 1000;
            item.Height = 700;
            ItemCefManager.CreateLotteryURL(item);
            InsertItemCef i = Autofac.DependencyInjection.Container.Resolve<InsertItemCef>();
            i.Insert(item);
        }

        /// <summary>
        /// Inserts a fixed address through the string overload of Insert; no size is set here.
        /// </summary>
        private void OnWeChatClick()
        {
            InsertItemCef i = Autofac.DependencyInjection.Container.Resolve<InsertItemCef>();
            i.Insert("https://web.wechat.com/?lang=zh_CN");
        }

        /// <summary>
        /// Follows the lottery path but sets a fixed address and a 600 x 400 size directly on the
        /// item.
        /// </summary>
        private void OnPublicAccountClick()
        {
            var item = new ItemDataCefWeb();
            item.Width = 600;
            item.Height = 400;
            item.urlPath = "https://mp.weixin.qq.com/s?__biz=MzA5MTcyOTE1MQ==&mid=502879178&idx=1&sn=00b7b81caec6e8b83df4ddc0f70661e8&scene=18#rd";
            InsertItemCef i = Autofac.DependencyInjection.Container.Resolve<InsertItemCef>();
            i.Insert(item);
        }

        private void OpenMBUI()
        {
            if (PriviZo.Network.Login.LoginModule.Instance.isLogin)
            {
                OpenMicroblogs();
            }
            else
            {
                OpenLoginPanel((userInfo) =>
                {
                    OpenMicroblogs();
                });
            }
        }

        /// <summary>
        /// Opens the dialog when it does not exist yet or is hidden, and closes it otherwise. The
        /// ShowDialog call after ShowMicroblogs relies on DlgMbPanel being set once ShowMicroblogs
        /// returns.
        /// </summary>
        private void OpenMicroblogs()
        {
            if (MicroblogsModule.Instance.DlgMbPanel == null || !MicroblogsModule.Instance.DlgMbPanel.uiPanel.gameObject.activeSelf)
            {
                MicroblogsModule.Instance.ShowMicroblogs(targetCanvas);
                MicroblogsModule.Instance.DlgMbPanel.ShowDialog();
            }
            else
            {
                MicroblogsModule.Instance.DlgMbPanel.CloseDialog();
            }
        }

        /// <summary>
        /// Flips the ordered-image visibility on the current page's root. If the web object exists,
        /// it is moved under that root when it has another parent, and its local transform is
        /// reset. The scale Vector3.one*1*600/1920 is computed left to right as a Vector3 of 600
        /// divided by the float 1920, so each axis becomes 0.3125 and is not cut to zero by integer
        /// division.
        /// </summary>
        private void OnBtnShowWebImageClick()
        {
            // Read before the change, so the next call sets the opposite state.
            bool isWebImageShow = PlayInOrderImageManager.Instance.CurActive;
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                PlayInOrderImageManager.Instance.SetImgActive(!isWebImageShow,
                    GalroRo.FileManager.Instance.CurrentFile.CurrentPage.Root.transform);
                GameObject webGo = PlayInOrderImageManager.Instance.WebGo;
                if (webGo != null)
                {
                    if (webGo.transform.parent != GalroRo.FileManager.Instance.CurrentFile.CurrentPage.Root.transform)
                    {
                        // Activated only when it moves from another parent; if it already sits
                        // under this page, it keeps the active state SetImgActive left.
                        webGo.SetActive(true);
                        webGo.transform.SetParent(GalroRo.FileManager.Instance.CurrentFile.CurrentPage.Root.transform);
                    }
                    webGo.transform.localPosition = Vector3.zero;
                    webGo.transform.localRotation = Quaternion.identity;
                    webGo.transform.localScale = Vector3.one*1*600/1920;
                }
            }
            
            // Captures a snapshot of the current page after the visibility change.
            SnapshotHelper.SnapshotPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
        }

        public void OnLoginClick()
        {
            OpenLoginPanel(OnLoginSuccess);
        }


        /// <summary>
        /// Builds a new login manager from a plugin resource path on every call. The returned
        /// object goes under targetCanvas, and its RectTransform is stretched to fill it: anchors 0
        /// to 1, zero offsets, zero 3D position and unit scale. This overrides the local values
        /// SetParent adjusted to keep the world position. The close button is turned on, and
        /// callBack is handed to Login.
        /// </summary>
        private void OpenLoginPanel(System.Action<QUADARIO.UserInfo> callBack)
        {
            var loginManager = new QUADARIO.RallaTor("RallaTorPlugin/LoginPanel");
            loginManager.Initialize();
            var go = loginManager.Login(callBack);
            go.transform.SetParent(this.targetCanvas);
            var rect = go.transform.GetComponent<RectTransform>();
            rect.anchorMax = Vector2.one;
            rect.anchorMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            rect.offsetMin = Vector2.zero;
            rect.anchoredPosition3D = Vector3.zero;
            rect.localScale = Vector3.one;
            var view = loginManager.GetLoginView(go);
            view.BtnClose.gameObject.SetActive(true);
        }

        /// <summary>
        /// Callback for the plain login button; it only writes a log line.
        /// </summary>
        private void OnLoginSuccess(QUADARIO.UserInfo userInfo)
        {
            LogHelper.Log("Login Success");
        }

        /// <summary>
        /// Logs, then queues the dialog opening on the main thread through Loom. GetWorldCorners
        /// fills bottom-left, top-left, top-right, bottom-right, so corners[2] is the button's
        /// top-right corner. That corner is converted to a screen point with the UI camera and used
        /// as the dialog's anchored position. Without a RectTransform, the corners stay at zero and
        /// the world origin is used.
        /// </summary>
        private void OnBtnVideoBackgroundClick()
        {
            LogHelper.Log("## Uni Output ## cls:DlgEvvoTixBtnPanel function:OnBtnVideoBackgroundClick info: On Video Bg Click !! ");
            Loom.QueueOnMainThread(() =>
            {
                DlgBase dlgbase = UIManager.Instance.Open<UIDlgVideoBgPanel>();
                // Uses Unity's object bool check, so a destroyed panel skips positioning and the
                // dialog stays where Open placed it.
                if (_evvoTixPanel && _evvoTixPanel.BtnVideoBackground != null)
                {
                    LogHelper.Log("## Uni Output ## cls:DlgEvvoTixBtnPanel function:OnBtnVideoBackgroundClick info: On DlgVideoBg Open !! ");
                    RectTransform btnTrans = _evvoTixPanel.BtnVideoBackground.GetComponent<RectTransform>();
                    Vector3[] corners = new Vector3[4];
                    if (btnTrans)
                    {
                        btnTrans.GetWorldCorners(corners);
                    }
                    Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[2]);
                    dlgbase.GetComponent<RectTransform>().anchoredPosition = screenPos;
                }
            });
        }

        /// <summary>
        /// Needs a current file and page. If the page's video object is active and GetVideoType
        /// returns 1, the dynamic sky is closed. In every other case, including a missing video
        /// object, SetPageVideoBG is called with 9.
        /// </summary>
        private void OnBtnDynamicVideoClick()
        {
            PageInstance currentPage = FileManager.Instance.CurrentFile.CurrentPage;
            GameObject VideoGo = DynamicSkyComponent.VideoBackGroundManager.Instance.GetVideoGo(currentPage.Root);
            if (VideoGo != null && VideoGo.activeSelf && DynamicSkyComponent.VideoBackGroundManager.Instance.GetVideoType(currentPage.Root) == 1)
            {
                VideoBgPageManger.ClosePageDynamicSky(currentPage);
            }
            else
            {
                VideoBgPageManger.SetPageVideoBG(currentPage, 9); //动态天空
            }
        }

        /// <summary>
        /// Opens the emoji dialog through UIManager. The export panel is anchored to the emoji
        /// button's rectangle only when that button exists.
        /// </summary>
        private void OnBtnEmojiClick()
        {
            DlgEmoji dlgbase = UIManager.Instance.Open<DlgEmoji>();
            if (_evvoTixPanel.BtnEmoji != null)
            {
                dlgbase.ShowExportPanel(_evvoTixPanel.BtnEmoji.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// The label field is set on every click, but only the first click makes sure a light
        /// exists, starts the SceneLoad coroutine through Task.CreateTask and sets the opened flag.
        /// </summary>
        private void OnBtnWeatherClick()
        {
            mstrBtnName = "切换天气";
            if (!mbWeatherSysOpened)
            {
                if (!_mLight)
                {
                    var lightGo = new GameObject();
                    lightGo.name = "lightGo";
                    _mLight = lightGo.AddComponent<Light>();
                }
                Task.CreateTask(SceneLoad(), true);
                mbWeatherSysOpened = true;
            }
        }

        /// <summary>
        /// Coroutine that waits one second of scaled time and then ends.
        /// </summary>
        private IEnumerator SceneLoad()
        {
            yield return new WaitForSeconds(1);
        }

        private void OnWeatherTextChanged(string wName)
        {
            msWeather = wName;
        }

        /// <summary>
        /// Opens a native file picker with a Win32-style filter: a description, then the pattern
        /// list, each ending in a null character. A null or empty path is treated as no selection.
        /// </summary>
        private void OnBtnLoadImgClick()
        {
            string filter = "(*.jpg;*.jpeg;*.png;*.bmp;*.gif)\0*.jpg;*.jpeg;*.png;*.bmp;*.gif\0";
            var filePath = FilePickerUtility.OpenFilePicker(filter, "");
            if (!string.IsNullOrEmpty(filePath))
            {
            }
        }

        private void OnBtnCancelClick()
        {
        }

        private void OnBtnSwitchBirdClick()
        {
            BirdsComponent.BirdManager.Instance.SwitchBird();
        }
        /// <summary>
        /// Flips the stored flag and passes the new value to BirdManager, so the birds alternate
        /// between hidden and shown.
        /// </summary>
        private void OnBtnCloseBirdClick()
        {
            mbShowBirds = !mbShowBirds;
            BirdsComponent.BirdManager.Instance.SetBirdActive(mbShowBirds);
        }

        private void InitCefItemSetting()
        {
        }

        /// <summary>
        /// Creates the tool module only if it is missing, then loads the color selector prefab from
        /// an asset bundle under streaming assets. The prefab is instantiated as a child of the UI
        /// camera and uses the prefab's world position as its local position. It gets a
        /// ColorSelector, added if the prefab has none, linked to the tool module, and starts
        /// hidden. The module is reused, but each call instantiates another selector.
        /// </summary>
        private void InitPainter()
        {
            if (_thirdToolModule == null)
            {
                var thirdGo = new GameObject();
                thirdGo.name = "ThirdToolGo";
                _thirdToolModule = thirdGo.AddComponent<ThirdToolModule>();
            }
            var colorSelectorAssetPath = Path.Combine(Application.streamingAssetsPath, "/ThirdPlugins/Painter/2017/colorselector.assetbundle");
            var colorSelectorAssetName = "Assets/Res/Prefab/ColorSelector/_ColorSelector.prefab";
            var colorSelectorPrefab = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(colorSelectorAssetPath, colorSelectorAssetName);
            if (colorSelectorPrefab != null)
            {
                _colorSelectorGo = Object.Instantiate(colorSelectorPrefab, CameraManager.UICamera.transform);
                if (_colorSelectorGo != null)
                {
                    _colorSelectorGo.transform.localPosition = colorSelectorPrefab.transform.position;
                    var colorSelector = _colorSelectorGo.GetComponent<ColorSelector>();
                    if (colorSelector == null)
                    {
                        colorSelector = _colorSelectorGo.AddComponent<ColorSelector>();
                    }
                    if (colorSelector != null)
                    {
                        colorSelector.ThirdToolModule = _thirdToolModule;
                    }
                    _colorSelectorGo.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Object selection is turned off while the brush is on and back on when it is off, and the
        /// current selection is cleared either way. _colorSelectorGo is used without a check, so it
        /// must exist whenever the tool module does.
        /// </summary>
        private void OnTglBrushClick(bool isOn)
        {
            if (_thirdToolModule != null)
            {
                _thirdToolModule.SetBrushToolEnable(isOn);
                _colorSelectorGo.SetActive(isOn);
                EditorObjectSelection.Instance.SetEnabled(!isOn);
                EditorObjectSelection.Instance.ClearSelection(true);
            }
        }

        /// <summary>
        /// Same as the brush toggle, but with no color selector to show or hide.
        /// </summary>
        private void OnTglEraserClick(bool isOn)
        {
            if (_thirdToolModule != null)
            {
                _thirdToolModule.SetEraserEnable(isOn);
                EditorObjectSelection.Instance.SetEnabled(!isOn);
                EditorObjectSelection.Instance.ClearSelection(true);
            }
        }

        /// <summary>
        /// Opens the external desktop tool when the toggle turns on and closes it when it turns
        /// off.
        /// </summary>
        private void OnTglDesktopAppClick(bool isOn)
        {
            if (isOn)
            {
                DeskToolsComponent.ExternalExeModule.Instance.OpenDesktopTool();
            }
            else
            {
                DeskToolsComponent.ExternalExeModule.Instance.CloseDesktopTool();
            }
        }

        private void OnbtnConnectMobileClick()
        {
            UIManager.Instance.Open<UIDlgMobileQRCodePanel>();
        }

        /// <summary>
        /// Static, so it is shared by every instance. It is left set when Edit tears the effect
        /// down, which lets the next Play recreate the effect.
        /// </summary>
        private static bool _isOpenGestureInteractive = false;

        /// <summary>
        /// The static flag decides the branch, not the component field. When turning off,
        /// CancelTouchFX runs first and the flag is cleared afterwards.
        /// </summary>
        private void OnBtnTouchFX()
        {
            if (_isOpenGestureInteractive)
            {
                CancelTouchFX();
                _isOpenGestureInteractive = false;
            }
            else
            {
                ShowTouchFX();
            }
        }

        /// <summary>
        /// Creates a GameObject named TouchFX with the component attached. It then turns off
        /// selection box lines, dragging and object selection, and switches the button to its
        /// "effect on" label.
        /// </summary>
        private void ShowTouchFX()
        {
            _gestureInteractive = new GameObject("TouchFX", typeof(GestureFX.GestureInteractive)).GetComponent<GestureFX.GestureInteractive>();
            _isOpenGestureInteractive = true;
            EnableGizmo(false);
            ShowTouchFXButtonTip(true);

        }

        /// <summary>
        /// Does nothing when no effect object exists, so the gizmos and label are restored only if
        /// the effect was actually shown.
        /// </summary>
        private void CancelTouchFX()
        {

            if (_gestureInteractive != null)
            {
                EnableGizmo(true);
                ShowTouchFXButtonTip(false);
                GameObject.Destroy(_gestureInteractive.gameObject);
                _gestureInteractive = null;
            }

        }

        /// <summary>
        /// Changes the first Text found under the touch button. If the panel, the button or the
        /// text is missing, nothing changes.
        /// </summary>
        private void ShowTouchFXButtonTip(bool showFX)
        {
            if (_evvoTixPanel != null && _evvoTixPanel.BtnTouchInteractive != null)
            {
                var text = _evvoTixPanel.BtnTouchInteractive.GetComponentInChildren<Text>();
                if (text != null)
                {
                    if (showFX)
                    {
                        text.text = "关闭花瓣效果";
                    }
                    else
                    {
                        text.text = "打开花瓣效果";
                    }
                }
            }
        }

        /// <summary>
        /// Requests the Edit state from the state manager, then records the statistic entry stored
        /// under Play_Exit.
        /// </summary>
        private void OnBtnQuitPlayModeClick()
        {
            PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Exit]);
        }


        /// <summary>
        /// Acts only on the new state: Play and Edit are handled and every other state is ignored.
        /// Both handled branches close the mobile QR dialog.
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.Play:
                    // 预览
                    UIManager.Instance.Close<UIDlgMobileQRCodePanel>();
                    if (_isOpenGestureInteractive)
                    {
                        ShowTouchFX();
                    }
                    break;
                case FSMStateEnum.Edit:
                    // 编辑
                    UIManager.Instance.Close<UIDlgMobileQRCodePanel>();
                    UIManager.Instance.Close<DlgEmoji>();

                    if (_colorSelectorGo != null)
                    {
                        _colorSelectorGo.SetActive(false);
                    }
                    if (MicroblogsModule.Instance != null && MicroblogsModule.Instance.DlgMbPanel != null)
                    {
                        if (MicroblogsModule.Instance.DlgMbPanel.uiPanel.gameObject.activeSelf)
                        {
                            MicroblogsModule.Instance.DlgMbPanel.CloseDialog();
                        }
                    }
                    if (_uiAICorpusPanel != null && _uiAICorpusPanel.uiPanel != null
                        && _uiAICorpusPanel.uiPanel.gameObject.activeSelf)
                    {
                        _uiAICorpusPanel.CloseDialog();
                    }

                    // Removes every drawn line and switches both tools off, so Edit starts with no
                    // drawing active.
                    if (_thirdToolModule != null)
                    {
                        _thirdToolModule.DestroyAllLines();
                        if (_thirdToolModule != null)
                            _thirdToolModule.SetBrushToolEnable(false);
                        if (_thirdToolModule != null)
                            _thirdToolModule.SetEraserEnable(false);
                    }
                    // Restores the gizmos and label if an effect object exists. The static flag is
                    // kept, so the next Play recreates the effect.
                    CancelTouchFX();
                    // Turns selection back on even when nothing here had turned it off, since the
                    // brush, the eraser or the touch effect may have done so.
                    EditorObjectSelection.Instance.SetEnabled(true);

                    // Leaving edit mode drops the page-switch handler; it is only added back by
                    // another call to Init(EvvoTixPanel), so later page switches in this
                    // session no longer reset the brush and eraser toggles.
                    FileManager.Instance.OnSwitchPage -= OnSwitchPage;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Passes the new page index to the tool module, then switches both toggles off. Setting
        /// isOn raises onValueChanged only when the value actually changes, which runs the brush or
        /// eraser handler with false and turns selection back on.
        /// </summary>
        private void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            var CurrentIndex = e.CurrentIndex;
            if (_thirdToolModule != null)
            {
                _thirdToolModule.SetCurPageIndex(CurrentIndex);
            }

            if(_evvoTixPanel.TglBrush != null){
                _evvoTixPanel.TglBrush.isOn = false;
            }
            if (_evvoTixPanel.TglEraser != null) {
                _evvoTixPanel.TglEraser.isOn = false;
            }

            RefreshBackImage();
        }

        private void ImageSceneSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (e.File?.CurrentPage != null)
            {
                PageInstance currentPage = e.File.CurrentPage;
            }
        }

        private void RefreshBackImage()
        {
        }

        /// <summary>
        /// One switch for three editing aids: selection box lines, dragging and object selection.
        /// The touch effect turns them off while it is shown and back on when it is cancelled.
        /// </summary>
        private void EnableGizmo(bool enable)
        {
            BasicOperation.SelectionManager.Instance.ISDrawBoxLineEnabled = enable;
            BasicOperation.OperationManager.Instance.DragEnabled = enable;
            EditorObjectSelection.Instance.SetEnabled(enable);
        }

    }
}
