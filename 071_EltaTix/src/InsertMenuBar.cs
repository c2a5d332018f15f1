/*
 * Builds and runs the editor's insert toolbar. OnInitialise finds each insert button by its path
 * under this object, wires its click handler, and shows or hides it by a ModuleUIManager item key;
 * SetLanguage then fills in labels and hover tips. Awake subscribes to file, page,
 * state-transition, media-insert and template events, and those handlers keep the insert buttons
 * enabled only while a current file with a current page exists. Clicks open dialogs or file
 * pickers, or build items directly and register them with ArtificialOperationItem, and the toolbar
 * then usually switches to FormatMenuBar and shows the child bar for the new item type. Shape
 * insertion is a drag tool held in _dragCreateShape; selection changes, item additions, state
 * transitions and the tool's own end or cancel events all tear it down through
 * ReleaseDragCreateShape.
 */
using ND3DPPTCommon;
using GalroRo;
using EltaTix.CursorSystem;
using EltaTix.ImportItem;
using SylaTec;
using PriviZo;
using PriviZo.DataProvider.BaseData;
using PriviZo.DynamicNumber;
using PriviZo.FlyingText3D;
using PriviZo.Form;
using PriviZo.Hyperlink;
using PriviZo.MediaComponent;
using PriviZo.ShapeComponent;
using PriviZo.Statistic;
using PriviZo.WordCloud;
using NSVGImporter.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CursorManager = EltaTix.CursorSystem.CursorManager;

namespace EltaTix
{
    /// <summary>
    /// Sealed menu bar on MenuBarBase; it uses the base for BindButton, Interactable,
    /// SwitchToMenuBar and the selection callback it overrides further down.
    /// </summary>
    internal sealed class InsertMenuBar : MenuBarBase
    {
        /// <summary>
        /// Insert buttons found by path in OnInitialise; SetInsertinteractable enables or disables
        /// them as one group when a page becomes available or goes away.
        /// </summary>
        private Button btnInsertShape;
        private Button btnInsertText;
        private Button btnMoreText;
        private Button btnInsertImage;
        private Button btnMoreImage;
        private Button btnInsertVideo;
        private Button btnInsert3DModel;
        private Button btnInsertAudio;
        private Button btnInsert3DChart;
        private Button btnInsertTable;
        private Button btnInsertMath;
        private Button btnInsertHyperlink;
        private Button btnInsertDynamicNumber;
        private Button btnInsertWordCloud;
        private Button btnMoreModel;

        /// <summary>
        /// Lives in RightContainer but still belongs to the insert group that SetInsertinteractable
        /// toggles.
        /// </summary>
        private Button _btnForeground;

        /// <summary>
        /// Right-side buttons bound through BindButton and shown by StartMenu item keys;
        /// transition, scene and template are outside the insert group, so having no open page does
        /// not disable them.
        /// </summary>
        private Button btnTransition;
        private Button _pptSceneInsertBtn;
        private Button changeScene;
        private Button btnDisplayTemplate;
        private Text textDisplayTemplate;

        /// <summary>
        /// Labels under the insert buttons: SetLanguage fills most of them, and
        /// SetInsertinteractable recolours them gray (125) while inserting is disabled and light
        /// (221) while it is enabled.
        /// </summary>
        private Text _txtText3D;
        private Text _txtImage;
        private Text _txtVideo;
        private Text _txtAudio;
        private Text _txtShape;
        private Text _txt3DModel;
        private Text _txt3DChart;
        private Text _txtTable;
        private Text _txtMath;
        private Text _txtHyperlink;
        private Text _txt3DWordCloud;

        /// <summary>
        /// The drag-to-create shape tool in progress, or null when none is active; it is cleared
        /// only in ReleaseDragCreateShape, which also removes the cross cursors the tool pushed.
        /// </summary>
        private DragCreateShape _dragCreateShape = null;


        /// <summary>
        /// Each block finds a button by path, attaches its handler, and shows or hides the button's
        /// parent container by a module key, so one key hides both the icon and its dropdown
        /// sibling. The file check near the end starts the insert group disabled when no page is
        /// open. SetLanguage runs last because it reads the label and button fields found here.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();
            Transform transform = this.transform;

            btnInsertText = transform.FindDeepChildComponent<Button>("InsertPanel/Top/InsertText/BtnInsertText");
            if (btnInsertText != null)
            {
                btnInsertText.onClick.AddListener(OnBtnInsertTextClick);
                btnInsertText.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertMenuBtnInsertText"));

                btnMoreText = transform.FindDeepChildComponent<Button>("InsertPanel/Top/InsertText/BtnMoreText");
                // ButtonExtendPanel takes a callback that returns the opened DlgBase rather than
                // an onClick listener; the text dropdown, shape, chart, table and model dropdown
                // buttons use it, while the plain icon buttons use onClick.
                btnMoreText.gameObject.AddComponent<ButtonExtendPanel>().onClick = OnBtnMoreTextClick;
                _txtText3D = transform.FindDeepChildComponent<Text>("InsertPanel/Top/InsertText/BtnMoreText/Text");
            }

            btnInsertImage = transform.FindDeepChildComponent<Button>("InsertPanel/Top/InsertImage/BtnInsertImage");
            if (btnInsertImage != null)
            {
                btnInsertImage.onClick.AddListener(OnBtnInsertImageClick);

                btnMoreImage = transform.FindDeepChildComponent<Button>("InsertPanel/Top/InsertImage/BtnMoreImage");
                btnMoreImage.onClick.AddListener(OnBtnMoreImageClick);
                _txtImage = transform.FindDeepChildComponent<Text>("InsertPanel/Top/InsertImage/BtnMoreImage/Text");

                btnInsertImage?.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertMenuBtnInsertImage"));
            }

            btnInsertVideo = transform.FindDeepChildComponent<Button>("InsertPanel/Top/InsertVedio/BtnInsertVedio");
            if (btnInsertVideo != null)
            {
                btnInsertVideo.onClick.AddListener(OnBtnInsertVideoClick);
                // The video label is found under the BtnMoreVedio sibling, not under the insert
                // button, so it has its own path.
                _txtVideo = transform.FindDeepChildComponent<Text>("InsertPanel/Top/InsertVedio/BtnMoreVedio/Text");

                btnInsertVideo?.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertMenuBtnInsertVideo"));
            }

            btnInsertAudio = transform.FindDeepChildComponent<Button>("InsertPanel/Top/InsertAudio/BtnInsertAudio");
            if (btnInsertAudio != null)
            {
                btnInsertAudio.onClick.AddListener(OnBtnInsertAudioClick);
                _txtAudio = transform.FindDeepChildComponent<Text>("InsertPanel/Top/InsertAudio/BtnMoreAudio/Text");


                btnInsertAudio?.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertMenuBtnInsertAudio"));
            }

            btnInsertShape = transform.FindDeepChildComponent<Button>("InsertPanel/Top/InsertShape/BtnInsertShape");
            if (btnInsertShape != null)
            {
                btnInsertShape.gameObject.AddComponent<ButtonExtendPanel>().onClick = OnBtnInsertShapeClick;
                _txtShape = transform.FindDeepChildComponent<Text>("InsertPanel/Top/InsertShape/BtnMoreShape/Text");

                btnInsertShape.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertMenuBtnInsertShape"));
            }

            btnInsert3DChart = transform.FindDeepChildComponent<Button>("InsertPanel/Top/Insert3DChart/BtnInsert3DChart");
            if (btnInsert3DChart != null)
            {
                btnInsert3DChart.gameObject.AddComponent<ButtonExtendPanel>().onClick = OnBtnInsert3DChartClick;
                _txt3DChart = transform.FindDeepChildComponent<Text>("InsertPanel/Top/Insert3DChart/BtnInsert3DChart/Text/Text");

                btnInsert3DChart.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertMenuBtnInsert3DChart"));
            }

            btnInsertTable = transform.FindDeepChildComponent<Button>("InsertPanel/Top/InsertTable/BtnInsertTable");
            if (btnInsertTable != null)
            {
                btnInsertTable.gameObject.AddComponent<ButtonExtendPanel>().onClick = OnBtnInsertTableClick;
                _txtTable = transform.FindDeepChildComponent<Text>("InsertPanel/Top/InsertTable/BtnInsertTable/Text");

                btnInsertTable.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertMenuBtnInsertTable"));
            }

            btnInsertMath = transform.FindDeepChildComponent<Button>("InsertPanel/Top/InsertMath/BtnInsertMath");
            // Unlike the guarded blocks above, the math, word cloud and hyperlink lookups are
            // dereferenced at once, so those paths have to exist under this object.
            btnInsertMath.onClick.AddListener(OnBtnInsertMathClick);
            _txtMath = transform.FindDeepChildComponent<Text>("InsertPanel/Top/InsertMath/BtnMoreMath/Text");

            btnInsertMath.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertMenuBtnInsertMath"));

            btnInsertWordCloud = transform.FindDeepChildComponent<Button>("InsertPanel/Second/WordCloud/InsertWordCloud");
            btnInsertWordCloud.onClick.AddListener(OnBtnInsertWordCloud);
            _txt3DWordCloud = transform.FindComponent<Text>("InsertPanel/Second/WordCloud/InsertWordCloud/Text");
            btnInsertWordCloud.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertMenuWordCloud"));

            // 先判断图标按钮再判断下拉按钮
            btnInsert3DModel = transform.FindDeepChildComponent<Button>("InsertPanel/Second/ThreeModelResources/BtnModelResources");
            // Both model entries lead to model insertion: the icon goes straight to the resource
            // browser, while the dropdown opens DlgMoreModel, which offers the resource browser
            // and local file import.
            btnInsert3DModel?.onClick.AddListener(OnBtnInsertNDRResources);

            btnMoreModel = transform.FindDeepChildComponent<Button>("InsertPanel/Second/ThreeModelResources/BtnMoreModel");
            if (btnMoreModel != null)
            {
                btnMoreModel.gameObject.AddComponent<ButtonExtendPanel>().onClick = OnBtnMoreModelClick;
            }

            _txt3DModel = transform.FindComponent<Text>("InsertPanel/Second/ThreeModelResources/BtnMoreModel/Text");
            // Both model buttons get the same tip here, and SetLanguage adds them again once the
            // language is applied.
            MouseHoverTip.AddMouseHoverTip(btnInsert3DModel.gameObject, MultiLanguageDef.TIP_BtnModelResources, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnMoreModel.gameObject, MultiLanguageDef.TIP_BtnModelResources, TextAnchor.MiddleLeft, true);

            btnInsert3DModel?.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("Insert3DModelResources"));

            btnInsertHyperlink = transform.FindDeepChildComponent<Button>("InsertPanel/Top/InsertHyperlink/BtnInsertHyperlink");
            btnInsertHyperlink.onClick.AddListener(OnBtnInsertHyperlinkClick);
            _txtHyperlink = transform.FindDeepChildComponent<Text>("InsertPanel/Top/InsertHyperlink/BtnMoreHyperlink/Text");

            btnInsertHyperlink.transform.parent.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertMenuBtnInsertHyperlink"));

            // Sets the hyperlink button from the selection that already exists when the bar is
            // built, because OnSelectedItemsChange only reacts to later changes.
            CheckHyperlink(Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems());

            btnInsertDynamicNumber = transform.FindDeepChildComponent<Button>("InsertPanel/Second/InsertDynamicNumber/BtnInsertDynamicNumber");
            if (btnInsertDynamicNumber != null)
            {
                btnInsertDynamicNumber.onClick.AddListener(OnInsertDynamicNumber);
                var hoverTip = btnInsertDynamicNumber.gameObject.AddComponent<DynamicNumberEntryHoverTip>();
                // The dynamic number hover tip gets a title string, the path of an asset bundle
                // under StreamingAssets, and the content type to build from that bundle.
                hoverTip.Init("插入动态数字", Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dynamicnumbercontent.ab"), typeof(DynamicNumberEntryContent));

                // Here the key shows or hides the button itself, not its parent container.
                btnInsertDynamicNumber.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("InsertmenuBtnInsertDynamicNumber"));
            }

            btnTransition = BindButton("RightContainer/BtnTransition", OnBtnTransition);
            btnTransition?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnTransition"));

            changeScene = BindButton("RightContainer/EditBackgroundPanelInInsertMenubar", OnBtnChangeScene);
            changeScene?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuEditBackgroundPanel"));

            // A visible background button starts disabled until SceneDataManager reports that the
            // first scene has loaded; RefreshSelectionState keeps the MultiSelectBehaviour visuals
            // in step with the interactable flag each time it changes.
            if (changeScene?.gameObject.activeSelf ?? false)
            {
                //在此处判断按钮是否可用
                changeScene.interactable = false;
                changeScene.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                SceneDataManager.Instance.WaitForFirstSceneLoadCompleted(() =>
                {
                    // The callback can arrive after this bar is gone; Unity's overloaded null
                    // check on a destroyed Button makes this test skip it in that case.
                    if (changeScene != null)
                    {
                        changeScene.interactable = true;
                        changeScene.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                    }
                });
            }

            btnDisplayTemplate = BindButton("RightContainer/BtnDisplayTemplatePanel", OnBtnDisplayTemplateClick); 
            textDisplayTemplate = btnDisplayTemplate?.transform.Find("Text").GetComponent<Text>();
            btnDisplayTemplate?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnBtnDisplayTemplatePanel"));
            // Takes the template controller's state at startup; after that,
            // RefreshBtnDisplayTemplateState follows templateStateChanged.
            Interactable(btnDisplayTemplate, TemplateController.Instance.CanUseTemplate);


            _btnForeground = BindButton("RightContainer/BtnForeground", OnBtnForeground);
            _btnForeground?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnForeground"));

            // Only disables the group here; it is enabled again by the file switch and page switch
            // handlers once a page exists.
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null)
            {
                SetInsertinteractable(false);
            }

            SetLanguage();
        }

        /// <summary>
        /// Checks the hyperlink button again each time the bar is shown, so it matches the
        /// selection at that moment.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            CheckHyperlink(Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems());
        }

        /// <summary>
        /// Subscribes in Awake and unsubscribes in OnDestroy, so these handlers keep the button
        /// state current for the GameObject's whole life, including while the bar is disabled.
        /// </summary>
        void Awake()
        {
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            FileManager.Instance.OnItemAdded += OnItemAdded;
            FileManager.Instance.OnFileCloseStart += Instance_OnFileCloseStart;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;

            var videoInsert = Autofac.DependencyInjection.Container.Resolve<InsertItemVideo>();
            videoInsert.OnInsertVideoEnd += OnVideoInsert;

            var audioInsert = Autofac.DependencyInjection.Container.Resolve<InsertItemAudio>();
            audioInsert.OnInsertAudioEnd += OnAudioInsert;

            var importItemModel = Autofac.DependencyInjection.Container.Resolve<ImportItemModel>();
            // A confirmation from ImportItemModel opens the local model picker again through
            // On3DmodelAgainSure.
            importItemModel.OnModelSureEvent += On3DmodelAgainSure;
            TemplateController.Instance.templateStateChanged += RefreshBtnDisplayTemplateState;
        }

        /// <summary>
        /// Removes the file, page, state, media and template subscriptions from the singletons and
        /// the resolved inserters, so they stop calling into a destroyed bar.
        /// </summary>
        void OnDestroy()
        {
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            FileManager.Instance.OnItemAdded -= OnItemAdded;
            FileManager.Instance.OnFileCloseStart -= Instance_OnFileCloseStart;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;

            var videoInsert = Autofac.DependencyInjection.Container.Resolve<InsertItemVideo>();
            videoInsert.OnInsertVideoEnd -= OnVideoInsert;

            var audioInsert = Autofac.DependencyInjection.Container.Resolve<InsertItemAudio>();
            audioInsert.OnInsertAudioEnd -= OnAudioInsert;
            TemplateController.Instance.templateStateChanged -= RefreshBtnDisplayTemplateState;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        /// <summary>
        /// Closing a background file leaves the buttons alone; only closing the current file
        /// disables the insert group.
        /// </summary>
        private void Instance_OnFileCloseStart(object sender, FileCloseEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                SetInsertinteractable(false);
            }
        }

        /// <summary>
        /// Page switches in other open files are ignored; for the current file, the group is
        /// enabled exactly when it has a current page.
        /// </summary>
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                SetInsertinteractable(FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null);
            }
        }

        /// <summary>
        /// After any file switch the group follows the new current file; for example, switching to
        /// a file without a current page disables every insert button.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            SetInsertinteractable(FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null);
        }

        /// <summary>
        /// Handler for templateStateChanged; canUse directly sets whether the template button can
        /// be clicked.
        /// </summary>
        private void RefreshBtnDisplayTemplateState(bool canUse)
        {
            Interactable(btnDisplayTemplate, canUse);
        }

        /// <summary>
        /// Starts a horizontal text creation through Text3DUtility and records the click; this
        /// handler does not check for a current page itself.
        /// </summary>
        private void OnBtnInsertTextClick()
        {
            Text3DUtility.CreateTextByDirection(TextDirection.Horizontal);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_TextClick]);
        }

        /// <summary>
        /// Windows opens a file picker with the video filter and inserts only when a path comes
        /// back. Android passes the video MIME type to AndroidSender and inserts in its callback,
        /// and other platforms only log an error. The click statistic is recorded even with no page
        /// or a cancelled picker, and the menu switch waits for OnInsertVideoEnd.
        /// </summary>
        private void OnBtnInsertVideoClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (PlatformUtility.IsWindows)
                {
                    var filter = FileExtendHelper.Instance.GetVideoFilter();
                    string file = FilePickerUtility.OpenFilePicker(filter, "", "选择文件");
                    if (!String.IsNullOrEmpty(file))
                    {
                        var insert = Autofac.DependencyInjection.Container.Resolve<InsertItemVideo>();
                        insert.Insert(file);
                    }
                }
                else if (PlatformUtility.IsAndroid)
                {
                    AndroidSender.OpenBrowser("video/*", (string resPath) =>
                    {
                        var insert = Autofac.DependencyInjection.Container.Resolve<InsertItemVideo>();
                        insert.Insert(resPath);
                    });
                }
                else
                {
                    UnityEngine.Debug.LogError("Not support insert video on the platform.");
                }
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_VedioClick]);
        }

        /// <summary>
        /// Runs when an insert finishes; if the video bar module is active, it switches to the
        /// format bar and opens its video child so the new video can be edited straight away.
        /// </summary>
        private void OnVideoInsert(ItemVideo itemVideo)
        {
            if (ModuleUIManager.Instance.IsItemActive("VideoMenuBar"))
            {
                var format = SwitchToMenuBar<FormatMenuBar>();
                if (format != null)
                {
                    format.ShowChildMenuBar<VideoMenuBar>();
                }
            }
        }

        /// <summary>
        /// Same platform split as video insertion, using the audio filter and the audio MIME type;
        /// the statistic is likewise recorded on every click.
        /// </summary>
        private void OnBtnInsertAudioClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (PlatformUtility.IsWindows)
                {
                    var filter = FileExtendHelper.Instance.GetAudioFilter();
                    string file = FilePickerUtility.OpenFilePicker(filter, "", "选择文件");
                    if (!String.IsNullOrEmpty(file))
                    {
                        var insert = Autofac.DependencyInjection.Container.Resolve<InsertItemAudio>();
                        insert.Insert(file);
                    }
                }
                else if (PlatformUtility.IsAndroid)
                {
                    AndroidSender.OpenBrowser("audio/*", (string resPath) =>
                    {
                        var insert = Autofac.DependencyInjection.Container.Resolve<InsertItemAudio>();
                        insert.Insert(resPath);
                    });
                }
                else
                {
                    UnityEngine.Debug.LogError("Not support insert audio on the platform.");
                }
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_AudioClick]);
        }

        /// <summary>
        /// Mirrors OnVideoInsert: when the audio bar module is active, the finished audio insert
        /// leads to the format bar's audio child.
        /// </summary>
        private void OnAudioInsert(ItemAudio itemAudio)
        {
            if (ModuleUIManager.Instance.IsItemActive("AudioMenuBar"))
            {
                var format = SwitchToMenuBar<FormatMenuBar>();
                if (format != null)
                {
                    format.ShowChildMenuBar<AudioMenuBar>();
                }
            }
        }

        /// <summary>
        /// Opens the image dropdown under its button. Its insert entry reuses
        /// OnBtnInsertImageClick, and photo wall completion leads to the photo wall bar; both
        /// handlers are attached to the dialog returned by each Open call.
        /// </summary>
        private void OnBtnMoreImageClick()
        {
            var dlg = UIManager.Instance.Open<DlgMoreImage>();
            dlg.onInsertImageClickEvent += OnBtnInsertImageClick;
            dlg.onCreatePhotoWallFinishEvent += onCreatePhotoWallFinish;
            dlg.SetPosByRect(btnMoreImage.GetComponent<RectTransform>());
        }

        /// <summary>
        /// Returns the dialog to ButtonExtendPanel; its resource entry leads to the resource
        /// browser and its local entry to the multi-file model picker.
        /// </summary>
        DlgBase OnBtnMoreModelClick()
        {
            var dlg = UIManager.Instance.Open<DlgMoreModel>();
            dlg.OnInsertNDRClickEvent += OnBtnInsertNDRResources;
            dlg.OnInsertLocalClickEvent += OnBtnInsert3DModelClick;
            dlg.SetPosByRect(btnMoreModel.GetComponent<RectTransform>());
            return dlg;
        }

        /// <summary>
        /// Same platform split as video, but onCreateImageFinish is attached to InsertItemImage
        /// before each insert and detaches itself when it fires, so each insert gets one menu
        /// switch. Unlike video and audio, the statistic is sent only when a page is open.
        /// </summary>
        private void OnBtnInsertImageClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {//插入图片
                if (PlatformUtility.IsWindows)
                {
                    var filter = FileExtendHelper.Instance.GetImageFilter();
                    string file = FilePickerUtility.OpenFilePicker(filter, "", "选择文件");
                    if (!String.IsNullOrEmpty(file))
                    {
                        // ProfilerLog brackets only the Windows path, which runs inside this
                        // click; the Android insert happens later in the callback.
                        ProfilerLog.StartRecord("插入图片");
                        var insert = Autofac.DependencyInjection.Container.Resolve<InsertItemImage>();
                        insert.onCreateImageFinishEvent += onCreateImageFinish;
                        Autofac.DependencyInjection.Container.Resolve<InsertItemImage>().Insert(file);
                        ProfilerLog.EndRecord();
                    }
                }
                else if (PlatformUtility.IsAndroid)
                {
                    AndroidSender.OpenBrowser("image/*", (string resPath) =>
                    {
                        var insert = Autofac.DependencyInjection.Container.Resolve<InsertItemImage>();
                        insert.onCreateImageFinishEvent += onCreateImageFinish;
                        Autofac.DependencyInjection.Container.Resolve<InsertItemImage>().Insert(resPath);
                    });
                }
                else
                {
                    UnityEngine.Debug.LogError("Not support insert image on the platform.");
                }

                // The entrance label tells a dropdown insert from an icon insert.
                // IsMoreImageInsert is cleared after it is read, so the next click counts as an
                // icon click unless the flag is set again.
                var dict = new Dictionary<string, string>();
                if (StatisticEventImpl.Instance.IsMoreImageInsert)
                {
                    dict.Add("EntranceType", "下拉列表插入");
                    StatisticEventImpl.Instance.IsMoreImageInsert = false;
                }
                else
                {
                    dict.Add("EntranceType", "图片图标插入");
                }
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ImageClick], dict);
            }
        }

        /// <summary>
        /// Detaches itself first, so each subscription made per insert fires once and does not pile
        /// up; the menu switch runs whether or not success is true.
        /// </summary>
        private void onCreateImageFinish(bool success)
        {
            var insert = Autofac.DependencyInjection.Container.Resolve<InsertItemImage>();
            insert.onCreateImageFinishEvent -= onCreateImageFinish;
            if (ModuleUIManager.Instance.IsItemActive("ImageMenuBar"))
            {
                var format = SwitchToMenuBar<FormatMenuBar>();
                if (format != null)
                {
                    format.ShowChildMenuBar<ImageMenuBar>();
                }
            }
        }

        /// <summary>
        /// Photo wall completion from the image dropdown opens the photo wall child of the format
        /// bar when that module is active.
        /// </summary>
        private void onCreatePhotoWallFinish()
        {
            if (ModuleUIManager.Instance.IsItemActive("PhotoWallBar"))
            {
                var format = SwitchToMenuBar<FormatMenuBar>();
                if (format != null)
                {
                    format.ShowChildMenuBar<PhotoWallBar>();
                }
            }
        }

        /// <summary>
        /// Opens the shape picker under the shape button with rectangle preselected; the chosen
        /// shape comes back through OnShapeStateChange.
        /// </summary>
        private DlgBase OnBtnInsertShapeClick()
        {
            return DlgGeometryView.OpenShapeViewPanel(btnInsertShape.transform as RectTransform, true, ShapeBasicType.rectangle, OnShapeStateChange);
        }

        /// <summary>
        /// Only the Set state starts a drag tool, and only when a page is open. Any earlier tool is
        /// released first so two tools never run at once. The cross cursor is pushed at priority 50
        /// and bound to this GameObject, and exceptions during setup are logged instead of being
        /// thrown back into the picker callback.
        /// </summary>
        private void OnShapeStateChange(Shape shape, DlgGeometryView.State state)
        {
            if (state == DlgGeometryView.State.Set)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    try
                    {
                        ReleaseDragCreateShape();

                        _dragCreateShape = new DragCreateShape();
                        _dragCreateShape.Init(shape);
                        _dragCreateShape.onMouseDownAction += OnMouseDownDragShape;
                        _dragCreateShape.onEndCreateShape += OnDragCreateShapeEnd;
                        _dragCreateShape.onCancel += OnCancelDragCreateShape;
                        CursorManager.Enqueue(new CursorInfo()
                        {
                            cursorStyle = CursorStyle.Cross,
                            bindObj = this.gameObject,
                            priority = 50,
                            enterUIAction = OnCreateShapeMouseEnterUI
                        });

                        // Records the shape's group id and description with the insert statistic.
                        StatisticManager.Instance.StatisticEventMap(
                            StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_InsertShape],
                            new Dictionary<string, string>() {
                                {"ShapeType",shape.groupId.ToString()},
                                {"ShapeName",shape.description}
                            });
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Cursor callback for the drawing cross: while the pointer is over UI it asks for the
        /// plain arrow, so menus do not show the cross.
        /// </summary>
        private bool OnCreateShapeMouseEnterUI(out CursorStyle cursorStyle)
        {
            cursorStyle = CursorStyle.Arrow;
            return true;
        }

        /// <summary>
        /// Releases the tool before anything else, so cursors are restored even when no shape was
        /// made. A non-null shape is synced, recorded as an added item on the current page,
        /// snapshotted, and then opened in the format bar's shape child.
        /// </summary>
        private void OnDragCreateShapeEnd(ItemShape2D itemShape2D)
        {
            ReleaseDragCreateShape();

            if (itemShape2D != null)
            {
                itemShape2D.SyncData();

                Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemShape2D);

                SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);

                var format = SwitchToMenuBar<FormatMenuBar>();
                if (format != null)
                {
                    format.ShowChildMenuBar<ShapeMenuBar>();
                }
            }
        }

        /// <summary>
        /// Cancel only tears the tool down; nothing is added to the page.
        /// </summary>
        private void OnCancelDragCreateShape()
        {
            ReleaseDragCreateShape();
        }

        /// <summary>
        /// On mouse press, the small cross is replaced by the big cross at priority 51 instead of
        /// 50 while the drag is in progress.
        /// </summary>
        private void OnMouseDownDragShape()
        {
            CursorManager.Dequeue(CursorStyle.Cross);
            CursorManager.Enqueue(new CursorInfo()
            {
                cursorStyle = CursorStyle.Cross_big,
                bindObj = this.gameObject,
                priority = 51
            });
        }

        /// <summary>
        /// Both cross styles are dequeued whichever one is active, and the null check lets this run
        /// when no tool exists, so every end, cancel, selection and state path can call it without
        /// checking first.
        /// </summary>
        private void ReleaseDragCreateShape()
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
        /// Sets model visibility on before picking and lets the user choose several files, which go
        /// to InsertItemModel in one InsertFiles call when the array is non-empty. Unlike video and
        /// image, it uses the same picker on every platform, and the statistic is recorded even if
        /// nothing was picked.
        /// </summary>
        private void OnBtnInsert3DModelClick()
        {
            Autofac.DependencyInjection.Container.Resolve<ImportItemModel>().SetModelVisable(true);
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                var filter = FileExtendHelper.Instance.GetModelFilter();
                string[] files = FilePickerUtility.OpenMultiFilesPicker(filter, "", "选择文件");
                if (files != null && files.Length > 0)
                {
                    Autofac.DependencyInjection.Container.Resolve<InsertItemModel>().InsertFiles(files);
                }
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_Insert3DModel]);
        }

        /// <summary>
        /// The event's string payload is ignored; the confirmation simply runs the local picker
        /// again.
        /// </summary>
        private void On3DmodelAgainSure(string data)
        {
            OnBtnInsert3DModelClick();
        }

        /// <summary>
        /// Returns null when no page is open, so ButtonExtendPanel gets no dialog; otherwise the
        /// chart panel is placed by the chart button's rectangle.
        /// </summary>
        private DlgBase OnBtnInsert3DChartClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                var chartPanel = UIManager.Instance.Open<UIInsertChartPanel>();
                chartPanel.SetPosByRect(btnInsert3DChart.transform as RectTransform);
                return chartPanel;
            }
            return null;
        }

        /// <summary>
        /// Opens the table editor and anchors it under the table button; the statistic is recorded
        /// even if Open returns null.
        /// </summary>
        private DlgBase OnBtnInsertTableClick()
        {
            var dlg = UIManager.Instance.Open<DlgFormEdit>();
            if (dlg != null)
            {
                Vector3[] corners = new Vector3[4];
                (btnInsertTable.transform as RectTransform).GetWorldCorners(corners);
                // GetWorldCorners fills bottom-left first, so corners[0] puts the dialog along the
                // button's bottom edge, converted to screen pixels through the UI camera.
                var screenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
                // Subtracting turns the bottom-origin y into a negative offset from the top edge;
                // for example, a corner at y = 1000 on a 1080 px screen gives 1000 - 1075 = -75.
                screenPoint.y -= (Screen.height - 5);
                dlg.SetAnchorPosition(screenPoint);
            }

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_InsertSheet]);

            return dlg;
        }

        private DlgBase OnBtnMoreTextClick()
        {
            Vector3[] corners = new Vector3[4];

            (btnMoreText.transform as RectTransform).GetWorldCorners(corners);
            // Same anchoring as the table dialog, with a different margin: a corner at y = 1000 on
            // a 1080 px screen gives an anchor y of 1000 - 1082 = -82.
            var screenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            screenPoint.y -= Screen.height + 2;//2是边框高度，固定值
            var dlg = UIManager.Instance.Open<DlgMoreText>();
            dlg.SetAnchorPosition(screenPoint);
            return dlg;
        }

        /// <summary>
        /// Reuses an open DlgMathWeb when there is one, so repeated clicks do not stack dialogs,
        /// and initialises its web view again on every click.
        /// </summary>
        private void OnBtnInsertMathClick()
        {
            var wb = UIManager.Instance.GetExistDlg<DlgMathWeb>();
            if (wb == null)
            {
                wb = UIManager.Instance.Open<DlgMathWeb>();
            }

            wb.InitWeb("");

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_InsertFormula]);
        }

        /// <summary>
        /// Turns model visibility off before browsing resources, the opposite of the local picker
        /// path. The browser's import event leads back to OnBtnInsert3DModelClick.
        /// </summary>
        private void OnBtnInsertNDRResources()
        {
            Autofac.DependencyInjection.Container.Resolve<ImportItemModel>().SetModelVisable(false);
            // Reuses an existing ShowMoreView. The handler is attached at most once.
            var showMoreView = UIManager.Instance.GetExistDlg<ShowMoreView>();
            if (showMoreView == null)
            {
                showMoreView = UIManager.Instance.Open<ShowMoreView>();
            }
            showMoreView.OnImportModelResourcesEvent -= OnBtnInsert3DModelClick;
            showMoreView.OnImportModelResourcesEvent += OnBtnInsert3DModelClick;
            showMoreView.Init();

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DLineInsert]);
        }

        /// <summary>
        /// Builds a word cloud with fixed defaults: a sphere, standard colours, repeated words, the
        /// default 3D font, radius 10 and loop time 8. It needs a current file and page, which the
        /// disabled insert group normally ensures.
        /// </summary>
        private void OnBtnInsertWordCloud()
        {
            ProfilerLog.StartRecord("插入3D词云图");

            ItemDataWordCloud data = new ItemDataWordCloud();
            data.Type = WordCloudType.Sphere;
            data.ColorType = WordCloudColorType.Standard;
            data.Repeat = true;
            data.FontName = Text3DSetting.FontName;
            data.Radius = 10;
            data.LoopTime = 8;

            ItemWordCloud item = new ItemWordCloud(data);

            // The item is placed on the page before it has any text; the first word is added
            // afterwards and CalcWordCloudRadius then runs on the item, so radius 10 is set before
            // that calculation.
            FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, item);

            data.Texts.Add(new WordCloudText()
            {
                text = MultiLanguageDef.WordCloud_OriginText,
                size = Text3DSetting.FontSize
            });
            WordCloudUtility.CalcWordCloudRadius(item);

            item.UpdateWordCloud();
            // The add is registered with ArtificialOperationItem only after UpdateWordCloud, once
            // the cloud holds its first word.
            Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, item);

            FormatMenuBar formatBar = SwitchToMenuBar<FormatMenuBar>();
            var wordCloudBar = formatBar.ShowChildMenuBar<WordCloudMenuBar>();
            if (wordCloudBar != null)
            {
                // WaitShowEditTextPanel runs as a task, so the edit text panel opens when that
                // routine finishes waiting, not inside this click.
                Task.CreateTask(wordCloudBar.WaitShowEditTextPanel());
            }

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_Insert3DText]);

            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// Acts only when exactly one selected item implements IHyperlinkInstance and the hyperlink
        /// dialog module is active; the instance passed to the dialog comes from HyperLinkRule, and
        /// the flag says whether it is a CharInfoHyperlinkHelper. The statistic is recorded on
        /// every click.
        /// </summary>
        private void OnBtnInsertHyperlinkClick()
        {
            var items = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (items != null && items.Count == 1 && items[0] is IHyperlinkInstance)
            {
                var hyperlink = HyperLinkRule.Instance.GetHyperlinkInstance();
                if (hyperlink != null && ModuleUIManager.Instance.IsItemActive("DlgHyperlinkMain"))
                {
                    var dlg = UIManager.Instance.Open<DlgHyperlinkMain>();
                    dlg.SetCurrentItem(hyperlink, hyperlink is CharInfoHyperlinkHelper);
                    dlg.IsHyperLoadFinish = true;
                }
            }

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_InsertHyperlink]);
        }

        /// <summary>
        /// Opens the dynamic number picker under its button with no type preselected; the choice
        /// arrives in OnSelectDynamicNumber.
        /// </summary>
        private void OnInsertDynamicNumber()
        {
            DlgDynamicNumberEntry dlg = UIManager.Instance.Open<DlgDynamicNumberEntry>();
            if (dlg != null)
            {
                Vector3[] corners = new Vector3[4];
                (btnInsertDynamicNumber.transform as RectTransform).GetWorldCorners(corners);
                var screenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
                // The whole screen height is subtracted with no margin; for example, a corner at y
                // = 1000 on a 1080 px screen gives -80.
                screenPoint.y -= (Screen.height);
                dlg.SetData(screenPoint, DynamicNumberType.Unknow, OnSelectDynamicNumber);
            }
        }

        /// <summary>
        /// Uses the first config entry whose type matches the chosen number type; a missing config
        /// or no match logs a warning and inserts nothing. The item takes the result of Clone on
        /// that entry's data, cast with as, together with the entry's start and end play settings.
        /// </summary>
        private void OnSelectDynamicNumber(DynamicNumberItemBaseJson data)
        {
            DynamicNumberJson json = DynamicNumberUtility.GetJson();
            if (json == null || json.datas == null)
            {
                LogHelper.Log("Cna't get dynamic number config.", LogHelper.LogType.Warning);
                return;
            }
            DynamicNumberItemJson itemJson = null;
            for (int i = 0; i < json.datas.Count; ++i)
            {
                if (json.datas[i].data.type == data.numberType)
                {
                    itemJson = json.datas[i];
                    break;
                }
            }

            if (itemJson == null)
            {
                LogHelper.Log("Can't get dynamic number by id " + data.numberType, LogHelper.LogType.Warning);
                return;
            }
    
            ItemDynamicNumberData itemData = new ItemDynamicNumberData();
            itemData.numberData = itemJson.data.Clone() as DynamicNumberData;
            itemData.startPlayType = itemJson.startPlayType;
            itemData.endPlayDo = itemJson.endPlayDo;

            // Added to the current page first, then moved by AdaptionPosition against the page's
            // items, and registered as an added item only after it has its final position.
            ItemDynamicNumber item = new ItemDynamicNumber(itemData);
            FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, item);
            ItemHelper.AdaptionPosition(item, FileManager.Instance.CurrentFile.CurrentPage.ListItems);
            Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, item);

        }
        /// <summary>
        /// Not in the insert group, so the transition dialog can be opened even with no page.
        /// </summary>
        private void OnBtnTransition()
        {
            UIManager.Instance.Open<DlgTransition>();
        }
        private void OnBtnChangeScene()
        {
            UIManager.Instance.Open<DlgScenePreview>();
        }
        void OnBtnDisplayTemplateClick()
        {
        }

        /// <summary>
        /// Opens the foreground dropdown with style 0 under its button; the entrance statistic uses
        /// GetEventId rather than the statisticData lookup used by the other handlers.
        /// </summary>
        private void OnBtnForeground()
        {
            var dlg = UIManager.Instance.Open<DlgMoreForeground>();
            dlg.SetStyle(0);
            dlg.SetPosByRect(_btnForeground.GetComponent<RectTransform>());

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Foreground_EntranceClick));
        }

        /// <summary>
        /// The hyperlink button is only disabled here, never enabled: when inserting becomes
        /// possible again, its state is left to CheckHyperlink, which depends on the selection. For
        /// the same reason, the hyperlink label turns gray here but is not brightened in the enable
        /// branch.
        /// </summary>
        private void SetInsertinteractable(bool isInteractable)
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
            Interactable(btnInsert3DChart, isInteractable);
            Interactable(btnInsertTable, isInteractable);
            Interactable(btnInsertMath, isInteractable);
            Interactable(btnInsertDynamicNumber, isInteractable);
            Interactable(btnInsertWordCloud, isInteractable);
            Interactable(_btnForeground, isInteractable);

            if (!isInteractable)
            {
                Color insertTextColor = new Color32(125, 125, 125, 255);
                Interactable(btnInsertHyperlink, isInteractable);
                _txtHyperlink.color = insertTextColor;

                _txtText3D.color = insertTextColor;
                _txtImage.color = insertTextColor;
                _txtVideo.color = insertTextColor;
                _txtAudio.color = insertTextColor;
                _txtShape.color = insertTextColor;
                _txt3DModel.color = insertTextColor;
                _txt3DChart.color = insertTextColor;
                _txtTable.color = insertTextColor;
                _txtMath.color = insertTextColor;
                _txt3DWordCloud.color = insertTextColor;
            }
            else
            {
                Color insertTextColor = new Color32(221, 221, 221, 255);
                _txtText3D.color = insertTextColor;
                _txtImage.color = insertTextColor;
                _txtVideo.color = insertTextColor;
                _txtAudio.color = insertTextColor;
                _txtShape.color = insertTextColor;
                _txt3DModel.color = insertTextColor;
                _txt3DChart.color = insertTextColor;
                _txtTable.color = insertTextColor;
                _txtMath.color = insertTextColor;
                _txt3DWordCloud.color = insertTextColor;
            }
        }

        /// <summary>
        /// Keeps the shape tool only while the selection is exactly its own shape; for example,
        /// selecting two items, clearing the selection, or selecting one other item releases it.
        /// The hyperlink button is then checked against the new selection.
        /// </summary>
        protected override void OnSelectedItemsChange(List<BaseInstance> items)
        {
            base.OnSelectedItemsChange(items);

            //判断创建中的图形是否被改变了
            if (_dragCreateShape != null && (items == null || items.Count != 1 || items[0] != _dragCreateShape.itemShape))
            {
                ReleaseDragCreateShape();
            }

            CheckHyperlink(items);
        }

        /// <summary>
        /// Applies the same rule to newly added items: anything other than the tool's own single
        /// shape releases the tool, and any pending drag-create text is cancelled.
        /// </summary>
        private void OnItemAdded(object sender, ItemAddEventArgs e)
        {
            //判断创建中的图形是否被改变了
            if (_dragCreateShape != null && (e.Items == null || e.Items.Count != 1 || e.Items[0] != _dragCreateShape.itemShape))
            {
                ReleaseDragCreateShape();
            }

            //如果选中新的元素则取消drag create text
            Text3DUtility.OnCancelDragCreateText();
        }

        /// <summary>
        /// Any PPT state transition ends a shape drag in progress.
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            if (_dragCreateShape != null)
            {
                ReleaseDragCreateShape();
            }
        }

        /// <summary>
        /// Enables the button only for exactly one IHyperlinkInstance, because Count &gt; 0 and
        /// Count &lt;= 1 together mean one item. A table component counts only while text input has
        /// focus; otherwise the button keeps its previous state, while two selected items, for
        /// example, always gray it out.
        /// </summary>
        private void CheckHyperlink(List<BaseInstance> items)
        {
            if (items != null && items.Count > 0 && items.Count <= 1 && items[0] is IHyperlinkInstance)
            {
                if (items[0] is ItemFormComp)//当选中的单元格只为文字模式时才提供超链接功能按钮
                {
                    if (Text3DInputUtility.Instance.isFocus)
                    {
                        btnInsertHyperlink.interactable = true;
                        _txtHyperlink.color = new Color32(221, 221, 221, 255);
                    }
                }
                else
                {
                    btnInsertHyperlink.interactable = true;
                    _txtHyperlink.color = new Color32(221, 221, 221, 255);
                }

            }
            else
            {
                btnInsertHyperlink.interactable = false;
                _txtHyperlink.color = new Color32(125, 125, 125, 255);
            }
        }


        /// <summary>
        /// Called at the end of OnInitialise: it sets the localised labels and attaches hover tips
        /// to every button, and it dereferences each button without a check, so all of them must
        /// have been found.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
            _txtText3D.text = MultiLanguageDef.MenuBar_Text;
            _txtImage.text = MultiLanguageDef.MenuBar_Image;
            _txtVideo.text = MultiLanguageDef.MenuBar_Movie;
            _txtAudio.text = MultiLanguageDef.MenuBar_Audio;
            _txtShape.text = MultiLanguageDef.MenuBar_Shape;
            _txt3DModel.text = MultiLanguageDef.MenuBar_3dModel;
            _txt3DChart.text = MultiLanguageDef.MenuBar_Chart;
            _txtTable.text = MultiLanguageDef.MenuBar_Table;
            _txtMath.text = MultiLanguageDef.MenuBar_Formula;
            _txtHyperlink.text = MultiLanguageDef.Menubar_HyperLink;

            MouseHoverTip.AddMouseHoverTip(btnInsertText.gameObject, MultiLanguageDef.TIP_InsertText, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnMoreText.gameObject, MultiLanguageDef.TIP_InsertText, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsertImage.gameObject, MultiLanguageDef.TIP_InsertImage, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnMoreImage.gameObject, MultiLanguageDef.TIP_InsertImage, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsertVideo.gameObject, MultiLanguageDef.TIP_InsertVedio, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsertAudio.gameObject, MultiLanguageDef.TIP_InsertAudio, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsertShape.gameObject, MultiLanguageDef.TIP_InsertShape, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsert3DModel.gameObject, MultiLanguageDef.TIP_BtnModelResources, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsert3DChart.gameObject, MultiLanguageDef.TIP_Insert3DChart, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsertTable.gameObject, MultiLanguageDef.TIP_InsertTable, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsertMath.gameObject, MultiLanguageDef.TIP_InsertMath, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsertHyperlink.gameObject, MultiLanguageDef.TIP_InsertHyperlink, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsertWordCloud.gameObject, MultiLanguageDef.TIP_InsertWordCloud, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnTransition.gameObject, MultiLanguageDef.TIP_BtnTransition, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnForeground.gameObject, MultiLanguageDef.TIP_BtnForeground, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(changeScene.gameObject, MultiLanguageDef.TIP_EditBackgroundPanel, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnMoreModel.gameObject, MultiLanguageDef.TIP_BtnModelResources, TextAnchor.MiddleLeft, true);
        }
    }
}
