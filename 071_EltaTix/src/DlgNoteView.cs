//****************************************************************************
//备注界面处理类
//此类只处理备注界面逻辑，不处理具体备注业务
//****************************************************************************
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalroRo;
using PriviZo.PPTPage;
using EltaTix.UndoRedoOperations;
using PriviZo.UndoRedo;
using PriviZo.Statistic;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// 备注界面处理类
    /// </summary>
    public class DlgNoteView
    {
        /// <summary>
        /// 备注宽面板模块
        /// </summary>
        private NoteNarrowModel _uiNoteNarrot;

        /// <summary>
        /// 备注面板模块
        /// </summary>
        private NoteModel _uiNote;

        /// <summary>
        /// 备注数据
        /// </summary>
        private NoteData _curNoteData;

        /// <summary>
        /// 备注面板根节点
        /// </summary>
        private Transform _viewRoot;

        /// <summary>
        /// 当前播放的备注面板
        /// </summary>
        public List<Transform> CurPlayNote { get { return _curPlayNote; } }
        /// <summary>
        /// Only index 0 is ever read as the visible panel, and each caller picks the full or narrow
        /// model by checking whether its name is "DlgNotePanel". OnEnter seeds the list with the
        /// full panel. The enter and quit handlers then add and remove roots, so the list can
        /// briefly hold both panels during a switch.
        /// </summary>
        private List<Transform> _curPlayNote = new List<Transform>();

        /// <summary>
        /// 备注面板上一级层级
        /// </summary>
        private int _rootParentSiblingIndex = -1;

        /// <summary>
        /// 窄备注面板左侧边距
        /// </summary>
        private float _narrowPanelOffsetX = 35f;
        /// <summary>
        /// 记录窄备注面板缓存的尺寸
        /// </summary>
        private Vector2 _cacheNarrowPanelSizedelta = Vector2.zero;
        /// <summary>
        /// 记录窄备注面板缓存的位置
        /// </summary>
        private Vector2 _cacheNarrowPanelAnchoredPos = Vector2.zero;
        /// <summary>
        /// 窄备注面板当前是否已按播放按钮调整过尺寸
        /// </summary>
        private bool _isNarrowPanelResized = false;

        /// <summary>
        /// 备注面板的隐藏
        /// </summary>
        public event System.Action<bool> OnBtnHideClickEvent;
        /// <summary>
        /// 备注点亮事件
        /// </summary>
        public event System.Action<bool> OnNoteBtnLightEvent;
        /// <summary>
        /// 备注点亮事件（只要有一页备注，就会亮起）
        /// </summary>
        public event System.Action<bool> OnAllNoteBtnLigthEvent;

        #region 备注界面开启关闭处理
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="root"></param>
        public void OnEnter(Transform root)
        {
            // The list is cleared first so a second OnEnter does not keep panels left over from an
            // earlier session.
            _curPlayNote.Clear();
            _viewRoot = root;
            if (_viewRoot != null && _viewRoot.parent != null)
            {
                // The parent's position among its siblings is remembered so QuitNoteNarrowPanel
                // can put it back after EnterNoteNarrowPanel has moved it to the end.
                _rootParentSiblingIndex = _viewRoot.parent.GetSiblingIndex();
            }
            else
            {
                Debug.LogError(" ## Uni Output ## cls:DlgNoteView func:OnEnter info: not found root panel ");
            }
            // This single NoteData instance is passed to both models, so text and layout changed
            // through one model are visible to the other.
            _curNoteData = new NoteData();
            //实体备注模块
            RectTransform notePanel = _viewRoot.Find("DlgNotePanel") as RectTransform;
            // Only the full panel gets a NoteFocus component; the narrow panel does not.
            notePanel.AddComponent<NoteFocus>();
            // Each model's Init receives the shared data, its root RectTransform and the model
            // itself.
            _uiNote = new NoteModel();
            _uiNote.Init(_curNoteData, notePanel, _uiNote);
            // The full panel starts as the current panel; the narrow panel is not in the list
            // until the user minimizes.
            _curPlayNote.Add(notePanel);

            //窄条备注模块
            RectTransform noteNarrotPanel = _viewRoot.Find("DlgNoteNarrowPanel") as RectTransform;
            _uiNoteNarrot = new NoteNarrowModel();
            _uiNoteNarrot.Init(_curNoteData, noteNarrotPanel, _uiNoteNarrot);

            //订阅方法
            _uiNote.OnBtnHideClickEvent += NoteHide;
            // Subscription order matters: minimize runs EnterNoteNarrowPanel before QuitNotePanel.
            // That way the full panel's pivot, position and size are copied into the data first.
            // The list then goes from [full] to [full, narrow] to [narrow], leaving the narrow
            // root at index 0.
            _uiNote.OnBtnMinClickEvent += EnterNoteNarrowPanel;
            _uiNote.OnBtnMinClickEvent += QuitNotePanel;
            _uiNote.OnNoteBtnLightEvent += NoteBtnLight;

            // Maximize runs EnterNotePanel and then QuitNoteNarrowPanel. The list goes from
            // [narrow] to [narrow, full] to [full], and the full panel takes back the layout saved
            // in the data.
            _uiNoteNarrot.OnBtnMaxClickEvent += EnterNotePanel;
            _uiNoteNarrot.OnBtnMaxClickEvent += QuitNoteNarrowPanel;
            // Both models report their light state to the same handler, so the button state does
            // not depend on which panel is showing.
            _uiNoteNarrot.OnNoteBtenLightEvent += NoteBtnLight;
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public void OnExit()
        {          
            // Nothing was subscribed if OnEnter never ran, so OnExit returns early in that case.
            if (_uiNote == null || _uiNoteNarrot == null) return;

            //取消订阅方法
            _uiNote.OnBtnHideClickEvent -= NoteHide;
            _uiNote.OnBtnMinClickEvent -= EnterNoteNarrowPanel;
            _uiNote.OnBtnMinClickEvent -= QuitNotePanel;
            _uiNote.OnNoteBtnLightEvent -= NoteBtnLight;

            _uiNoteNarrot.OnBtnMaxClickEvent -= EnterNotePanel;
            _uiNoteNarrot.OnBtnMaxClickEvent -= QuitNoteNarrowPanel;
            _uiNoteNarrot.OnNoteBtenLightEvent -= NoteBtnLight;

            //释放资源
            _uiNote.Dispose();
            // Both models are disposed only after every handler has been detached from them.
            _uiNoteNarrot.Dispose();
        }

        /// <summary>
        /// Maps a pivot to the corner it names. Only the exact corners (0,0), (1,0), (1,1) and
        /// (0,1) match; any other value, such as (0.5,0.5), gives ScaleDirection.none. For example,
        /// the NoteData default pivot (1,0) becomes RightAndBottom.
        /// </summary>
        private ScaleDirection OutputPivot(Vector2 point)
        {
            ScaleDirection direction = ScaleDirection.none;
            if(point == new Vector2(0, 0))
            {
                direction = ScaleDirection.LeftAndBottom;
            }
            else if(point == new Vector2(1, 0))
            {
                direction = ScaleDirection.RightAndBottom;
            }
            else if(point == new Vector2(1, 1))
            {
               direction = ScaleDirection.RightAndTop;
            }
            else if(point == new Vector2(0, 1))
            {
                direction = ScaleDirection.LeftAndTop;
            }
            return direction;
        }
        #endregion

        #region 接口方法
        /// <summary>
        /// 将实体备注面板切换至窄条备注
        /// </summary>
        public void NarrowNotePanel()
        {
            // Acts only when the full panel is current and active; in every other state the call
            // does nothing.
            if(_curPlayNote != null && _curPlayNote.Count > 0)
            {
                if(_curPlayNote[0].name == "DlgNotePanel" && _curPlayNote[0].gameObject.activeSelf)
                {
                    // The quit step runs before the enter step here, the reverse of the
                    // minimize-button order. The list goes from [full] to [] to [narrow]. The
                    // layout saved into the data is still read from the full panel's
                    // RectTransform, which stays valid while the panel is inactive.
                    QuitNotePanel(_curNoteData);
                    EnterNoteNarrowPanel(_curNoteData);
                }
            }
            else
            {
                Debug.Log(" ## Uni  Output ## cls:DlgNoteView func:NarrowNotPeanel info: current Play Note not found !");
            }
        }

        /// <summary>
        /// 隐藏当前备注界面
        /// </summary>
        /// <param name="data"></param>
        public void HideCurNote(NoteData data = null)
        {
            // Passing no data makes the call do nothing, because the default argument is null.
            if(_curPlayNote != null && _curPlayNote.Count > 0 && data != null)
            {
                // The caller's data replaces the shared instance, so later Show, Undo and Refresh
                // calls work on it.
                _curNoteData = data;
                // The current panel is always hidden. If the data points at the other panel, that
                // panel is hidden too and becomes index 0, so the next ShowCurNote reveals it.
                _curPlayNote[0].gameObject.SetActive(false);
                if (data.CurNotePanel != _curPlayNote[0])
                {
                    data.CurNotePanel.gameObject.SetActive(false);
                    _curPlayNote.Clear();
                    _curPlayNote.Add(data.CurNotePanel);
                }
                // Only the full panel takes layout from the data. Its scale data is first told
                // which corner the pivot names, and then the pivot, position and size are applied
                // while the panel is hidden.
                if(_curPlayNote[0].name == "DlgNotePanel")
                {
                    if(NoteModel.NotePanel.NoteScaleData != null)
                    {
                        Vector2 tempPivot = data.Pivot;
                        NoteModel.NotePanel.NoteScaleData.LastPivot = OutputPivot(tempPivot);
                    }

                    (_curPlayNote[0] as RectTransform).pivot = data.Pivot;
                    (_curPlayNote[0] as RectTransform).anchoredPosition = data.AnchoredPos;
                    (_curPlayNote[0] as RectTransform).sizeDelta = data.SizeDelta;
                }
            }
        }
        /// <summary>
        /// 显示当前备注界面
        /// </summary>
        /// <param name="data"></param>
        public void ShowCurNote(NoteData data = null)
        {
            // A null argument makes this a no-op, the same as in HideCurNote.
            if (_curPlayNote != null && _curPlayNote.Count > 0 && data != null)
            {
                _curNoteData = data;
                // The current panel is switched on first. If the data names the other panel, the
                // current one is switched back off and the data's panel is shown in its place as
                // the new index 0.
                _curPlayNote[0].gameObject.SetActive(true);
                if (data.CurNotePanel != _curPlayNote[0])
                {
                    _curPlayNote[0].gameObject.SetActive(false);
                    data.CurNotePanel.gameObject.SetActive(true);
                    _curPlayNote.Clear();
                    _curPlayNote.Add(data.CurNotePanel);
                }
                if (_curPlayNote[0].name == "DlgNotePanel")
                {
                    if (NoteModel.NotePanel.NoteScaleData != null)
                    {
                        Vector2 tempPivot = data.Pivot;
                        NoteModel.NotePanel.NoteScaleData.LastPivot = OutputPivot(tempPivot);
                    }

                    (_curPlayNote[0] as RectTransform).pivot = data.Pivot;
                    (_curPlayNote[0] as RectTransform).anchoredPosition = data.AnchoredPos;
                    (_curPlayNote[0] as RectTransform).sizeDelta = data.SizeDelta;
                    _uiNote.RefreshNoteData(data, true, true);
                }
                else
                {
                    // Before ResizeNarrowPanel runs again, the cached pre-resize size and position
                    // are restored, so the shrink is not applied twice. For example, a 1200-wide
                    // strip shrunk to 885 would otherwise lose another 315 on the next show.
                    if (_isNarrowPanelResized)
                    {
                        _uiNoteNarrot.Root.sizeDelta = _cacheNarrowPanelSizedelta;
                        _uiNoteNarrot.Root.anchoredPosition = _cacheNarrowPanelAnchoredPos;
                    }
                    // The left edge is set from the page list first, so the size that
                    // ResizeNarrowPanel caches already includes that offset.
                    RefreshNoteNarrowWidth();
                    ResizeNarrowPanel();
                    _uiNoteNarrot.RefreshNoteData(data, true, true);
                }
            }
        }

        /// <summary>
        /// 刷新当前备注界面
        /// </summary>
        /// <param name="data"></param>
        public void RefreshCurNote(NoteData data = null)
        {
            // Sends the data to whichever model matches the visible panel. The shared data
            // reference is not replaced here.
            if (data != null && _curPlayNote.Count > 0)
            {
                if (_curPlayNote[0].name == "DlgNotePanel")
                {
                    _uiNote.RefreshNoteData(data, true, true);
                }
                else
                {
                    _uiNoteNarrot.RefreshNoteData(data, true, true);
                }
            }
        }

        /// <summary>
        /// 设置备注层级
        /// </summary>
        /// <param name="isFirstOrLast"></param>
        public void SetNoteLayer(bool isFirstOrLast)
        {
            // True makes the view root its parent's first child, so it is drawn beneath its
            // siblings. False makes it the last child, so it is drawn above them.
            if(isFirstOrLast)
            {
                _viewRoot.SetAsFirstSibling();
            }
            else
            {
                _viewRoot.SetAsLastSibling();
            }
        }

        /// <summary>
        /// 撤销备注
        /// </summary>
        /// <param name="content"></param>
        public void Undo(string content)
        {
            // The given text is written into the shared data before the visible model is
            // refreshed.
            if(_curNoteData != null)
            {
                _curNoteData.TextContent = content;
                if(_curPlayNote[0] != null)
                {
                    if (_curPlayNote[0].name == "DlgNotePanel")
                    {
                        if(_uiNote != null)
                        {
                            // Each undo lowers the model's UndoCount by one. When the count
                            // reaches 0, both the text and LastContent are emptied, whatever
                            // content was passed in.
                            _uiNote.UndoCount -= 1;
                            if(_uiNote.UndoCount == 0)
                            {
                                _curNoteData.TextContent = string.Empty;
                                _uiNote.LastContent = string.Empty;
                            }
                            // IsAddUndoRedo is set to false before this refresh, and both refresh
                            // flags are false.
                            _uiNote.IsAddUndoRedo = false;
                            _uiNote.RefreshNoteData(_curNoteData, false, false);
                        }
                    }
                    else
                    {
                        if(_uiNoteNarrot != null)
                        {
                            _uiNoteNarrot.UndoCount -= 1;
                            if (_uiNoteNarrot.UndoCount == 0)
                            {
                                _curNoteData.TextContent = string.Empty;
                                _uiNoteNarrot.LastContent = string.Empty;
                            }
                        }
                        // These two lines run even when the null check above fails, unlike the
                        // matching lines in the full-panel branch.
                        _uiNoteNarrot.IsAddUndoRedo = false;
                        _uiNoteNarrot.RefreshNoteData(_curNoteData, false, false);
                    }
                }
                else
                {
                    // When index 0 is null, no panel is refreshed. Only the note button is
                    // updated, lit exactly when the content is non-empty.
                    if (string.IsNullOrEmpty(content))
                    {
                        NoteManager.Instance.RefreshNoteBtn(false);
                    }
                    else
                    {
                        NoteManager.Instance.RefreshNoteBtn(true);
                    }
                }
            }
        }

        /// <summary>
        /// 重做备注
        /// </summary>
        /// <param name="content"></param>
        public void Redo(string content)
        {
            // Follows the same path as Undo, except that neither model's UndoCount is changed.
            if(_curNoteData != null)
            {
                _curNoteData.TextContent = content;
                if(_curPlayNote[0] != null)
                {
                    if (_curPlayNote[0].name == "DlgNotePanel")
                    {
                        _uiNote.IsAddUndoRedo = false;
                        _uiNote.RefreshNoteData(_curNoteData, false, false);
                    }
                    else
                    {
                        _uiNoteNarrot.IsAddUndoRedo = false;
                        _uiNoteNarrot.RefreshNoteData(_curNoteData, false, false);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(content))
                    {
                        NoteManager.Instance.RefreshNoteBtn(false);
                    }
                    else
                    {
                        NoteManager.Instance.RefreshNoteBtn(true);
                    }
                }
            }
        }
        /// <summary>
        /// 删除备注内容
        /// </summary>
        public void DelNoteContent(string info)
        {
            // "DelCur" clears only the current page; any other string clears every page. Nothing
            // happens when no file or no current page is open.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (info == "DelCur")
                {
                    // One operation records the page's old text as its undo value and an empty
                    // string as its redo value, and it is then registered with UndoRedoManager.
                    UndoRedoNoteContent undoRedo = new UndoRedoNoteContent();
                    string txt = FileManager.Instance.CurrentFile.CurrentPage.NoteContent;
                    undoRedo.UndoNoteContent(FileManager.Instance.CurrentFile.CurrentPage, txt);
                    _curNoteData.TextContent = string.Empty;
                    undoRedo.RedoNoteContent(FileManager.Instance.CurrentFile.CurrentPage, _curNoteData.TextContent);
                    UndoRedoManager.Instance.AddOperation(undoRedo);

                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_DeleteNote_Confirm]);
                }
                else
                {
                    // Every page is collected so that one operation can snapshot all of them
                    // before and after they are emptied.
                    int pageCount = FileManager.Instance.CurrentFile.PageCount;
                    List<PageInstance> pages = new List<PageInstance>();
                    for (int i = 0; i < pageCount; i++)
                    {
                        PageInstance p = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                        pages.Add(p);
                    }
                    // StartRecord must run before the pages are emptied, and EndRecord after, so
                    // the operation holds both states.
                    UndoRedoNoteContent undoRedo = OnStartChangeNote(pages);
                    for (int i = 0; i < pageCount; i++)
                    {
                        PageInstance p = pages[i];
                        p.NoteContent = string.Empty;
                    }
                    OnEndChangeNote(pages, undoRedo);
                    // The data is reloaded from the current page, which was just emptied along
                    // with all the others.
                    _curNoteData.TextContent = FileManager.Instance.CurrentFile.CurrentPage.NoteContent;

                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_DeleteAllNote_Confirm]);
                }
                // The visible model shows the emptied text. With no panel at index 0, the page's
                // note is cleared directly and the button is switched off.
                if (_curPlayNote[0] != null)
                {
                    if (_curPlayNote[0].name == "DlgNotePanel")
                    {
                        _uiNote.RefreshNoteData(_curNoteData, true, false);
                    }
                    else
                    {
                        _uiNoteNarrot.RefreshNoteData(_curNoteData, true, false);
                    }
                }
                else
                {
                    FileManager.Instance.CurrentFile.CurrentPage.NoteContent = string.Empty;
                    NoteManager.Instance.RefreshNoteBtn(false);
                }
            }
        }
        #endregion

        #region EventDelegate
        /// <summary>
        /// 备注按钮高亮
        /// </summary>
        /// <param name="isLight"></param>
        private void NoteBtnLight(bool isLight)
        {
            // Runs only while a file is open. With more than one page, the loop stops at the first
            // page with a non-empty note. For example, with 3 pages where only the second has a
            // note, it breaks at i = 1 with NoteNum = 1, and the all-notes event receives true.
            if(FileManager.Instance.CurrentFile != null)
            {
                #region 多页判断代码
                if (FileManager.Instance.CurrentFile.PageCount > 1)
                {
                    int NoteNum = 0;
                    for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++)
                    {
                        PageInstance curpage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                        if(curpage != null)
                        {
                            if (!string.IsNullOrEmpty(curpage.NoteContent))
                            {
                                NoteNum++;
                                break;
                            }
                        }
                    }
                    if (NoteNum > 0)
                    {
                        OnAllNoteBtnLigthEvent?.Invoke(true);
                    }
                    else
                    {
                        OnAllNoteBtnLigthEvent?.Invoke(false);
                    }
                }
                #endregion
                else
                {
                    // A single-page file simply passes isLight through to the all-notes event.
                    OnAllNoteBtnLigthEvent?.Invoke(isLight);
                }
                // The per-page event always receives the model's own isLight, whatever the page
                // scan found.
                OnNoteBtnLightEvent?.Invoke(isLight);
            }
        }

        /// <summary>
        /// 备注面板隐藏
        /// </summary>
        /// <param name="isOn"></param>
        private void NoteHide(bool isOn)
        {
            // Passes the model's hide toggle out to subscribers of this view.
            OnBtnHideClickEvent?.Invoke(isOn);
        }
        /// <summary>
        /// 进入实体备注界面
        /// </summary>
        /// <param name="data"></param>
        private void EnterNotePanel(NoteData data)
        {
            // Adds the full root to the current list and marks the old shared data as using it. It
            // then applies the layout that EnterNoteNarrowPanel saved in the data, and only after
            // that adopts the data as the shared instance.
            if (_uiNote != null && _uiNote.Root != null && data != null)
            {
                if(_curPlayNote != null)
                {
                    if (!_curPlayNote.Contains(_uiNote.Root))
                    {
                        _curPlayNote.Add(_uiNote.Root);
                        _curNoteData.CurNotePanel = _uiNote.Root;
                    }
                }
                _uiNote.Root.pivot = data.Pivot;
                _uiNote.Root.anchoredPosition = data.AnchoredPos;
                _uiNote.Root.sizeDelta = data.SizeDelta;
                _uiNote.RefreshNoteData(data, true, false);
                _uiNote.Root.gameObject.SetActive(true);
                _curNoteData = data;
            }

            // This statistic is recorded even when the guard above skips the switch.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_RebackDefaultSize]);
        }
        /// <summary>
        /// 退出实体备注界面
        /// </summary>
        /// <param name="data"></param>
        private void QuitNotePanel(NoteData data)
        {
            // Removes the full root from the list and hides it. The data is only checked for null
            // and is otherwise unused.
            if (_uiNote != null && _uiNote.Root != null && data != null)
            {
                if(_curPlayNote != null)
                {
                    if (_curPlayNote.Contains(_uiNote.Root))
                    {
                        _curPlayNote.Remove(_uiNote.Root);
                    }
                }
                _uiNote.Root.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 进入窄条备注界面
        /// </summary>
        /// <param name="data"></param>
        private void EnterNoteNarrowPanel(NoteData data)
        {
            // Moves the parent to the end of its siblings so the narrow strip is drawn on top. The
            // previous index is kept for QuitNoteNarrowPanel.
            if (_viewRoot != null && _viewRoot.parent != null)
            {
                _rootParentSiblingIndex = _viewRoot.parent.GetSiblingIndex();
                _viewRoot.parent.SetAsLastSibling();
            }
            else
            {
                Debug.LogError(" ## Uni Output ## cls:DlgNoteView func:EnterNoteNarrowPanel info: not found root panel ");
            }

            if (_uiNoteNarrot != null && _uiNoteNarrot.Root != null && _uiNote != null)
            {
                if(_curPlayNote != null)
                {
                    if (!_curPlayNote.Contains(_uiNoteNarrot.Root))
                    {
                        _curPlayNote.Add(_uiNoteNarrot.Root);
                        _curNoteData.CurNotePanel = _uiNoteNarrot.Root;
                    }
                }
                // The full panel's current layout is saved into the data so EnterNotePanel can
                // restore it on maximize.
                data.Pivot = _uiNote.Root.pivot;
                data.AnchoredPos = _uiNote.Root.anchoredPosition;
                data.SizeDelta = _uiNote.Root.sizeDelta;
                RefreshNoteNarrowWidth();
                ResizeNarrowPanel();
                _uiNoteNarrot.RefreshNoteData(data, true, false);
                _uiNoteNarrot.Root.gameObject.SetActive(true);
                _curNoteData = data;
            }            
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_RebackDefaultSize]);
        }

        /// <summary>
        /// 窄条备注面板调节宽度和X坐标
        /// </summary>
        private void ResizeNarrowPanel()
        {
            // Places the narrow strip relative to the main dialog's play-current button. It logs
            // an error and changes nothing when the dialog, the button or the RectTransform is
            // missing.
            DlgMain main = UIManager.Instance.GetExistDlg<DlgMain>();
            if (main != null)
            {
                Button btnCurPlay = main.BtnPlayCurrent;
                if (btnCurPlay != null)
                {
                    //当前播放按钮坐标
                    Vector2 rectPos = btnCurPlay.GetComponent<RectTransform>().anchoredPosition;
                    //播放按钮宽度
                    float curPlayWidth = btnCurPlay.GetComponent<RectTransform>().rect.width;
                    //窄备注面板的坐标和尺寸
                    RectTransform narrotPanel = _uiNoteNarrot.Root.GetComponent<RectTransform>();
                    if (narrotPanel != null)
                    {
                        Vector2 narrotPanelSize = narrotPanel.sizeDelta;
                        Vector2 narrowPanelPos = narrotPanel.anchoredPosition;
                        // The unmodified position and size are cached before any change, so
                        // ShowCurNote and QuitNoteNarrowPanel can undo this resize.
                        _cacheNarrowPanelAnchoredPos = narrowPanelPos;
                        _cacheNarrowPanelSizedelta = narrotPanelSize;
                        // Example: with the button at x = -200, a width of 80 and the 35 margin, x
                        // becomes -315. A width of 1200 then shrinks by 315 to 885, rounded to a
                        // whole number. Because the absolute value is used, a positive x also
                        // shrinks the width.
                        narrowPanelPos.x = rectPos.x - curPlayWidth - _narrowPanelOffsetX;
                        narrotPanelSize.x -= Mathf.Abs(narrowPanelPos.x) ;
                        narrotPanelSize.x = (float)System.Math.Round(narrotPanelSize.x, 0);
                        narrotPanel.anchoredPosition = narrowPanelPos;
                        narrotPanel.sizeDelta = narrotPanelSize;
                        // Marks the strip as shrunk, so ShowCurNote knows to restore the cache
                        // before it resizes again.
                        _isNarrowPanelResized = true;
                    }
                    else
                    {
                        Debug.LogError(" ## Uni Output ## cls:DlgNoteView func:ResizeNarrowPanel info: main dlg not contain Component RectTransform  !");
                    }
                }
                else
                {
                    Debug.LogError(" ## Uni Output ## cls:DlgNoteView func:ResizeNarrowPanel info: main dlg not contain Button play current  !");
                }
            }
            else
            {
                Debug.LogError(" ## Uni Output ## cls:DlgNoteView func:ResizeNarrowPanel info: not exist main dlg !");
            }
        }
        /// <summary>
        /// 退出窄条备注界面
        /// </summary>
        /// <param name="data"></param>
        private void QuitNoteNarrowPanel(NoteData data)
        {
            // Puts the parent back at its remembered index, except when that stored index is 0.
            if (_viewRoot != null && _viewRoot.parent != null)
            {
                if(_rootParentSiblingIndex != 0)
                    _viewRoot.parent.SetSiblingIndex(_rootParentSiblingIndex);
            }
            else
            {
                Debug.LogError(" ## Uni Output ## cls:DlgNoteView func:QuitNoteNarrowPanel info: not found root panel ");
            }
            if (_uiNoteNarrot != null && _uiNoteNarrot.Root != null)
            {
                if(_curPlayNote != null)
                {
                    if (_curPlayNote.Contains(_uiNoteNarrot.Root))
                    {
                        _curPlayNote.Remove(_uiNoteNarrot.Root);
                    }
                }
                RectTransform narrotPanel = _uiNoteNarrot.Root.GetComponent<RectTransform>();
                if (narrotPanel != null)
                {
                    // Restores the size and position that were cached before the last resize, and
                    // clears the resized flag.
                    narrotPanel.sizeDelta = _cacheNarrowPanelSizedelta;
                    narrotPanel.anchoredPosition = _cacheNarrowPanelAnchoredPos;
                    _isNarrowPanelResized = false;
                }
                _uiNoteNarrot.Root.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 设置备注窄条面板宽度
        /// </summary>
        private void RefreshNoteNarrowWidth()
        {
            // Sets the strip's left offset to the page list's width, so the strip starts to the
            // right of the list. The bottom offset is kept. Nothing changes when the PageViewList
            // dialog is not open.
            PageViewList pgViewDlg = UIManager.Instance.GetExistDlg<PageViewList>();
            if (pgViewDlg != null && _uiNoteNarrot.Root != null)
            {
                _uiNoteNarrot.Root.offsetMin = new Vector2(pgViewDlg.PgViewRectTrans.sizeDelta.x, _uiNoteNarrot.Root.offsetMin.y);
            }
        }
        #endregion

        #region PublicMethod

        /// <summary>
        /// 刷新备注数据到自身界面上
        /// </summary>
        public void RefreshNoteData()
        {
            // Reads the current page's note into the shared data and pushes it to the visible
            // model. LastContent is set to the same text, and the input field is deactivated.
            if (_curPlayNote.Count > 0)
            {
                _curNoteData.TextContent = FileManager.Instance.CurrentFile.CurrentPage.NoteContent;
                if (_uiNote != null || _uiNoteNarrot != null)
                {
                    if (_curPlayNote[0].name == "DlgNotePanel")
                    {
                        _uiNote.RefreshNoteData(_curNoteData, true, true);
                        _uiNote.LastContent = _curNoteData.TextContent;
                        _uiNote.DeactivateInputField();
                    }
                    else
                    {
                        _uiNoteNarrot.RefreshNoteData(_curNoteData, true, true);
                        _uiNoteNarrot.LastContent = _curNoteData.TextContent;
                        _uiNoteNarrot.DeactivateInputField();
                    }
                }
            }
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        public void SetLanguage()
        {
            // Only the full model receives the language update.
            if(_uiNote != null)
            {
                _uiNote.SetLanguage();
            }
        }

        #endregion

        #region UndoRedo
        /// <summary>
        /// Returns null when no pages are given, and OnEndChangeNote then does nothing.
        /// </summary>
        private UndoRedoNoteContent OnStartChangeNote(List<PageInstance> pages)
        {
            UndoRedoNoteContent undoRedo = null;
            if (pages != null)
            {
                undoRedo = new UndoRedoNoteContent();
                undoRedo.StartRecord(pages);
            }
            return undoRedo;
        }

        /// <summary>
        /// The operation is registered only when IsVaild returns true after EndRecord.
        /// </summary>
        private void OnEndChangeNote(List<PageInstance> pages, UndoRedoNoteContent undoRedo)
        {
            if (undoRedo != null)
            {
                undoRedo.EndRecord(pages);
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }
        #endregion
    }
}
