/*
 * Builds and drives the insert group of the shortcut toolbar. OnInitialise finds each button under
 * fixed child paths, hooks its click handler, shows or hides each group by a ModuleUIManager item
 * key, and can load an extra AI assistant button from an asset bundle. A click either opens a file
 * picker and hands the chosen path to an insert service resolved from the Autofac Container, or
 * opens a dropdown dialog placed beside the button. Insert-finished events and the shape drag flow
 * then switch the toolbar to FormatMenuBar with the matching child bar. File close, file switch
 * and page switch events enable or gray out the insert buttons, and several handlers share the
 * insert-more panel field to parent or hide dialogs.
 */
using Autofac;
using DG.Tweening;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.MediaComponent;
using PriviZo.ShapeComponent;
using PriviZo.Statistic;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.CursorSystem;
using EltaTix.UI;
using EltaTix.UI.ScreenAdapt;
using SylaTec;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using static Autofac.DependencyInjection;
using CursorManager = EltaTix.CursorSystem.CursorManager;

namespace EltaTix
{
    /// <summary>
    ///  快捷工具栏插入菜单栏
    /// </summary>
    class ShortcutInsertMenubar : MenuBarBase
    {
        // 插入文本按钮
        private Button btnInsertText;
        // 更多文本按钮
        private Button btnMoreText;
        // 插入图片按钮
        private Button btnInsertImage;
        // 更多图片按钮
        private Button btnMoreImage;
        // 插入视频按钮
        private Button btnInsertVideo;
        // 插入音频按钮
        private Button btnInsertAudio;
        // 插入形状按钮
        private Button btnInsertShape;
        // 立体模型库
        private Button btnInsert3DModel;

        // 更多模型
        private Button btnMoreModel;
        //更多插入按钮
        private Button btnInsertMore;
        // 下拉按钮
        private Button btnDropdown;
        // AI助手按钮
        private GameObject btnAIAssistant;

        // 立体模型库
        private Text text3DModel;
        // 更多插入面板
        private Transform insertMoreTran;
        /// <summary>
        /// Label texts for each dropdown part. SetInsertinteractable recolors them, and SetLanguage
        /// fills the text of some of them.
        /// </summary>
        private Text _insertText;
        private Text _insertImage;
        private Text _insertAudio;
        private Text _insertVedio;
        private Text _insertShape;
        private Text _insertMore;

        // 拖出形状时层级在导航窗口之下
        public Transform EditPanel; 

        /// <summary>
        /// Read-only access to the InsertMore child. OnInitialise moves it to the end of the
        /// sibling list and starts it hidden.
        /// </summary>
        public Transform InsertMoreTran
        {
            get { return insertMoreTran; }
        }
        /// <summary>
        /// Each lookup below uses a fixed path under this transform. The whole body sits in one
        /// try, so an exception at any step is logged and every later step is skipped. That
        /// includes the remaining button fields, the interactable reset and SetLanguage.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();
            try
            {
                // 插入文本相关
                Transform temp = transform.Find("InsertText/BtnInsertText");
                if (temp != null)
                {
                    btnInsertText = temp.GetComponent<Button>();
                    if (btnInsertText != null)
                    {
                        btnInsertText.onClick.AddListener(OnBtnInsertTextClick);
                        GameObject insertTextRoot = btnInsertText.transform.parent.gameObject;
                        // The parent holds both the insert button and its More button, so this
                        // shows or hides the whole text group from the StartMenuBtnInsertText item
                        // flag.
                        insertTextRoot.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnInsertText"));
                    }
                    else
                    {
                        Debug.LogError(" ## Uni Output ## cls:ShortcutInsertMenubar func:OnInitialise info: not found Button Component InsertText  ! ");
                    }
                }
                else
                {
                    Debug.LogError(" ## Uni Output ## cls:ShortcutInsertMenubar func:OnInitialise info: not found Transform Insert Text ! ");
                }
                temp = transform.Find("InsertText/BtnMoreText");
                if (temp != null)
                {
                    btnMoreText = temp.gameObject.GetComponent<Button>();
                    if (btnMoreText != null)
                    {
                        _insertText = btnMoreText.transform.GetComponentInChildren<Text>();
                        // The More text button does not use onClick. A ButtonExtendPanel is added
                        // instead and given a delegate that returns the opened dialog, and the
                        // shape, model and insert-more buttons below are wired the same way.
                        ButtonExtendPanel extenPanel = btnMoreText.gameObject.AddComponent<ButtonExtendPanel>();
                        extenPanel.onClick = OnBtnMoreTextClick;
                    }
                    else
                    {
                        Debug.LogError(" ## Uni Output ## cls:ShortcutInsertMenubar func:OnInitialise info: not found Button Component More Text ! ");
                    }
                }
                else
                {
                    Debug.LogError(" ## Uni Output ## cls:ShortcutInsertMenubar func:OnInitialise info: not found Transform More Text ! ");
                }

                // 插入图片相关
                btnInsertImage = transform.Find("InsertImage/BtnInsertImage").GetComponent<Button>();
                // The image, audio and video groups use direct Find and GetComponent chains
                // without the null checks used for text. A missing child throws, and the catch at
                // the end then ends initialisation.
                btnInsertImage.onClick.AddListener(OnBtnInsertImageClick);
                GameObject insertTextImage = btnInsertImage?.transform.parent.gameObject;
                insertTextImage?.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnInsertImage"));
                temp = transform.Find("InsertImage/BtnMoreImage");
                if (temp != null)
                {
                    btnMoreImage = temp.GetComponent<Button>();
                    if (btnMoreImage != null)
                    {
                        _insertImage = btnMoreImage.transform.GetComponentInChildren<Text>();
                        btnMoreImage.onClick.AddListener(OnBtnMoreImageClick);
                    }
                }

                // 插入音频按钮相关
                btnInsertAudio = transform.Find("InsertAudio/BtnInsertAudio").GetComponent<Button>();
                // The label comes from the More audio child, although only the main audio button
                // gets a click listener.
                _insertAudio = transform.Find("InsertAudio/BtnMoreAudio").GetComponentInChildren<Text>();
                btnInsertAudio.onClick.AddListener(OnBtnInsertAudioClick);
                GameObject insertAudioRoot = btnInsertAudio?.transform.parent.gameObject;
                insertAudioRoot?.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnInsertAudio"));

                // 插入视频按钮相关
                btnInsertVideo = transform.Find("InsertVedio/BtnInsertVedio").GetComponent<Button>();
                _insertVedio = transform.Find("InsertVedio/BtnMoreVedio").GetComponentInChildren<Text>();
                btnInsertVideo.onClick.AddListener(OnBtnInsertVideoClick);
                GameObject insertVideoRoot = btnInsertVideo?.transform.parent.gameObject;
                insertVideoRoot?.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnInsertVideo"));

                // 插入形状按钮相关
                btnInsertShape = transform.Find("InsertShape/BtnInsertShape").GetComponent<Button>();
                _insertShape = transform.Find("InsertShape/BtnMoreShape").GetComponentInChildren<Text>();
                if (btnInsertShape != null)
                {
                    ButtonExtendPanel extenPanel = btnInsertShape.gameObject.AddComponent<ButtonExtendPanel>();
                    extenPanel.onClick = OnBtnInsertShapeClick;
                }
                // The shape group's visibility uses the StartMenuBtnInsertShape flag, and the
                // parent of the shape button is taken as the group root.
                GameObject insertShapeRoot = btnInsertShape.transform.parent.gameObject;
                insertShapeRoot.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnInsertShape"));

                // 插入3D模型
                btnInsert3DModel = transform.Find("ThreeModelResources/BtnModelResources").GetComponent<Button>();
                // The main 3D model button opens the online resource view. The local file picker
                // is reached only through the More model dialog or the model-sure event.
                btnInsert3DModel?.onClick.AddListener(OnBtnInsertNDRResources);
                btnMoreModel = transform.Find("ThreeModelResources/BtnMoreModel").GetComponent<Button>();
                text3DModel = TransformHelper.FindComponent<Text>(transform, "ThreeModelResources/BtnMoreModel/Text");
                if (btnMoreModel != null)
                {
                    ButtonExtendPanel extenPanel = btnMoreModel.gameObject.AddComponent<ButtonExtendPanel>();
                    extenPanel.onClick = OnBtnMoreModelClick;
                }
                GameObject insertModelRoot = btnInsert3DModel?.transform.parent.gameObject;
                insertModelRoot?.SetActive(ModuleUIManager.Instance.IsItemActive("Insert3DModelResources"));

                // 插入更多
                btnInsertMore = transform.Find("InsertMore/BtnInsertMore").GetComponent<Button>();
                if (btnInsertMore != null)
                {
                    ButtonExtendPanel extenPanel = btnInsertMore.gameObject.AddComponent<ButtonExtendPanel>();
                    extenPanel.onClick = OnBtnInsertMoreClickEx;
                }
                _insertMore = transform.Find("InsertMore/BtnMore/Text").GetComponent<Text>();
                insertMoreTran = transform.Find("InsertMore");
                // InsertMore is moved to the end of the sibling order and then hidden, so it
                // starts invisible.
                insertMoreTran.SetAsLastSibling();
                insertMoreTran.gameObject.SetActive(false);

                // With no open file or no current page, the buttons start disabled and their
                // labels start gray. Without this they would stay clickable until the first file
                // or page event.
                if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null)
                {
                    SetInsertinteractable(false);
                }
                temp = transform.Find("PageAnimationToggle");
                if (temp != null)
                {
                    temp.AddComponent<PageAniToggleManager>();
                }

                //AI助手
                if (ModuleUIManager.Instance.IsItemActive("AIAssistant"))
                {
                    // The AI button is loaded only when the AIAssistant item is active. If
                    // LoadABGameObject returns null, btnAIAssistant stays null, and
                    // CollectNormalObjs still adds it as is.
                    btnAIAssistant = LoadABGameObject(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/aiassistantmenubar.ab"));
                    if (btnAIAssistant != null)
                    {
                        btnAIAssistant.transform.SetParent(transform, false);
                        // Placing it at the 3D model group's sibling index plus one puts it right
                        // after that group in the layout order. For example, if the model group is
                        // at index 5, the AI button goes to index 6.
                        btnAIAssistant.transform.SetSiblingIndex(btnInsert3DModel.transform.parent.GetSiblingIndex() + 1);

                        AIAssistantMenuBar aiMenuBar = btnAIAssistant.AddComponent<AIAssistantMenuBar>();
                        // Clicking the AI button also closes the insert-more panel.
                        aiMenuBar.OnAIButtonClickEvent += HideInsertMorePanel;
                    }
                }

                // PageAnimationToggle gets a PageAniToggleManager here only when it exists and the
                // add above has not already attached one.
                var tran = transform.Find("PageAnimationToggle");
                if (tran != null && tran.GetComponent<PageAniToggleManager>() == null) tran.AddComponent<PageAniToggleManager>();

                SetLanguage();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
        private void Awake()
        {
            // These subscriptions are made in Awake, and OnDestroy removes the same handlers. Each
            // insert service is resolved from Container again on both sides.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            FileManager.Instance.OnItemAdded += OnItemAdded;
            FileManager.Instance.OnFileCloseStart += Instance_OnFileCloseStart;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;

            // OnVideoInsert, OnAudioInsert and On3DmodelAgainSure run when these services raise
            // their events, not when the buttons are clicked.
            InsertItemVideo insertItemVideo = Container.Resolve<InsertItemVideo>();
            insertItemVideo.OnInsertVideoEnd += OnVideoInsert;

            InsertItemAudio insertItemAudio = Container.Resolve<InsertItemAudio>();
            insertItemAudio.OnInsertAudioEnd += OnAudioInsert;

            EltaTix.ImportItem.ImportItemModel importItemModel = Container.Resolve<EltaTix.ImportItem.ImportItemModel>();
            importItemModel.OnModelSureEvent += On3DmodelAgainSure;
        }


        private void OnDestroy()
        {
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            FileManager.Instance.OnItemAdded -= OnItemAdded;
            FileManager.Instance.OnFileCloseStart -= Instance_OnFileCloseStart;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;

            InsertItemVideo insertItemVideo = Container.Resolve<InsertItemVideo>();
            insertItemVideo.OnInsertVideoEnd -= OnVideoInsert;

            InsertItemAudio insertItemAudio = Container.Resolve<InsertItemAudio>();
            insertItemAudio.OnInsertAudioEnd -= OnAudioInsert;

            EltaTix.ImportItem.ImportItemModel importItemModel = Container.Resolve<EltaTix.ImportItem.ImportItemModel>();
            importItemModel.OnModelSureEvent -= On3DmodelAgainSure;

            // Closing DlgGeometryView here and in OnDisable keeps an open shape picker from
            // outliving the toolbar.
            UIManager.Instance.Close<DlgGeometryView>();
        }

        //如果此处使用的是在EditorRoot中显示的UIInsertMorePanel面板时，设置面板不再显示回原位置
        //如果UIInsertMorePanel面板正在显示，则回原位置后就直接隐藏面板。
        #region 菜单栏状态
        protected override void OnEnable()
        {
            // If the more panel was created and reparented earlier, Return is called on it
            // whenever the bar becomes enabled again.
            base.OnEnable();

            if (_insertMorePanel != null)
            {
                _insertMorePanel.Return();
            }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            // Hiding the toolbar closes the shape picker and the insert-more panel, so no dialog
            // is left open for a hidden bar.
            UIManager.Instance.Close<DlgGeometryView>();
            HideInsertMorePanel();
        }
        #endregion
        /// <summary>
        /// The buttons are disabled only when the file that starts closing is the current one.
        /// Closing a background file changes nothing.
        /// </summary>
        private void Instance_OnFileCloseStart(object sender, FileCloseEventArgs e)
        {
            PriviZo.PPTFile.FileInstance file = FileManager.Instance.CurrentFile;
            if (e.File == file)
            {
                SetInsertinteractable(false);
            }
        }
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            // Page switches in a non-current file are ignored. For the current file, the buttons
            // are enabled only when both a file and a current page exist.
            if (e.File == FileManager.Instance.CurrentFile)
            {
                SetInsertinteractable(FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null);
            }
        }
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            // Any completed file switch recomputes the state, so switching to a file with no
            // current page disables and grays the buttons.
            SetInsertinteractable(FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null);
        }
        void OnBtnInsertTextClick()
        {
            // Text creation needs no file picker. It starts horizontal text creation through
            // Text3DUtility, and OnItemAdded cancels that drag through OnCancelDragCreateText.
            Text3DUtility.CreateTextByDirection(TextDirection.Horizontal);
            HideInsertMorePanel();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_TextClick]);
        }
        /// <summary>
        /// Returns the opened dialog to the ButtonExtendPanel that called it.
        /// </summary>
        DlgBase OnBtnMoreTextClick()
        {
            Vector3[] corners = new Vector3[4];
            (btnMoreText.transform as RectTransform).GetWorldCorners(corners);
            Vector2 pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            // This turns the screen y, measured from the bottom, into a negative offset from the
            // top edge, 2 px lower. For example, y = 900 on a 1080-high screen gives 900 - 1082 =
            // -182.
            pos.y -= Screen.height + 2;
            var dlgMoreText = UIManager.Instance.Open<DlgMoreText>();
            dlgMoreText.SetAnchorPosition(pos);
            // Any button in the More text dialog also closes the insert-more panel.
            dlgMoreText.OnButtonClickEvent += HideInsertMorePanel;
            return dlgMoreText;
        }
        void OnBtnInsertVideoClick()
        {
            // With no file or page the click does nothing, and no statistic is sent.
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null)
            {
                return;
            }


            string filter = FileExtendHelper.Instance.GetVideoFilter();
            string path = FilePickerUtility.OpenFilePicker(filter, "", "选择文件");
            // A cancelled picker gives an empty or null path and skips the insert. The panel is
            // still hidden, and the click is still counted.
            if (!string.IsNullOrEmpty(path))
            {
                InsertItemVideo videoInsert = Container.Resolve<InsertItemVideo>();
                videoInsert.Insert(path);
            }
            HideInsertMorePanel();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_VideoClick]);
        }
        // 视频插入后切换到视频建模栏
        private void OnVideoInsert(ItemVideo itemVideo)
        {
            // 插入完视频弹出视频菜单栏
            if (ModuleUIManager.Instance.IsItemActive("VideoMenuBar") == true)
            {
                FormatMenuBar menuBar = this.SwitchToMenuBar<FormatMenuBar>();
                if (menuBar != null)
                {
                    menuBar.ShowChildMenuBar<VideoMenuBar>();
                }
            }
        }

        void OnBtnInsertAudioClick()
        {
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null)
            {
                return;
            }

            string filter = FileExtendHelper.Instance.GetAudioFilter();
            string path = FilePickerUtility.OpenFilePicker(filter, "", "选择文件");
            if (!string.IsNullOrEmpty(path))
            {
                InsertItemAudio audioInsert = Container.Resolve<InsertItemAudio>();
                audioInsert.Insert(path);
            }
            HideInsertMorePanel();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_AudioClick]);
        }
        /// <summary>
        /// Each call opens the panel again, stores it in _insertMorePanel and reparents it under
        /// EditPanel. Dialogs opened later while it is active are then nested inside it.
        /// </summary>
        DlgBase OnBtnInsertMoreClickEx()
        {
            _insertMorePanel = UIManager.Instance.Open<UIInsertMorePanel>();
            _insertMorePanel.transform.SetParent(EditPanel);
            // The panel is placed from the More insert button's rect.
            _insertMorePanel.SetPosByRect(btnInsertMore.transform as RectTransform);
            return _insertMorePanel;
        }
        // 音频插入后，切换到音频建模栏
        private void OnAudioInsert(ItemAudio itemAudio)
        {
            // 插入完音频弹出音频菜单栏
            if (ModuleUIManager.Instance.IsItemActive("AudioMenuBar") == true)
            {
                FormatMenuBar menuBar = this.SwitchToMenuBar<FormatMenuBar>();
                if (menuBar != null)
                {
                    menuBar.ShowChildMenuBar<AudioMenuBar>();
                }
            }
        }

        /// <summary>
        /// Each open adds both handlers to the dialog that Open returns. Choosing an image inside
        /// it runs the same picker path as the main image button.
        /// </summary>
        void OnBtnMoreImageClick()
        {
            DlgMoreImage dlgMoreImage = UIManager.Instance.Open<DlgMoreImage>();
            dlgMoreImage.onInsertImageClickEvent += OnBtnInsertImageClick;
            dlgMoreImage.onCreatePhotoWallFinishEvent += onCreatePhotoWallFinish;
            dlgMoreImage.SetPosByRect(btnMoreImage.GetComponent<RectTransform>());
        }
        void OnBtnInsertImageClick()
        {
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null)
            {
                return;
            }

            string filter = FileExtendHelper.Instance.GetImageFilter();
            string path = FilePickerUtility.OpenFilePicker(filter, "", "选择文件");
            if (!string.IsNullOrEmpty(path))
            {
                InsertItemImage imageInsert = Container.Resolve<InsertItemImage>();
                // The finish handler is added only when a path was chosen. onCreateImageFinish
                // removes it again, so it runs once for each insert.
                imageInsert.onCreateImageFinishEvent += onCreateImageFinish;
                Container.Resolve<InsertItemImage>().Insert(path);
            }

            HideInsertMorePanel();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_ImageClick]);
        }
        /// <summary>
        /// Unsubscribes first, then switches to FormatMenuBar with ImageMenuBar when the
        /// ImageMenuBar item is active. The success flag is not read here.
        /// </summary>
        private void onCreateImageFinish(bool success)
        {
            InsertItemImage imageInsert = Container.Resolve<InsertItemImage>();
            imageInsert.onCreateImageFinishEvent -= onCreateImageFinish;

            if (ModuleUIManager.Instance.IsItemActive("ImageMenuBar") == true)
            {
                FormatMenuBar menuBar = this.SwitchToMenuBar<FormatMenuBar>();
                if (menuBar != null)
                {
                    menuBar.ShowChildMenuBar<ImageMenuBar>();
                }
            }
        }
        /// <summary>
        /// Unlike the other finish handlers, this one checks no ModuleUIManager flag before
        /// switching to PhotoWallBar.
        /// </summary>
        private void onCreatePhotoWallFinish()
        {
            var menuBar = this.SwitchToMenuBar<FormatMenuBar>();
            if (menuBar != null)
            {
                menuBar.ShowChildMenuBar<PhotoWallBar>();
            }
        }

        DlgBase OnBtnInsertShapeClick()
        {
            // The picker opens against the shape button's rect with rectangle preselected.
            // OnShapeStateChange receives the shape chosen there.
            DlgGeometryView dlgShape = DlgGeometryView.OpenShapeViewPanel((btnInsertShape.transform as RectTransform), true, ShapeBasicType.rectangle, OnShapeStateChange);
            dlgShape.OnButtonClickEvent += HideInsertMorePanel;
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_ShapeClick]);

            // isActiveAndEnabled is checked because _insertMorePanel keeps its reference after the
            // panel closes. The shape dialog is nested in it only while it is showing.
            if (_insertMorePanel != null && _insertMorePanel.isActiveAndEnabled)
            {
                dlgShape.transform.SetParent(_insertMorePanel.transform);
            }
            return dlgShape;
        }

        /// <summary>
        /// The one pending drag-to-create shape. It is non-null from the shape pick until the drag
        /// ends, is cancelled, or is released by another event.
        /// </summary>
        DragCreateShape _dragCreateShape = null;

        void OnShapeStateChange(Shape shape, DlgGeometryView.State state)
        {
            // Only the Set state starts a drag, and only when a page is open. Any older drag is
            // released first, so at most one DragCreateShape exists.
            if (state == DlgGeometryView.State.Set)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    ReleaseDragCreateShape();
                    _dragCreateShape = new DragCreateShape();
                    _dragCreateShape.Init(shape);
                    _dragCreateShape.onMouseDownAction += OnMouseDownDragShape;
                    _dragCreateShape.onEndCreateShape += OnDragCreateShapeEnd;
                    _dragCreateShape.onCancel += OnCancelDragCreateShape;
                    // 变换光标
                    CursorInfo cursorInfo = new CursorInfo();
                    cursorInfo.cursorStyle = CursorStyle.Cross;
                    cursorInfo.bindObj = this.gameObject;
                    cursorInfo.priority = 50;
                    cursorInfo.enterUIAction = OnCreateShapeMouseEnterUI;
                    CursorManager.Enqueue(cursorInfo);
                }
            }
        }
        /// <summary>
        /// Returns true with Arrow as the style for the cursor system to use while the pointer is
        /// over UI during shape placement.
        /// </summary>
        bool OnCreateShapeMouseEnterUI(out CursorStyle cursorStyle)
        {
            cursorStyle = CursorStyle.Arrow;
            return true;
        }
        /// <summary>
        /// The drag state is released before the result is checked, so cursors are restored even
        /// when no shape was made. A non-null shape is synced, recorded as an added item on the
        /// current page, and snapshotted, and then ShapeMenuBar is shown.
        /// </summary>
        void OnDragCreateShapeEnd(ItemShape2D itemShape2D)
        {
            ReleaseDragCreateShape();
            if (itemShape2D != null)
            {
                itemShape2D.SyncData();
                Container.Resolve<ArtificialOperationItem>().OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemShape2D);
                SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);

                var menuBar = this.SwitchToMenuBar<FormatMenuBar>();
                if (menuBar != null)
                {
                    menuBar.ShowChildMenuBar<ShapeMenuBar>();
                }
            }
        }
        void OnCancelDragCreateShape()
        {
            ReleaseDragCreateShape();
        }
        /// <summary>
        /// On mouse down the small cross is replaced by Cross_big at priority 51, one above the
        /// first cursor. ReleaseDragCreateShape removes both styles later.
        /// </summary>
        void OnMouseDownDragShape()
        {
            CursorManager.Dequeue(CursorStyle.Cross);
            CursorInfo cursorInfo = new CursorInfo();
            cursorInfo.cursorStyle = CursorStyle.Cross_big;
            cursorInfo.bindObj = this.gameObject;
            cursorInfo.priority = 51;
            CursorManager.Enqueue(cursorInfo);
        }
        /// <summary>
        /// Both cursor styles are dequeued whether or not they were enqueued, so this can be called
        /// at any stage of the drag or with no drag at all.
        /// </summary>
        void ReleaseDragCreateShape()
        {
            CursorManager.Dequeue(CursorStyle.Cross);
            CursorManager.Dequeue(CursorStyle.Cross_big);
            if (_dragCreateShape != null)
            {
                _dragCreateShape.Release();
            }
            _dragCreateShape = null;
        }
        /// <summary>
        /// An add event whose only item is the shape being dragged keeps the drag alive. Any other
        /// add, including several items or a null list, cancels it. Pending text drag creation is
        /// cancelled on every add.
        /// </summary>
        void OnItemAdded(object sender, ItemAddEventArgs e)
        {
            if (_dragCreateShape != null)
            {
                if (e.Items != null && e.Items.Count == 1 && e.Items[0] == _dragCreateShape.itemShape)
                {
                    ;
                }
                else
                {
                    ReleaseDragCreateShape();
                }
            }

            Text3DUtility.OnCancelDragCreateText();
        }
        /// <summary>
        /// Any PPT state transition cancels a pending shape drag.
        /// </summary>
        void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            if (_dragCreateShape != null)
            {
                ReleaseDragCreateShape();
            }
        }

        /// <summary>
        /// The Interactable helper is applied to every insert button field, and the labels are
        /// recolored. 221 is used for enabled and 125 for grayed. btnAIAssistant is not affected.
        /// </summary>
        void SetInsertinteractable(bool isInteractable)
        {
            Interactable(btnInsertShape, isInteractable);
            Interactable(btnInsertText, isInteractable);
            Interactable(btnMoreText, isInteractable);
            Interactable(btnInsertImage, isInteractable);
            Interactable(btnMoreImage, isInteractable);
            Interactable(btnInsertVideo, isInteractable);
            Interactable(btnInsert3DModel, isInteractable);
            Interactable(btnMoreModel, isInteractable);
            Interactable(btnInsertAudio, isInteractable);
            Interactable(btnInsertMore, isInteractable);
            if (isInteractable)
            {
                // The label fields are dereferenced without null checks, so a failed lookup during
                // initialisation makes this throw.
                Color32 color = new Color32(221, 221, 221, 255);
                text3DModel.color = color;
                _insertText.color = color;
                _insertImage.color = color;
                _insertAudio.color = color;
                _insertVedio.color = color;
                _insertShape.color = color;
                _insertMore.color = color;
            }
            else
            {
                Color32 color = new Color32(125, 125, 125, 255);
                text3DModel.color = color;
                _insertText.color = color;
                _insertImage.color = color;
                _insertAudio.color = color;
                _insertVedio.color = color;
                _insertShape.color = color;
                _insertMore.color = color;
            }
        }

        /// <summary>
        /// SetModelVisable(true) runs before the file check, so it applies even when no page is
        /// open. The multi-file picker returns null or an empty array on cancel, and both skip the
        /// insert.
        /// </summary>
        void OnBtnInsert3DModelClick()
        {
            EltaTix.ImportItem.ImportItemModel importItemModel = Container.Resolve<EltaTix.ImportItem.ImportItemModel>();
            importItemModel.SetModelVisable(true);

            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {

                string filter = FileExtendHelper.Instance.GetModelFilter();
                string[] paths = FilePickerUtility.OpenMultiFilesPicker(filter, "", "选择文件");
                if (paths != null && paths.Length > 0)
                {
                    InsertItemModel modelInsert = Container.Resolve<InsertItemModel>(); ;
                    modelInsert.InsertFiles(paths);
                }
            }
            HideInsertMorePanel();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_3DLocalInsert]);
        }

        /// <summary>
        /// The dialog's online and local choices reuse OnBtnInsertNDRResources and
        /// OnBtnInsert3DModelClick. Like the shape dialog, it is nested in the insert-more panel
        /// only while that panel is active.
        /// </summary>
        DlgBase OnBtnMoreModelClick()
        {
            var dlg = UIManager.Instance.Open<DlgMoreModel>();
            dlg.OnInsertNDRClickEvent += OnBtnInsertNDRResources;
            dlg.OnInsertLocalClickEvent += OnBtnInsert3DModelClick;
            dlg.SetPosByRect(btnMoreModel.GetComponent<RectTransform>());
            if (_insertMorePanel != null && _insertMorePanel.isActiveAndEnabled)
            {
                dlg.transform.SetParent(_insertMorePanel.transform);
            }
            return dlg;
        }

        private void OnBtnInsertNDRResources()
        {
            EltaTix.ImportItem.ImportItemModel importItemModel = Container.Resolve<EltaTix.ImportItem.ImportItemModel>();
            // Opposite to the local path, this sets model visibility to false before showing the
            // resource view.
            importItemModel.SetModelVisable(false);
            var dlgSgowMoreView = UIManager.Instance.GetExistDlg<EltaTix.ShowMoreView>();
            // An existing ShowMoreView is reused, and the import handler is detached before it is
            // added, so repeated clicks keep a single subscription.
            if (dlgSgowMoreView == null) dlgSgowMoreView = UIManager.Instance.Open<EltaTix.ShowMoreView>();
            dlgSgowMoreView.OnImportModelResourcesEvent -= OnBtnInsert3DModelClick;
            dlgSgowMoreView.OnImportModelResourcesEvent += OnBtnInsert3DModelClick;
            // Init runs on every click, whether the view was just opened or reused.
            dlgSgowMoreView.Init();

            HideInsertMorePanel();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_3DLineInsert]);
        }

        /// <summary>
        /// The model-sure event reopens the local model picker. The data string is not used.
        /// </summary>
        private void On3DmodelAgainSure(string data)
        {
            OnBtnInsert3DModelClick();
        }

        /// <summary>
        /// Safe to call with no panel ever opened. It calls CloseSelf on the stored panel, which is
        /// why so many click handlers end with it.
        /// </summary>
        void HideInsertMorePanel()
        {
            if (_insertMorePanel != null)
                _insertMorePanel.CloseSelf();
        }

        /// <summary>
        /// Called once at the end of OnInitialise. The two label texts are set only if found, but
        /// the tips assume every button field exists. Each More button shares the tip of its main
        /// button.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();

            if (text3DModel)
            {
                text3DModel.text = MultiLanguageDef.MenuBar_3dModel;
            }
            if (_insertMore != null)
            {
                _insertMore.text = MultiLanguageDef.MenuBar_InsertMore;
            }
            MouseHoverTip.AddMouseHoverTip(btnInsertText.gameObject, MultiLanguageDef.TIP_InsertText, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnMoreText.gameObject, MultiLanguageDef.TIP_InsertText, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnInsertImage.gameObject, MultiLanguageDef.TIP_InsertImage, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnMoreImage.gameObject, MultiLanguageDef.TIP_InsertImage, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnInsertVideo.gameObject, MultiLanguageDef.TIP_InsertVedio, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnInsertAudio.gameObject, MultiLanguageDef.TIP_InsertAudio, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnInsertShape.gameObject, MultiLanguageDef.TIP_InsertShape, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnInsert3DModel.gameObject, MultiLanguageDef.TIP_BtnModelResources, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(btnMoreModel.gameObject, MultiLanguageDef.TIP_BtnModelResources, TextAnchor.MiddleLeft);
        }

        /// <summary>
        /// Returns the seven group roots in toolbar order, all marked Show, for
        /// HoriAdaptShortcutInsert: text, image, audio, video, shape, 3D model, then the AI button.
        /// The last entry can be null.
        /// </summary>
        public List<HoriAdaptShortcutInsert.GameObjectContainer> CollectNormalObjs()
        {
            List<HoriAdaptShortcutInsert.GameObjectContainer> items = new List<HoriAdaptShortcutInsert.GameObjectContainer>();
            items.Add(new HoriAdaptShortcutInsert.GameObjectContainer(btnInsertText.transform.parent.gameObject, HoriAdaptShortcutInsert.GameObjectContainer.ObjState.Show));
            items.Add(new HoriAdaptShortcutInsert.GameObjectContainer(btnInsertImage.transform.parent.gameObject, HoriAdaptShortcutInsert.GameObjectContainer.ObjState.Show));
            items.Add(new HoriAdaptShortcutInsert.GameObjectContainer(btnInsertAudio.transform.parent.gameObject, HoriAdaptShortcutInsert.GameObjectContainer.ObjState.Show));
            items.Add(new HoriAdaptShortcutInsert.GameObjectContainer(btnInsertVideo.transform.parent.gameObject, HoriAdaptShortcutInsert.GameObjectContainer.ObjState.Show));
            items.Add(new HoriAdaptShortcutInsert.GameObjectContainer(btnInsertShape.transform.parent.gameObject, HoriAdaptShortcutInsert.GameObjectContainer.ObjState.Show));
            items.Add(new HoriAdaptShortcutInsert.GameObjectContainer(btnInsert3DModel.transform.parent.gameObject, HoriAdaptShortcutInsert.GameObjectContainer.ObjState.Show));
            items.Add(new HoriAdaptShortcutInsert.GameObjectContainer(btnAIAssistant, HoriAdaptShortcutInsert.GameObjectContainer.ObjState.Show));
            return items;
        }

        /// <summary>
        /// The most recently opened insert-more panel, assigned in OnBtnInsertMoreClickEx and never
        /// reset here. Checks elsewhere test it for null or for isActiveAndEnabled.
        /// </summary>
        UIInsertMorePanel _insertMorePanel = null;


    }
}
