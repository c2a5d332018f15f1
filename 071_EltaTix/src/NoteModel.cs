/*
 * Drives the note editor panel for the current page. Init finds the title, input field, buttons
 * and drag handles under a root RectTransform and wires their callbacks. Each text change goes
 * through OutPutTextContent into the NoteData and the current page, and lights or dims the note
 * button through an event. While the field has focus, that change also schedules an undo record
 * after a 0.3 second pause, and OnEndEdit records any edit still pending. RefreshNoteData replaces
 * the text from outside and can suppress both write-back and undo recording, and RefreshText
 * computes the caret used on the next activation.
 */
using PriviZo.FlyingText3D;
using PriviZo.InputEvent;
using PriviZo.UndoRedo;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.UndoRedoOperations;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace EltaTix
{
    /// <summary>
    /// 备注中是否输入文字
    /// </summary>
    [Autofac.Register(Singleton = true)]
    public class NoteModel : NoteInstance, IDisposable
    {
        #region 属性

        /// <summary>
        /// Returns the shared instance, creating a bare one on first access if Init has not
        /// supplied one; Init replaces it with the panel passed in, so this getter never returns
        /// null.
        /// </summary>
        public static NoteModel NotePanel
        {
            get
            {
                if (_notePanel == null)
                {
                    _notePanel = new NoteModel();
                }
                return _notePanel;
            }
        }

        /// <summary>
        /// Single slot for the pending coroutine, shared by the debounced undo record and the
        /// delayed caret placement; starting either stops whatever is in the slot, so activating
        /// the field cancels an undo record still waiting out its pause.
        /// </summary>
        private ND3DPPTCommon.Task _task;


        //缩放系数 高度
        private float _heightRatio = -54 * SylaTec.ScreenResolutionHelper.ScaleRatio;
        //缩放系数 宽度
        private float _widthRatio = -36 * SylaTec.ScreenResolutionHelper.ScaleRatio;


        /// <summary>
        /// Set by AddUndoRedo once the debounced record has been added; OnEndEdit reads it so the
        /// same edit is not recorded twice, then clears it.
        /// </summary>
        private UndoRedoNoteContent _undoredo = null;

        /// <summary>
        /// When false, the next focused text change clamps the caret instead of recording an undo
        /// step and then turns this back on; RefreshNoteData clears it.
        /// </summary>
        private bool _addUndoRedo = true;

        /// <summary>
        /// 是否给统计结束输入事件
        /// </summary>
        private bool _isEndAddUndoRedo = false;
        /// <summary>
        /// Set when the field is activated; GetSelectedNote reports the panel only while this is
        /// true.
        /// </summary>
        private bool _isEnter = false;

        /// <summary>
        /// 操作步数
        /// </summary>
        private int _undoCount = 0;
        /// <summary>
        /// One-shot flag from RefreshNoteData: while true, OutPutTextContent does not copy the text
        /// into the note data or page, and it is cleared on the next change.
        /// </summary>
        private bool _isRefresh = false;
        private bool _isDel = false;

        private List<CmdRichText.TagData> _tagData = default;

        /// <summary>
        /// 选中的字符串
        /// </summary>
        private string _selectContent = string.Empty;

        /// <summary>
        /// 光标移动
        /// </summary>
        private int _curPos = 0;
        /// <summary>
        /// Caret index computed by RefreshText for the new content and applied by LateSetPos when
        /// the field is next activated.
        /// </summary>
        private int _lastCurPos = 0;

        /// <summary>
        /// 切换页面
        /// </summary>
        private ScaleData _scaleData;

        private string _lastContent = string.Empty;
        private List<string> _contentList = new List<string>();
        private static NoteModel _notePanel;
        private UnityEngine.Vector2 _lastPos = UnityEngine.Vector2.zero;






        public event System.Action<bool> OnBtnHideClickEvent;
        public event System.Action<NoteData> OnBtnMinClickEvent;
        public event System.Action<bool> OnNoteBtnLightEvent;
        public static System.Action OnNoteTextChange;
        #endregion


        #region 成员

        public NoteHelper noteHelper;

        private Text _text;//输入框

        private NoteData _noteData;

        private Button _btnMin;//缩小显示按钮
        private Button _btnHide;//隐藏备注栏的按钮
        private Text _noteTitle;
        private NoteInputField _inputText;//输入框
        private RectTransform _root;//根节点

        #endregion

        public int CurPos { get { return _curPos; } set {_curPos = value; } }

        public int LastCurPos => _lastCurPos;

        public RectTransform Root => _root;

        public string LastContent { get => _lastContent; set => _lastContent = value; }
        public int UndoCount { get => _undoCount; set => _undoCount = value; }
        public bool IsEnterNote { get => _isEnter; set => _isEnter = value; }

        public bool IsAddUndoRedo { get => _addUndoRedo; set => _addUndoRedo = value; }

        public ScaleData NoteScaleData { get => _scaleData;set => _scaleData = value; }
        #region 方法

        #region 初始化
        /// <summary>
        /// Returns without doing anything if any argument is null. The child paths must exist under
        /// the root, or Find returns null and the following GetComponent call throws. Every drag
        /// handle gets the same ScaleData instance, which starts with a right-bottom pivot, so the
        /// handles share scale state, and each resize calls RefreshNoteTextHightAndWidth.
        /// </summary>
        public void Init(NoteData noteData, RectTransform rect, NoteModel notePanel)
        {
            if (noteData == null || rect == null || notePanel == null)
            {
                return;
            }
            _root = rect;
            _noteData = noteData;
            _notePanel = notePanel;

            noteHelper = new NoteHelper();
            _noteTitle = _root.Find("Title").GetComponent<Text>();
            _noteTitle.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

            _inputText = _root.Find("ScrollView/Viewport/Content/InputFieldMod").GetComponent<NoteInputField>();
            _text = _inputText.textComponent;
            _inputText.onValueChanged.AddListener(OutPutTextContent);
            _inputText.onEndEdit.AddListener(OnEndEdit);
            _inputText.gameObject.AddComponent<NoteInputTextFocus>().Init(_inputText);


            _btnMin = _root.Find("BtnMin").GetComponent<Button>();
            _btnMin.onClick.AddListener(ShowNoteNarrowPanel);
            _btnMin.gameObject.AddComponent<ScaleNoteEvent>();
            _btnHide = _root.Find("BtnHide").GetComponent<Button>();
            _btnHide.onClick.AddListener(HideNotePanel);
            _btnHide.gameObject.AddComponent<ScaleNoteEvent>();

            ScaleNoteEvent moveEvent = _root.Find("MoveArea").gameObject.AddComponent<ScaleNoteEvent>();
            moveEvent.notePanel = _root;

            Image[] imageArray = _root.Find("DragArea").GetComponentsInChildren<Image>();
            _scaleData = new ScaleData
            {
                LastPivot = ScaleDirection.RightAndBottom
            };
            foreach (var p in imageArray)
            {
                if (p != null)
                {
                    ScaleNoteEvent scale = p.gameObject.AddComponent<ScaleNoteEvent>();
                    scale.notePanel = _root;
                    scale.scaleData = _scaleData;
                    scale.OnChangeScaleEvent += RefreshNoteTextHightAndWidth;
                }
            }

            // The scrollbar and the whole panel start hidden; RefreshNoteTextHightAndWidth later
            // decides whether the scrollbar is shown.
            _inputText.verticalScrollbar.gameObject.SetActive(false);

            _root.gameObject.SetActive(false);

            // Dispose removes this listener, after which the panel stops reacting to arrow keys.
            KeyboardManager.Instance.AddKeyboardEventListener(OnKeyboardEventListener);
        }

        /// <summary>
        /// Runs when editing ends, after the note text has been handed to NoteHelper.
        /// </summary>
        private void OnEndEdit(string content)
        {
            if (noteHelper != null)
            {
                noteHelper.CreateNoteText(content);
            }

            // If a focused change is pending and the debounced record has not fired yet (_undoredo
            // is null), the waiting task is stopped and the step from _lastContent to content is
            // recorded at once; if it has fired, only the marker is cleared.
            if (_isEndAddUndoRedo)
            {
                if (_undoredo == null)
                {
                    if (_task != null)
                    {
                        _task.Stop();
                    }
                    UndoRedoNoteContent operation = new UndoRedoNoteContent();
                    operation.UndoNoteContent(FileManager.Instance.CurrentFile.CurrentPage, _lastContent);
                    operation.RedoNoteContent(FileManager.Instance.CurrentFile.CurrentPage, content);
                    UndoRedoManager.Instance.AddOperation(operation);
                    _undoCount++;
                    _lastContent = content;
                }
                else
                {
                    _undoredo = null;
                }
                _isEndAddUndoRedo = false;
            }
            // ParseString strips tags from the local copy; when nothing remains, the field is set
            // to that empty text, so a note holding only tags is cleared.
            CmdRichText.ParseString(ref content);

            if (string.IsNullOrEmpty(content))
            {
                _inputText.text = content;
            }

            // 统计
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_EditNote]);
        }
        #endregion
        /// <summary>
        /// Handler for every value change of the input field, including changes made from code.
        /// </summary>
        private void OutPutTextContent(string content)
        {
            if (_inputText != null && _noteData != null)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    if (FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        if (!_isRefresh)
                        {
                            _noteData.TextContent = content;
                            FileManager.Instance.CurrentFile.CurrentPage.NoteContent = content;
                        }
                    }
                }
                // The refresh flag is consumed here even when no page is open, so it suppresses
                // exactly one change.
                _isRefresh = false;

                // Subscribers get false for empty text and true otherwise.
                if (string.IsNullOrEmpty(content))
                {
                    OnNoteBtnLightEvent?.Invoke(false);

                }
                else
                {
                    OnNoteBtnLightEvent?.Invoke(true);
                }

                // Only changes made while the field has focus count as user edits. They arm
                // OnEndEdit and restart the 0.3 second debounce, so a burst of typing yields one
                // undo step holding the text after the last keystroke.
                if (_inputText.isFocused)
                {
                    if (!_isEndAddUndoRedo)
                    {
                        _isEndAddUndoRedo = true;
                    }

                    if (_task != null)
                    {
                        _task.Stop();
                    }

                    if (_addUndoRedo)
                    {
                        _task = ND3DPPTCommon.Task.CreateTask(AddUndoRedo(content), true);
                    }
                    else
                    {
                        // After a change caused by RefreshNoteData the caret is clamped instead of
                        // recorded, and recording resumes for the next change.
                        RefreshCaretPosition(content);
                        _addUndoRedo = true;
                    }
                }
            }
        }

        /// <summary>
        /// Waits 0.3 seconds, then records the step from _lastContent to content against the
        /// current page and advances _lastContent; a run stopped during the wait records nothing.
        /// </summary>
        IEnumerator AddUndoRedo(string content)
        {
            yield return new WaitForSeconds(0.3f);

            _undoredo = new UndoRedoNoteContent();
            _undoredo.UndoNoteContent(FileManager.Instance.CurrentFile.CurrentPage, _lastContent);
            _undoredo.RedoNoteContent(FileManager.Instance.CurrentFile.CurrentPage, content);
            UndoRedoManager.Instance.AddOperation(_undoredo);
            _undoCount++;

            _lastContent = content;
        }

        #region 第二等比例缩放
        /// <summary>
        /// Resizes the input field to the root size plus the negative width and height offsets,
        /// which are 36 and 54 units scaled by ScreenResolutionHelper.ScaleRatio. With a ratio of 1
        /// and a 400 by 300 root, the field becomes 364 by 246.
        /// </summary>
        private void RefreshNoteTextHightAndWidth()
        {
            if(_root != null && _inputText != null &&  _inputText.verticalScrollbar != null)
            {
                // A scrollbar size below 1 means the content is larger than the viewport, so the
                // scrollbar is shown; the size is read before this resize is applied.
                var canShow = (_inputText.verticalScrollbar.size < 1) ? true : false;
                var _width = _root.sizeDelta.x + _widthRatio;
                var _height = _root.sizeDelta.y + _heightRatio;

                Vector2 size = new Vector2(_width, _height);
                (_inputText.transform as RectTransform).sizeDelta = size;
                _inputText.verticalScrollbar.gameObject.SetActive(canShow);
            }
        }
        #endregion

        #region 隐藏和显示
        /// <summary>
        /// Raises the hide event with true; hiding the panel is left to subscribers.
        /// </summary>
        private void HideNotePanel()
        {
            OnBtnHideClickEvent?.Invoke(true);
        }
        /// <summary>
        /// Passes the current NoteData to subscribers of the minimise event.
        /// </summary>
        private void ShowNoteNarrowPanel()
        {
            OnBtnMinClickEvent?.Invoke(_noteData);
        }

        #endregion

        //备注打开时   切换页面或者（撤销、重做，这时候不需要）
        public void RefreshNoteData(NoteData data, bool isSwitch = false,bool isRefresh = false)
        {
            // A null argument is replaced by a new NoteData, so the check below only guards
            // against a missing input field.
            if (data == null)
            {
                data = new NoteData();
            }

            if (data != null && _inputText != null)
            {
                _noteData = data;
                _isRefresh = isRefresh;
                // Keeps the text change this assignment triggers from being recorded as an undo
                // step.
                _addUndoRedo = false;
                //是否相同
                if (_inputText.text.Length == _noteData.TextContent.Length)
                {
                    OutPutTextContent(_noteData.TextContent);
                    _inputText.text = _noteData.TextContent;
                }
                else
                {
                    _inputText.text = _noteData.TextContent;
                }
            }
        }

        /// <summary>
        /// 刷新当前文本是否添加字符
        /// </summary>
        public string RefreshRichTag(string richText, bool addTag)
        {
            // With addTag true, the whole string, from index 0 to its length, goes through
            // CmdRichText.GetSelectRichText; otherwise the text is returned as given.
            if (addTag)
            {
                int startIndex = 0;
                int endIndex = richText.Length;

                string content = CmdRichText.GetSelectRichText(
                richText, startIndex, endIndex);
                return content;
            }
            else return richText;
        }

        public void DeactivateInputField()
        {
            if (_inputText != null)
            {
                _inputText.DeactivateInputField();
            }
        }
        /// <summary>
        /// Marks the note as entered, notifies OnNoteTextChange, then focuses the field after a
        /// short delay with the caret at _lastCurPos. Starting that delay replaces any pending
        /// task, including an undo record still waiting.
        /// </summary>
        public void ActivateInputField()
        {
            if (_inputText != null)
            {
                _isEnter = true;
                OnNoteTextChange?.Invoke();

                if (_task != null)
                {
                    _task.Stop();
                }
                _task = ND3DPPTCommon.Task.CreateTask(LateSetPos(_inputText), true);
            }
        }

        IEnumerator LateSetPos(NoteInputField textCompl)
        {
            // The brief wait defers caret placement and activation to a later frame.
            yield return new WaitForSeconds(0.001f);
            if (textCompl != null)
            {
                textCompl.caretPosition = _lastCurPos;
                textCompl.ActivateInputField();
            }
        }

        /// <summary>
        /// 页面切换时刷新备注
        /// </summary>
        /// <param name="content"></param>
        public void RefreshText(string content)
        {
            if (_inputText != null)
            {
                // "newText" and "oldText" are copies because ParseString rewrites its ref argument; "content"
                // and the live input text keep their tags.
                string newText = content;
                // The old caret is mapped into the new content. The total head-tag span of the old
                // text is subtracted from _curPos, and the total head-tag span of the new content
                // is added. For example, with _curPos 5, old head tags spanning 3 and new ones
                // spanning 7, _lastCurPos becomes 9; if content is only 8 long, the closing-tag
                // spans of the new content are subtracted too.
                int pos = _curPos;
                string oldText = _inputText.text;
                int len = 0;
                List<CmdRichText.TagData> temp = CmdRichText.ParseString(ref oldText);

                if (temp != null)
                {
                    if (temp.Count > 0)
                    {
                        for (int i = 0; i < temp.Count; i++)
                        {
                            if (temp[i].isHeadTag)
                            {
                                int length = temp[i].charTagEndIndex - temp[i].charTagStartIndex;
                                len += (length);
                            }
                        }
                    }
                }

                if (len > 0)
                {
                    pos = pos - len;
                }

                int oldFrontLen = 0;
                int oldEndLen = 0;
                List<CmdRichText.TagData> tags = CmdRichText.ParseString(ref newText);

                if (tags != null)
                {
                    for (int i = 0; i < tags.Count; i++)
                    {
                        if (tags[i].isHeadTag)
                        {
                            int length = tags[i].charTagEndIndex - tags[i].charTagStartIndex;
                            oldFrontLen += length;
                        }
                        else
                        {
                            int length = tags[i].charTagEndIndex - tags[i].charTagStartIndex;
                            oldEndLen += length;
                        }

                    }
                }
                // Setting the text fires OutPutTextContent, so the new content reaches the note
                // data and page unless a refresh flag is set.
                _inputText.text = content;

                _lastCurPos = oldFrontLen + pos;

                if (content.Length < _lastCurPos)
                {
                    _lastCurPos -= oldEndLen;
                }
            }
        }

        /// <summary>
        /// 重新刷新光标位置
        /// </summary>
        private void RefreshCaretPosition(string content)
        {
            // Clamps the caret to the range between the total head-tag span and the content length
            // minus the total closing-tag span. For example, with content length 12, head tags
            // spanning 3 and closing tags spanning 4, the range is 3 to 8: caret 10 becomes 8 and
            // caret 1 becomes 3.
            if (_inputText != null)
            {
                string all = content;
                int pos = _inputText.caretPosition;
                int oldEndLen = 0;
                int oldFrontLen = 0;
                List<CmdRichText.TagData> tags = CmdRichText.ParseString(ref all);

                if (tags != null)
                {
                    if (tags.Count > 0)
                    {
                        for (int i = 0; i < tags.Count; i++)
                        {
                            if (tags[i].isHeadTag)
                            {
                                int length = tags[i].charTagEndIndex - tags[i].charTagStartIndex;
                                oldFrontLen += length;
                            }
                            else
                            {
                                int length = tags[i].charTagEndIndex - tags[i].charTagStartIndex;
                                oldEndLen += length;
                            }
                        }
                    }
                }
                int endLen = content.Length - oldEndLen;

                if (pos > endLen)
                {
                    pos = endLen;
                }
                else if (pos < oldFrontLen)
                {
                    pos = oldFrontLen;
                }

                _inputText.caretPosition = pos;
            }
        }

        /// <summary>
        /// Returns a one-element list holding the shared NotePanel while it is entered, and null
        /// rather than an empty list otherwise; the NotePanel getter never yields null, so the
        /// outer check always passes.
        /// </summary>
        public List<PriviZo.DataProvider.BaseData.BaseInstance> GetSelectedNote()
        {
            List<PriviZo.DataProvider.BaseData.BaseInstance> baseInstances = null;
            if (NotePanel != null)
            {
                if (NotePanel.IsEnterNote)
                {
                    var _base = NotePanel;
                    if (baseInstances == null)
                    {
                        baseInstances = new List<PriviZo.DataProvider.BaseData.BaseInstance>();
                    }
                    baseInstances.Add(_base);
                }
            }
            return baseInstances;
        }

        /// <summary>
        /// Removes the listeners Init added; Init must have run first, since the input field and
        /// buttons are used without null checks.
        /// </summary>
        public void Dispose()
        {
            _inputText.onValueChanged.RemoveListener(OutPutTextContent);
            _inputText.onEndEdit.RemoveListener(OnEndEdit);
            _btnMin.onClick.RemoveListener(ShowNoteNarrowPanel);
            _btnHide.onClick.RemoveListener(HideNotePanel);
            KeyboardManager.Instance.RemoveKeyboardEventListener(OnKeyboardEventListener);
        }

        /// <summary>
        /// Acts only on single-key events while the field has focus.
        /// </summary>
        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {

            if (eventinfo != null && eventinfo.keys.Count == 1)
            {
                if (_inputText != null)
                {
                    if (_inputText.isFocused)
                    {
                        // On Left down with '>' at the caret, or on Right down with '<' just
                        // before it, the caret is set from _curPos moved one step, not from the
                        // caret just read.
                        if (eventinfo.keys.Contains(KeyCode.LeftArrow))
                        {
                            if (eventinfo.isKeyDown)
                            {
                                string content = _inputText.text;
                                int curPos = _inputText.caretPosition;
                                if (curPos >= 0 && curPos < content.Length)
                                {
                                    char curchar = content[curPos];
                                    if (curchar == '>')
                                    {
                                        _curPos--;
                                        _inputText.caretPosition = _curPos;
                                    }
                                }
                            }
                        }
                        else if (eventinfo.keys.Contains(KeyCode.RightArrow))
                        {
                            if (eventinfo.isKeyDown)
                            {
                                string content = _inputText.text;
                                int curPos = _inputText.caretPosition;
                                if (curPos > 0 && curPos <= content.Length)
                                {
                                    char curchar = content[curPos - 1];
                                    if (curchar == '<')
                                    {
                                        _curPos++;
                                        _inputText.caretPosition = _curPos;
                                    }
                                }
                            }
                        }

                    }
                }
            }

        }

        #region 设置语言

        /// <summary>
        /// Sets the title from SylaTec.MultiLanguageDef.Note; does nothing before Init has found
        /// the title.
        /// </summary>
        public void SetLanguage()
        {

            if (_noteTitle != null)
            {
                _noteTitle.text = SylaTec.MultiLanguageDef.Note;
            }
        }

        #endregion
        #endregion
    }
}
