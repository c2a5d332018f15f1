/*
 * Runs the compact note panel: it binds an input field, up and down arrow buttons and a maximize
 * button found under a root RectTransform, and it keeps the note text in step with the current
 * page. Init wires the listeners. Each text change goes to OutPutTextContent, which stores the
 * text, raises the light event and either schedules a delayed undo entry or clamps the caret.
 * OnEndEdit commits an undo entry if the delayed one has not run yet. The arrow buttons send
 * synthetic scroll events, and the resulting scrollbar changes reach JudgeButtonShow, which shows
 * or hides the arrows and enables them. One shared _task handle holds whichever delayed routine is
 * pending, and starting a new one stops the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autofac;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using PriviZo.FlyingText3D;
using GalroRo;
using PriviZo.Statistic;
using ND3DPPTCommon;
using PriviZo.UndoRedo;
using EltaTix.UndoRedoOperations;

namespace EltaTix
{
    [RegisterAttribute(Singleton = true)]
    public class NoteNarrowModel : NoteInstance, IDisposable
    {
        /// <summary>
        /// @brief: 撤销做类
        /// </summary>
        private UndoRedoNoteContent _undoredo = null;

        /// <summary>
        /// Handle of the single pending delayed routine: the arrow sprite reset, the delayed undo
        /// entry or the caret restore. Every starter calls Stop on it first, so a new routine
        /// cancels whichever one was waiting, including a pending undo entry.
        /// </summary>
        private Task _task;

        /// <summary>
        /// @brief: 便签操作数量
        /// </summary>
        private int _undoCount = 0;

        /// <summary>
        /// @brief: 选中的内容
        /// </summary>
        private string _selectContent = string.Empty;

        /// <summary>
        /// @brief: 注册代理
        /// </summary>
        public event Action<NoteData> OnBtnMaxClickEvent;

        /// <summary>
        /// Raised from OutPutTextContent with false when the content is null or empty, and with
        /// true otherwise.
        /// </summary>
        public event Action<bool> OnNoteBtenLightEvent;

        /// <summary>
        /// @brief: 当前位置值
        /// </summary>
        private int _curPos = 0;
        /// <summary>
        /// @brief: 刷新时位置值
        /// </summary>
        private int _lastCurPos = 0;
        /// <summary>
        /// @brief: 如果滑动默认高度
        /// </summary>
        private float _defaultHeight = 0f;
        /// <summary>
        /// @brief: 保存上次状态属于text的内容
        /// </summary>
        private string _lastContent = string.Empty;
        /// <summary>
        /// @brief: 保存文本显现的位置坐标
        /// </summary>
        private Vector2 _lastPos = Vector2.zero;

        /// <summary>
        /// Invoked from ActivateInputField each time the field is activated.
        /// </summary>
        public static Action OnNoteTextChange;

        #region   单粒模式
        private static NoteNarrowModel _noteNarrowPanel;
        /// <summary>
        /// Lazily creates an instance if none exists. Init overwrites the backing field with the
        /// panel passed in, so after Init this returns that panel rather than one created here.
        /// </summary>
        public static NoteNarrowModel NoteNarrowPanel
        {
            get
            {
                if (null == _noteNarrowPanel)
                {
                    _noteNarrowPanel = new NoteNarrowModel();
                }
                return _noteNarrowPanel;
            }
        }
        #endregion

        #region 变量
        private RectTransform _root;
        public RectTransform Root { get { return _root; } }
        private Button _btnMax;
        private Button _btnUp;
        private Button _btnDown;
        private Text _text;
        private NoteInputField _inputText;
        private RectTransform _mask;

        private NoteData _noteData;

        /// <summary>
        /// @brief: 要删除
        /// </summary>
        private bool _isDel;

        //UI帮助类
        public NoteHelper noteHelper;

        private List<CmdRichText.TagData> _tagData;
        #endregion

        #region  状态
        /// <summary>
        /// @brief: 是否放大
        /// </summary>
        private bool _isEnter;
        /// <summary>
        /// Set to true by ActivateInputField. GetSelectedNote reports the panel as selected only
        /// while this is true.
        /// </summary>
        public bool IsEnterNoteNarrow
        {
            get
            {
                return this._isEnter;
            }
            set
            {
                this._isEnter = value;
            }
        }

        public int CurPos
        {
            get
            {
                return this._curPos;
            }

            set
            {
                this._curPos = value;
            }
        }

        public Vector2 LastTextPos
        {
            get
            {
                return this._lastPos;
            }

            set
            {
                this._lastPos = value;
            }
        }

        /// <summary>
        /// Read-only from outside. Only RefreshText writes the backing field.
        /// </summary>
        public int LastCurPos
        {
            get
            {
                return this._lastCurPos;
            }
        }

        public string LastContent
        {
            get
            {
                return _lastContent;
            }

            set
            {
                _lastContent = value;
            }
        }

        public int UndoCount
        {
            get
            {
                return this._undoCount;
            }

            set
            {
                this._undoCount = value;
            }
        }

        /// <summary>
        /// @brief: 是否滑动过
        /// </summary>
        private bool _isScroll = true;

        /// <summary>
        /// @brief: 是否刷新
        /// </summary>
        private bool _isRefresh = false;

        /// <summary>
        /// Write-only input for an external scroll delta. A positive value highlights the up arrow,
        /// and any other value highlights the down arrow. Either way it sets _isScroll, which makes
        /// JudgeButtonShow skip its work until an arrow press, typing or a refresh clears the flag
        /// again.
        /// </summary>
        public float ScrollDeltaY
        {
            set
            {
                var scroll = value;
                _isScroll = true;

                if (scroll > 0)
                {
                    if (null != _btnUp && null != _btnDown)
                    {
                        // The image's sprite is read rather than its overrideSprite, so sp is the
                        // button's base look, and RefreshArrowBtn can later restore it.
                        Sprite spHi = _btnUp.spriteState.highlightedSprite;
                        Sprite sp = _btnUp.image.sprite;
                        Sprite spDown = _btnDown.image.sprite;
                        
                        if (null != _task)
                        {
                            _task.Stop();
                        }

                        // Giving the opposite button its own base sprite as the override clears
                        // any highlight still left on it from an earlier scroll.
                        _btnDown.image.overrideSprite = spDown;
                        _btnUp.image.overrideSprite = spHi;

                        IsInteractableBtn(_inputText.verticalScrollbar.value);

                        // The code treats a scrollbar value of 1 as the top end. When the bar
                        // already sits there, no reset is scheduled. For example, 0.996 rounds to
                        // 1.00 and also counts as the end.
                        if (System.Math.Round(_inputText.verticalScrollbar.value, 2) == 1)            //iOS下0.9999998
                            return;

                        // Restores the up arrow's base sprite after 0.5 s, unless another routine
                        // replaces _task before then.
                        _task = Task.CreateTask(RefreshArrowBtn(_btnUp, sp), true);
                    }
                }
                else
                {
                    if (null != _btnDown && null != _btnUp)
                    {
                        Sprite spHi = _btnDown.spriteState.highlightedSprite;
                        Sprite sp = _btnDown.image.sprite;
                        Sprite spUp = _btnUp.image.sprite;

                        if (null != _task)
                        {
                            _task.Stop();
                        }

                        _btnUp.image.overrideSprite = spUp;
                        _btnDown.image.overrideSprite = spHi;

                        IsInteractableBtn(_inputText.verticalScrollbar.value);

                        // A value of 0 is the bottom end, where the down arrow is disabled, so no
                        // reset is scheduled there either.
                        if (System.Math.Round(_inputText.verticalScrollbar.value, 2) == 0)            //iOS下0.9999998
                            return;

                        _task = Task.CreateTask(RefreshArrowBtn(_btnDown, sp), true);
                    }
                }
            }
        }

        /// <summary>
        /// @brief: 是否增加撤销前进
        /// </summary>
        private bool _addUndoRedo;
        /// <summary>
        /// @brief: 保存编辑结束状态
        /// </summary>
        private bool _isEndAddUndoRedo;
        /// <summary>
        /// When false, the next focused text change only clamps the caret and then sets this to
        /// true. Only later changes schedule undo entries. RefreshNoteData resets it to false, so
        /// the change caused by loading new data is not recorded.
        /// </summary>
        public bool IsAddUndoRedo
        {
            get
            {
                return _addUndoRedo;
            }

            set
            {
                _addUndoRedo = value;
            }
        }
        #endregion
        #region 初始化
        /// <summary>
        /// Any null argument makes this return before a single field is set, which leaves the panel
        /// unwired. The child paths must exist under rect, or Find returns null and GetComponent
        /// throws.
        /// </summary>
        public void Init(NoteData noteData, RectTransform rect, NoteNarrowModel noteNarrowPanel)
        {
            if (null == noteData || null == rect || null == noteNarrowPanel)
            {
                return;
            }

            _noteData = noteData;

            _root = rect;
            // Makes the static NoteNarrowPanel refer to the panel passed in, which GetSelectedNote
            // later relies on.
            _noteNarrowPanel = noteNarrowPanel;
            noteHelper = new NoteHelper();

            _inputText = _root.Find("ScrollView/Viewport/Content/InputFieldMod").GetComponent<NoteInputField>();
            _text = _inputText.textComponent;
            _mask = _inputText.ScrollRectTransform;

            _defaultHeight = _mask.sizeDelta.y;

            // Text changes, end of editing and scrollbar movement are the three entry points that
            // drive everything else in this class.
            _inputText.onValueChanged.AddListener(OutPutTextContent);
            _inputText.onEndEdit.AddListener(OnEndEdit);
            _inputText.verticalScrollbar.onValueChanged.AddListener(JudgeButtonShow);
            _inputText.gameObject.AddComponent<NoteNarrowInputTextFocus>().Init(_inputText);

            _btnMax = _root.Find("BtnMax").GetComponent<Button>();
            _btnMax.onClick.AddListener(ShowNotePanel);

            _btnUp = _root.Find("BtnUp").GetComponent<Button>();
            _btnUp.onClick.AddListener(ChangeTextUp);
            // Both arrows and the whole panel start hidden. JudgeButtonShow reveals the arrows
            // once the text overflows.
            _btnUp.gameObject.SetActive(false);

            _btnDown = _root.Find("BtnDown").GetComponent<Button>();
            _btnDown.onClick.AddListener(ChangeTextDown);
            _btnDown.gameObject.SetActive(false);
            _root.gameObject.SetActive(false);

            KeyboardManager.Instance.AddKeyboardEventListener(OnKeyboardEventListener);
        }

        /// <summary>
        /// Waits 0.5 s and then puts the given sprite back as the override, which ends the
        /// highlight set by ScrollDeltaY.
        /// </summary>
        IEnumerator RefreshArrowBtn(Button btn, Sprite sprite)
        {
            yield return new WaitForSeconds(0.5f);

            if (null != btn && null != sprite)
            {
                btn.image.overrideSprite = sprite;
            }
        }

        /// <summary>
        /// @brief: 根據文本高度判斷是否顯示向上箭頭
        /// @param: 滑動條的高度标准值:Num=0
        /// @return:
        /// </summary> 
        private void JudgeButtonShow(float num)
        {
            // num is the vertical scrollbar value. The method does nothing while _isScroll is
            // true. Otherwise it shows both arrows when the text is taller than the mask, for
            // example preferred height 350 against mask height 200, and hides both at 150.
            // Interactability is still updated when _noteData is null.
            bool up = false;

            if (_isScroll == false)
            {
                if (null != _btnUp && null != _btnDown && null != _text)
                {
                    if (_noteData != null)
                    {
                        up = GetPreferredRect();

                        if (up)
                        {
                            _btnUp.gameObject.SetActive(true);
                            _btnDown.gameObject.SetActive(true);
                        }
                        else
                        {
                            _btnDown.gameObject.SetActive(false);
                            _btnUp.gameObject.SetActive(false);
                        }
                    }
                    IsInteractableBtn(num);
                }
            }
        }
        #endregion 初始化
        #region  事件处理
        /// <summary>
        /// @brief: 向上箭头调用
        /// @param: 
        /// @return:
        /// </summary>
        private void ChangeTextUp()
        {
            if (null != _inputText)
            {
                // Clearing _isScroll lets the scrollbar change caused by this synthetic scroll
                // reach JudgeButtonShow.
                _isScroll = false;
                PointerEventData a = new PointerEventData(EventSystem.current);
                // A scrollDelta of +1 is passed to the field's own OnScroll, the same path a
                // single wheel notch up would take.
                a.scrollDelta = new Vector2(0, 1);
                _inputText.OnScroll(a);
            }
        }
        /// <summary>
        /// @brief: 向下箭頭調用
        /// @param: 
        /// @return:
        /// </summary>
        private void ChangeTextDown()
        {
            if (null != _inputText)
            {
                _isScroll = false;
                PointerEventData a = new PointerEventData(EventSystem.current);
                // A scrollDelta of -1 scrolls one notch the other way.
                a.scrollDelta = new Vector2(0, -1);
                _inputText.OnScroll(a);
            }
        }

        /// <summary>
        /// @brief: 判断向上向下箭頭的显示状态
        /// @param: 
        /// @return:
        /// </summary>
        private void IsInteractableBtn(float value)
        {
            if (null != _btnUp && null != _btnDown)
            {
                // Both arrows are enabled first, and then at most one is disabled: up at a rounded
                // value of 1 (top) and down at a rounded value of 0 (bottom).
                _btnUp.interactable = true;
                _btnDown.interactable = true;

                if (System.Math.Round(value, 2) == 1)            //iOS下0.9999998
                {
                    _btnUp.interactable = false;
                }
                else if (System.Math.Round(value, 2) == 0)
                {
                    _btnDown.interactable = false;
                }
                else
                {
                    _btnUp.interactable = true;
                    _btnDown.interactable = true;
                }
            }
        }
        #endregion  事件处理
        #region 公共方法

        /// <summary>
        /// @brief: 输入结束回调代理
        /// @param: 
        /// @return:
        /// </summary>
        private void OnEndEdit(string content)
        {
            // Runs when editing finishes. The content is passed to NoteHelper first, whether or
            // not an undo entry follows.
            if (noteHelper != null)
            {
                noteHelper.CreateNoteText(content);
            }

            // This is true only if a focused change happened since the last end of editing.
            if (_isEndAddUndoRedo)
            {
                // A null _undoredo means the 0.3 s delayed entry has not been recorded yet. In
                // that case the pending one is stopped and an entry from _lastContent to content
                // is pushed immediately. For example, typing "a" and leaving the field within 0.3
                // s yields one entry from "" to "a" here.
                if (null == _undoredo)
                {
                    if (null != _task)
                    {
                        _task.Stop();
                    }

                    UndoRedoNoteContent undoredo = new UndoRedoNoteContent();
                    undoredo.UndoNoteContent(FileManager.Instance.CurrentFile.CurrentPage, _lastContent);
                    undoredo.RedoNoteContent(FileManager.Instance.CurrentFile.CurrentPage, content);

                    UndoRedoManager.Instance.AddOperation(undoredo);
                    _undoCount++;
                    _lastContent = content;
                }
                else
                {
                    // A delayed entry already covered this edit, so no extra one is added.
                    // Clearing it prepares the next edit session.
                    _undoredo = null;
                }
                _isEndAddUndoRedo = false;
            }

            // Logs a note-edit statistic on every end of editing, including those with no undo
            // entry.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_EditNote]);
        }

        /// <summary>
        /// @brief: 输出文本内容
        /// @param: 
        /// @return:
        /// </summary>
        private void OutPutTextContent(string content)
        {
            // Nothing happens before Init has set the field or while no note data is assigned.
            if (null != _inputText && null != _noteData)
            {
                // 如果是['\b']则删除整段richtag
                _isScroll = false;
                //保存便签到－NoteTextLabel
                if (null != FileManager.Instance.CurrentFile)
                {
                    // While _isRefresh is set, the text coming from RefreshNoteData is not written
                    // back to the note data or the page. The flag is consumed on this call either
                    // way.
                    if (null != FileManager.Instance.CurrentFile.CurrentPage && false == _isRefresh)
                    {
                        _noteData.TextContent = content;
                        FileManager.Instance.CurrentFile.CurrentPage.NoteContent = content;
                    }
                }

                _isRefresh = false;
                if (string.IsNullOrEmpty(content))
                {
                    if (OnNoteBtenLightEvent != null)
                    {
                        OnNoteBtenLightEvent(false);
                    }
                }
                else
                {
                    if (OnNoteBtenLightEvent != null)
                    {
                        OnNoteBtenLightEvent(true);
                    }
                }

                // Only changes made while the field has focus affect undo and the caret.
                // Programmatic changes without focus stop after the light event.
                if (_inputText.isFocused)
                {
                    if (_isEndAddUndoRedo == false)
                    {
                        _isEndAddUndoRedo = true;
                    }

                    if (null != _task)
                    {
                        // Each keystroke stops the pending routine and starts a new 0.3 s wait.
                        // Rapid typing therefore yields a single undo entry holding the latest
                        // content.
                        _task.Stop();
                    }

                    if (true == _addUndoRedo)
                    {
                        _task = Task.CreateTask(AddUndoRedo(content), true);
                    }
                    else
                    {
                        RefreshCaretPosition(content);
                        _addUndoRedo = true;
                    }

                    // On Backspace, the tags are stripped from a copy of the content. If no
                    // characters outside the tags remain, the field is set to that empty result,
                    // so no leftover tags stay behind, and the arrows are re-evaluated.
                    if (Input.GetKey(KeyCode.Backspace))
                    {
                        string richContent = content;
                        CmdRichText.ParseString(ref richContent);

                        if (string.IsNullOrEmpty(richContent))
                        {
                            _inputText.text = richContent;
                            JudgeButtonShow(_inputText.verticalScrollbar.value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// @brief: 增加联动操作处理
        /// @param: content : 输入框的内容
        /// @return:
        /// </summary>
        IEnumerator AddUndoRedo(string content)
        {
            // After 0.3 s, pushes an entry whose undo restores _lastContent and whose redo applies
            // content on the current page. _lastContent then advances so the next entry starts
            // from here. Keeping the entry in _undoredo tells OnEndEdit that this edit is already
            // recorded.
            yield return new WaitForSeconds(0.3f);

            _undoredo = new UndoRedoNoteContent();
            _undoredo.UndoNoteContent(FileManager.Instance.CurrentFile.CurrentPage, _lastContent);
            _undoredo.RedoNoteContent(FileManager.Instance.CurrentFile.CurrentPage, content);

            UndoRedoManager.Instance.AddOperation(_undoredo);

            _undoCount++;
            _lastContent = content;
        }

        /// <summary>
        /// @brief: 获取文本的实际高度
        /// @param: 
        /// @return:
        /// </summary>
        private bool GetPreferredRect()
        {
            bool up = false;

            if (null != _mask && null != _inputText)
            {
                // The mask's rect height is the visible area, and the preferred height is what the
                // full text needs. Only a strictly larger preferred height counts as overflow.
                var height = _mask.rect.height;
                var inputHeight = _inputText.preferredHeight;

                if (inputHeight > height)
                {
                    up = true;
                }
            }
            else
            {
                Debug.Log(" ## Uni Output ## cls:NoteNarrowModel func:GetPreferredRect info: not found inputField and mask !! ");
            }
            return up;
        }

        /// <summary>
        /// @brief: 点击关闭到到主面板
        /// @param: 
        /// @return:
        /// </summary>
        public void ShowNotePanel()
        {
            // Listeners receive the current note data, which can be null before Init or
            // RefreshNoteData has set it.
            if (null != OnBtnMaxClickEvent)
            {
                OnBtnMaxClickEvent(_noteData);
            }

            if (null != _text)
            {
                // Saves where the text currently sits so it can be read back through LastTextPos.
                _lastPos = (_text.transform as RectTransform).anchoredPosition;
            }

            NoteManager.Instance.SetNoteLayer(false);
        }

        /// <summary>
        /// @brief: 刷新文本内容及文本高度
        /// @param: 
        /// @return:
        /// </summary>
        public void RefreshNoteData(NoteData data, bool isActive = false, bool isRefresh = false)
        {
            // A null argument is replaced with an empty NoteData, so the panel shows blank content
            // instead of keeping the old note.
            if (null == data)
            {
                data = new NoteData();
            }

            if (null != data && null != _inputText)
            {
                _noteData = data;
                // Stored so the next OutPutTextContent call skips writing to the page.
                // _addUndoRedo is cleared so the first following change only clamps the caret.
                _isRefresh = isRefresh;

                _addUndoRedo = false;

                // When isActive is false, an unfocused field is activated so the user can type
                // immediately.
                if (isActive == false)
                {
                    if (_inputText.isFocused == false && _addUndoRedo == false)
                    {
                        _inputText.ActivateInputField();
                    }
                }

                // Clearing _isScroll makes the arrows re-evaluate against the current text height.
                _isScroll = false;
                JudgeButtonShow(_inputText.verticalScrollbar.value);

                // When the lengths match, OutPutTextContent is called directly and consumes
                // _isRefresh before the assignment. In the other branch _isRefresh stays set until
                // the next OutPutTextContent call.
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
        /// @brief: 给选中的文字加标签
        /// @param: 
        /// @return:
        /// </summary>
        public string RefreshRichTag(string richText, bool addTag)
        {
            // With addTag, the whole string is passed as the selection range, from 0 to Length.
            // Otherwise the text is returned unchanged.
            if (true == addTag)
            {
                int start = 0;
                int end = richText.Length;
                string selectRichText = CmdRichText.GetSelectRichText(richText, start, end);

                return selectRichText;
            }
            else
            {
                return richText;
            }
        }

        /// <summary>
        /// @brief: 输入框失去焦点
        /// @param: 
        /// @return:
        /// </summary>
        public void DeactivateInputField()
        {
            if (null != _inputText)
            {
                _inputText.DeactivateInputField();
            }
        }

        /// <summary>
        /// @brief: 输入框获取焦点
        /// @param: 
        /// @return:
        /// </summary>
        public void ActivateInputField()
        {
            if (null != _inputText)
            {
                // Marks the panel as entered, which makes GetSelectedNote return it.
                _isEnter = true;

                if (null != OnNoteTextChange)
                {
                    OnNoteTextChange();
                }

                if (null != _task)
                {
                    _task.Stop();
                }
                
                // Restores the caret to _lastCurPos after a 0.001 s wait. Any pending delayed
                // routine, including an undo entry, is stopped first.
                _task = Task.CreateTask(LateSetPos(_inputText), true);
            }
        }

        /// <summary>
        /// @brief: 刷新文本位置到最上面
        /// @param: 
        /// @return:
        /// </summary>
        public void RefreshTextPos()
        {
            if (null != _inputText)
            {
                JudgeButtonShow(_inputText.verticalScrollbar.value);
                // The event keeps its default scrollDelta of Vector2.zero. The field's scroll
                // handling runs without a wheel step.
                PointerEventData a = new PointerEventData(EventSystem.current);
                _inputText.OnScroll(a);
            }
        }

        IEnumerator LateSetPos(NoteInputField textCompl)
        {
            yield return new WaitForSeconds(0.001f);

            if (null != textCompl)
            {
                // The caret is set before the field is activated, using the position RefreshText
                // computed.
                textCompl.caretPosition = _lastCurPos;
                textCompl.ActivateInputField();
            }
        }

        /// <summary>
        /// @brief: 刷新文本,保持红色字体跟随光标
        /// @param: 
        /// @return:
        /// </summary>
        public void RefreshText(string content)
        {
            if (null != _inputText)
            {
                // Maps the caret from the field's current text into the new content. For each head
                // tag, charTagEndIndex minus charTagStartIndex is its length. The sum over every
                // head tag in the current text, wherever it sits, is subtracted from _curPos. Then
                // the head-tag total of the new content is added. For example, with _curPos 15 and
                // old head tags of 11 the plain position is 4, and with new head tags of 11 it
                // becomes 15.
                string curContent = content;                        //新文本
                int curPos = _curPos;                               //光标位置
                string input = _inputText.text;                     //原文本
                int undelTagBeforeLen = 0;

                //解析得到原标签长度
                List<CmdRichText.TagData> undelTag = CmdRichText.ParseString(ref input);

                if (null != undelTag && undelTag.Count > 0)
                {
                    for (int i = 0; i < undelTag.Count; i++)
                    {
                        if (undelTag[i].isHeadTag)
                        {
                            int temp = undelTag[i].charTagEndIndex - undelTag[i].charTagStartIndex;
                            undelTagBeforeLen += temp;
                        }
                    }
                }

                if (undelTagBeforeLen > 0)                                      //得到添加真实光标的位置
                {
                    curPos -= undelTagBeforeLen;
                }

                int headTagLen = 0;
                int endTagLen = 0;

                //解析得到新文本长度
                List<CmdRichText.TagData> tag = CmdRichText.ParseString(ref curContent);

                if (null != tag)
                {
                    for (int i = 0; i < tag.Count; i++)
                    {
                        if (tag[i].isHeadTag)
                        {
                            int temp = tag[i].charTagEndIndex - tag[i].charTagStartIndex;
                            headTagLen += temp;
                        }
                        else
                        {
                            int temp = tag[i].charTagEndIndex - tag[i].charTagStartIndex;
                            endTagLen += temp;
                        }
                    }
                }

                // The field text is replaced before the result is stored. _lastCurPos takes effect
                // only when LateSetPos runs.
                _inputText.text = content;
                _lastCurPos = headTagLen + curPos;                          //得到添加的光标位置

                // If the position passes the end, the end-tag total is removed. In the example
                // above, a content length of 12 with end tags of 8 turns 15 into 7.
                if (content.Length < _lastCurPos)
                {
                    //超过了新文本长度
                    _lastCurPos -= endTagLen;
                }
            }
        }

        /// <summary>
        /// @brief: 刷新光标位置
        /// @param: 
        /// @return:
        /// </summary>
        private void RefreshCaretPosition(string content)
        {
            if (null != _inputText)
            {
                string curContent = content;
                // Keeps the caret within the visible text between tags: at least headTagLen and at
                // most content.Length minus the end-tag total. For example, with length 30, head
                // tags 12 and end tags 8, the allowed range is 12 to 22. A caret at 25 becomes 22,
                // and a caret at 3 becomes 12.
                int curPos = _inputText.caretPosition;
                int endTageLen = 0;
                int headTagLen = 0;

                //解析得到新文本长度
                List<CmdRichText.TagData> tag = CmdRichText.ParseString(ref curContent);

                if (null != tag && tag.Count > 0)
                {
                    for (int i = 0; i < tag.Count; i++)
                    {
                        if (tag[i].isHeadTag)
                        {
                            int temp = tag[i].charTagEndIndex - tag[i].charTagStartIndex;
                            headTagLen += temp;
                        }
                        else
                        {
                            int temp = tag[i].charTagEndIndex - tag[i].charTagStartIndex;
                            endTageLen += temp;
                        }
                    }
                }

                int lastContentLen = content.Length - endTageLen;

                // The upper bound is checked first, so it wins when the head tags are longer than
                // the range allows.
                if (curPos > lastContentLen)
                {
                    curPos = lastContentLen;
                }
                else if (curPos < headTagLen)
                {
                    curPos = headTagLen;
                }

                _inputText.caretPosition = curPos;
            }
        }

        /// <summary>
        /// @brief: 得到当前选中的便签数据
        /// @param: 
        /// @return:
        /// </summary>
        public List<BaseInstance> GetSelectedNote()
        {
            // Returns null rather than an empty list when the panel is not entered. Otherwise the
            // list holds the single static panel, which may differ from this instance.
            List<BaseInstance> noteList = null;

            if (null != NoteNarrowPanel)
            {
                if (NoteNarrowPanel.IsEnterNoteNarrow)
                {
                    BaseInstance _noteNarrow = NoteNarrowPanel;

                    if (noteList == null)
                    {
                        noteList = new List<BaseInstance>();
                    }

                    noteList.Add(_noteNarrow);
                }
            }

            return noteList;
        }
        #endregion 公共方法

        /// <summary>
        /// Removes exactly the subscriptions Init added. It dereferences the fields directly, so it
        /// must be called only after a successful Init.
        /// </summary>
        public void Dispose()
        {
            _inputText.onValueChanged.RemoveListener(OutPutTextContent);
            _inputText.onEndEdit.RemoveListener(OnEndEdit);
            _inputText.verticalScrollbar.onValueChanged.RemoveListener(JudgeButtonShow);

            _btnMax.onClick.RemoveListener(ShowNotePanel);
            _btnUp.onClick.RemoveListener(ChangeTextUp);
            _btnDown.onClick.RemoveListener(ChangeTextDown);

            KeyboardManager.Instance.RemoveKeyboardEventListener(OnKeyboardEventListener);
        }

        /// <summary>
        /// 键盘监听响应
        /// </summary>
        /// <param name="eventinfo"> 输入信息 </param>
        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            // Only single-key events with the field focused are handled. Key combinations are
            // ignored.
            if (null != eventinfo && eventinfo.keys.Count == 1)
            {
                if (null != _inputText)
                {
                    if (_inputText.isFocused)
                    {
                        if (eventinfo.keys.Contains(KeyCode.LeftArrow))
                        {
                            if (eventinfo.isKeyDown)
                            {
                                string temp1 = _inputText.text;
                                int tempPos1 = _inputText.caretPosition;

                                // The bounds check keeps the index valid. When the character at
                                // the caret is '>', the stored _curPos moves back by one and
                                // becomes the caret, moving the caret across the tag boundary.
                                if (tempPos1 >= 0 && tempPos1 < temp1.Length)
                                {
                                    var char1 = temp1[tempPos1];

                                    if (char1 == '>')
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
                                string temp1 = _inputText.text;
                                int tempPos1 = _inputText.caretPosition;

                                // The character before the caret is read, so the caret must be
                                // above 0. When it is '<', the stored _curPos moves forward by one
                                // and becomes the caret.
                                if (tempPos1 > 0 && tempPos1 <= temp1.Length)
                                {
                                    var char1 = temp1[tempPos1 - 1];

                                    if (char1 == '<')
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
    }
}
