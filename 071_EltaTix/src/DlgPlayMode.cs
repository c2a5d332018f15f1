using System;
using System.Collections.Generic;
using GalroRo;
using BasicOperation;
using PriviZo.MediaComponent;
using PriviZo.InputEvent;
using PriviZo.ActionComponent;
using SylaTec;
using PriviZo.Statistic;
using EltaTix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EMouseEvent = PriviZo.InputEvent.EMouseEvent;
using EMouseKey = PriviZo.InputEvent.EMouseKey;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgplaymode.ab")]

    /*
     * 放映面板
     */
    public class DlgPlayMode : DlgBase
    {

        #region Variables

        private Button btnPlayOverTip;
        RectTransform rectTransImagePlayOverTip;
        RectTransform rectTransTextPlayOverTip;
        Text textPlayOverTip;
        RectTransform rectTrans;
        private Transform _leftBtnContainerTran;
        private Transform _rightBtnContainerTran;
        private Button _leftPrevPageButton;
        private Button _leftNextPageButton;
        private Button _rightPrevPageButton;
        private Button _rightNextPageButton;

        // 侧边工栏
        private PlayModeSidebar playModeSidebar;
        // 缩略图面板父节点
        private Transform _thumbnailPanel;

        #endregion

        #region Methods

        void OnRectTransformDimensionsChange()
        {
            ResetPlayOverTipTextPos();
        }


        protected override void OnEnter()
        {
            base.OnEnter();

            rectTrans = this.transform as RectTransform;

            btnPlayOverTip = transform.Find("BtnPlayOverTip").GetComponent<Button>();

            btnPlayOverTip.onClick.AddListener(OnBtnPlayOverClick);

            rectTransImagePlayOverTip = this.transform.Find("BtnPlayOverTip/Image") as RectTransform;
            rectTransTextPlayOverTip = this.transform.Find("BtnPlayOverTip/Text3DPPT") as RectTransform;
            textPlayOverTip = rectTransTextPlayOverTip.GetComponent<Text>();


            Transform playerTipTransform = transform.Find("BtnPlayOverTip/TextPlayer");

#if UNITY_STANDALONE_WIN
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.Play)
            {
                Button replay_btn = playerTipTransform.Find("PlayerTip/BtnReplay").GetComponent<Button>();

                replay_btn.onClick.AddListener(OnReplay);

                Button quit_btn = playerTipTransform.Find("PlayerTip/BtnQuit").GetComponent<Button>();
                quit_btn.onClick.AddListener(OnBtnQuitClick);
            }
#endif

            Transform evvoTixPanelTrans = transform.Find("EvvoTixPanel");
            EvvoTixPanel _evvoTixPanel = evvoTixPanelTrans.GetComponent<EvvoTixPanel>();
            if (_evvoTixPanel == null)
            {
                _evvoTixPanel = evvoTixPanelTrans.AddComponent<EvvoTixPanel>();
            }

            // 侧边栏相关
            Transform sidebarTrans = transform.Find("SidebarContainer");
            playModeSidebar = sidebarTrans.GetComponent<PlayModeSidebar>();
            if (playModeSidebar == null)
            {
                playModeSidebar = sidebarTrans.AddComponent<PlayModeSidebar>();
            }

            // 缩略图相关
            _thumbnailPanel = transform.Find("ThumbnailPanel");
            var pageThumbnailPanel = _thumbnailPanel.GetComponent<PageThumbnailPanel>();

            if (pageThumbnailPanel == null)
            {
                pageThumbnailPanel = _thumbnailPanel.AddComponent<PageThumbnailPanel>();
            }

            if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
            {
                if (EditControl.Instance.isEnterEdit)
                {
                    _thumbnailPanel?.gameObject.SetActive(false);
                }
                else
                {
                    _thumbnailPanel?.gameObject.SetActive(true);
                }

            }

            _leftBtnContainerTran = transform.Find("PlayerControlPanel/LeftBtnContainer");
            _rightBtnContainerTran = transform.Find("PlayerControlPanel/RightBtnContainer");
            _leftPrevPageButton = transform.Find("PlayerControlPanel/LeftBtnContainer/LeftPrevPageBtn")
                .GetComponent<Button>();
            if (_leftPrevPageButton != null)
            {
                _leftPrevPageButton.onClick.AddListener(OnPrevPageEvent);
            }

            _leftNextPageButton = transform.Find("PlayerControlPanel/LeftBtnContainer/LeftNextPageBtn")
                .GetComponent<Button>();
            if (_leftNextPageButton != null)
            {
                _leftNextPageButton.onClick.AddListener(OnNextPageEvent);
            }

            _rightPrevPageButton = transform.Find("PlayerControlPanel/RightBtnContainer/RightPrevPageBtn")
                .GetComponent<Button>();
            if (_rightPrevPageButton != null)
            {
                _rightPrevPageButton.onClick.AddListener(OnPrevPageEvent);
            }

            _rightNextPageButton = transform.Find("PlayerControlPanel/RightBtnContainer/RightNextPageBtn")
                .GetComponent<Button>();
            if (_rightNextPageButton != null)
            {
                _rightNextPageButton.onClick.AddListener(OnNextPageEvent);
            }

            if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
            {
                if (PPTStateManager.Instance.CurState != FSMStateEnum.Play)
                {
                    ShowSwitchBtn(false);
                }
                rectTransTextPlayOverTip?.gameObject.SetActive(false);

            }
            else
            {
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play && AutoRunController.Instance.IsUseAutoRun)
                {
                    ShowSwitchBtn(false);
                }

                playerTipTransform?.gameObject.SetActive(false);
            }

            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
            PlayControl.Instance.OnSwitchBeforeFirstPage += Instance_OnSwitchBeforeFirstPage;
            PlayControl.Instance.SwitchLeaveTailPage += Instance_SwitchLeaveTailPage;
            PlayControl.Instance.OnSwitchTailPage += OnSwitchTailPageEvent;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Up, EMouseKey.Right, OnMouseRightClickUp);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Scrolling, EMouseKey.Middle, OnMouseScrollingEventListener);//鼠标滚轮上下按键事件
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;

            MediaModuleEvent.OnItemEnterFullScreenPlayEvent.AddListener(OnVideoEnterFullScreenEvent);
            MediaModuleEvent.OnItemExitFullScreenPlayEvent.AddListener(OnVideoExitFullScreenEvent);

            ScreenEffectControl.Instance.OnScreenEffectPlayEvent += OnScreenEffect;

            PageViewShowControl.Instance.OnStartShowPageMaskEvent += OnStartShowPageMask;
            PageViewShowControl.Instance.OnStopShowPageMaskEvent += OnStopShowPageMask;
        }

        protected override void OnExit()
        {
            base.OnExit();

            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
            PlayControl.Instance.OnSwitchBeforeFirstPage -= Instance_OnSwitchBeforeFirstPage;
            PlayControl.Instance.SwitchLeaveTailPage -= Instance_SwitchLeaveTailPage;
            PlayControl.Instance.OnSwitchTailPage -= OnSwitchTailPageEvent;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Up, EMouseKey.Right, OnMouseRightClickUp);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Scrolling, EMouseKey.Middle, OnMouseScrollingEventListener);//鼠标滚轮上下按键事件
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;

            MediaModuleEvent.OnItemEnterFullScreenPlayEvent.RemoveListener(OnVideoEnterFullScreenEvent);
            MediaModuleEvent.OnItemExitFullScreenPlayEvent.RemoveListener(OnVideoExitFullScreenEvent);

            ScreenEffectControl.Instance.OnScreenEffectPlayEvent -= OnScreenEffect;

            PageViewShowControl.Instance.OnStartShowPageMaskEvent -= OnStartShowPageMask;
            PageViewShowControl.Instance.OnStopShowPageMaskEvent -= OnStopShowPageMask;
        }

        private void OnMouseRightClickUp(MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.objTarget != null && (eventinfo.objTarget == btnPlayOverTip.gameObject
                                                || eventinfo.objTarget.transform.IsChildOf(btnPlayOverTip.transform)))
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Play && !TransitionPlayControl.Instance.CheckIsPlaying())
                    {
                        var contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                        if (contextMenu != null)
                        {
                            // 设置右击菜单项
                            var menuElementList = new List<MenuElement>();

                            // 上一页菜单项是否激活(播放前动作存在的情况下)
                            bool preMenuIsActive = true;
                            if (FileManager.Instance.CurrentFile.CurrentPageIndex == 0)
                            {
                                preMenuIsActive = false;
                                var playActionDatas= PlayActionControl.Instance.GetPlayOverActions();
                                var playingActions= PlayActionControl.Instance.GetPlayingActions();
                                if (playActionDatas!=null&&playActionDatas.Count>0)
                                {
                                    preMenuIsActive = true;
                                }

                                if (playingActions!=null&&playingActions.Count>0)
                                {
                                    preMenuIsActive = true;
                                }
                            }

                            if (PlayControl.Instance.IsTailPage)
                            {
                                preMenuIsActive = true;
                            }

                            // 画笔菜单项
                            if (ModuleUIManager.Instance.IsItemActive("Brush"))
                            {
                                MenuItemPointerOptions menuItemPointer = new MenuItemPointerOptions();
                                menuElementList.Add(menuItemPointer);
                            }

                            MenuItemPlayPreviousPage menuPlayPreviousPage = new MenuItemPlayPreviousPage();
                            menuPlayPreviousPage.IsActive = preMenuIsActive;
                            menuElementList.Add(menuPlayPreviousPage);

                            MenuItemPlayNextPage menuPlayNextPage = new MenuItemPlayNextPage();
                            menuElementList.Add(menuPlayNextPage);

                            
                            if (RecorderUtility.IsRecording())
                            {
                                menuElementList.Add(new MenuItemExitPlayModeByVideoRecording());
                            }
                            else
                            {
                                // 退出放映视图
                                MenuItemExitPlayMode menuItemExitPlayMode = new MenuItemExitPlayMode();
                                menuElementList.Add(menuItemExitPlayMode);
                            }

                            contextMenu.CreateMenu(menuElementList, false);
                        }
                    }
                }
            }
        }

        private void Instance_OnSwitchBeforeFirstPage(object sender, EventArgs e)
        {
        }

        private void Instance_SwitchLeaveTailPage(object sender, EventArgs e)
        {
            SetPlayOverTipVisiable(false);
        }

        private void OnSwitchTailPageEvent(object sender, EventArgs e)
        {
            SelectionManager.Instance.ClearSelection();


            if (btnPlayOverTip.gameObject.activeSelf == true)
            {
                if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
                {
                    PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                }
            }
            else
            {
                SetPlayOverTipVisiable(true);
            }
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            if (e.CurState == FSMStateEnum.Edit)
            {
                _thumbnailPanel?.gameObject.SetActive(false);
            }
        }

        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            SetPlayOverTipVisiable(false);

            if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
            {
                if (!string.IsNullOrEmpty(e.CurrentFile?.FileName))
                {
                    _thumbnailPanel?.gameObject?.SetActive(true);
                }
            }
        }

        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            SetPlayOverTipVisiable(false);
        }

        private void OnBtnPlayOverClick()
        {
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
            {
                if (RecorderUtility.IsRecording())
                {
                    NormalVideoRecorderUtility.PlayStateStopRecordTip(null);
                }
                else
                {
                    PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                }
                //natural是自发退出（非点击player退出按钮）
                Dictionary<string, string> statisticArgs = new Dictionary<string, string>();
                statisticArgs.Add("operate", "sidebar");
                statisticArgs.Add("type", "natural");
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Exit],statisticArgs);
            }
        }

        private void OnBtnQuitClick()
        {
            PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
            //quit是退出（点击了退出按钮）
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Exit]);
        }

        private void OnNextPageEvent()
        {
            PlayControl.Instance.SwitchNextPage();
            if (RecorderUtility.IsRecording())
            {
                StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_Recording_Sidebar_NextPage);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_NextPage]);
        }

        private void OnBtnOpenTransitionPanel()
        {
            var dlgTransition = UIManager.Instance.Open<DlgTransition>();
        }

        private void OnBtnOpenScencePanel()
        {
            var dlgScenePreview = UIManager.Instance.Open<DlgScenePreview>();
        }

        private void OnPrevPageEvent()
        {
            PlayControl.Instance.SwitchLastPage();
            if (RecorderUtility.IsRecording())
            {
                StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_Recording_Sidebar_PrePage);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_PrevPage]);
        }

        public void SetPlayOverTipVisiable(bool show)
        {
            PlayControl.Instance.IsTailPage = show;
            btnPlayOverTip.gameObject.SetActive(show);
            if (show)
            {
                ActionModule.Instance.StopSound();
                ResetPlayOverTipTextPos();
            }
        }

        public void ResetPlayOverTipTextPos()
        {
            if (rectTrans != null && btnPlayOverTip != null && btnPlayOverTip.gameObject.activeInHierarchy)
            {
                if (rectTransTextPlayOverTip != null && rectTransTextPlayOverTip.gameObject.activeSelf
                    && rectTransImagePlayOverTip != null && textPlayOverTip != null
                    && !string.IsNullOrEmpty(textPlayOverTip.text))
                {
                    // 放映结束文本框默认字体大小和设计分辨率
                    int defaultTextFontSize = 48;
                    float textFontSize = 1;
                    float designPlayScreenWidth = 1600;
                    float designPlayScreenHeight = 900;

                    try
                    {
                        //计算字体大小 16:9 分辨率handle？？
                        if (rectTrans.rect.width > rectTrans.rect.height)
                        {
                            textFontSize = rectTrans.rect.height / designPlayScreenHeight;
                        }
                        else
                        {
                            textFontSize = rectTrans.rect.width / designPlayScreenWidth;
                        }
                        defaultTextFontSize = (int)(defaultTextFontSize * textFontSize);
                        textPlayOverTip.fontSize = defaultTextFontSize;

                        //3DPPT宽度,高度自适应
                        float height = textPlayOverTip.preferredHeight;
                        float width = textPlayOverTip.preferredWidth;
                        rectTransTextPlayOverTip.sizeDelta = new Vector2(width, height);

                        //计算放映结束文本框位置 根据背景图位置来定
                        var posX = (rectTrans.rect.width / 2);
                        var posY = rectTransImagePlayOverTip.rect.height * 0.5869f - rectTransTextPlayOverTip.rect.height / 2;
                        rectTransTextPlayOverTip.anchoredPosition = new Vector2(Mathf.RoundToInt(posX), -Mathf.RoundToInt(posY));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                    }
                }

            }
        }

        private void OnReplay()
        {
            SetPlayOverTipVisiable(false);
            PlayControl.Instance.SwitchPageImmediate(0);
#if UNITY_STANDALONE_WIN
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.Play)
            {
                if (PlayControl.Instance.OnReplayPPTEvent != null)
                {
                    PlayControl.Instance.OnReplayPPTEvent.Invoke();
                }
            }
#endif
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.PlayMode_End_Replay]);
        }

        private void OnMouseScrollingEventListener(MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.mousekey == EMouseKey.Middle)//和PlayControlPanel中监听没有重复
            {
                if (eventinfo.objTarget != null && (eventinfo.objTarget == btnPlayOverTip.gameObject
                                                    || eventinfo.objTarget.transform.IsChildOf(btnPlayOverTip.transform)))
                {
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                    {
                        if (!Input.GetKey(KeyCode.LeftControl)
                            && !Input.GetKey(KeyCode.RightControl)
                            && !Input.GetKey(KeyCode.LeftShift)
                            && !Input.GetKey(KeyCode.RightShift))
                        {
                            if (eventinfo.isEventBegin && MouseInScreen())
                            {
                                if (eventinfo.isScrollDown)
                                {
                                    PlayControl.Instance.SwitchNextPage();
                                }
                                else if (eventinfo.isScrollUp)
                                {
                                    PlayControl.Instance.SwitchLastPage();
                                }
                            }
                        }
                    }
                }
            }
        }

        private bool MouseInScreen()
        {
            Vector2 input = Input.mousePosition;
            return (input.x > 0 && input.x < Screen.width && input.y > 0 && input.y < Screen.height);
        }

        public void SetMobileConnectIsOn(bool isOn)
        {
            playModeSidebar.SetMobileConnectIsOn(isOn);
        }

        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
            {
                ShowSwitchBtn(e.CurState == FSMStateEnum.Play);
                if (e.CurState != FSMStateEnum.Play)
                {
                    SetPlayOverTipVisiable(false);
                }
            }
            else
            {
                if (e.CurState == FSMStateEnum.Edit)
                {
                    UIManager.Instance.Close(this);
                    DestroyImmediate(this._curPageMaskObj);
                    _curPageMaskObj = null;
                }
            }
        }

        private void OnVideoEnterFullScreenEvent(ItemVideo item)
        {
            _thumbnailPanel?.gameObject?.SetActive(false);

            // 录制状态也要修改视频画布模式为原始屏幕大小
            if (RecorderUtility.IsRecording())
            {
                NormalVideoRecorderUtility.ChangeMediaCanvasRenderMode();
            }
        }

        private void OnVideoExitFullScreenEvent(ItemVideo item)
        {
            _thumbnailPanel?.gameObject?.SetActive(true);

            // 录制状态也要修改视频画布模式为录制尺寸
            NormalVideoRecorderUtility.ResotreMediaCanvasRenderMode();
        }

        private void ShowSwitchBtn(bool show)
        {
            _leftBtnContainerTran?.gameObject.SetActive(show);
            _rightBtnContainerTran?.gameObject.SetActive(show);
        }

        /// <summary>
        /// 显示/隐藏缩略图面板
        /// </summary>
        /// <param name="show"></param>
        public void ShowThumbnailPanel(bool show)
        {
            _thumbnailPanel?.gameObject?.SetActive(show);
        }

        private void OnScreenEffect(bool show)
        {
            gameObject.SetActive(show);
        }

        /// <summary>
        /// 当前页面的遮照
        /// </summary>
        private GameObject _curPageMaskObj = null;

        private void OnStartShowPageMask()
        {
            CreatCurrentPageMask();
        }

        private void OnStopShowPageMask()
        {
            if (_curPageMaskObj != null)
            {
                _curPageMaskObj.SetActive(false);
            }
        }

        /// <summary>
        /// 创建当前页面的遮照
        /// </summary>
        private void CreatCurrentPageMask()
        {
            #region 同步生成页面截图
            Texture2D tex = SnapshotHandler.SynSnapshotPage(FileManager.Instance.CurrentFile?.CurrentPage
                , Screen.width, Screen.height);//使用截图系统来获取当前页面
            #endregion





            // 生成遮照图片,在播放模式层次Canvas节点下
            if (_curPageMaskObj == null)
            {
                _curPageMaskObj = DefaultControls.CreateRawImage(new DefaultControls.Resources());
                //动态新增CanvasGroup组件
                var componentCanvasGroup = _curPageMaskObj.AddComponent<CanvasGroup>();
                componentCanvasGroup.alpha = 1f;
                _curPageMaskObj.name = "curPageMaskImg";
                _curPageMaskObj.transform.SetParent(GameObject.Find("Canvas").transform);

                var rectTran = _curPageMaskObj.transform.GetComponent<RectTransform>();

                if (rectTran != null)
                {
                    rectTran.localPosition = Vector2.zero;
                    rectTran.sizeDelta = new Vector2(Screen.width, Screen.height);
                    rectTran.localScale = Vector3.one;
                    rectTran.gameObject.layer = 31;
                    //插入到容器的倒数第二个位置
                    var indexCur = this.transform.GetSiblingIndex();
                    rectTran.SetSiblingIndex(indexCur - 1);
                }
            }

            var rawImage = _curPageMaskObj?.transform
                .GetComponent<RawImage>();
            if (rawImage != null && tex != null)
            {
                rawImage.texture = tex;
                _curPageMaskObj.SetActive(true);
            }
        }
        #endregion

    }
}
