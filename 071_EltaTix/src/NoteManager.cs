/*
 * Runs the note feature's bottom-bar controls and keeps note state for each open file, all through
 * one shared NoteManager. EnterNote finds two button groups, Note_Hide and Note_Light, which
 * ChangeNoteBtn swaps between, plus a NoteMenuPanel. It wires their toggles and buttons and
 * subscribes to FileManager file and page events, and ExitNote removes those subscriptions. Toggle
 * changes flow through ChangeIcon into ShowCurNote or HideCurNote, which open or close the
 * NotePanelView through OpenNotePanel and CloseNotePanel and hand a NoteData record to
 * DlgNoteView. _curDirData keeps one NoteData per FileInstance so panel size, position, visibility
 * and text survive file switches, and _firstCreate carries state from open or create events into
 * the next switch event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriviZo.PPTPage;
using PriviZo.PPTFile;
using ND3DPPTCommon;
using SylaTec;
using GalroRo;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EltaTix
{
    /// <summary>
    /// Shared through Instance; the private constructor keeps other code from making more. Nearly
    /// every field is filled by EnterNote and Init_NoteMenuPanel, and SetLanguage and the toggle
    /// handlers dereference them without checks, so EnterNote has to run first.
    /// </summary>
    public class NoteManager
    {
        #region

        private string _info = string.Empty;
        
        /// <summary>
        /// Lazily creates the single instance with double-checked locking: the first test avoids
        /// taking the lock once the instance exists, and the test inside the lock stops a caller
        /// that waited on the lock from building a second instance.
        /// </summary>
        public static NoteManager Instance
        {
            get 
            {
                if (null == _instance)
                {
                    lock (_locker)
                    {
                        if (null == _instance)
                        {
                            _instance = new NoteManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Group found as "Note_Hide" under EnterNote's parent; it stays visible while the current
        /// page has no note, and ChangeNoteBtn swaps it with noteLightRoot.
        /// </summary>
        private Transform noteHideRoot;

        private Toggle togNoteHide;

        /// <summary>
        /// Images under the note toggle's Background, in hierarchy order. ChangeIcon switches
        /// between entries 1 and 2 to show the state, so the Background must yield at least three
        /// Images.
        /// </summary>
        private Image[] noteHideIcon;

        private Toggle togArrowHide;

        /// <summary>
        /// Only entry 2 is touched, and EnterNote hides it; the arrow toggle's look otherwise comes
        /// from the prefab.
        /// </summary>
        private Image[] noteHideArrow;

        private Text noteHideText;
        
        /// <summary>
        /// Group found as "Note_Light"; EnterNote hides it, and ChangeNoteBtn(true) shows it in
        /// place of noteHideRoot when a note exists.
        /// </summary>
        private Transform noteLightRoot;

        private Toggle togNoteLight;

        /// <summary>
        /// Same layout as noteHideIcon, and ChangeIcon keeps both arrays in the same state.
        /// </summary>
        private Image[] nodeLightIcon;

        private Toggle togArrowLight;

        private Image[] noteLightArrow;

        private Text noteLightText;

        /// <summary>
        /// Pop-up menu shared by both arrow toggles; ChangeHideArrow and ChangeLightArrow show it,
        /// and RefreshMenu hides it by turning the arrows off.
        /// </summary>
        private Transform noteMenuPanel;
        
        /// <summary>
        /// Third toggle routed to ChangeIcon, so the menu entry, the hide-group note toggle and the
        /// light-group note toggle all stay in step.
        /// </summary>
        private Toggle togShowOrHideNote;
        private Text showOrHideNoteText;

        /// <summary>
        /// Fetched with inactive children included, since entries 1 and 2 are toggled on and off.
        /// The arrow handlers show entry 2 while a NotePanelView exists and entry 1 otherwise.
        /// </summary>
        private Image[] menuIcon;

        /// <summary>
        /// A Button despite its prefix. It is disabled at start and enabled only by
        /// ChangeNoteBtn(true).
        /// </summary>
        private Button togDeleteCurNote;
        private Text delCurNotelabel;
        
        /// <summary>
        /// Disabled at start; ChangeDelAllNote enables it when at least one page of the file has a
        /// note.
        /// </summary>
        private Button togDeleteAllNote;
        private Text delAllNotelabel;
        
        /// <summary>
        /// Its parent, not the container itself, is where OpenNotePanel places the note panel.
        /// </summary>
        private Transform RightContainer;

        /// <summary>
        /// Made fresh by each EnterNote and cleared by ExitNote; most handlers check it for null,
        /// so they do nothing after ExitNote.
        /// </summary>
        private DlgNoteView _noteView = null;

        /// <summary>
        /// Per-file note state: text, panel size, anchored position, pivot, visibility and the
        /// panel transform in use. Entries are added lazily by several handlers and removed when a
        /// file closes, and a missing key sends HideCurNote and ShowCurNote down their create-entry
        /// paths.
        /// </summary>
        private Dictionary<FileInstance, NoteData> _curDirData = new Dictionary<FileInstance, NoteData>();

        /// <summary>
        /// Handle to the pending deferred SetIcon call. It is stopped before a new one starts, so
        /// at most one deferred icon refresh is waiting.
        /// </summary>
        private Task _task = null;

        /// <summary>
        /// Set true by file-open-start and file-create-completed. While it is true, the next switch
        /// event skips saving the old file's note and just schedules SetIcon(true). A completed
        /// open with a page, or that switch, clears it again.
        /// </summary>
        private bool _firstCreate = false;
        #endregion


        #region

        private static NoteManager _instance = null;
        private static object _locker = new object();

        #endregion


        /// <summary>
        /// Private so the class can only be reached through Instance.
        /// </summary>
        private NoteManager()
        {

        }

        /// <summary>
        /// Builds the note controls under parent and hooks FileManager events; does nothing unless
        /// both transforms are given. Each call makes a new DlgNoteView and adds listeners again,
        /// and ExitNote removes the same seven FileManager handlers that are added here, so calls
        /// should be paired.
        /// </summary>
        public void EnterNote(Transform parent, Transform RightContainer)
        {
            if (null == parent || null == RightContainer) return;
            // Every Find and array index below dereferences its result at once, so the prefab must
            // contain these children by exactly these names.
            noteHideRoot = parent.Find("Note_Hide");
            this.RightContainer = RightContainer;
            _noteView = new DlgNoteView();

            #region  Hide or Show Note
            togNoteHide = noteHideRoot.Find("BtnNote").GetComponent<Toggle>();
            MouseHoverTip.AddMouseHoverTip(togNoteHide.gameObject, MultiLanguageDef.Note_Tip, TextAnchor.UpperRight);
            
            togNoteHide.gameObject.AddComponent<NoteTogListener>();

            noteHideIcon = togNoteHide.transform.Find("Background").GetComponentsInChildren<Image>();
            noteHideText = togNoteHide.transform.Find("Label").GetComponent<Text>();
            // Starts with image 1 showing, the same look ChangeIcon(true) gives while the note
            // panel is hidden.
            noteHideIcon[2].gameObject.SetActive(false);

            // All three note toggles share ChangeIcon. Setting one toggle's isOn from inside
            // ChangeIcon raises its onValueChanged again, which is how the toggles are kept in
            // agreement.
            togNoteHide.onValueChanged.AddListener(ChangeIcon);
            #endregion


            #region  Panel Hide or Show 
            togArrowHide = noteHideRoot.Find("BtnArrow").GetComponent<Toggle>();
            
            togArrowHide.gameObject.AddComponent<NoteTogListener>();

            noteHideArrow = togArrowHide.transform.Find("Background").GetComponentsInChildren<Image>();
            noteHideArrow[2].gameObject.SetActive(false);

            // The arrow toggles only open or close the menu; ChangeHideArrow and ChangeLightArrow
            // differ in nothing but the toggle that triggers them.
            togArrowHide.onValueChanged.AddListener(ChangeHideArrow);

            #endregion


            noteLightRoot = parent.Find("Note_Light");

            #region  Hide or Show Note
            togNoteLight = noteLightRoot.Find("BtnNote").GetComponent<Toggle>();
            
            togNoteLight.gameObject.AddComponent<NoteTogListener>();

            MouseHoverTip.AddMouseHoverTip(togNoteLight.gameObject, MultiLanguageDef.Note_Tip, TextAnchor.UpperRight);

            nodeLightIcon = togNoteLight.transform.Find("Background").GetComponentsInChildren<Image>();
            noteLightText = togNoteLight.transform.Find("Label").GetComponent<Text>();
            nodeLightIcon[2].gameObject.SetActive(false);

            togNoteLight.onValueChanged.AddListener(ChangeIcon);
            #endregion


            #region  Panel Hide or Show 
            togArrowLight = noteLightRoot.Find("BtnArrow").GetComponent<Toggle>();
            togArrowLight.gameObject.AddComponent<NoteTogListener>();

            noteLightArrow = togArrowLight.transform.Find("Background").GetComponentsInChildren<Image>();
            noteLightArrow[2].gameObject.SetActive(false);

            togArrowLight.onValueChanged.AddListener(ChangeLightArrow);

            #endregion


            // The light group starts hidden; the check below or a later ChangeNoteBtn(true) brings
            // it up when the current page has a note.
            noteLightRoot.gameObject.SetActive(false);
            
            // Seeds an entry for the file already open when notes start, so later switch and page
            // events find a key for it.
            if (FileManager.Instance.CurrentFile != null && !_curDirData.ContainsKey(FileManager.Instance.CurrentFile))
            {
                _curDirData.Add(FileManager.Instance.CurrentFile, new NoteData() { CurNoteType = typeof(NoteModel) });
            }

            // The hide group's transform is passed as the menu's anchor, assigned to
            // NoteMenuListener.DependTrans.
            Init_NoteMenuPanel(parent, noteHideRoot);


            // These handlers keep _curDirData and the toggles in step with files opening, closing,
            // switching and losing pages.
            FileManager.Instance.OnFileOpenCompeleted  += Instance_OnFileOpenCompeleted;
            FileManager.Instance.OnFileOpenStart       += Instance_OnFileOpenStart;
            FileManager.Instance.OnFileCloseCompeleted += Instance_OnFileCloseCompeleted;
            FileManager.Instance.OnFileCreateCompeleted += Instance_OnFileCreateCompeleted;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnSwitchPage += OnSwitchPage;
            FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;

            // With a current page, the button is lit only if that page already has note text;
            // otherwise the layout is left as set above.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (!string.IsNullOrEmpty(FileManager.Instance.CurrentFile.CurrentPage.NoteContent))//文件下一个有备注页面
                {
                    ChangeNoteBtn(true);
                }
            }
            else
            {
                // No file or no page yet: both hide-group toggles are disabled until a file open,
                // file create or page event enables them.
                if (null != togNoteHide && null != togArrowHide)
                {
                    togArrowHide.interactable = false;
                    togNoteHide.interactable = false;
                }
            }

        }

    /// <summary>
    /// 初始化笔记菜单栏
    /// </summary>
    private void Init_NoteMenuPanel(Transform pTrans,Transform dependTrans = null)
    {
            // Each menu child is looked up by name. A missing piece is logged through
            // Debug.LogError and skipped, so the rest of the menu is still wired and the matching
            // field stays null.
            if (null == pTrans) return;

            noteMenuPanel = pTrans.Find("NoteMenuPanel");
            if (null != noteMenuPanel)
            {
                // The menu starts hidden; the arrow toggles show it.
                noteMenuPanel.gameObject.SetActive(false);
                // The listener is given the hide group's RectTransform as DependTrans when a
                // depend transform was passed.
                NoteMenuListener noteMenuListener = noteMenuPanel.gameObject.AddComponent<NoteMenuListener>();
                if (null != noteMenuListener && null!=dependTrans)
                {
                    noteMenuListener.DependTrans = dependTrans.GetComponent<RectTransform>();
                }

                #region menu panel show or hide

                Transform showOrHidePanel = noteMenuPanel.Find("ShowOrHideNote");
                if (null != showOrHidePanel)
                {
                    togShowOrHideNote = showOrHidePanel.GetComponent<Toggle>();
                    if (null != togShowOrHideNote)
                    {
                        togShowOrHideNote.gameObject.AddComponent<NoteTogListener>();

                        // Wired like the two note toggles, so choosing show or hide from the menu
                        // runs the same ChangeIcon path.
                        togShowOrHideNote.onValueChanged.AddListener(ChangeIcon);

                        showOrHidePanel = togShowOrHideNote.transform.Find("Background");
                        if (null != showOrHidePanel)
                        {
                            // The true argument includes inactive Images, so the array keeps its
                            // order even after entries are hidden.
                            menuIcon = showOrHidePanel.GetComponentsInChildren<Image>(true);
                            if (null != menuIcon)
                            {
                                menuIcon[2].gameObject.SetActive(false);
                            }
                            else
                            {
                                Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Image Background ");
                            }
                            // showOrHidePanel is reused as a scratch variable for each lookup in
                            // this method, so it no longer points at the ShowOrHideNote child.
                            showOrHidePanel = togShowOrHideNote.transform.Find("Label");
                            if (null != showOrHidePanel)
                            {
                                showOrHideNoteText = showOrHidePanel.GetComponent<Text>();
                            }
                            else
                            {
                                Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Label Show Or Hide Note ");
                            }
                        }
                        else
                        {
                            Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Transform Background ");
                        }
                    }
                    else
                    {
                        Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Toggle Show or Hide ");
                    }
                }
                else
                {
                    Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Panel Show or Hide ");
                }
                #endregion

                #region menu panel delete cur

                showOrHidePanel = noteMenuPanel.Find("DeleteCurNote");
                if (null != showOrHidePanel)
                {
                    togDeleteCurNote = showOrHidePanel.GetComponent<Button>();
                    if (null != togDeleteCurNote)
                    {
                        togDeleteCurNote.onClick.AddListener(ShowDelCurWindows);

                        // Stays disabled until ChangeNoteBtn(true) reports a note on the current
                        // page.
                        togDeleteCurNote.interactable = false;
                    }
                    else
                    {
                        Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Button Delete Cur Note ");
                    }
                }
                else
                {
                    Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Tranform Delete Cur Note ");
                }

                // The label is looked up by path, apart from the button, so its text can be set
                // and greyed even if the Button component is missing.
                showOrHidePanel = noteMenuPanel.Find("DeleteCurNote/Label");
                if (null != showOrHidePanel)
                {
                    delCurNotelabel = showOrHidePanel.GetComponent<Text>();
                }
                else
                {
                    Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Panel Show or Hide ");
                }
                #endregion


                #region menu panel delete all

                showOrHidePanel = noteMenuPanel.Find("DeleteAllNote");
                if (null != showOrHidePanel)
                {
                    togDeleteAllNote = showOrHidePanel.GetComponent<Button>();
                    if (null != togDeleteAllNote)
                    {
                        togDeleteAllNote.onClick.AddListener(ShowDelAllWindows);

                        // Stays disabled until ChangeDelAllNote(true) reports a note somewhere in
                        // the file.
                        togDeleteAllNote.interactable = false;
                    }
                    else
                    {
                        Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Button Note Delete All Note ");
                    }
                }
                else
                {
                    Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Transform Delete All Note ");
                }

                showOrHidePanel = noteMenuPanel.Find("DeleteAllNote/Label");
                if (null != showOrHidePanel)
                {
                    delAllNotelabel = showOrHidePanel.GetComponent<Text>();
                }
                else
                {
                    Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Label Delete All Note ");
                }
                #endregion

            }
            else
            {
                Debug.LogError(" ## Uni Output ## cls:NoteManager func:Init_NoteMenuPanel info: not found Transform Note Menu ");
            }
    }

    /// <summary>
    /// Removes the seven FileManager handlers added by EnterNote and drops the view. Widgets,
    /// listeners on them and _curDirData are left as they are, and handlers guarded by _noteView do
    /// nothing afterwards.
    /// </summary>
    public void ExitNote()
        {
            FileManager.Instance.OnFileOpenCompeleted  -= Instance_OnFileOpenCompeleted;
            FileManager.Instance.OnFileOpenStart       -= Instance_OnFileOpenStart;
            FileManager.Instance.OnFileCreateCompeleted -= Instance_OnFileCreateCompeleted;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileCloseCompeleted -= Instance_OnFileCloseCompeleted;
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;
            _noteView = null;
        }

        /// <summary>
        /// Loads localized text into the note buttons, menu entries and note view, then resizes the
        /// menu so all three entries share the widest label's width. It dereferences the menu
        /// fields without checks, so it needs a full EnterNote first.
        /// </summary>
        public void SetLanguage()
        {
            noteLightText.text = MultiLanguageDef.Note;
            noteHideText.text = MultiLanguageDef.Note;

            showOrHideNoteText.text = MultiLanguageDef.NoteMenu_ShowOrHideNote;
            delCurNotelabel.text = MultiLanguageDef.NoteMenu_DeleteCurNote;
            delAllNotelabel.text = MultiLanguageDef.NoteMenu_DeleteAllNote;

            _noteView.SetLanguage();

            // Called again so the hover tip carries the newly loaded language's text.
            MouseHoverTip.AddMouseHoverTip(togNoteLight.gameObject, MultiLanguageDef.Note_Tip, TextAnchor.UpperRight);
            MouseHoverTip.AddMouseHoverTip(togNoteHide.gameObject, MultiLanguageDef.Note_Tip, TextAnchor.UpperRight);

            #region
            
            // Menu width trace: label widths 60, 80 and 70 give labelSize 80. Each button becomes
            // 80 + 32 = 112 wide and the panel 116. With an old panel width of 100, deltaWidth is
            // 16, and at pivot.x 0.5 the panel moves right by 8.
            float labelSize = 0f;
            float deltaWidth = 0f;
            // Takes the largest of the three preferred widths, so no entry text is cut off once
            // all share one width.
            labelSize = showOrHideNoteText.preferredWidth > delCurNotelabel.preferredWidth ? showOrHideNoteText.preferredWidth : delCurNotelabel.preferredWidth;
            labelSize = labelSize > delAllNotelabel.preferredWidth ? labelSize : delAllNotelabel.preferredWidth;

            showOrHideNoteText.rectTransform.sizeDelta = new Vector2(labelSize, showOrHideNoteText.rectTransform.rect.height);
            delCurNotelabel.rectTransform.sizeDelta = new Vector2(labelSize, delCurNotelabel.rectTransform.rect.height);
            delAllNotelabel.rectTransform.sizeDelta = new Vector2(labelSize, delAllNotelabel.rectTransform.rect.height);

            // Adds 32 to the label width to get the button width, then 4 more for the panel.
            labelSize += 32;

            // Computed before the panel is resized, since it needs the old width. Shifting by
            // deltaWidth times pivot.x below keeps the panel's left edge in place: the pivot
            // shares out the growth, and this shift cancels the left-hand share.
            deltaWidth = labelSize + 4 - (noteMenuPanel.transform as RectTransform).sizeDelta.x;
            (togShowOrHideNote.transform as RectTransform).sizeDelta = new Vector2(labelSize, (togShowOrHideNote.transform as RectTransform).rect.height);
            (togDeleteCurNote.transform as RectTransform).sizeDelta = new Vector2(labelSize, (togDeleteCurNote.transform as RectTransform).rect.height);
            (togDeleteAllNote.transform as RectTransform).sizeDelta = new Vector2(labelSize, (togDeleteAllNote.transform as RectTransform).rect.height);

            (noteMenuPanel.transform as RectTransform).sizeDelta = new Vector2(labelSize + 4, (noteMenuPanel.transform as RectTransform).rect.height);

            (noteMenuPanel.transform as RectTransform).localPosition += new Vector3(deltaWidth * (noteMenuPanel.transform as RectTransform).pivot.x, 0,0);
            
            #endregion

        }

        /// <summary>
        /// Opens the NotePanelView dialog, gives its transform to the shared DlgNoteView, and puts
        /// it under RightContainer's parent. The callback then runs at once, and callers use it to
        /// subscribe to the view's events.
        /// </summary>
        public void OpenNotePanel(System.Action<DlgNoteView> callback)
        {
            var view = UIManager.Instance.Open<NotePanelView>();
            _noteView.OnEnter(view.transform);
            _noteView.SetLanguage();
            // worldPositionStays false keeps the view's local layout when it changes parent, so
            // the offsets set next are relative to the new parent.
            view.transform.SetParent(RightContainer.parent, false);
            (view.transform as RectTransform).offsetMax = -(RightContainer.parent as RectTransform).offsetMax;
            (view.transform as RectTransform).offsetMin = -(RightContainer.parent as RectTransform).offsetMin;
            if (null != callback && null != _noteView)
            {
                callback(_noteView);
            }
        }

        /// <summary>
        /// Closes the dialog first, then runs the callback, which callers use to unsubscribe from
        /// the view and call OnExit.
        /// </summary>
        public void CloseNotePanel(System.Action<DlgNoteView> callback)
        {
            UIManager.Instance.Close<NotePanelView>();
            if (null != callback && null != _noteView)
            {
                callback(_noteView);
            }
        }

        /// <summary>
        /// Applies a new left offset to the current file's saved panel, but only when that panel is
        /// the one named "DlgNoteNarrowPanel". For example, delta 200 with offsetMin (50, 30) gives
        /// (200, 30); the vertical offset is kept.
        /// </summary>
        public void AdaptNoteNarrowWidth(float delta)
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (_curDirData.ContainsKey(FileManager.Instance.CurrentFile) && _curDirData[FileManager.Instance.CurrentFile].CurNotePanel!=null)
                {
                    if (_curDirData[FileManager.Instance.CurrentFile].CurNotePanel.name == "DlgNoteNarrowPanel")
                    {
                        Vector2 size = (_curDirData[FileManager.Instance.CurrentFile].CurNotePanel as RectTransform).offsetMin;
                        size = new Vector2(delta, size.y);
                        (_curDirData[FileManager.Instance.CurrentFile].CurNotePanel as RectTransform).offsetMin = size;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the note for file: opens the panel, hooks the view's three events to this manager,
        /// and hands the view the file's NoteData. If there is no entry, it creates one marked as
        /// shown with the current panel root. Nothing happens for a null file or a file with no
        /// current page.
        /// </summary>
        public void ShowCurNote(FileInstance file)
        {
            if (file != null && file.CurrentPage != null)
            {
                #region LeftPanel
                OpenNotePanel(curNoteView =>
                {
                    curNoteView.OnNoteBtnLightEvent += ChangeNoteBtn;
                    curNoteView.OnAllNoteBtnLigthEvent += ChangeDelAllNote;
                    curNoteView.OnBtnHideClickEvent += ChangeIcon;
                    if (_curDirData.ContainsKey(file))
                    {
                        // The page's text is copied into the existing entry each time, so the
                        // panel reflects edits made since the entry was created.
                        _curDirData[file].TextContent = file.CurrentPage.NoteContent;
                        curNoteView.ShowCurNote(_curDirData[file]);
                    }
                    else
                    {
                        var curNode = new NoteData() { CurNotePanel = NoteModel.NotePanel.Root, TextContent = file.CurrentPage.NoteContent, IsShow = true };
                        _curDirData.Add(file, curNode);
                        curNoteView.ShowCurNote(curNode);
                    }
                    // Called after ShowCurNote so the layer choice applies to the panel just
                    // filled.
                    SetNoteLayer(false);
                });
                #endregion
            }
        }

        /// <summary>
        /// Saves the panel state for file into its NoteData and, unless isSave is true, closes the
        /// panel. isSave true records the state and leaves the panel open, which file open, create
        /// and switch handlers use before moving to another file. Nothing happens unless both panel
        /// roots exist.
        /// </summary>
        public void HideCurNote(FileInstance file, bool isSave=false)
        {
            if (_noteView != null && NoteModel.NotePanel.Root != null && NoteNarrowModel.NoteNarrowPanel.Root != null)
            {
                if (file != null)
                {
                    if (_curDirData.ContainsKey(file))
                    {
                        // Size, anchored position and pivot are taken from the full panel's root,
                        // so a later RefreshCurNote can restore the same layout.
                        _curDirData[file].SizeDelta = NoteModel.NotePanel.Root.sizeDelta;
                        _curDirData[file].AnchoredPos = NoteModel.NotePanel.Root.anchoredPosition;
                        // Visibility is read from the first entry of CurPlayNote, which must hold
                        // at least one item here.
                        _curDirData[file].IsShow = _noteView.CurPlayNote[0].gameObject.activeSelf;
                        _curDirData[file].CurNotePanel = _noteView.CurPlayNote[0];
                        if (file.CurrentPage != null)
                        {
                            _curDirData[file].TextContent = file.CurrentPage.NoteContent;
                        }
                        else
                        {
                            _curDirData[file].TextContent = string.Empty;
                        }
                        _curDirData[file].Pivot = NoteModel.NotePanel.Root.pivot;

                        // Each close callback removes the same three handlers ShowCurNote added,
                        // so repeated show and hide cycles do not stack subscriptions.
                        if (!isSave)
                        {
                            _noteView.RefreshCurNote(_curDirData[file]);
                            CloseNotePanel(curNoteView => {
                                curNoteView.OnNoteBtnLightEvent -= ChangeNoteBtn;
                                curNoteView.OnAllNoteBtnLigthEvent -= ChangeDelAllNote;
                                curNoteView.OnBtnHideClickEvent -= ChangeIcon;
                                curNoteView.OnExit();
                            });
                        }
                    }
                    else
                    {
                        // File not known yet: a new entry is built from the current panel, but it
                        // is stored only while FileManager still has files. After the last file
                        // closes, the panel is still refreshed and closed without adding an entry.
                        var curNode = new NoteData() { CurNotePanel = NoteModel.NotePanel.Root };
                        if (FileManager.Instance.FileCount > 0)
                        {
                            if (file.CurrentPage != null)
                            {
                                curNode.TextContent = file.CurrentPage.NoteContent;
                            }
                            _curDirData.Add(file, curNode);
                        }
                        
                        _noteView.RefreshCurNote(curNode);
                        CloseNotePanel(curNoteView => {
                            curNoteView.OnNoteBtnLightEvent -= ChangeNoteBtn;
                            curNoteView.OnAllNoteBtnLigthEvent -= ChangeDelAllNote;
                            curNoteView.OnBtnHideClickEvent -= ChangeIcon;
                            curNoteView.OnExit();
                        });
                    }
                }
            }
        }

        public void SetNoteLayer(bool isFirstOrLast)
        {
            if (_noteView != null)
            {
                _noteView.SetNoteLayer(isFirstOrLast);
            }
        }
        
        /// <summary>
        /// Narrows only when both the full and the narrow panel roots exist, which is how this
        /// class tests for an open note panel.
        /// </summary>
        public void NarrowNotePanel()
        {
            if (NoteModel.NotePanel.Root != null && NoteNarrowModel.NoteNarrowPanel.Root != null && _noteView != null)
            {
                _noteView.NarrowNotePanel();
            }
        }

        /// <summary>
        /// Keyboard toggle: with the panel open, ChangeIcon(true) hides it; with it closed,
        /// ChangeIcon(false) shows it.
        /// </summary>
        public void KeyBoardShowNote()
        {
            if (NoteModel.NotePanel.Root != null && NoteNarrowModel.NoteNarrowPanel.Root != null)
            {
                ChangeIcon(true);
            }
            else
            {
                ChangeIcon(false);
            }
        }

        public void Undo(string undoContent)
        {
            if (_noteView != null)
            {
                _noteView.Undo(undoContent);
            }
        }
        public void Redo(string undoContent)
        {
            if (_noteView != null)
            {
                _noteView.Redo(undoContent);
            }
        }

        /// <summary>
        /// Lights or dims the current-page note button from isLight and sets the delete-all button.
        /// For a file with more than one page, delete-all is enabled if any page has note text,
        /// whatever isLight says. For a single page, delete-all simply follows isLight.
        /// </summary>
        public void RefreshNoteBtn(bool isLight)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                if (FileManager.Instance.CurrentFile.PageCount > 1)
                {
                    // The loop breaks at the first page with a note, so count ends as 0 or 1. For
                    // example, with three pages and a note only on page 2, it stops at i = 1 with
                    // count 1.
                    int count = 0;
                    for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++)
                    {
                        PageInstance page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                        if (page != null)
                        {
                            if (!string.IsNullOrEmpty(page.NoteContent))
                            {
                                count++;
                                break;
                            }
                        }
                    }
                    if (count > 0)
                    {
                        ChangeDelAllNote(true);
                    }
                    else
                    {
                        ChangeDelAllNote(false);
                    }
                }
                else
                {
                    ChangeDelAllNote(isLight);
                }
                ChangeNoteBtn(isLight);
            }
        }

        /// <summary>
        /// Turns off whichever arrow toggle is active; its listener then hides the menu panel.
        /// </summary>
        public void RefreshMenu()
        {
            if (null != togArrowLight && togArrowLight.gameObject.activeSelf)
            {
                togArrowLight.isOn = false;
            }

            if (null != togArrowHide && togArrowHide.gameObject.activeSelf)
            {
                togArrowHide.isOn = false;
            }
        }

        #region private

        /// <summary>
        /// Opens the menu when the arrow turns on, showing menu icon 2 while a NotePanelView dialog
        /// exists and icon 1 otherwise, so the show/hide entry matches the panel's state. Turning
        /// the arrow off hides the menu.
        /// </summary>
        private void ChangeHideArrow(bool isOn)
        {
            if (isOn)
            {
                if (UIManager.Instance.GetExistDlg<NotePanelView>() != null)
                {
                    if (null != menuIcon[1] && null != menuIcon[2])
                    {
                        menuIcon[2].gameObject.SetActive(true);
                        menuIcon[1].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (null != menuIcon[1] && null != menuIcon[2])
                    {
                        menuIcon[1].gameObject.SetActive(true);
                        menuIcon[2].gameObject.SetActive(false);
                    }
                }
                noteMenuPanel.gameObject.SetActive(true);
            }
            else
            {
                noteMenuPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same as ChangeHideArrow, but triggered by the light group's arrow.
        /// </summary>
        private void ChangeLightArrow(bool isOn)
        {
            if (isOn)
            {
                if (UIManager.Instance.GetExistDlg<NotePanelView>() != null)
                {
                    if (null != menuIcon[1] && null != menuIcon[2])
                    {
                        menuIcon[2].gameObject.SetActive(true);
                        menuIcon[1].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (null != menuIcon[1] && null != menuIcon[2])
                    {
                        menuIcon[1].gameObject.SetActive(true);
                        menuIcon[2].gameObject.SetActive(false);
                    }
                }
                noteMenuPanel.gameObject.SetActive(true);
            }
            else
            {
                noteMenuPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Keeps all three note toggles in step and then shows or hides the note; isOn true means
        /// hidden. Setting a toggle's isOn raises its onValueChanged, which calls ChangeIcon again.
        /// Each call fixes one mismatched toggle, and the innermost call, where all three agree,
        /// reaches the else branch and does the work once. The outer calls then return without
        /// repeating it.
        /// </summary>
        private void ChangeIcon(bool isOn)
        {
            if (null != togNoteHide && togNoteHide.isOn != isOn)
            {
                togNoteHide.isOn = isOn;
            }
            else if (null != togNoteLight && togNoteLight.isOn != isOn)
            {
                togNoteLight.isOn = isOn;
            }
            else if (null != togShowOrHideNote && togShowOrHideNote.isOn != isOn)
            {
                togShowOrHideNote.isOn = isOn;
            }
            else
            {
                if (isOn)
                {
                    if (null != noteHideIcon[1] && null != noteHideIcon[2])
                    {
                        noteHideIcon[1].gameObject.SetActive(true);
                        noteHideIcon[2].gameObject.SetActive(false);
                    }

                    if (null != nodeLightIcon[1] && null != nodeLightIcon[2])
                    {
                        nodeLightIcon[1].gameObject.SetActive(true);
                        nodeLightIcon[2].gameObject.SetActive(false);
                    }

                    // isOn true: show image 1 on both note buttons and save and close the current
                    // file's panel.
                    HideCurNote(FileManager.Instance.CurrentFile, false);
                }
                else
                {
                    if (null != noteHideIcon[1] && null != noteHideIcon[2])
                    {
                        noteHideIcon[2].gameObject.SetActive(true);
                        noteHideIcon[1].gameObject.SetActive(false);
                    }
                    if (null != nodeLightIcon[1] && null != nodeLightIcon[2])
                    {
                        nodeLightIcon[2].gameObject.SetActive(true);
                        nodeLightIcon[1].gameObject.SetActive(false);
                    }
                    // isOn false: show image 2 and open the current file's note.
                    ShowCurNote(FileManager.Instance.CurrentFile);
                }
                // Closes the menu after any show or hide so its icon is rebuilt on the next
                // opening.
                RefreshMenu();
            }
        }


        /// <summary>
        /// Swaps the visible group: lit shows Note_Light and enables delete-current with dark text,
        /// unlit shows Note_Hide and greys that entry out. Nothing changes unless both roots and
        /// the label exist.
        /// </summary>
        private void ChangeNoteBtn(bool isLight)
        {
            if (null != noteLightRoot && null!=noteHideRoot && null!= delCurNotelabel)
            {
                if (isLight)
                {
                    noteLightRoot.gameObject.SetActive(true);
                    noteHideRoot.gameObject.SetActive(false);

                    delCurNotelabel.color = new Color32(49, 61, 73, 255); // 3D创作工具编辑区菜单控件 4 上部文本颜色
                    togDeleteCurNote.interactable = true;
                }
                else
                {
                    noteHideRoot.gameObject.SetActive(true);
                    noteLightRoot.gameObject.SetActive(false);
                    delCurNotelabel.color = new Color32(190, 190, 190, 255); //3D创作工具编辑区菜单控件 5 上部文本置灰色
                    togDeleteCurNote.interactable = false;
                }
            }
        }

        /// <summary>
        /// Sets the delete-all entry's text colour and enabled state the same way ChangeNoteBtn
        /// does for delete-current.
        /// </summary>
        private void ChangeDelAllNote(bool isLight)
        {
            if (null != delAllNotelabel && null != delAllNotelabel)
            {
                if (isLight)
                {
                    delAllNotelabel.color = new Color32(49, 61, 73, 255); //3D创作工具编辑区菜单控件 4 上部文本颜色
                    togDeleteAllNote.interactable = true;
                }
                else
                {
                    delAllNotelabel.color = new Color32(190, 190, 190, 255); //3D创作工具编辑区菜单控件 5 上部文本置灰色
                    togDeleteAllNote.interactable = false;
                }
            }      
        }

        /// <summary>
        /// Opens the confirmation pop-up for deleting the current note and sends its confirm event
        /// to the view's DelNoteContent. The statistic event is recorded even if the pop-up fails
        /// to open.
        /// </summary>
        private void ShowDelCurWindows()
        {
            string tip = "DelCur";
            DlgPopupWindowView view = UIManager.Instance.Open<DlgPopupWindowView>();
            if (view != null)
            {
                view.ShowCurWindow(tip);
                // Each opening adds this handler to the pop-up's confirm event.
                view.OnConfirmEvent += _noteView.DelNoteContent;
                // Closes the menu so it does not stay open behind the pop-up.
                RefreshMenu();
            }
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_DeleteNote]);
        }

        /// <summary>
        /// Same as ShowDelCurWindows, but asks the pop-up for its delete-all form and records the
        /// delete-all statistic.
        /// </summary>
        private void ShowDelAllWindows()
        {
            string tip = "DelAll";
            DlgPopupWindowView view = UIManager.Instance.Open<DlgPopupWindowView>();
            if (view != null)
            {
                view.ShowAllWindow(tip);
                view.OnConfirmEvent += _noteView.DelNoteContent;
                RefreshMenu();
            }
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_DeleteAllNote]);
        }


        /// <summary>
        /// Yields once before calling ChangeIcon, so the icon refresh runs on a later step of the
        /// task, after the open, refresh and close sequence in the calling handler has finished.
        /// </summary>
        private IEnumerator SetIcon(bool isOn)
        {
            yield return null;
            ChangeIcon(isOn);
        }

        #endregion


        #region FileEvent

        /// <summary>
        /// After a switch, saves the old file's note state and restores the new file's. If the new
        /// file's note was shown, the panel is closed and reopened through ChangeIcon(false).
        /// Otherwise the view is refreshed with the new file's data and closed, and a deferred
        /// SetIcon(true) sets the hidden look. Errors are caught and logged so a failure here does
        /// not escape into FileManager.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (FileManager.Instance.CurrentFile != null && _curDirData != null && _noteView != null)
            {
                try
                {
                    if (_curDirData.ContainsKey(FileManager.Instance.CurrentFile))
                    {
                        if (FileManager.Instance.CurrentFile != null && !_firstCreate)
                        {
                            if (_noteView.CurPlayNote.Count > 0)
                            {
                                // If the view holds no live panel, the old file is only marked
                                // hidden; otherwise HideCurNote saves its geometry while leaving
                                // the panel open.
                                if (_noteView.CurPlayNote[0] == null && _curDirData.ContainsKey(e.OldFile))
                                {
                                    _curDirData[e.OldFile].IsShow = false;
                                }
                                else if (_noteView.CurPlayNote[0] != null && _curDirData.ContainsKey(e.OldFile))
                                {
                                    HideCurNote(e.OldFile, true);
                                }
                            }

                            if (_curDirData[FileManager.Instance.CurrentFile].IsShow)
                            {
                                CloseNotePanel(curNoteView => {
                                    curNoteView.OnNoteBtnLightEvent -= ChangeNoteBtn;
                                    curNoteView.OnAllNoteBtnLigthEvent -= ChangeDelAllNote;
                                    curNoteView.OnBtnHideClickEvent -= ChangeIcon;
                                    curNoteView.OnExit();
                                    ChangeIcon(false);
                                });
                            }
                            else
                            {
                                // The open, refresh and close sequence loads the new file's
                                // NoteData into the view while keeping the panel closed.
                                OpenNotePanel(curNoteView =>
                                {
                                    curNoteView.OnNoteBtnLightEvent += ChangeNoteBtn;
                                    curNoteView.OnAllNoteBtnLigthEvent += ChangeDelAllNote;
                                    curNoteView.OnBtnHideClickEvent += ChangeIcon;
                                });
                                _noteView.RefreshCurNote(_curDirData[FileManager.Instance.CurrentFile]);
                                CloseNotePanel(curNoteView => {
                                    curNoteView.OnNoteBtnLightEvent -= ChangeNoteBtn;
                                    curNoteView.OnAllNoteBtnLigthEvent -= ChangeDelAllNote;
                                    curNoteView.OnBtnHideClickEvent -= ChangeIcon;
                                    curNoteView.OnExit();
                                });
                                if (_task != null)
                                {
                                    _task.Stop();
                                }
                                _task = Task.CreateTask(SetIcon(true));
                            }
                        }
                        else
                        {
                            // A switch that follows an open or create just clears the flag and
                            // schedules the hidden icon state; it does not save the old file's
                            // note state.
                            _firstCreate = false;
                            if (_task != null)
                            {
                                _task.Stop();
                            }
                            _task = Task.CreateTask(SetIcon(true));
                        }
                    }
                    else if (_curDirData.Count == 0 && FileManager.Instance.FileCount > 0 && e.OldFile != null)
                    {
                        _firstCreate = false;
                        _curDirData.Add(e.OldFile, new NoteData() { CurNoteType = typeof(NoteModel) });
                    }

                    if (FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        if (null != togNoteHide && null != togArrowHide)
                        {
                            togArrowHide.interactable = true;
                            togNoteHide.interactable = true;
                        }
                    }
                    else
                    {
                        // With no page, the toggles are disabled and dimmed, unless an open or
                        // create is still pending in _firstCreate.
                        if (null != togNoteHide && null != togArrowHide && !_firstCreate)
                        {
                            togArrowHide.interactable = false;
                            togNoteHide.interactable = false;
                            ChangeNoteBtn(false);
                        }
                    }
                }
                catch (System.Exception err)
                {
                    Debug.LogError("## NoteManager ## Method Instance_OnFileSwitchCompeleted Error!!" + err);
                }
            }
        }

        /// <summary>
        /// Before another file opens, saves the current file's note state without closing the
        /// panel, then sets _firstCreate so the following switch event skips its own save. Both
        /// note toggles are enabled.
        /// </summary>
        private void Instance_OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
            try
            {
                if (FileManager.Instance.CurrentFile != null && _curDirData != null && _noteView != null)
                {
                    if (!(FileManager.Instance.CurrentFile == e.File))
                    {
                        if (_curDirData.ContainsKey(FileManager.Instance.CurrentFile))
                        {
                            HideCurNote(FileManager.Instance.CurrentFile, true);
                        }
                    }
                    _firstCreate = true;
                }
                else if (FileManager.Instance.CurrentFile == null && e.File == null)
                {
                    _firstCreate = true;
                }

                if (null != togNoteHide && null != togArrowHide)
                {
                    if (!togArrowHide.interactable)
                    {
                        togArrowHide.interactable = true;
                    }
                    if (!togNoteHide.interactable)
                    {
                        togNoteHide.interactable = true;
                    }
                }
            }
            catch (System.Exception err)
            {
                Debug.LogError("## NoteManager ## Method Instance_OnFileOpenStart Error!!" + err);
            }
            
        }

        /// <summary>
        /// After a new file is created, saves the current file's note state. If the new file has no
        /// page and no entry, one is added: with the panel open it takes the current panel and the
        /// view is refreshed and closed; otherwise the current file is marked hidden and the
        /// buttons are dimmed. _firstCreate is set at the end for the next switch event.
        /// </summary>
        private void Instance_OnFileCreateCompeleted(object sender, FileCreateEventArgs e)
        {
           
            if (FileManager.Instance.CurrentFile != null && _curDirData != null && e.File != null && _noteView != null)
            {
                HideCurNote(FileManager.Instance.CurrentFile, true);
                if (e.File.CurrentPage == null && !_curDirData.ContainsKey(e.File))
                {
                    if (NoteModel.NotePanel.Root != null && NoteNarrowModel.NoteNarrowPanel.Root != null)
                    {
                        var curNode = new NoteData() { CurNotePanel = NoteModel.NotePanel.Root };
                        _curDirData.Add(e.File, curNode);
                        _noteView.RefreshCurNote(curNode);
                        CloseNotePanel(curNoteView => {
                            curNoteView.OnNoteBtnLightEvent -= ChangeNoteBtn;
                            curNoteView.OnAllNoteBtnLigthEvent -= ChangeDelAllNote;
                            curNoteView.OnBtnHideClickEvent -= ChangeIcon;
                            curNoteView.OnExit();
                        });
                    }
                    else
                    {
                        if (_curDirData.ContainsKey(FileManager.Instance.CurrentFile))
                        {
                            _curDirData[FileManager.Instance.CurrentFile].IsShow = false;
                        }
                        _curDirData.Add(e.File, new NoteData() { CurNoteType = typeof(NoteModel) });
                        RefreshNoteBtn(false);
                    }
                }              
            }
            if (null != togNoteHide && null != togArrowHide)
            {
                if (!togArrowHide.interactable)
                {
                    togArrowHide.interactable = true;
                }
                if (!togNoteHide.interactable)
                {
                    togNoteHide.interactable = true;
                }                
            }

            _firstCreate = true;
        }

        /// <summary>
        /// Drops the closed file's entry. When no files remain, the panel is hidden or the view is
        /// cleared with an empty NoteData, and the toggles are disabled. When files remain and the
        /// current one has an entry, it returns early and leaves the panel alone; otherwise it
        /// closes the panel.
        /// </summary>
        private void Instance_OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            try
            {
                if (_curDirData != null && e.File != null)
                {
                    if (_curDirData.ContainsKey(e.File))
                    {
                        _curDirData.Remove(e.File);
                    }
                }

                if (FileManager.Instance.FileCount <= 0)
                {
                    if (NoteModel.NotePanel.Root != null && NoteNarrowModel.NoteNarrowPanel.Root != null)
                    {
                        ChangeIcon(true);
                        // e.File was removed above, so HideCurNote takes its new-entry path; with
                        // FileCount at 0 it does not add the entry back, and it just refreshes and
                        // closes.
                        HideCurNote(e.File, false);
                    }
                    else
                    {
                        var curNode = new NoteData();
                        OpenNotePanel(curNoteView => {
                            curNoteView.OnNoteBtnLightEvent += ChangeNoteBtn;
                            curNoteView.OnAllNoteBtnLigthEvent += ChangeDelAllNote;
                            curNoteView.OnBtnHideClickEvent += ChangeIcon;
                        });
                        // The view is refreshed with an empty NoteData, so no text from the closed
                        // file is left in it.
                        _noteView.RefreshCurNote(curNode);
                        CloseNotePanel(curNoteView => {
                            curNoteView.OnNoteBtnLightEvent -= ChangeNoteBtn;
                            curNoteView.OnAllNoteBtnLigthEvent -= ChangeDelAllNote;
                            curNoteView.OnBtnHideClickEvent -= ChangeIcon;
                            curNoteView.OnExit();
                        });
                    }
                       
                    if (null != togNoteHide && null != togArrowHide)
                    {
                        togArrowHide.interactable = false;
                        togNoteHide.interactable = false;
                    }                 
                }
                else
                {
                    if (FileManager.Instance.CurrentFile != null && _curDirData.ContainsKey(FileManager.Instance.CurrentFile))
                    {
                        return;
                    }
                    CloseNotePanel(curNoteView => {
                        curNoteView.OnNoteBtnLightEvent -= ChangeNoteBtn;
                        curNoteView.OnAllNoteBtnLigthEvent -= ChangeDelAllNote;
                        curNoteView.OnBtnHideClickEvent -= ChangeIcon;
                        curNoteView.OnExit();
                    });
                }
            }
            catch (System.Exception err)
            {
                Debug.LogError("## NoteManager ## Method Instance_OnFileCloseCompeleted Error!!" + err);
            }
        }


        /// <summary>
        /// Reacts only to a successful open of the file that is now current and has a page. It adds
        /// an entry holding that page's note, loads it into the view with an open, refresh and
        /// close sequence, and schedules the hidden icon state. The toggles are enabled whatever
        /// the result.
        /// </summary>
        private void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            try
            {
                if (e.Result && e.File==FileManager.Instance.CurrentFile)
                {
                    if (e.File.CurrentPage != null)
                    {
                        _firstCreate = false;
                        if (!_curDirData.ContainsKey(e.File))
                        {
                            _curDirData.Add(e.File, new NoteData() { CurNoteType = typeof(NoteModel), TextContent = e.File.CurrentPage.NoteContent});
                        }
                        OpenNotePanel(curNoteView => {
                            curNoteView.OnNoteBtnLightEvent += ChangeNoteBtn;
                            curNoteView.OnAllNoteBtnLigthEvent += ChangeDelAllNote;
                            curNoteView.OnBtnHideClickEvent += ChangeIcon;
                        });
                        _noteView.RefreshCurNote(_curDirData[e.File]);
                        CloseNotePanel(curNoteView => {
                            curNoteView.OnNoteBtnLightEvent -= ChangeNoteBtn;
                            curNoteView.OnAllNoteBtnLigthEvent -= ChangeDelAllNote;
                            curNoteView.OnBtnHideClickEvent -= ChangeIcon;
                            curNoteView.OnExit();
                        });
                        if (_task != null)
                        {
                            _task.Stop();
                        }
                        _task = Task.CreateTask(SetIcon(true));
                    }
                }

                if (null != togNoteHide && null != togArrowHide)
                {
                    if (!togArrowHide.interactable)
                    {
                        togArrowHide.interactable = true;
                    }
                    if (!togNoteHide.interactable)
                    {
                        togNoteHide.interactable = true;
                    }
                }
            }
            catch (System.Exception err)
            {
                Debug.LogError("## NoteManager ## Method Instance_OnFileOpenCompeleted Error!!" + err);
            }

        }

        /// <summary>
        /// For a page change in the current file that has an entry: if the panel is open, the view
        /// reloads its data; if not, the note button is lit or dimmed by whether the new page has
        /// note text. A single-page file also gets its toggles enabled again.
        /// </summary>
        private void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            try
            {
                if (e.File == FileManager.Instance.CurrentFile && e.File != null && e.File.CurrentPage != null && _noteView != null)
                {
                    if (_curDirData.ContainsKey(e.File))
                    {
                        if (e.File.PageCount == 1 && null != togNoteHide && null != togArrowHide)//切换文件下只有一个页面
                        {
                            if (!togArrowHide.interactable)
                            {
                                togArrowHide.interactable = true;
                            }
                            if (!togNoteHide.interactable)
                            {
                                togNoteHide.interactable = true;
                            }
                        }

                        if (NoteModel.NotePanel.Root != null && NoteNarrowModel.NoteNarrowPanel.Root != null)
                        {
                            _noteView.RefreshNoteData();
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(e.File.CurrentPage.NoteContent))//文件下当前页面没有备注
                            {
                                RefreshNoteBtn(false);
                            }
                            else
                            {
                                RefreshNoteBtn(true);
                            }
                        }
                    }
                }
            }
            catch (System.Exception err)
            {
                Debug.LogError("## DlgNoteView ## Method OnSwitchPage Error!!" + err);
            }
        }

        /// <summary>
        /// When the current FileManager file has no pages left, hides the note if the removed-from
        /// file's note was showing and disables both toggles. It tests the page count of
        /// FileManager's current file, not of e.File.
        /// </summary>
        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            try
            {
                if (_curDirData.ContainsKey(e.File) && _noteView != null)
                {
                    if (!(FileManager.Instance.CurrentFile.PageCount > 0))
                    {
                        if (_curDirData[e.File].IsShow)
                        {
                            ChangeIcon(true);
                        }
                        if (null != togNoteHide && null != togArrowHide)
                        {
                            togArrowHide.interactable = false;
                            togNoteHide.interactable = false;
                        }
                    }
                }
            }
            catch (System.Exception err)
            {
                Debug.LogError("## DlgNoteView ## Method Instance_OnPageRemoved Error!!" + err);
            }
        }
        #endregion
    }
}
