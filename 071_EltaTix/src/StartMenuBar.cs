/*
 * Builds and runs the start tab of the editor's menu bar. OnInitialise finds buttons by path under
 * this transform and wires their clicks. It loads extra menu bars from asset bundles under
 * streaming assets and registers the parts with a horizontal adaptation group. Module flags from
 * ModuleUIManager decide which parts are shown. Awake subscribes to file, page, selection, focus,
 * clipboard, 3D text and template events, and OnDestroy removes the same handlers; those handlers
 * recompute whether the play, foreground, paste, cut and copy buttons are enabled. Click handlers
 * open dialogs, start playback or forward clipboard actions, and record statistics events.
 */
using Autofac;
using GalroRo;
using EltaTix.UI.ScreenAdapt;
using EltaTix.UndoRedoOperations;
using SylaTec;
using System;
using System.Collections.Generic;
using PriviZo.Clipboard;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// The fields below are set in OnInitialise and read by the event handlers; several handlers
    /// dereference the play and foreground buttons without null checks, so they rely on
    /// OnInitialise having bound them.
    /// </summary>
    sealed class StartMenuBar : MenuBarBase
    {
        /// <summary>
        /// Right-side items whose widths, with the layout spacing, are passed to CalcCurrentWidth
        /// at the end of OnInitialise; the edit background button joins only when it is visible,
        /// and the split line is added last.
        /// </summary>
        private List<RectTransform> _rightContainer = new List<RectTransform>();

        /// <summary>
        /// _textPlay is the label of the more-play button; its text follows the chosen play mode
        /// and its colour follows whether playback is possible.
        /// </summary>
        private Text _textOpen,  _textPlay;

        private Button btnDisplayTemplate;
        private Text textDisplayTemplate;
        /// <summary>
        /// The clipboard buttons stay null when the EditCommonPanel/Panel node is missing, which is
        /// why the paste and cut/copy refresh methods test them for null.
        /// </summary>
        private Button _btnPaste, _btnCut, _btnCopy, _btnFormat;
        private Text _txtBtnPaste, _txtBtnCut, _txtBtnCopy, _txtBtnFormat;

        /// <summary>
        /// Set in OnInitialise either through FindDeepChildComponent on the left container or
        /// through BindButton on right container paths.
        /// </summary>
        private Button _changeScene, _btnTransition, _btnOpen, _btnPlayBegin, _btnPlayNowOn, _btnMorePlay, _btnForeground, btnCreate;

        /// <summary>
        /// Calls the base first, then binds the left container (open, play, clipboard, loaded text
        /// and shortcut bars), then the right container, then sets initial enabled states, and
        /// finally sets up horizontal adaptation, which needs the menu bars and _rightContainer
        /// filled by the earlier steps.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();

            var canvasTran = transform;

            var leftTran = canvasTran.Find("LeftContainer");

            _btnOpen = leftTran.FindDeepChildComponent<Button>("EditCommonPanel/BtnOpenPanel/BtnOpen");
            _btnOpen.onClick.AddListener(OnBtnOpenClick);
            _textOpen = leftTran.FindDeepChildComponent<Text>("EditCommonPanel/BtnOpenPanel/BtnOpen/Text");

            _btnPlayBegin = leftTran.FindDeepChildComponent<Button>("EditCommonPanel/BtnPlayPanel/BtnBeginPlay");
            _btnPlayBegin.onClick.AddListener(OnBtnPlayBegin);
            // At start the play buttons only look at whether a file is open; page counts are taken
            // into account later by the file and page event handlers.
            _btnPlayBegin.interactable = FileManager.Instance.CurrentFile != null;

            _btnPlayNowOn = leftTran.FindDeepChildComponent<Button>("EditCommonPanel/BtnPlayPanel/BtnNowOnPlay");
            _btnPlayNowOn.onClick.AddListener(OnBtnPlayNowOn);
            _btnPlayNowOn.interactable = FileManager.Instance.CurrentFile != null;
            _btnMorePlay = leftTran.FindDeepChildComponent<Button>("EditCommonPanel/BtnPlayPanel/BtnMorePlay");
            // The more-play button opens its dropdown through a ButtonExtendPanel delegate rather
            // than onClick; the delegate returns the dialog that OnBtnMorePlay builds.
            var fb = _btnMorePlay.gameObject.AddComponent<ButtonExtendPanel>();
            fb.onClick = OnBtnMorePlay;
            _btnMorePlay.interactable = FileManager.Instance.CurrentFile != null;

            _textPlay = leftTran.FindDeepChildComponent<Text>("EditCommonPanel/BtnPlayPanel/BtnMorePlay/Text");
            // White when a file is open, grey otherwise; the file and page handlers use the same
            // two colours.
            _textPlay.color = FileManager.Instance.CurrentFile != null ? new Color32(255, 255, 255, 255) : new Color32(125, 125, 125, 255);

            var panel = leftTran.Find("EditCommonPanel/Panel");
            // The panel's visibility follows the StartMenuClipbrd flag, but its buttons are bound
            // even when it is hidden, so their enabled state is still kept up to date.
            panel?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuClipbrd"));
            if (panel != null)
            {
                _btnPaste = panel.Find("BtnPaste").GetComponent<Button>();
                _btnPaste?.onClick.AddListener(OnBtnPasteClick);
                _txtBtnPaste = panel.Find("BtnPaste/Text").GetComponent<Text>();

                _btnCut = panel.Find("BtnCut").GetComponent<Button>();
                _btnCut?.onClick.AddListener(OnBtnCutClick);
                _txtBtnCut = panel.Find("BtnCut/Text").GetComponent<Text>();

                _btnCopy = panel.Find("BtnCopy").GetComponent<Button>();
                _btnCopy?.onClick.AddListener(OnBtnCopyClick);
                _txtBtnCopy = panel.Find("BtnCopy/Text").GetComponent<Text>();

                _btnFormat = panel.Find("BtnFormat").GetComponent<Button>();
                _btnFormat?.onClick.AddListener(OnBtnFormatClick);
                _txtBtnFormat = panel.Find("BtnFormat/Text").GetComponent<Text>();
            }

            // TextCommonMenuBar
            var textMenuBar = BindMenuBar<TextCommonMenuBar>(leftTran, System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/textcommonpanel.ab"));
            // BindMenuBar returns null when a bundle fails to load, hence the null-conditional
            // visibility calls; the text common bar itself has no module flag and is shown
            // whenever it loads.
            var withTextMenuBar = BindMenuBar<TextMenuBar>(leftTran, System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/textmenubar.ab"));
            withTextMenuBar?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuTextMenuBar"));
            var withTextParagraphMenuBar = BindMenuBar<ParagraphMenuBar>(leftTran, System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/textparagraphmenubar.ab"));
            withTextParagraphMenuBar?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuTextParagraphMenuBar"));

            // ShortInsert
            ShortcutInsertMenubar shortcutInsertMenubar = null;
            // The shortcut insert bar is loaded only when its flag is active; otherwise
            // shortcutInsertMenubar stays null and the adaptation step below skips it.
            if (ModuleUIManager.Instance.IsItemActive("StartMenuShortcutInsertMenuBar"))
            {
                shortcutInsertMenubar = BindMenuBar<ShortcutInsertMenubar>(leftTran, System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/shortcutinsertmenubar.ab"));
                shortcutInsertMenubar.EditPanel = transform.parent;
            }

            var rightTran = canvasTran.Find("RightContainer");

            _changeScene = BindButton("RightContainer/EditBackgroundPanel", OnBtnChangeScene);
            _changeScene?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuEditBackgroundPanel"));
            // The "?? false" makes a missing button and a hidden one behave the same; only a
            // visible edit background button is disabled until the first scene load completes and
            // counted in the right width list.
            if (_changeScene?.gameObject.activeSelf ?? false)
            {
                _changeScene.interactable = false;
                _changeScene.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                // The callback runs later and rechecks _changeScene because the button could have
                // been destroyed by then; a destroyed Unity object compares equal to null.
                // RefreshSelectionState keeps the button's look in step with interactable.
                SceneDataManager.Instance.WaitForFirstSceneLoadCompleted(() =>
                {
                    if (_changeScene != null)
                    {
                        _changeScene.interactable = true;
                        _changeScene.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                    }
                });
                _rightContainer.Add(_changeScene.transform as RectTransform);
            }

            // Transition and foreground buttons are added to the width list whether or not their
            // flags show them.
            _btnTransition = BindButton("RightContainer/BtnTransition", OnBtnTransition);
            _btnTransition?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnTransition"));
            _rightContainer.Add(_btnTransition.transform as RectTransform);

            _btnForeground = BindButton("RightContainer/BtnForeground", OnBtnForeground);
            _btnForeground?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnForeground"));
            _rightContainer.Add(_btnForeground.transform as RectTransform);

            btnDisplayTemplate = BindButton("RightContainer/BtnDisplayTemplatePanel", OnBtnDisplayTemplateClick);
            textDisplayTemplate = btnDisplayTemplate.transform.Find("Text").GetComponent<Text>();
            btnDisplayTemplate?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("StartMenuBtnBtnDisplayTemplatePanel"));
            // Initial state comes from CanUseTemplate; later changes arrive through
            // templateStateChanged and RefreshBtnDisplayTemplateState.
            Interactable(btnDisplayTemplate, TemplateController.Instance.CanUseTemplate);
            _rightContainer.Add(btnDisplayTemplate.transform as RectTransform);

            // Sets the starting paste state from the open file, current page and clipboard
            // content.
            RefreshPastInteractable();

            // Cut and copy are enabled when the current clipboard responder reports at least one
            // target: a count of 0 leaves them off, a count of 3 turns them on; no file, no page
            // or no responder also leaves them off.
            bool canCutCopy = false;
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                IClipboardResponser responser = ClipboardResponControl.Instance.GetCurrentResponser();
                if (responser != null)
                {
                    int count = responser.GetCutCopyTargetCount();
                    canCutCopy = count > 0;
                }
            }
            SetCopyAndCutInteractable(canCutCopy);

            // 屏幕适配
            HoriAdaptGroup horiAdaptGroup = canvasTran.AddComponent<HoriAdaptGroup>();
            var HoriAdaptEdit = leftTran.Find("EditCommonPanel").AddComponent<HoriAdaptDontDeal>();
            HoriAdaptEdit.group = horiAdaptGroup;
            HoriAdaptEdit.Register();

            if (textMenuBar != null)
            {
                // The text common bar gets priorityLevel 1 and collects the adapters of the text
                // and paragraph bars, which are handed to it instead of being registered with the
                // group here.
                var btminfo = textMenuBar.gameObject.AddComponent<HoriAdaptTextCommon>();
                btminfo.container = textMenuBar;
                btminfo.group = horiAdaptGroup;
                btminfo.priorityLevel = 1;
                btminfo.Register();
                if (withTextMenuBar != null)
                    textMenuBar.CollectMenuBar(withTextMenuBar.gameObject.AddComponent<HoriAdaptDontDeal>());
                if (withTextParagraphMenuBar != null)
                    textMenuBar.CollectMenuBar(withTextParagraphMenuBar.gameObject.AddComponent<HoriAdaptDontDeal>());
            }
            if (shortcutInsertMenubar != null)
            {
                // The shortcut bar adapter receives the bar's normal objects and its "more"
                // object, and gets priorityLevel 2, distinct from the text common bar's 1.
                var HoriAdaptShortcut = shortcutInsertMenubar.gameObject.AddComponent<HoriAdaptShortcutInsert>();
                HoriAdaptShortcut.group = horiAdaptGroup;
                HoriAdaptShortcut.objs = shortcutInsertMenubar.CollectNormalObjs();
                HoriAdaptShortcut.moreObj = shortcutInsertMenubar.InsertMoreTran.gameObject;
                HoriAdaptShortcut.priorityLevel = 2;
                HoriAdaptShortcut.Register();
            }

            // The right container's adapter is sized from _rightContainer, so every right-side
            // item must be added before CalcCurrentWidth runs.
            var HoriAdaptEnd = rightTran.AddComponent<HoriAdaptDontDeal>();
            var RectSplit = rightTran.Find("SpitLine") as RectTransform;
            _rightContainer.Add(RectSplit);
            // Requires a horizontal or vertical layout group on RightContainer; its spacing is
            // passed to the width calculation.
            var sp = rightTran.GetComponent<HorizontalOrVerticalLayoutGroup>().spacing;
            HoriAdaptEnd.CalcCurrentWidth(_rightContainer, sp);
            HoriAdaptEnd.group = horiAdaptGroup;
            HoriAdaptEnd.Register();
        }

        /// <summary>
        /// Each subscription here has a matching removal in OnDestroy; a new subscription needs the
        /// same pairing so singletons do not keep calling into a destroyed bar.
        /// </summary>
        private void Awake()
        {
            Text3DInputUtility.Instance.AddEnterEditListener(On3DTextBeginEdit);
            Text3DInputUtility.Instance.AddEditEndListener(On3DTextEndEdit);
            Text3DInputUtility.Instance.AddSelectChangeListener(On3DTextSelectChanged);

            // ItemSelection is null-checked after resolving, while PageSelection is used directly.
            var selection = Autofac.DependencyInjection.Container.Resolve<ItemSelection>();
            if (null != selection)
            {
                selection.onSelectedItemsChanged += OnSelectedItemsChanged;
            }

            Autofac.DependencyInjection.Container.Resolve<PageSelection>().OnPageSelectChanged += StartMenuBar_OnPageSelectChanged;
            FocusControl.Instance.OnFocusChanged += OnFocusChanged;

            ClipboardManager.Instance.OnContentChanged += OnContentChanged;

            GalroRo.FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            GalroRo.FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            GalroRo.FileManager.Instance.OnPageAdded += Instance_OnPageAdded;
            GalroRo.FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;

            TemplateController.Instance.templateStateChanged += RefreshBtnDisplayTemplateState;
        }

        /// <summary>
        /// Removes exactly the handlers that Awake added, on the same singletons and resolved
        /// selections.
        /// </summary>
        private void OnDestroy()
        {
            Text3DInputUtility.Instance.RemoveEnterEditListener(On3DTextBeginEdit);
            Text3DInputUtility.Instance.RemoveEditEndListener(On3DTextEndEdit);
            Text3DInputUtility.Instance.RemoveSelectChangeListener(On3DTextSelectChanged);

            var selection = Autofac.DependencyInjection.Container.Resolve<ItemSelection>();
            if (null != selection)
            {
                selection.onSelectedItemsChanged -= OnSelectedItemsChanged;
            }
            Autofac.DependencyInjection.Container.Resolve<PageSelection>().OnPageSelectChanged -= StartMenuBar_OnPageSelectChanged;
            FocusControl.Instance.OnFocusChanged -= OnFocusChanged;

            ClipboardManager.Instance.OnContentChanged -= OnContentChanged;

            GalroRo.FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            GalroRo.FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            GalroRo.FileManager.Instance.OnPageAdded -= Instance_OnPageAdded;
            GalroRo.FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;

            TemplateController.Instance.templateStateChanged -= RefreshBtnDisplayTemplateState;
        }

        /// <summary>
        /// A page selection change only rechecks cut and copy, using the same responder count rule
        /// as CheckClipboardResponserState.
        /// </summary>
        private void StartMenuBar_OnPageSelectChanged(object sender, EventArgs e)
        {
            bool canCutCopy = false;
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                IClipboardResponser responser = ClipboardResponControl.Instance.GetCurrentResponser();
                if (responser != null)
                {
                    int count = responser.GetCutCopyTargetCount();
                    canCutCopy = count > 0;
                }
            }
            SetCopyAndCutInteractable(canCutCopy);
        }

        /// <summary>
        /// After a file switch the play buttons, the foreground button and the play label are
        /// enabled only for an open file with at least one page; a file with 0 pages, or no file,
        /// greys them. Paste and cut/copy are then recomputed because the file, page and responder
        /// may all have changed.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, GalroRo.FileSwitchEventArgs e)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                if (FileManager.Instance.CurrentFile.PageCount > 0)
                {
                    _btnPlayBegin.interactable = true;
                    _btnPlayNowOn.interactable = true;
                    _btnMorePlay.interactable = true;
                    _btnForeground.interactable = true;
                    _textPlay.color = new Color32(255, 255, 255, 255);
                }
                else
                {
                    _btnPlayBegin.interactable = false;
                    _btnPlayNowOn.interactable = false;
                    _btnMorePlay.interactable = false;
                    _btnForeground.interactable = false;
                    _textPlay.color = new Color32(125, 125, 125, 255);
                }
            }
            else
            {
                _btnPlayBegin.interactable = false;
                _btnPlayNowOn.interactable = false;
                _btnMorePlay.interactable = false;
                _btnForeground.interactable = false;
                _textPlay.color = new Color32(125, 125, 125, 255);
            }
            RefreshPastInteractable();

            bool canCutCopy = false;
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                IClipboardResponser responser = ClipboardResponControl.Instance.GetCurrentResponser();
                if (responser != null)
                {
                    int count = responser.GetCutCopyTargetCount();
                    canCutCopy = count > 0;
                }
            }
            SetCopyAndCutInteractable(canCutCopy);
        }

        /// <summary>
        /// Ignores removals from files other than the current one; for the current file it reads
        /// PageCount as it stands when the event is raised, and 0 disables playback and foreground.
        /// </summary>
        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                if (e.File.PageCount > 0)
                {
                    _btnPlayBegin.interactable = true;
                    _btnPlayNowOn.interactable = true;
                    _btnMorePlay.interactable = true;
                    _btnForeground.interactable = true;
                    _textPlay.color = new Color32(255, 255, 255, 255);
                }
                else
                {
                    _btnPlayBegin.interactable = false;
                    _btnPlayNowOn.interactable = false;
                    _btnMorePlay.interactable = false;
                    _btnForeground.interactable = false;
                    _textPlay.color = new Color32(125, 125, 125, 255);
                }
            }
        }

        /// <summary>
        /// Any page added to the current file enables playback, since that file now has at least
        /// one page and no count check is needed.
        /// </summary>
        private void Instance_OnPageAdded(object sender, PageAddEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                _btnPlayBegin.interactable = true;
                _btnPlayNowOn.interactable = true;
                _btnMorePlay.interactable = true;
                _btnForeground.interactable = true;
                _textPlay.color = new Color32(255, 255, 255, 255);
            }
        }

        /// <summary>
        /// A page switch in the current file refreshes paste as well as cut/copy, because the paste
        /// rule depends on whether a current page exists.
        /// </summary>
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                RefreshPastInteractable();

                bool canCutCopy = false;
                if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    IClipboardResponser responser = ClipboardResponControl.Instance.GetCurrentResponser();
                    if (responser != null)
                    {
                        int count = responser.GetCutCopyTargetCount();
                        canCutCopy = count > 0;
                    }
                }
                SetCopyAndCutInteractable(canCutCopy);
            }
        }

        private void RefreshBtnDisplayTemplateState(bool canUse)
        {
            Interactable(btnDisplayTemplate, canUse);
        }

        /// <summary>
        /// The refresh is queued onto the main thread through Loom because Unity UI objects must be
        /// updated there; the content event can therefore be raised from any thread.
        /// </summary>
        private void OnContentChanged(object sender, EventArgs e)
        {
            ND3DPPTCommon.Loom.QueueOnMainThread(() =>
            {
                RefreshPastInteractable();
            });

        }
        /// <summary>
        /// With a current page, any clipboard content enables paste; with a file but no current
        /// page, only PageData content does; with no file, paste is disabled. The button is written
        /// and its selection state refreshed only when the value actually changes.
        /// </summary>
        private void RefreshPastInteractable()
        {
            if (_btnPaste != null)
            {
                bool canPaste = false;
                if (GalroRo.FileManager.Instance.CurrentFile != null)
                {
                    if (GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        canPaste = !ClipboardManager.Instance.IsClipboardEmpty();
                    }
                    else
                    {
                        if (ClipboardManager.Instance.IsClipboardContain<PageData>())
                            canPaste = true;
                    }
                }
                if (_btnPaste.interactable != canPaste)
                {
                    _btnPaste.interactable = canPaste;
                    _btnPaste.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                }
            }
        }

        /// <summary>
        /// Ending a 3D text edit, beginning one, changing the text selection and changing focus all
        /// lead to the same responder recheck.
        /// </summary>
        private void On3DTextEndEdit()
        {
            CheckClipboardResponserState();
        }

        private void On3DTextBeginEdit()
        {
            CheckClipboardResponserState();
        }

        private void On3DTextSelectChanged(int startIndex, int endIndex)
        {
            CheckClipboardResponserState();
        }

        private void OnFocusChanged(object sender, UIFocusChangedEventArgs e)
        {
            CheckClipboardResponserState();
        }

        /// <summary>
        /// Cut and copy follow the current responder's target count, and only while a file with a
        /// current page is open.
        /// </summary>
        private void CheckClipboardResponserState()
        {
            bool canCutCopy = false;
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                IClipboardResponser responser = ClipboardResponControl.Instance.GetCurrentResponser();
                if (responser != null)
                {
                    int count = responser.GetCutCopyTargetCount();
                    canCutCopy = count > 0;
                }
            }
            SetCopyAndCutInteractable(canCutCopy);
        }

        private void OnSelectedItemsChanged(List<BaseInstance> obj)
        {
            CheckSelectedItem();
        }

        /// <summary>
        /// This path uses the item selection instead of the responder: cut and copy are enabled
        /// when at least one item is selected and AIManager reports no selection. Whichever of the
        /// two paths runs last sets the buttons.
        /// </summary>
        private void CheckSelectedItem()
        {
            List<BaseInstance> selectedItems = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            bool canCutCopy = (selectedItems != null && selectedItems.Count > 0) && ! AIManager.Instance.IsSelected;
            SetCopyAndCutInteractable(canCutCopy);
        }
        /// <summary>
        /// Writes only on change. Unlike the paste refresh, RefreshSelectionState is called without
        /// a null check, so the cut and copy buttons need a MultiSelectBehaviour component.
        /// </summary>
        private void SetCopyAndCutInteractable(bool interactable)
        {
            if (_btnCut != null)
            {
                if (_btnCut.interactable != interactable)
                {
                    _btnCut.interactable = interactable;
                    _btnCut.GetComponent<MultiSelectBehaviour>().RefreshSelectionState();
                }
            }
            if (_btnCopy != null)
            {
                if (_btnCopy.interactable != interactable)
                {
                    _btnCopy.interactable = interactable;
                    _btnCopy.GetComponent<MultiSelectBehaviour>().RefreshSelectionState();
                }
            }
        }

        /// <summary>
        /// Loads the bundle's object, parents it with worldPositionStays false so it keeps its
        /// local layout, and adds a new T component; returns null when the load gives no object.
        /// </summary>
        private T BindMenuBar<T>(Transform parent, string path) where T : MenuBarBase
        {
            T result = null;
            var go = LoadABGameObject(path);
            if (go != null)
            {
                go.transform.SetParent(parent, false);
                result = go.AddComponent<T>();
            }
            return result;
        }

        /// <summary>
        /// Inserts a blank page right after the current one, for example at index 3 when the
        /// current index is 2; the undo operation and the statistics event are recorded only when a
        /// page was actually created.
        /// </summary>
        private void OnBtnCreateClick()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                var page =
                    FileManager.Instance.CreateBlankPage(FileManager.Instance.CurrentFile,
                        FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
                if (page != null)
                {
                    var oper = new UndoRedoPageAdd(FileManager.Instance.CurrentFile, new List<PageInstance> { page });
                    UndoRedoManager.Instance.AddOperation(oper);

                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_NewCreate]);
                }
            }
        }

        /// <summary>
        /// On Windows the picker's returned path goes straight to OpenFile.Open; on Android the
        /// browser callback opens the path only when it is non-empty; other platforms log an error.
        /// The statistics event is recorded in every case.
        /// </summary>
        private void OnBtnOpenClick()
        {
            if (PlatformUtility.IsWindows == true)
            {
                // PC端
                string path = FilePickerUtility.OpenFilePicker(FileExtendHelper.Instance.GetPPTFileFilter());
                OpenFile.Open(path);
            }
            else if (PlatformUtility.IsAndroid == true)
            {
                // android 端
                AndroidSender.OpenBrowserMulit(new string[] { "application/vnd.openxmlformats-officedocument.presentationml.presentation" }, (string filePath) =>
                {
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        OpenFile.Open(filePath);
                    }
                });
            }
            else
            {
                global::LogHelper.Log("No support open ppt file picker in this platform.", global::LogHelper.LogType.Error);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_OpenPPT]);
        }

        /// <summary>
        /// Plays from the start page and then triggers the start page animation, only for an open
        /// file with pages; the statistics event is recorded even when nothing plays.
        /// </summary>
        private void OnBtnPlayBegin()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                if (FileManager.Instance.CurrentFile.PageCount > 0)
                {
                    PlaySwitch.Instance.PlayFromStartPage();
                    PageAnimationManager.Instance.PlayBeginPageAnimation();
                }
            }

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_PlayBegin]);
        }

        /// <summary>
        /// Switches the state machine to Play only when a file and a current page exist; the
        /// statistics event is recorded either way.
        /// </summary>
        private void OnBtnPlayNowOn()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                PPTStateManager.Instance.Transite(FSMStateEnum.Play);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_PlayNow]);
        }

        /// <summary>
        /// corners[0] is the button's bottom-left corner in world space, converted to screen pixels
        /// with the UI camera; subtracting Screen.height + 4 turns y into a negative offset from
        /// the top of the screen. For example, y 900 on a 1080-high screen becomes 900 - 1084 =
        /// -184.
        /// </summary>
        private DlgBase OnBtnMorePlay()
        {
            Vector3[] corners = new Vector3[4];
            (_btnMorePlay.transform as RectTransform).GetWorldCorners(corners);
            var pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            pos.y -= (Screen.height + 4);
            var dlg = UIManager.Instance.Open<DlgMorePlay>();
            dlg.SetAnchorPosition(pos);
            // The dialog's button list is cleared and refilled with both play buttons on every
            // open, and SetPlayText is registered so a choice updates this bar.
            if (dlg.BtnList.Count != 0) dlg.BtnList.Clear();
            dlg.BtnList.Add(_btnPlayBegin.gameObject);
            dlg.BtnList.Add(_btnPlayNowOn.gameObject);
            dlg.AddListener(SetPlayText);
            return dlg;
        }

        /// <summary>
        /// Hides both play buttons and then shows the one matching obj; any other object leaves
        /// both hidden. The label is set to the given text in all cases.
        /// </summary>
        private void SetPlayText(string text, GameObject obj)
        {
            _btnPlayNowOn.gameObject.SetActive(false);
            _btnPlayBegin.gameObject.SetActive(false);
            if (obj == _btnPlayBegin.gameObject) _btnPlayBegin.gameObject.SetActive(true);
            else if (obj == _btnPlayNowOn.gameObject) _btnPlayNowOn.gameObject.SetActive(true);
            _textPlay.text = text;
        }

        /// <summary>
        /// The play label is taken from whichever play button is active, with "(W)" or "(D)"
        /// removed from the tip text; if neither is active, the label keeps its current text.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();

            _textOpen.text = MultiLanguageDef.MenuBar_Open;

            if (_btnPlayBegin.gameObject.activeSelf)
            {
                _textPlay.text = MultiLanguageDef.MenuBar_Text_BeginPlay_Tip.Replace("(W)", "");
            }
            else if (_btnPlayNowOn.gameObject.activeSelf)
            {
                _textPlay.text = MultiLanguageDef.MenuBar_Text_NowOnPlay_Tip.Replace("(D)", "");
            }
            
            // Hover tips skip clipboard buttons that are null; the right-side buttons are used without null checks.
            if (_btnPaste != null) MouseHoverTip.AddMouseHoverTip(_btnPaste.gameObject, MultiLanguageDef.TIP_BtnPaste, TextAnchor.MiddleLeft);
            if (_btnCut != null) MouseHoverTip.AddMouseHoverTip(_btnCut.gameObject, MultiLanguageDef.TIP_BtnCut, TextAnchor.MiddleLeft);
            if (_btnCopy != null) MouseHoverTip.AddMouseHoverTip(_btnCopy.gameObject, MultiLanguageDef.TIP_BtnCopy, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnOpen.gameObject, MultiLanguageDef.TIP_BtnOpen, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnPlayBegin.gameObject, MultiLanguageDef.TIP_BtnBeginPlay, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnPlayNowOn.gameObject, MultiLanguageDef.TIP_BtnNowOnPlay, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnMorePlay.gameObject, MultiLanguageDef.TIP_BtnMorePlay, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnTransition.gameObject, MultiLanguageDef.TIP_BtnTransition, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_btnForeground.gameObject, MultiLanguageDef.TIP_BtnForeground, TextAnchor.MiddleLeft);
            MouseHoverTip.AddMouseHoverTip(_changeScene.gameObject, MultiLanguageDef.TIP_EditBackgroundPanel, TextAnchor.MiddleLeft);
        }

        /// <summary>
        /// Opens the scene preview dialog and records the entry point as StartMenuBar in the
        /// statistics map.
        /// </summary>
        private void OnBtnChangeScene()
        {
            UIManager.Instance.Open<DlgScenePreview>();

            PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_ThemeScenceSet],
                    new Dictionary<string, string>() { { "Enter", "StartMenuBar" } });
        }

        private void OnBtnTransition()
        {
            UIManager.Instance.Open<DlgTransition>();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_ThransitionSet]);
        }

        /// <summary>
        /// Opens the foreground dialog with style 0 and positions it from the foreground button's
        /// rect.
        /// </summary>
        private void OnBtnForeground()
        {
            var dlg = UIManager.Instance.Open<DlgMoreForeground>();
            dlg.SetStyle(0);
            dlg.SetPosByRect(_btnForeground.GetComponent<RectTransform>());
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Foreground_EntranceClick));
        }

        /// <summary>
        /// Pastes through the current responder when there is one, and through ClipboardManager
        /// otherwise. Clipboard content is read afterwards for statistics: each BaseData item
        /// overwrites ResourceId, so items with ids a then b report b, and an empty clipboard sends
        /// an empty map.
        /// </summary>
        private void OnBtnPasteClick()
        {
            var responser = ClipboardResponControl.Instance.GetCurrentResponser();
            if (responser != null)
            {
                responser.Paste();
            }
            else
            {
                ClipboardManager.Instance.InvokePaste();
            }

            var content = ClipboardManager.Instance.GetClipboardContent();
            Dictionary<string, string> statisticInfo = new System.Collections.Generic.Dictionary<string, string>();
            if (content.Count > 0)
            {
                foreach (var item in content)
                {
                    if (item is BaseData)
                    {
                        statisticInfo["ResourceId"] = (item as BaseData).Id;
                    }
                }
            }
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_PasteClick], statisticInfo);
        }

        /// <summary>
        /// Records the statistic first and then copies through the current responder; unlike paste,
        /// there is no ClipboardManager fallback when no responder exists.
        /// </summary>
        private void OnBtnCopyClick()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_CopyClick]);
            var responser = ClipboardResponControl.Instance.GetCurrentResponser();
            if (responser != null)
            {
                responser.Copy();
            }
        }

        /// <summary>
        /// Same order as copy: the statistic first, then cut through the responder, if any.
        /// </summary>
        private void OnBtnCutClick()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_CutClick]);
            var responser = ClipboardResponControl.Instance.GetCurrentResponser();
            if (responser != null)
            {
                responser.Cut();
            }

        }
        /// <summary>
        /// The format button only records a statistics event here.
        /// </summary>
        private void OnBtnFormatClick()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_FormatClick]);
        }

        /// <summary>
        /// The click always records a statistic but opens the dialog only when none exists. The new
        /// dialog's width shifts the main dialog's bottom panel, for example a width of 320 gives
        /// SetBottomPanelOffset(320, 0), unless a DlgBackgroundChange is open. Each missing piece
        /// is logged as an error.
        /// </summary>
        private void OnBtnDisplayTemplateClick()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_DisplayTemplateClick]);

            var dlgDisplayTemplate = UIManager.Instance.GetExistDlg<DlgDisplayTemplate>();
            if(dlgDisplayTemplate == null)
            {
                //1 拿到 DlgDisplayTemplate
                var dlgDTemp = UIManager.Instance.Open<DlgDisplayTemplate>();
                if (dlgDTemp != null)
                {
                    //1.1 获取 UI 尺寸
                    var dispalyRect = dlgDTemp.GetComponent<RectTransform>();
                    if (dispalyRect != null)
                    {
                        //2.2 获取 DlgMain
                        var dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
                        var dlgBackgroundCenter = UIManager.Instance.GetExistDlg<DlgBackgroundChange>();

                        //2.3 控制 DlgMain    注意：只有当 DlgBackgroundChange 不开启时，DlgMain 才会位移
                        if (dlgMain != null)
                        {
                            if (dlgBackgroundCenter == null)
                            {
                                dlgMain.SetBottomPanelOffset(dispalyRect.sizeDelta.x, 0);
                            }
                        }
                        else
                        {
                            Debug.LogError($" ## Uni Class :{nameof(StartMenuBar)} ## func : {nameof(OnBtnDisplayTemplateClick)}; info : DlgMain is not found !  ");
                        }

                    }
                    else
                    {
                        Debug.LogError($" ## Uni Class :{nameof(StartMenuBar)} ## func : {nameof(OnBtnDisplayTemplateClick)}; info : RectTransform is not found ! ");
                    }
                }
                else
                {
                    Debug.LogError($"## Uni Class :{nameof(StartMenuBar)} ## func : {nameof(OnBtnDisplayTemplateClick)}; info : DlgDisplayTemplate is not found !");
                }
            }
        }
    }
}
