/*
 * Makes a 3D text object editable in place. It keeps a plain string copy of the TextObjectInfo
 * paragraph list, and a caret/selection pair of indices into that string. Unity callbacks drive
 * it: OnEnable finds or creates the text object and takes focus. Update reads mouse buttons to
 * place the caret, select, drag-move the selection or give up focus. OnGUI and LateUpdate feed
 * keyboard events and touch-keyboard text into KeyPressed and AppendKeyPressed. Edits change the
 * paragraphs first, then RefreshTextString so the string matches, then move the selection and
 * rebuild mesh, caret and highlight. Listeners follow through UnityEvent properties, and onEndEdit
 * fires once focus is lost.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using PriviZo.Hyperlink;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 处理在3D正面文本编辑相关的类,此类添待加到正面文本上.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(TextObjectInfo))]
    public class FlyingText3DInput : MonoBehaviour
    {
        /// <summary>
        /// KeyPressed returns Finish for Return, KeypadEnter and Escape, and whenever input is
        /// paused; every other key yields Continue. OnGUI and ProcessEvent discard the returned
        /// value.
        /// </summary>
        protected enum EditState { Continue, Finish }
        /// <summary>
        /// Raised by SendOnValueChanged with the text object's transform and the refreshed plain
        /// text.
        /// </summary>
        public class OnValueChange : UnityEvent<Transform, string> { }        
        public class SubmitEvent : UnityEvent<string> { }
        public class OnCaretPositionChange : UnityEvent<int> { }
        public class OnSelectChange : UnityEvent<int, int> { }
        /// <summary>
        /// Raised when a drag ends outside this text: the dragged plain text plus the start and end
        /// of the dragged range, with start &lt;= end.
        /// </summary>
        public class OnDragOut : UnityEvent<string, int, int> { }
        public class OnDragInEvent : UnityEvent<bool> { }
        /// <summary>
        /// Raised from Update with true for a button press and false for a release, plus the button
        /// index (0 left, 1 right).
        /// </summary>
        public class OnMouseEvent : UnityEvent<bool, int> { }
        public class OnEndKeyboardInput : UnityEvent { }
        /// <summary>
        /// Raised by MoveLeft, MoveRight, MoveUp and MoveDown with codes 0, 1, 2 and 3
        /// respectively, then the shift and ctrl flags. The code is that of the move method, so for
        /// vertical layouts it differs from the arrow key pressed.
        /// </summary>
        public class OnStatisticMove : UnityEvent<int, bool, bool> { }
        /// <summary>
        /// Raised by KeyPressed and DoubleClick with a key code and the shift and ctrl flags; some
        /// keys report it even when they change nothing.
        /// </summary>
        public class OnStatisticKeyPress : UnityEvent<KeyCode, bool, bool> { }

        /// <summary>
        /// 当得到焦点时调用.
        /// </summary>
        public UnityEvent onFocus
        {
            // Each setter goes through SetClass, which keeps the current object when the new one
            // is Equals-equal. Setting null does store null, and most call sites invoke these
            // events without a null check, so they must stay non-null.
            set { SetClass(ref m_OnFocus, value); }
            get { return m_OnFocus; }
        }

        /// <summary>
        /// 当进入编辑模式时调用.
        /// </summary>
        public UnityEvent onEnterEdit
        {
            set { SetClass(ref m_EnterEdit, value); }
            get { return m_EnterEdit; }
        }

        /// <summary>
        /// 当文本修改完成后调用.
        /// </summary>
        public SubmitEvent onEndEdit
        {
            set { SetClass(ref m_EndEdit, value); }
            get { return m_EndEdit; }
        }

        /// <summary>
        /// 当文本发生变化时调用.
        /// </summary>
        public OnValueChange onValueChange
        {
            set { SetClass(ref m_OnValueChange, value); }
            get { return m_OnValueChange; }
        }

        /// <summary>
        /// 当光标位置改变时触发.
        /// </summary>
        public OnCaretPositionChange onCaretPositionChange
        {
            set { SetClass(ref m_OnCaretPositionChange, value); }
            get { return m_OnCaretPositionChange; }
        }

        /// <summary>
        /// 当选择区域发生的变化时触发.
        /// </summary>
        public OnSelectChange onSelectChange
        {
            set { SetClass(ref m_OnSelectChange, value); }
            get { return m_OnSelectChange; }
        }

        /// <summary>
        /// Receives one call per caret move from the four Move methods, after the selection has
        /// been updated.
        /// </summary>
        public OnStatisticMove onStatisticMove
        {
            set { SetClass(ref m_OnStatisticMove, value); }
            get { return m_OnStatisticMove; }
        }

        public OnStatisticKeyPress onStatisticKeyPress
        {
            set { SetClass(ref m_OnStatisticKeyPress, value); }
            get { return m_OnStatisticKeyPress; }
        }

        /// <summary>
        /// 当光标变化时触发.
        /// </summary>
        public CursorManager.CursorType onCursorChange
        {
            // Filled from CursorManager.onCaretChange through OnCursorChange, which OnEnable
            // subscribes and OnDisable unsubscribes.
            set { SetClass(ref m_OnCursorChange, value); }
            get { return m_OnCursorChange; }
        }

        /// <summary>
        /// 当开始拖动文本时触发.
        /// </summary>
        public UnityEvent onDragStart
        {
            set { SetClass(ref m_OnDragStart, value); }
            get { return m_OnDragStart; }
        }

        /// <summary>
        /// 当拖动结束时触发.
        /// </summary>
        public UnityEvent onDragEnd
        {
            set { SetClass(ref m_OnDragEnd, value); }
            get { return m_OnDragEnd; }
        }

        /// <summary>
        /// 当拖动时触发.
        /// </summary>
        public UnityEvent onDrag
        {
            set { SetClass(ref m_OnDrag, value); }
            get { return m_OnDrag; }
        }

        /// <summary>
        /// 当拖动文本离开内部区域时触发.
        /// </summary>
        public OnDragOut onDragOut
        {
            set { SetClass(ref m_OnDragOut, value); }
            get { return m_OnDragOut; }
        }

        /// <summary>
        /// 当拖动文本进入内部区域时触发.
        /// </summary>
        public UnityEvent onDragInStart
        {
            // Raised at the start of the drop handling when a drag ends with the mouse over this
            // text object and not over UI.
            set { SetClass(ref m_OnDragInStart, value); }
            get { return m_OnDragInStart; }
        }

        /// <summary>
        /// 当拖动文本进入内部区域时触发.
        /// </summary>
        public OnDragInEvent onDragInEnd
        {
            // Receives true when the dragged text was moved to a new place, and false when it was
            // dropped back inside its own selection.
            set { SetClass(ref m_OnDragInEnd, value); }
            get { return m_OnDragInEnd; }
        }

        /// <summary>
        /// 统计Input鼠标事件.
        /// </summary>
        public OnMouseEvent onMouseEvent
        {
            set { SetClass(ref m_OnMouseEvent, value); }
            get { return m_OnMouseEvent; }
        }

        /// <summary>
        /// 当输入字符时触发.
        /// </summary>
        public KeyboardInput onStartKeyboardInput
        {
            // A veto hook: when set, Backspace, Delete and typed input call it first and skip the
            // edit when it returns false. It is null by default.
            set { SetClass(ref m_OnStartKeyboardInput, value); }
            get { return m_OnStartKeyboardInput; }
        }

        /// <summary>
        /// Returns whether the pending keyboard edit may go ahead.
        /// </summary>
        public delegate bool KeyboardInput();

        /// <summary>
        /// 当输入字符完成时触发.
        /// </summary>
        public OnEndKeyboardInput onEndKeyboardInput
        {
            set { SetClass(ref m_OnEndKeyboardInput, value); }
            get { return m_OnEndKeyboardInput; }
        }

        /// <summary>
        /// Gets the CharInfo list built for typed text and returns the list that is actually
        /// inserted, so a handler can replace, add or drop characters.
        /// </summary>
        public delegate System.Collections.Generic.List<CharInfo> OnInputChar(System.Collections.Generic.List<CharInfo> chars);

        /// <summary>
        /// 当用户自身输入字符时触发字符替换修改.
        /// </summary>
        public OnInputChar onInputChar
        {
            // Plain assignment without SetClass; null means typed characters are inserted
            // unchanged.
            set { m_OnInputChar = value; }
            get { return m_OnInputChar; }
        }

        private UnityEvent m_OnFocus = new UnityEvent();
        private UnityEvent m_EnterEdit = new UnityEvent();
        private SubmitEvent m_EndEdit = new SubmitEvent();
        private OnValueChange m_OnValueChange = new OnValueChange();
        private OnCaretPositionChange m_OnCaretPositionChange = new OnCaretPositionChange();
        private OnSelectChange m_OnSelectChange = new OnSelectChange();
        private CursorManager.CursorType m_OnCursorChange = new CursorManager.CursorType();
        private UnityEvent m_OnDragStart = new UnityEvent();
        private UnityEvent m_OnDragEnd = new UnityEvent();
        private UnityEvent m_OnDrag = new UnityEvent();
        private OnDragOut m_OnDragOut = new OnDragOut();
        private UnityEvent m_OnDragInStart = new UnityEvent();
        private OnDragInEvent m_OnDragInEnd = new OnDragInEvent();
        private OnMouseEvent m_OnMouseEvent = new OnMouseEvent();//!<获取Input与鼠标事件.
        /// <summary>
        /// Null unless a listener is set; every call site checks it first.
        /// </summary>
        private KeyboardInput m_OnStartKeyboardInput = null;
        private OnEndKeyboardInput m_OnEndKeyboardInput = new OnEndKeyboardInput();//!<当文本修改完成后调用.
        private OnInputChar m_OnInputChar = null;
        private OnStatisticMove m_OnStatisticMove = new OnStatisticMove();
        private OnStatisticKeyPress m_OnStatisticKeyPress = new OnStatisticKeyPress();

        /// <summary>
        /// Plain string built from ParagraphInfo; only RefreshTextString assigns it in this class.
        /// It is null until OnEnable refreshes it, and ClampPos reads its length, so positions can
        /// only be set after that. After any paragraph edit it must be refreshed before selection
        /// positions are clamped or read.
        /// </summary>
        private string m_Text;

        public string text
        {
            get { return m_Text; }
            protected set { m_Text = value; }
        }

        /// <summary>
        /// 光标的闪烁频率，单位是秒.光标闪烁频率,设为0不闪烁.
        /// </summary>
        private float m_CaretBlinkRate = 0.85f;
        /// <summary>
        /// Anchor end of the selection; m_CaretSelectPosition below is the focus end. Equal values
        /// mean no selection, and either may be the larger.
        /// </summary>
        protected int m_CaretPosition = 0;
        protected int m_CaretSelectPosition = 0;
        protected bool m_isFocused = false;
        protected bool m_CaretVisible = false;
        protected bool m_isMousePress = false;
        protected Vector3 m_mousePressDownPosition = Vector2.zero;
        protected bool m_isSelecting = false;
        /// <summary>
        /// Reference time for the blink phase; setting it to the current time restarts a period
        /// with the caret in its visible half.
        /// </summary>
        protected float m_BlinkStartTime = 0.0f;
        protected Coroutine m_BlinkCoroutine = null;
        protected GameObject m_caretObj = null;

        /// <summary>
        /// Hover state seen in the previous CheckShowInputCursor call, so the mouse cursor is only
        /// swapped when the mouse enters or leaves the text.
        /// </summary>
        protected bool m_prevMouseIsOverInputArea = false;
        /// <summary>
        /// Real time of the last handled left click. CheckMouseClick compares against it for double
        /// clicks (0.35 s), and Update ignores a mouse-down when the current real time equals it
        /// exactly.
        /// </summary>
        protected float m_prevClickTime = 0f;        
        /// <summary>
        /// When true, UpdateTextObject copies the regenerated TextObjectInfo into m_textInfo, then
        /// sets this back to false.
        /// </summary>
        protected bool m_textNoChange = false;
        /// <summary>
        /// True after an up/down move, so the next up/down move reuses m_prevArrowPosition instead
        /// of the current caret position. The caret's position across lines is then kept while
        /// passing through shorter lines. Left/right moves and typing reset it.
        /// </summary>
        protected bool m_prevArrowIsUpOrDown = false;
        protected Vector2 m_prevArrowPosition = Vector2.zero;
        /// <summary>
        /// Scaled collider size from the last AdjustBorder call; the difference to the next size is
        /// how much the text grew.
        /// </summary>
        protected Vector3 m_colliderSize = Vector3.zero;
        /// <summary>
        /// Double-click state. Click 1 leaves it at 0. Click 2 within 0.35 s increments it to 1,
        /// runs DoubleClick and stores -1. A quick click 3 only reaches 0, so it falls through as a
        /// normal click instead of a second double click.
        /// </summary>
        protected int m_clickCount = 0;
        /// <summary>
        /// Line, word in line, word and side (isWordRight) of the caret. Home, End, Ctrl+Up/Down,
        /// arrow moves and CreateCaret read it, so ParseCaretLineIndex must refresh it after layout
        /// or caret changes.
        /// </summary>
        protected TextObjectInfo.FindWordInfo m_caretWordInfo = new TextObjectInfo.FindWordInfo();
    
        /// <summary>
        /// Printable characters from one frame are collected here and flushed by WaitInsertString
        /// at end of frame as one AppendKeyPressed call. A burst of characters, such as an IME
        /// commit, therefore becomes one edit with one veto and one onInputChar call.
        /// </summary>
        protected StringBuilder m_waitAppendString = new StringBuilder();

        /// <summary>
        /// 是否拖动文本对象.
        /// </summary>
        protected bool m_isDragingWord = false;
        protected GameObject m_dragWordCaretObj = null;//!<拖选文本时光标在要插入的位置闪烁.
        
        /// <summary>
        /// Only updated on Windows editor and player builds; while false, Update returns before any
        /// mouse handling.
        /// </summary>
        protected bool m_isApplicationFocus = true;
        /// <summary>
        /// Opened in OnEnable only where TouchScreenKeyboard.isSupported; LateUpdate commits its
        /// text once it reports done.
        /// </summary>
        protected TouchScreenKeyboard m_keyboard;
        protected bool m_hangCaretUpdate = false;//!<暂停光标的闪烁.
        protected bool m_isPauseInput = false;//!<是否暂停接受其它输入.
        /// <summary>
        /// Selection highlight mesh object, created or reused by GenerateHightlight and destroyed
        /// by ClearHightLight and OnDisable.
        /// </summary>
        protected GameObject m_hightlight;
        /// <summary>
        /// Word boundaries used by Ctrl+Left and Ctrl+Right: space, period and comma.
        /// </summary>
        private static readonly char[] m_kSeparators = new char[] { ' ', '.', ',' };
        protected TextObjectInfo m_textInfo = null;
        /// <summary>
        /// Both point at the TextObjectInfo object after OnEnable. Raycasts compare hits against
        /// m_textItemTransform, and caret meshes are parented to it.
        /// </summary>
        protected Transform m_textItemTransform, m_text3DObjectTransform;
        protected bool m_mouseDownIsClickUI = false;//!<鼠标按下的时候是否点击到UI上.
        /// <summary>
        /// Local 2D position of the caret mesh as last computed by CreateCaret. Vertical arrow
        /// moves start from it; it is separate from the integer caretPosition property.
        /// </summary>
        protected Vector2 m_caretPosition = Vector2.zero;
        protected TouchScreenKeyboardType m_KeyboardType = TouchScreenKeyboardType.Default;

        /// <summary>
        /// Updated by CheckShowInputCursor on every Update: true while the mouse rests over the
        /// current selection without selecting or dragging.
        /// </summary>
        public bool mouseInSelectWord { get; private set; }

        public bool IsFocus
        {
            get { return m_isFocused; }
        }

        /// <summary>
        /// Rich-text markup of the selected range, with anchor and focus passed in whichever order
        /// they are.
        /// </summary>
        public string selectRichText
        {
            get
            {
                if (hasSelection)
                {
                    return CmdRichText.GetSelectRichText(text, selectionAnchorPosition, selectionFocusPosition);
                }
                return "";
            }
        }

        /// <summary>
        /// Plain text of the selection in either direction. For "hello world" with anchor 7 and
        /// focus 3 it returns text[3..7), which is "lo w".
        /// </summary>
        public string selectText
        {
            get
            {
                if (hasSelection)
                {
                    if (selectionAnchorPosition < selectionFocusPosition)
                    {
                        return text.Substring(selectionAnchorPosition, selectionFocusPosition - selectionAnchorPosition);
                    }
                    else
                    {
                        return text.Substring(selectionFocusPosition, selectionAnchorPosition - selectionFocusPosition);
                    }
                }
                else
                {
                    return "";
                }
            }
        }
        
        /// <summary>
        /// Width and height below only write through on change and do not trigger a relayout.
        /// </summary>
        public float depth { get { return m_textInfo.depth; } }
        public float textWidth 
        { 
            get 
            {
                return m_textInfo.width; 
            }
            set
            {
                if (m_textInfo.width != value)
                {
                    m_textInfo.width = value;
                }
            }
        }

        public float textHeight
        {
            get
            {
                return m_textInfo.height; 
            }
            set
            {
                if (m_textInfo.height != value)
                {
                    m_textInfo.height = value;
                }
            }
        }
        
        /// <summary>
        /// On a change it drops the text cursor matching the new orientation if shown, re-runs
        /// CheckShowInputCursor and relays out through UpdateText; an equal value does nothing.
        /// </summary>
        public TextDirection textDirection 
        { 
            get
            {
                return m_textInfo.textDirection; 
            }
            set
            {
                if (m_textInfo.textDirection != value)
                {
                    m_textInfo.textDirection = value;

                    if (FlyingText.IsVertical(value))
                    {
                        if (CursorManager.Instance.IsShowCursor(CursorType.InputText_V))
                        {
                            CursorManager.Instance.RemoveCursor(CursorType.InputText_V);
                        }
                    }
                    else
                    {
                        if (CursorManager.Instance.IsShowCursor(CursorType.InputText_H))
                        {
                            CursorManager.Instance.RemoveCursor(CursorType.InputText_H);
                        }                        
                    }
                    CheckShowInputCursor();
                    UpdateText();
                }
            }
        }

        /// <summary>
        /// 光标位置，setter不会刷新光标.
        /// </summary>
        public int caretPosition
        {
            get { return m_CaretPosition; }
            set
            {
                int oldValue = m_CaretPosition;
                m_CaretPosition = value;
                ClampPos(ref m_CaretPosition);
                if (oldValue != m_CaretPosition)
                {
                    onCaretPositionChange.Invoke(m_CaretPosition);
                }
            }
        }

        /// <summary>
        /// Alias of caretPosition, so moving the anchor fires onCaretPositionChange, while moving
        /// the focus below fires nothing.
        /// </summary>
        public int selectionAnchorPosition
        {
            get
            {
                return m_CaretPosition;
            }
            set
            {
                caretPosition = value;
            }
        }

        /// <summary>
        /// Clamped the same way as the anchor, to [0, text.Length].
        /// </summary>
        public int selectionFocusPosition
        {
            get
            {
                return m_CaretSelectPosition;
            }
            set
            {
                m_CaretSelectPosition = value;
                ClampPos(ref m_CaretSelectPosition);
            }
        }

        /// <summary>
        /// True when the selection spans [0, text.Length] in either direction. With empty text and
        /// no selection both ends are 0 and the length is 0, so it is also true.
        /// </summary>
        public bool isSellectAll
        {
            get
            {
                bool isSelectAll = false;
                if (selectionAnchorPosition < selectionFocusPosition)
                {
                    isSelectAll = (selectionAnchorPosition == 0 && selectionFocusPosition == text.Length);
                }
                else
                {
                    isSelectAll = (selectionFocusPosition == 0 && selectionAnchorPosition == text.Length);
                }
                return isSelectAll;
            }
        }

        /// <summary>
        /// Needs text to be non-null. For example, with a text length of 5, -2 becomes 0 and 9
        /// becomes 5.
        /// </summary>
        protected void ClampPos(ref int pos)
        {
            if (pos < 0) pos = 0;
            else if (pos > text.Length) pos = text.Length;
        }

        public TextObjectInfo textInfo
        {
            get { return m_textInfo; }
        }
        
        public float fontSize
        {
            get { return m_textInfo.fontSize; }
        }

        public Color color
        {
            // The stored color is converted to Color on each read.
            get { return (Color)m_textInfo.color; }
        }

        public string fontFamilyName
        {
            get { return m_textInfo.fontFamilyName; }
        }

        public float characterSpacing
        {
            get { return m_textInfo.characterSpacing; }
        }

        /// <summary>
        /// Changes the default paragraph settings, not the paragraphs in ParagraphInfo; on a change
        /// it relays out and fires onValueChange.
        /// </summary>
        public float lineSpacing
        {
            get { return m_textInfo.paragraphExtend.lineSpacing; }
            set
            {
                if (m_textInfo.paragraphExtend.lineSpacing != value)
                {
                    m_textInfo.paragraphExtend.lineSpacing = value;
                    UpdateText();
                    SendOnValueChanged();
                }
            }    
        }

        /// <summary>
        /// Plain assignment with no relayout.
        /// </summary>
        public ParagraphExtend paragraphExtend
        {
            get
            {
                return m_textInfo.paragraphExtend;
            }
            set
            {
                m_textInfo.paragraphExtend = value;
            }
        }

        /// <summary>
        /// The live paragraph list that every edit changes in place. The setter only relays out and
        /// fires onValueChange when a different list reference is given.
        /// </summary>
        public List<Paragraph> ParagraphInfo
        {
            get
            {
                return m_textInfo.paragraphInfo;
            }
            set
            {
                if (m_textInfo.paragraphInfo != value)
                {
                    m_textInfo.paragraphInfo = value;
                    SendOnValueChangedAndUpdateLabel();
                }
            }
        }

        public bool hasSelection
        {
            get
            {
                return selectionAnchorPosition != selectionFocusPosition;
            }
        }

        /// <summary>
        /// Set by Update on a mouse-down inside the text and cleared on release or deactivation.
        /// </summary>
        public bool IsMousePress
        {
            get
            {
                return m_isMousePress;
            }
            set
            {
                m_isMousePress = value;
            }
        }

        public float PrevClickTime
        {
            get { return m_prevClickTime; }
        }

        public bool MouseDownIsClickUI
        {
            get { return m_mouseDownIsClickUI; }
        }

        public bool IsSelectingWord 
        {
            get { return m_isSelecting; }
            set
            {
                m_isSelecting = value;
            }
        }

        public bool IsDragingWord
        {
            get { return m_isDragingWord; }
        }

        /// <summary>
        /// False only when there is no selection and the character after the caret exists, is not a
        /// newline and has no hyperlink. It is looked up at anchor + 1, the same lookup
        /// ForwardSpace uses for the character after the caret. A selection, end of text or a
        /// following newline gives true.
        /// </summary>
        public bool CanHyperlink
        {
            get
            {
                if (!hasSelection)
                {
                    CharInfo caretCharacter = ParagraphHelper.GetCaretCharInfo(ParagraphInfo, selectionAnchorPosition + 1);
                    if (caretCharacter != null && caretCharacter.charStr != '\n' && !caretCharacter.hyperlinkInfo.hasHyperlink)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Uses the first selected character, or the character after the caret when nothing is
        /// selected.
        /// </summary>
        public bool HasHyperlink
        {
            get
            {
                CharInfo charInfo = GetChooseHyperlinkCharInfo();
                if (charInfo != null && charInfo.hasHyperlink)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Null unless that same character carries a hyperlink.
        /// </summary>
        public IHyperlinkData HyperlinkData
        {
            get 
            {
                CharInfo charInfo = GetChooseHyperlinkCharInfo();
                if (charInfo != null && charInfo.hasHyperlink)
                {
                    return charInfo.hyperlinkInfo.hyperlinkData;
                }
                return null;
            }
        }

        /// <summary>
        /// Read only when OnEnable opens the touch keyboard, so it must be set before the component
        /// is enabled.
        /// </summary>
        public TouchScreenKeyboardType keyboardType
        {
            get { return m_KeyboardType; }
            set { m_KeyboardType = value; }
        }

        public Justify fontAlign
        {
            get
            {
                return m_textInfo.justify;
            }
        }

        /// <summary>
        /// 当输入时剔除的character属性.
        /// </summary>
        protected List<InputRichTag> m_listInputRichTag = new List<InputRichTag>();
        /// <summary>
        /// Style flags (bold, italic, underline, strike, shadow) that CalcStringCharInfo turns off
        /// on newly typed characters. Together with m_listInputRichTag it forms the pending input
        /// style, which ClearInputRichTagEffect empties.
        /// </summary>
        protected List<RichTextTagType> m_listRemoveInputRichTag = new List<RichTextTagType>();
        /// <summary>
        /// Both getters expose the live lists, not copies.
        /// </summary>
        public List<InputRichTag> listInputRichTag { get { return m_listInputRichTag; } }
        public List<RichTextTagType> listRemoveInputRichTag { get { return m_listRemoveInputRichTag; } }

        public TextObjectInfo.FindWordInfo CaretWordInfo { get { return m_caretWordInfo; } }

        /// <summary>
        /// Local position of the text object taken in OnEnable; RefreshCaretPosition copies it onto
        /// the caret object.
        /// </summary>
        public Vector3 localPositionOffset { get; set; }
        #region editor Package
        /// <summary>
        /// 0 means no limit, and negative values are stored as 0. Lowering the limit below the
        /// current length deletes the excess at once. For example, with 12 characters and a limit
        /// of 5, characters 5..12 go, both selection ends are clamped to at most 5, and the text
        /// relays out.
        /// </summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                if (m_CharacterLimit != Math.Max(0, value))
                {
                    m_CharacterLimit = Math.Max(0, value);

                    if (m_CharacterLimit > 0 && text.Length > m_CharacterLimit)
                    {
                        ParagraphHelper.DeleteRangeCharInfo(ParagraphInfo, m_CharacterLimit, text.Length, true);
                        ParagraphHelper.UpdateTextNumber(ParagraphInfo);
                        selectionFocusPosition = Mathf.Min(selectionFocusPosition, m_CharacterLimit);
                        selectionAnchorPosition = Mathf.Min(selectionAnchorPosition, m_CharacterLimit);
                        UpdateText();
                    }
                }
            }
        }

        /// <summary>
        /// 设置暂停是否接受其它输入.
        /// </summary>
        public bool isPauseInput
        {
            // While true, KeyPressed ignores every key and OnGUI stops forcing IME composition on.
            get { return m_isPauseInput; }
            set { m_isPauseInput = value; }
        }
        #endregion editor Package end
        private int m_CharacterLimit = 0;
        /// <summary>
        /// Set on the first handled left click; Update only turns a moved press into selecting once
        /// it is set.
        /// </summary>
        private bool haveMouseDown = false;
        /// <summary>
        /// Reset each Update and set when any mouse button edge happened this frame, so drag-moving
        /// only continues in frames without a press or release.
        /// </summary>
        private bool haveMouseOperation = false;

        /// <summary>
        /// Static, so shared by all instances; only read when a caret object is first created.
        /// </summary>
        static UnityEngine.Color32 _caretShowColor = UnityEngine.Color.black;
        static bool _needChangeColor = false;

        /// <summary>
        /// 光标插入位置在文本框下方显示的颜色.
        /// </summary>
        public static UnityEngine.Color32 CaretShowColor
        {
            get { return _caretShowColor; }
            set { _caretShowColor = value; }
        }

        /// <summary>
        /// 是否需要单独改变光标颜色.
        /// </summary>
        public static bool NeedChangeColor
        {
            get
            {
                return _needChangeColor;
            }

            set
            {
                _needChangeColor = value;
            }
        }

        /// <summary>
        /// Sets up editing. It needs a TextObjectInfo in the children, and creates a default text
        /// object when none is found. If that creation fails it returns with focus off, and the
        /// next Update disables the component. Paragraph indexes and the string are refreshed
        /// before the selection is set, because ClampPos needs text.
        /// </summary>
        protected virtual void OnEnable()
        {
            m_textInfo = GetComponentInChildren<TextObjectInfo>();
            if (m_textInfo == null)
            {
                Log.LogWarning("没有取到3D文本的数据");
                GameObject obj = FlyingText.GetObject(null, null, TextInfo.DefaultTextInfo(), false);
                if (obj == null)
                {
                    m_isFocused = false;
                    return;
                }
                obj.transform.SetParent(transform, false);

                m_textInfo = GetComponentInChildren<TextObjectInfo>();
            }
            m_text3DObjectTransform = m_textInfo.transform;
            m_textItemTransform = m_text3DObjectTransform;
            // Records the text object's start offset for RefreshCaretPosition.
            localPositionOffset = m_text3DObjectTransform.localPosition;
            // Forwards cursor type changes to onCursorChange; OnDisable removes this listener.
            CursorManager.Instance.onCaretChange.AddListener(OnCursorChange);

            // Baseline for the first AdjustBorder call, so growth is measured from the size at
            // enable time.
            m_colliderSize = GetTextSize(m_textInfo, m_textItemTransform);
            ParagraphHelper.UpdateAllParagraphIndex(ParagraphInfo);
            RefreshTextString();
            // The caret starts at the end of the text with nothing selected.
            selectionAnchorPosition = selectionFocusPosition = text.Length;
            ParseCaretLineIndex();
            m_hangCaretUpdate = false;
            m_isFocused = true;
            // Starts the blink coroutine; the argument only asks for a phase restart, and
            // visibility comes from the coroutine.
            SetCaretVisible(false);
            // Builds the caret mesh; when fillFull is set the text object is regenerated first.
            UpdateCaret(!hasSelection, m_textInfo.fillFull);
            // Places the caret under the mouse if the enabling click hit the text; the argument
            // keeps this call from deactivating the field.
            CheckMouseClick(true);

            ShowInputCursor(FlyingText.IsVertical(m_textInfo.textDirection));

            // Assumes the mouse starts over the text, so the first CheckShowInputCursor only acts
            // if it has left.
            m_prevMouseIsOverInputArea = true;
            m_isPauseInput = false;
            m_mouseDownIsClickUI = false;
            mouseInSelectWord = false;

            // If the button that enabled editing is still held over the text, selecting starts
            // without waiting for the mouse to move.
            if (Input.GetMouseButton(0) && m_textInfo.MouseIsInText(true))
            {
                m_isSelecting = true;
            }
            SetHighlightActive(true);

            // Platforms with a touch keyboard get one seeded with the current text; others get IME
            // composition turned on.
            if (TouchScreenKeyboard.isSupported)
            {
                m_keyboard = TouchScreenKeyboard.Open(text, keyboardType, false, true);
            }
            else
            {
                Input.imeCompositionMode = IMECompositionMode.On;
            }

            // Stored as the time of the last handled click, which feeds the double-click check and
            // Update's mouse-down test.
            m_prevClickTime = Time.realtimeSinceStartup;
            onEnterEdit.Invoke();
            onFocus.Invoke();
        }

        /// <summary>
        /// m_isFocused is captured before it is cleared. If DeactivateInputField already ran, it
        /// has sent onEndEdit and cleared the flag, so no second onEndEdit is sent here. It
        /// destroys the caret, drag caret and highlight objects, stops blinking and removes the
        /// text cursors.
        /// </summary>
        protected virtual void OnDisable()
        {
            bool isSend = m_isFocused;
            m_isFocused = false;
            m_isSelecting = false;
            m_isMousePress = false;
            m_keyboard = null;
            ClearHightLight();
            if (m_hightlight != null)
            {
                Destroy(m_hightlight);
                m_hightlight = null;
            }

            if (m_caretObj != null)
            {
                m_caretObj.SetActive(false);
                Destroy(m_caretObj);
                m_caretObj = null;
            }

            if (m_dragWordCaretObj != null)
            {
                m_dragWordCaretObj.SetActive(false);
                Destroy(m_dragWordCaretObj);
                m_dragWordCaretObj = null;
            }

            if (m_BlinkCoroutine != null)
            {
                StopCoroutine(m_BlinkCoroutine);
                m_BlinkCoroutine = null;
            }

            if (!CursorManager.InstanceIsNull)//这里先把引用存住，并没有获取单例
            {
                CursorManager.Instance.RemoveCursor(CursorType.InputText_H);
                CursorManager.Instance.RemoveCursor(CursorType.InputText_V);
                CursorManager.Instance.RemoveCursor(CursorType.InputText_Drag);
                CursorManager.Instance.RemoveCursor(CursorType.InputText_Forbid);

                CursorManager.Instance.onCaretChange.RemoveListener(OnCursorChange);
            }

            // Called after the caret and highlight objects have been destroyed.
            FlyingText.UnloadUnusedAssets();
            if (isSend)
            {
                SendOnSubmit();
            }
        }

        /// <summary>
        /// Only acts on Windows editor and player builds: losing focus hides the caret and stops
        /// blinking, and regaining it restarts blinking.
        /// </summary>
        protected virtual void OnApplicationFocus(bool focusStatus)
        {
            if ((Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer))
            {
                m_isApplicationFocus = focusStatus;
                SetCaretActive(focusStatus);
            }
        }

        /// <summary>
        /// Order matters. An unfocused field disables itself but still finishes this frame.
        /// SelectText extends a running selection before this frame's button edges are read, and
        /// cursor state is refreshed last.
        /// </summary>
        protected virtual void Update()
        {
            if (!m_isFocused)
            {
                enabled = false;
            }

            if (!m_isApplicationFocus)
            {
                return;
            }

            SelectText();
            
            haveMouseOperation = false;
            // A mouse-down in the same real-time instant as the last handled click is ignored.
            if (Input.GetMouseButtonDown(0))
            {
                if (m_prevClickTime != Time.realtimeSinceStartup)
                {
                    haveMouseOperation = true;
                    onMouseEvent.Invoke(true, 0);
                    m_prevArrowIsUpOrDown = false;
                    // The press only counts as a text press when it lands on the text.
                    m_isMousePress = m_textInfo.MouseIsInText(true);
                    m_mouseDownIsClickUI = IsClickUI();
                    // A click on neither the text nor a UI-layer object ends editing at once.
                    if (!m_isMousePress)
                    {
                        if (!m_mouseDownIsClickUI)
                        {
                            DeactivateInputField();
                            return;
                        }
                    }

                    // The press start point lets a later frame detect that the mouse moved while
                    // held.
                    m_mousePressDownPosition = Input.mousePosition;
                    CheckMouseClick();
                    m_prevClickTime = Time.realtimeSinceStartup;
                    haveMouseDown = true;
                    onFocus.Invoke();
                }                
            }
            
            // The right button ends editing when it is outside the text and not on a UI-layer
            // object.
            if (Input.GetMouseButtonDown(1))//!<点击鼠标右键.
            {
                haveMouseOperation = true;
                onMouseEvent.Invoke(true, 1);
                if (RightMouseButtonDownNeDeactiveInput())
                {
                    DeactivateInputField();
                }
            }

            // A release ends any drag-move first, then clears the press and selecting state.
            if (Input.GetMouseButtonUp(0))
            {
                haveMouseOperation = true;
                onMouseEvent.Invoke(false, 0);
                if (m_isDragingWord)
                {
                    EndDragSelectedWord();
                }
                m_isSelecting = false;
                m_isMousePress = false;
                m_mouseDownIsClickUI = false;
            }

            // In frames with no button edge while held, the drag-move continues.
            if (!haveMouseOperation && m_isMousePress)
            {
                if (m_isDragingWord)
                {
                    DragingSelectedWord();
                }
            }
            
            // Any movement from the press point, even a small one, switches into selecting, which
            // SelectText handles from the next frame on.
            if (haveMouseDown && m_isMousePress && !m_isSelecting)
            {
                Vector3 currentPosition = Input.mousePosition;
                if (!Mathf.Approximately(currentPosition.x, m_mousePressDownPosition.x) || !Mathf.Approximately(currentPosition.y, m_mousePressDownPosition.y) || !Mathf.Approximately(currentPosition.z, m_mousePressDownPosition.z))
                {
                    m_isSelecting = true;
                }
            }

            // Once the selection collapses the highlight is removed.
            if (!hasSelection)
            {
                ClearHightLight();
            }

            CheckShowInputCursor();
        }

        /// <summary>
        /// When the touch keyboard reports done, the whole text is selected (0..Length) so Append's
        /// Delete removes it, the keyboard text is inserted, and editing ends.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (TouchScreenKeyboard.isSupported)
            {
                if (IsFocus && m_keyboard != null)
                {
                    if (m_keyboard.done)
                    {
                        m_CaretPosition = 0;
                        m_CaretSelectPosition = text.Length;
                        AppendKeyPressed(m_keyboard.text);
                        DeactivateInputField();
                    }
                }
            }
        }

        /// <summary>
        /// Lets outside code feed IMGUI events into the key handler, which OnGUI only does itself
        /// on Windows.
        /// </summary>
        public void ProcessEvent(Event e)
        {
            KeyPressed(e);
        }

        /// <summary>
        /// Only handles Windows editor and player builds, and only KeyDown events.
        /// </summary>
        protected virtual void OnGUI()
        {            
            if ((Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer))
            {
                Event e = Event.current;
                if (e.type == EventType.KeyDown)
                {
                    // When the event has both input and composition strings while a mouse button
                    // went down this frame, it calls IME.OpenIME for the main window and drops the
                    // key.
                    if (!string.IsNullOrEmpty(Input.inputString) && !string.IsNullOrEmpty(Input.compositionString) && (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2)))
                   {
                        IME.OpenIME(Win32.GetMainHwnd());
                        return;
                    }

                    // Unless input is paused, IME composition is switched back on before each key
                    // is handled.
                    if (!m_isPauseInput)
                    {
                        if (Input.imeCompositionMode != IMECompositionMode.On)
                        {
                            Input.imeCompositionMode = IMECompositionMode.On;
                        }
                    }
                    KeyPressed(e);
                }
            }
        }

        private IEnumerator WaitEndOfFrameDeactivateInputField()
        {
            yield return new WaitForEndOfFrame();
            DeactivateInputField();
        }

        /// <summary>
        /// 取消输入.
        /// </summary>
        public void DeactivateInputField()
        {
            if (!m_isFocused)
            {
                return;
            }
            m_CaretPosition = m_CaretSelectPosition = 0;
            m_isFocused = false;
            m_isSelecting = false;
            m_isMousePress = false;

            // In fillFull mode the text object is regenerated once more after focus is dropped.
            if (m_textInfo.fillFull)
            {
                UpdateTextObject(GetObject(text));
            }

            SendOnSubmit();
        }

        /// <summary>
        /// 替换当前的文本设置.
        /// </summary>
        /// <param name="textInfo">文字信息.</param>
        /// <param name="isUpdateText">是否立即刷新文本外观.</param>
        public void SetTextObjectInfo(TextInfo textInfo, bool isUpdateText)
        {
            TextInfo.ConvertTextInfo(textInfo, m_textInfo);
            if (isUpdateText)
            {
                UpdateText();
                SendOnValueChanged();
            }
        }

        /// <summary>
        /// 检测鼠标的光标是否在3D文本对象上.
        /// </summary>
        void CheckMouseClick(bool ignoreDeactive = false)
        {
            if (IsClickUI())
            {
                return;
            }

            // See m_clickCount for how a third quick click is kept from counting as another double
            // click.
            if (Time.realtimeSinceStartup - m_prevClickTime < 0.35f)
            {
                if (++m_clickCount == 1)
                {
                    DoubleClick();
                    m_clickCount = -1;
                    return;
                }
            }
            m_clickCount = 0;
            
            bool isMouseInInputArea = true;
            bool isMouseInText3dItem = false;
            // Hits are sorted nearest first. Hits without the text tag are skipped when tagging is
            // on. The text item itself sets the flag, and the first remaining hit that is neither
            // the item nor its child stops the scan.
            Ray mouseRay = Text3DSetting.TextCamera.ScreenPointToRay(Tools.CorrectScreenPoint(Input.mousePosition));
            RaycastHit[] hits = Physics.RaycastAll(mouseRay);
            Array.Sort(hits, (x, y) => x.distance.CompareTo(y.distance));
            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit hit = hits[i];
                if (!(Text3DSetting.CanSetTagAndLayer && !hit.transform.CompareTag(Text3DSetting.TextTag)))
                {
                    if (hit.transform == m_textItemTransform)
                    {
                        isMouseInText3dItem = true;
                    }
                    else
                    {
                        if (!hit.transform.IsChildOf(m_textItemTransform))
                        {
                            break;
                        }
                    }
                }
            }
            // On a text hit the local flag is cleared so the deactivation below cannot run.
            if (isMouseInInputArea && isMouseInText3dItem)
            {
                if (!IsHoverUI())
                {
                    int mousePositionWord;
                    GetMousePositionWordIndex(out m_caretWordInfo, out mousePositionWord, true);
                    // A click inside the current selection starts moving it; any other click moves
                    // the caret there.
                    if (!m_isDragingWord && CheckMouseInSelectedWord(mousePositionWord, m_caretWordInfo, selectionAnchorPosition, selectionFocusPosition))
                    {
                        BeginDragSelectedWord();
                    }
                    else
                    {
                        SetCaretShowInMousePosition(mousePositionWord);
                    }
                }
                isMouseInInputArea = false;
            }
            // When the text was not hit, deactivation depends on IsHoverUI finding a UI-layer
            // object under the pointer.
            if (isMouseInInputArea)
            {
                isMouseInInputArea = IsHoverUI();
            }

            if (isMouseInInputArea && !ignoreDeactive)
            {
                DeactivateInputField();
            }
        }
        
        /// <summary>
        /// 鼠标双击文本时执行的逻辑.
        /// </summary>
        protected virtual void DoubleClick()
        {
            TextObjectInfo.FindWordInfo clickWordInfo;
            if (ParseMousePositionWord(m_textItemTransform, out clickWordInfo))
            {
                if (clickWordInfo.isMousePositionWord && clickWordInfo.wordInfo.charType == CharType.Formula)
                {
                    Debug.LogError("点击了公式，打开公式编辑器中...");
                    return;
                }

                if (clickWordInfo.wordInfo != null)
                {
                    LineInfo lineInfo = null;
                    for (int i = 0; i < m_textInfo.lineInfos.Count; i++)
                    {
                        if (m_textInfo.lineInfos[i].wordInfos.Contains(clickWordInfo.wordInfo))
                        {
                            lineInfo = m_textInfo.lineInfos[i];
                            break;
                        }
                    }
                    if (lineInfo != null && lineInfo.wordInfos.Count > 0)
                    {
                        WordInfo first = lineInfo.wordInfos[0];
                        WordInfo end = lineInfo.wordInfos[lineInfo.wordInfos.Count - 1];
                        selectionFocusPosition = end.index + 1;
                        selectionAnchorPosition = first.index;
                    }
                    // Reports the double click through onStatisticKeyPress.
                    onStatisticKeyPress.Invoke((KeyCode)999, false, false);
                }
            }
        }

        /// <summary>
        /// 在鼠标位置显示光标.
        /// </summary>
        /// <param name="mousePositionWordIndex"></param>
        protected virtual void SetCaretShowInMousePosition(int mousePositionWordIndex)
        {
            if (mousePositionWordIndex > -1)
            {
                if (mousePositionWordIndex != selectionAnchorPosition)
                {
                    ClearInputRichTagEffect();
                }
                selectionAnchorPosition = selectionFocusPosition = mousePositionWordIndex;
                UpdateCaret(true, false);
                SetCaretVisible(true);
            }
        }

        /// <summary>
        /// Gives -1 when no word is under the mouse. On a word's right half it gives index + 1, so
        /// the right half of character 4 yields caret 5. With setCaretData the hit also becomes the
        /// caret word info.
        /// </summary>
        public virtual void GetMousePositionWordIndex(out TextObjectInfo.FindWordInfo clickWordInfo, out int mousePositionWordIndex, bool setCaretData = false)
        {
            mousePositionWordIndex = -1;
            if (ParseMousePositionWord(m_textItemTransform, out clickWordInfo))
            {
                if (setCaretData)
                {
                    m_caretWordInfo = clickWordInfo;
                }
                if (clickWordInfo.wordInfo != null)
                {
                    mousePositionWordIndex = clickWordInfo.wordInfo.index;
                    if (mousePositionWordIndex > -1)
                    {
                        if (clickWordInfo.isWordRight)
                        {
                            mousePositionWordIndex++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when GetMouseWord found a word for the given transform.
        /// </summary>
        protected virtual bool ParseMousePositionWord(Transform tran, out TextObjectInfo.FindWordInfo clickWordInfo)
        {
            clickWordInfo = m_textInfo.GetMouseWord(tran, false);
            return clickWordInfo.wordInfo != null;
        }

        /// <summary>
        /// 判断点击操作是否UI上.
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsClickUI()
        {
            bool result = false;

            List<RaycastResult> results = GetPointerOverUIObject();
            for (int i = 0; i < results.Count; i++)
            {
                RaycastResult raycastResult = results[i];
                if (raycastResult.gameObject != null && raycastResult.gameObject.layer == LayerID.LayerUI)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Limits to [0, 1]: -0.2 gives 0 and 1.3 gives 1.
        /// </summary>
        protected float ClampRatio(float ratio)
        {
            if (ratio < 0f) ratio = 0f;
            else if (ratio > 1f) ratio = 1f;
            return ratio;
        }
    
        /// <summary>
        /// 开始拖选文本.
        /// </summary>
        protected virtual void BeginDragSelectedWord()
        {
            m_isDragingWord = true;
            CursorManager.Instance.EnqueueCursor(CursorType.InputText_Drag, ObjectPool<Texture2D>.Get(StringDefine.CURSOR_INPUT_DRAG), Vector2.zero, CursorMode.Auto);
            CursorManager.Instance.RemoveCursor(CursorType.InputText_H);
            CursorManager.Instance.RemoveCursor(CursorType.InputText_V);
            
            onDragStart.Invoke();
        }

        /// <summary>
        /// 拖动时选择的文本内容.
        /// </summary>
        protected virtual void DragingSelectedWord()
        {
            if (IsHoverUI())
            {
                if (!CursorManager.Instance.IsShowCursor(CursorType.InputText_Forbid))
                {
                    Texture2D cursTex = ObjectPool<Texture2D>.Get(StringDefine.CURSOR_FORBID);
                    CursorManager.Instance.ShowCursorRightNow(CursorType.InputText_Forbid, cursTex, new Vector2(cursTex.width * 0.5f, cursTex.height * 0.5f), CursorMode.Auto);
                }
            }
            else
            {
                CursorManager.Instance.RemoveCursor(CursorType.InputText_Forbid);
                if (!CursorManager.Instance.IsShowCursor(CursorType.InputText_Drag))
                {
                    CursorManager.Instance.ShowCursorRightNow(CursorType.InputText_Drag, ObjectPool<Texture2D>.Get(StringDefine.CURSOR_INPUT_DRAG), new Vector2(0, 0), CursorMode.Auto);
                }

                if (CheckMouseInInputArea())
                {
                    TextObjectInfo.FindWordInfo clickWordInfo;
                    int mousePositionWord;
                    GetMousePositionWordIndex(out clickWordInfo, out mousePositionWord, true);
                    if (mousePositionWord > -1)
                    {
                        // The gray drop caret reuses its own object through CreateCaret; it is
                        // separate from m_caretObj.
                        m_dragWordCaretObj = CreateCaret(m_dragWordCaretObj, mousePositionWord, new Color32(128, 128, 128, 255));
                    }
                }
                else
                {//拖动出这个文本的话，就把光标隐藏了
                    SetActive(m_dragWordCaretObj, false);
                }
            }
            onDrag.Invoke();
        }

        /// <summary>
        /// 结束拖动文本重新插入.已经前提，当前拖动的文本在此文本内部.
        /// </summary>
        protected virtual void EndDragSelectedWord()
        {
            m_isDragingWord = false;
            if (m_dragWordCaretObj != null)
            {
                Destroy(m_dragWordCaretObj);
                m_dragWordCaretObj = null;
            }

            CursorManager.Instance.RemoveCursor(CursorType.InputText_Drag);
            CursorManager.Instance.RemoveCursor(CursorType.InputText_Forbid);

            if (!IsHoverUI())
            {
                bool mouseInText = CheckMouseInInputArea();
                int anchor = selectionAnchorPosition;
                int focus = selectionFocusPosition;
                // The range is put in ascending order for the paragraph calls and the drop logic.
                if (anchor > focus)
                {
                    int tmpAnchor = anchor;
                    anchor = focus;
                    focus = tmpAnchor;
                }
                string copySelectText = selectText;
                if (mouseInText)
                {//拖动选择的文本又回到了此文本框.
                    onDragInStart.Invoke();
                    TextObjectInfo.FindWordInfo hasWordFind;//包含Index属性可能有问题.
                    int mousePositionWord;
                    GetMousePositionWordIndex(out hasWordFind, out mousePositionWord, true);
                    bool isNewLine = hasWordFind.wordInfo != null && hasWordFind.wordInfo.character == '\n';
                    bool hasCaretFind = false;
                    bool isSelfDrag = true;

                    if (!CheckMouseInSelectedWord(mousePositionWord, hasWordFind, anchor, focus))
                    {//插入选择的文本
                        // Since the drop point is outside the selection, a value below the focus
                        // means it lies before the selection.
                        bool isSelectRight = mousePositionWord < focus ? true : false;

                        Paragraph caretParagraph;
                        int caretParagraphIndex;
                        if (GetCaretParagraph(mousePositionWord, out caretParagraph, out caretParagraphIndex))
                        {
                            if (caretParagraph.charInfos[caretParagraphIndex].charStr == '\n')
                            {
                                hasCaretFind = true;
                            }
                        }
                        else if (isNewLine)
                        {
                            Paragraph tempParagraph;
                            int tempParagraphIndex;
                            if (ParagraphHelper.GetCaretParagraph(ParagraphInfo, mousePositionWord, out tempParagraph, out tempParagraphIndex))
                            {
                                caretParagraph = new Paragraph();
                                caretParagraph.CopyAttributeFrom(tempParagraph);
                                caretParagraphIndex = 0;
                                ParagraphInfo.Add(caretParagraph);
                                ParagraphHelper.UpdateAllParagraphIndex(ParagraphInfo);

                                hasCaretFind = true;
                            }
                        }

                        // The dragged characters are read before any change, while anchor and
                        // focus still address them.
                        List<CharInfo> dragCharInfo = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, anchor, focus);
                        // The text goes after the found character, except at position 0 or on a
                        // found newline, where it goes before.
                        int insertIndex = (mousePositionWord == 0 || hasCaretFind) ? caretParagraphIndex : caretParagraphIndex + 1;
                        if (insertIndex != 0)
                        {
                            // A drop on the left half of a paragraph's first character inserts at
                            // that paragraph's start.
                            if (!hasWordFind.isWordRight && caretParagraph.charInfos[0] == hasWordFind.wordInfo.charInfo)
                            {
                                insertIndex = 0;
                            }
                        }
                        // The step order keeps indices valid, since each step only changes text
                        // after the other's position. A drop before the selection deletes first,
                        // which leaves the earlier insertion point untouched. A drop after it
                        // inserts first, which leaves the earlier range untouched.
                        if (isSelectRight)
                        {
                            ParagraphHelper.DeleteRangeCharInfo(ParagraphInfo, anchor, focus, false);
                            caretParagraph.InsertCharInfo(dragCharInfo, insertIndex);
                        }
                        else
                        {
                            caretParagraph.InsertCharInfo(dragCharInfo, insertIndex);
                            ParagraphHelper.DeleteRangeCharInfo(ParagraphInfo, anchor, focus, true);
                        }

                        // Empty paragraphs are removed and mergeable ones joined before the string
                        // is refreshed from them.
                        ParagraphHelper.RemoveUnUseParagraph(ParagraphInfo);
                        ParagraphHelper.AutoMergeParagraph(ParagraphInfo);
                        ParagraphHelper.LogParagraph(ParagraphInfo);
                        RefreshTextString();

                        ParagraphHelper.UpdateTextNumber(ParagraphInfo);

                        // Only the length is used. Moving text keeps the total length, so old
                        // anchor and focus still span exactly the dragged length.
                        string selectIssueString = selectText;
                        int finalAnchor, finalFocus;
                        // Drop before: "abcdef" with "de" (3..5) dropped at 1 becomes "adebcf",
                        // with selection 1..3. Drop after: "bc" (1..3) dropped at 5 becomes
                        // "adebcf", with selection 5-2=3 to 5.
                        if (isSelectRight)
                        {
                            finalAnchor = mousePositionWord;
                            finalFocus = finalAnchor + selectIssueString.Length;
                        }
                        else
                        {
                            finalAnchor = mousePositionWord - selectIssueString.Length;
                            finalFocus = finalAnchor + selectIssueString.Length;
                        }
                        selectionFocusPosition = finalFocus;
                        selectionAnchorPosition = finalAnchor;
                        SendOnValueChangedAndUpdateLabel();
                    }
                    else
                    {//在选中的文本内部
                        // Dropped inside its own selection: nothing moves and the caret goes to
                        // the drop point.
                        isSelfDrag = false;
                        SetCaretShowInMousePosition(mousePositionWord);
                    }
                    SetCaretVisible(true);
                    GenerateHightlight();
                    onDragInEnd.Invoke(isSelfDrag);
                }
                else
                {
                    // The range handed out is the ordered one; removing the text is left to the
                    // listener.
                    onDragOut.Invoke(copySelectText, anchor, focus);
                    DeactivateInputField();
                }
            }

            // Raised on every release, after the outcome-specific events.
            onDragEnd.Invoke();
        }

        /// <summary>
        /// 检测鼠标是否在此文本内部.
        /// </summary>
        /// <returns></returns>
        protected virtual bool CheckMouseInInputArea()
        {
            bool isMouseInInputArea = false;
            Ray mouseRay = Text3DSetting.TextCamera.ScreenPointToRay(Tools.CorrectScreenPoint(Input.mousePosition));
            RaycastHit[] hits = Physics.RaycastAll(mouseRay);
            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit hit = hits[i];
                if (!(Text3DSetting.CanSetTagAndLayer && !hit.transform.CompareTag(Text3DSetting.TextTag)))
                {
                    if (hit.transform == m_textItemTransform)
                    {
                        isMouseInInputArea = true;
                        break;
                    }
                }
            }
            return isMouseInInputArea;
        }

        /// <summary>
        /// True when a caret index lies inside the ordered selection, using the mouse side at the
        /// edges. For selection 2..5: left half of character 2 (index 2) is inside, right half of
        /// character 1 (index 2) is outside. Right half of character 4 (index 5) is inside, left
        /// half of character 5 (index 5) is outside. An empty selection gives false.
        /// </summary>
        public virtual bool CheckMouseInSelectedWord(int newCaretPosition, TextObjectInfo.FindWordInfo wordInfo, int selectAnchor, int selectFocus)
        {
            bool result = false;
            if (selectAnchor != selectFocus)
            {
                if (selectAnchor > selectFocus)
                {//从后往前拖动选择
                    int tmpAnchor = selectAnchor;
                    selectAnchor = selectFocus;
                    selectFocus = tmpAnchor;
                }
                if (((newCaretPosition == selectAnchor && !wordInfo.isWordRight) || newCaretPosition > selectAnchor)
                    && ((newCaretPosition == selectFocus && wordInfo.isWordRight) || newCaretPosition < selectFocus))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 插入文本.
        /// </summary>
        /// <param name="input"></param>
        [Obsolete("Please use Append(string input) replace.")]
        public void InsertString(string input)
        {
            Append(input);
        }

        /// <summary>
        /// 插入字符.
        /// </summary>
        /// <param name="c"></param>
        public void InsertChar(char c)
        {
            if (IsValidChar(c))
            {
                if (c >= ' ')
                {
                    if (m_waitAppendString.Length == 0)
                    {
                        StartCoroutine(WaitInsertString());
                    }
                    m_waitAppendString.Append(c);
                }
                else
                {
                    Append(c);
                }
            }
        }

        /// <summary>
        /// Clears the pending input style, then reads the clipboard. Without CharInfo data the
        /// plain string goes through the typed-input path, including the veto and onInputChar.
        /// </summary>
        public void DoPaste()
        {
            ClearInputRichTagEffect();
            string clipboardStr;
            List<CharInfo> characters;
            TextClipboard.GetClipboard(out clipboardStr, out characters);
            // Carriage returns are removed, so CRLF line ends become single LF.
            clipboardStr = clipboardStr.Replace("\r", "");

            if (characters == null || characters.Count == 0)
            {
                AppendKeyPressed(clipboardStr);
            }
            else
            {
                for (int i = 0; i < characters.Count; )
                {
                    if (characters[i].richInfo.characterSpacing == 13f)
                    {//这个属性值是HtmlParse.cs里面自定义的，专门用来传递image的信息.
                        characters.RemoveAt(i);
                    }
                    else
                    {
                        ++i;
                    }
                }
                
                // Pasted characters that already carry a hyperlink keep it. Otherwise, every
                // pasted character gets the hyperlink info of the character at the caret when
                // IsCanSetHyperlink allows it, or an empty CharHyperlinkInfo. All of them share
                // that one instance.
                bool hasHyperlink = false;
                for (int i = 0; i < characters.Count; i++)
                {
                    if (characters[i].hasHyperlink)
                    {
                        hasHyperlink = true;
                        break;
                    }
                }
                if (!hasHyperlink)
                {
                    bool canSetHyperlink = IsCanSetHyperlink();
                    CharHyperlinkInfo hyperlinkInfo = new CharHyperlinkInfo();
                    if (canSetHyperlink)
                    {
                        CharInfo charData = ParagraphHelper.GetCaretCharInfo(ParagraphInfo, selectionAnchorPosition);
                        if (charData != null)
                        {
                            hyperlinkInfo = charData.hyperlinkInfo;
                        }
                    }
                    for (int i = 0; i < characters.Count; i++)
                    {
                        characters[i].hyperlinkInfo = hyperlinkInfo;
                    }
                }
                Append(characters);
            }            
        }

        /// <summary>
        /// Inserts the given characters as they are, with none of the filtering or hyperlink
        /// handling of the clipboard overload.
        /// </summary>
        public void DoPaste(List<CharInfo> charInfoList)
        {
            ClearInputRichTagEffect();
            Append(charInfoList);
        }

        public void DoBackspaceDelete()
        {
            Backspace();
        }

        /// <summary>
        /// Turns one IMGUI key event into an edit, a caret move or a character. On macOS the
        /// Command key counts as ctrl. Ctrl+C/V/X return here without editing, which only keeps
        /// them from being typed as characters.
        /// </summary>
        protected EditState KeyPressed(Event evt)
        {
            if (m_isPauseInput)
            {
                return EditState.Finish;
            }
            
            var currentEventModifiers = evt.modifiers;
            RuntimePlatform rp = Application.platform;
            bool ctrl = (rp == RuntimePlatform.OSXEditor || rp == RuntimePlatform.OSXPlayer) ? ((currentEventModifiers & EventModifiers.Command) != 0) : ((currentEventModifiers & EventModifiers.Control) != 0);
            bool shift = (currentEventModifiers & EventModifiers.Shift) != 0;
            bool alt = (currentEventModifiers & EventModifiers.Alt) != 0;
            bool ctrlOnly = ctrl && !alt && !shift;

            switch (evt.keyCode)
            {
                case KeyCode.Backspace:
                    {
                        // Nothing to delete at position 0 without a selection; the statistic event
                        // is still raised.
                        bool continueAction = hasSelection || selectionAnchorPosition > 0;
                        if (continueAction)
                        {
                            if (onStartKeyboardInput != null)
                            {
                                continueAction = onStartKeyboardInput();
                            }
                        }
                        if (continueAction)
                        {
                            DoBackspaceDelete();
                            onEndKeyboardInput.Invoke();
                        }
                        onStatisticKeyPress.Invoke(KeyCode.Backspace, shift, ctrl);
                        return EditState.Continue;
                    }
                case KeyCode.Delete:
                    {
                        // Same rule at the end of the text, where there is no character after the
                        // caret.
                        bool continueAction = hasSelection || selectionAnchorPosition < text.Length;
                        if (continueAction)
                        {
                            if (onStartKeyboardInput != null)
                            {
                                continueAction = onStartKeyboardInput();
                            }
                        }
                        if (continueAction)
                        {
                            ForwardSpace();
                            onEndKeyboardInput.Invoke();
                        }
                        onStatisticKeyPress.Invoke(KeyCode.Delete, shift, ctrl);
                        return EditState.Continue;
                    }
                case KeyCode.Home:
                    HomeKey(shift, ctrl);
                    onStatisticKeyPress.Invoke(KeyCode.Home, shift, ctrl);
                    return EditState.Continue;
                case KeyCode.End:
                    EndKey(shift, ctrl);
                    onStatisticKeyPress.Invoke(KeyCode.End, shift, ctrl);
                    return EditState.Continue;
                // Ctrl+A with shift or alt also held does not select all and falls through to
                // character handling.
                case KeyCode.A:
                    if (ctrlOnly)
                    {
                        SelectAll();
                        onStatisticKeyPress.Invoke(KeyCode.A, shift, ctrl);
                        return EditState.Continue;
                    }
                    break;
                case KeyCode.C:
                    if (ctrlOnly)
                    {
                        return EditState.Continue;
                    }
                    break;
                case KeyCode.V:
                    if (ctrlOnly)
                    {
                        return EditState.Continue;
                    }
                    break;
                case KeyCode.X:
                    if (ctrlOnly)
                    {
                        return EditState.Continue;
                    }
                    break;
                // Arrow keys map to move methods by text direction. Horizontal, and any unlisted
                // direction, use the keys as is. Vertical, Rotate90 and Accumulation map
                // Right→MoveUp, Left→MoveDown, Up→MoveLeft and Down→MoveRight. Rotate270 maps
                // Right→MoveDown, Left→MoveUp, Up→MoveRight and Down→MoveLeft. Each arrow first
                // drops the pending input style.
                case KeyCode.RightArrow:
                    ClearInputRichTagEffect();
                    switch (textDirection)
                    {
                        default:
                        case TextDirection.Horizontal:
                            {
                                MoveRight(shift, ctrl);
                                break;
                            }
                        case TextDirection.Vertical:
                        case TextDirection.Rotate90:
                        case TextDirection.Accumulation:
                            {
                                MoveUp(shift, ctrl);
                                break;
                            }
                        case TextDirection.Rotate270:
                            {
                                MoveDown(shift, ctrl);
                                break;
                            }
                    }
                    return EditState.Continue;
                case KeyCode.LeftArrow:
                    ClearInputRichTagEffect();
                    switch (textDirection)
                    {
                        default:
                        case TextDirection.Horizontal:
                            {
                                MoveLeft(shift, ctrl);
                                break;
                            }
                        case TextDirection.Vertical:
                        case TextDirection.Rotate90:
                        case TextDirection.Accumulation:
                            {
                                MoveDown(shift, ctrl);
                                break;
                            }
                        case TextDirection.Rotate270:
                            {
                                MoveUp(shift, ctrl);
                                break;
                            }
                    }
                    return EditState.Continue;
                case KeyCode.UpArrow:
                    ClearInputRichTagEffect();
                    switch (textDirection)
                    {
                        default:
                        case TextDirection.Horizontal:
                            {
                                MoveUp(shift, ctrl);
                                break;
                            }
                        case TextDirection.Vertical:
                        case TextDirection.Rotate90:
                        case TextDirection.Accumulation:
                            {
                                MoveLeft(shift, ctrl);
                                break;
                            }
                        case TextDirection.Rotate270:
                            {
                                MoveRight(shift, ctrl);
                                break;
                            }
                    }
                    return EditState.Continue;
                case KeyCode.DownArrow:
                    ClearInputRichTagEffect();
                    switch (textDirection)
                    {
                        default:
                        case TextDirection.Horizontal:
                            {
                                MoveDown(shift, ctrl);
                                break;
                            }
                        case TextDirection.Vertical:
                        case TextDirection.Rotate90:
                        case TextDirection.Accumulation:
                            {
                                MoveRight(shift, ctrl);
                                break;
                            }
                        case TextDirection.Rotate270:
                            {
                                MoveLeft(shift, ctrl);
                                break;
                            }
                    }
                    return EditState.Continue;
                // These keys insert nothing from this event. A '\r' or '\n' character arriving in
                // an event with another key code is still inserted below.
                case KeyCode.Return:
                case KeyCode.KeypadEnter:
                    if (evt.keyCode == KeyCode.KeypadEnter)
                    {
                        onStatisticKeyPress.Invoke(KeyCode.KeypadEnter, shift, ctrl);
                    }
                    return EditState.Finish;
                case KeyCode.Escape:
                    onStatisticKeyPress.Invoke(KeyCode.Escape, shift, ctrl);
                    return EditState.Finish;
            }

            char c = evt.character;

            // Replace CR with LF (Windows HTML editing puts in CR but does not display it)
            if (c == '\r' || c == 3)
                c = '\n';

            // Only NUL and DEL are rejected. Characters from space upward are buffered, so "ab"
            // typed in one frame becomes one append of "ab"; lower control characters are inserted
            // at once.
            if (IsValidChar(c))
            {
                if (c >= ' ')
                {
                    if (m_waitAppendString.Length == 0)
                    {
                        StartCoroutine(WaitInsertString());
                    }
                    m_waitAppendString.Append(c);
                }
                else
                {
                    Append(c);
                }
            }
            m_prevArrowIsUpOrDown = false;
            return EditState.Continue;
        }

        /// <summary>
        /// Flushes the buffer once at the end of the frame, then starts a fresh builder for later
        /// keys.
        /// </summary>
        private IEnumerator WaitInsertString()
        {
            yield return new WaitForEndOfFrame();
            if (m_waitAppendString.Length > 0)
            {
                AppendKeyPressed(m_waitAppendString.ToString());
                m_waitAppendString = new StringBuilder();
            }
        }

        /// <summary>
        /// 退格键,此方法刷新文本.
        /// </summary>
        protected virtual void Backspace()
        {
            if (hasSelection)
            {
                Delete();
                SendOnValueChangedAndUpdateLabel();
                onSelectChange.Invoke(selectionAnchorPosition, selectionFocusPosition);
            }
            else
            {
                if (selectionAnchorPosition > 0)
                {
                    Paragraph caretParagraph;
                    int inParagraphIndex;
                    if (ParagraphHelper.GetCaretParagraph(ParagraphInfo, selectionAnchorPosition, out caretParagraph, out inParagraphIndex))
                    {
                        CharInfo charInfo = caretParagraph.charInfos[inParagraphIndex];
                        caretParagraph.DeleteCharInfo(inParagraphIndex, inParagraphIndex + 1);
                        ParagraphHelper.RemoveUnUseParagraph(ParagraphInfo);
                        ParagraphHelper.AutoMergeParagraph(ParagraphInfo);
                        RefreshTextString();
                        selectionAnchorPosition = selectionFocusPosition = selectionAnchorPosition - 1;
                        // For example, after deleting a bold 'x', the next typed characters are
                        // bold until the caret moves.
                        AddInputRichTagInfo(caretParagraph, charInfo);
                        SendOnValueChangedAndUpdateLabel();
                        ParagraphHelper.LogParagraph(ParagraphInfo);
                        ParagraphHelper.UpdateTextNumber(ParagraphInfo);
                    }
                }
            }
        }

        /// <summary>
        /// 删除键，此方法刷新文本.
        /// </summary>
        protected virtual void ForwardSpace()
        {
            if (hasSelection)
            {
                Delete();
                SendOnValueChangedAndUpdateLabel();
                onSelectChange.Invoke(selectionAnchorPosition, selectionFocusPosition);
            }
            else
            {
                if (selectionAnchorPosition < text.Length)
                {
                    Paragraph caretParagraph;
                    int inParagraphIndex;
                    if (ParagraphHelper.GetCaretParagraph(ParagraphInfo, selectionAnchorPosition + 1, out caretParagraph, out inParagraphIndex))
                    {
                        CharInfo charInfo = caretParagraph.charInfos[inParagraphIndex];
                        caretParagraph.DeleteCharInfo(inParagraphIndex, inParagraphIndex + 1);
                        ParagraphHelper.RemoveUnUseParagraph(ParagraphInfo);
                        ParagraphHelper.AutoMergeParagraph(ParagraphInfo);
                        RefreshTextString();
                        selectionFocusPosition = selectionAnchorPosition;
                        AddInputRichTagInfo(caretParagraph, charInfo);
                        SendOnValueChangedAndUpdateLabel();
                        ParagraphHelper.LogParagraph(ParagraphInfo);
                        ParagraphHelper.UpdateTextNumber(ParagraphInfo);
                    }
                }
            }
        }
        
        /// <summary>
        /// 光标移动到文本开始位置，用于Ctrl + Home按键.
        /// </summary>
        /// <param name="shift"></param>
        public virtual void MoveTextStart(bool shift)
        {
            int position = 0;
            MoveCaretTo(shift, position, true);
        }

        private static string clipboard
        {
            get { return GUIUtility.systemCopyBuffer; }
            set { GUIUtility.systemCopyBuffer = value; }
        }

        /// <summary>
        /// 光标移到文本末端，用于Ctrl + End按键.
        /// </summary>
        /// <param name="shift"></param>
        public virtual void MoveTextEnd(bool shift)
        {
            int position = text.Length;
            MoveCaretTo(shift, position, true);
        }

        /// <summary>
        /// 光标移动到指定位置.
        /// </summary>
        /// <param name="shift"></param>
        /// <param name="position"></param>
        /// <param name="parseCaret"> </param>
        /// <returns></returns>
        public virtual void MoveCaretTo(bool shift, int position, bool parseCaret)
        {
            if (shift)
            {
                selectionFocusPosition = position;
                if (hasSelection)
                {
                    GenerateHightlight();
                    onSelectChange.Invoke(selectionAnchorPosition, selectionFocusPosition);
                }
            }
            else
            {
                selectionAnchorPosition = selectionFocusPosition = position;
                if (parseCaret)
                {
                    ParseCaretLineIndex();
                }
                UpdateCaret(true, false);
            }
        }

        /// <summary>
        /// Home快捷键.
        /// </summary>
        /// <param name="shift"></param>
        /// <param name="ctrl"></param>
        protected virtual void HomeKey(bool shift, bool ctrl)
        {
            ClearInputRichTagEffect();
            if (ctrl)
            {
                MoveTextStart(shift);
            }
            else
            {
                if (m_caretWordInfo.lineIndex >= 0 && m_caretWordInfo.lineIndex < m_textInfo.lineInfos.Count)
                {
                    LineInfo lineInfo = m_textInfo.lineInfos[m_caretWordInfo.lineIndex];
                    if (lineInfo != null)
                    {
                        bool isEndLine = lineInfo.index + 1 == m_textInfo.lineInfos.Count;
                        bool isNewLineChar = m_caretWordInfo.isWordRight && lineInfo.wordInfos[m_caretWordInfo.lineWordIndex].character == '\n';
                        if (isEndLine && isNewLineChar)
                        {
                            return;
                        }
                        if (lineInfo.wordInfos.Count > 0)
                        {
                            int index = lineInfo.wordInfos[0].index;
                            MoveCaretTo(shift, index, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// End快捷键.
        /// </summary>
        /// <param name="shift"></param>
        /// <param name="ctrl"></param>
        protected virtual void EndKey(bool shift, bool ctrl)
        {
            ClearInputRichTagEffect();
            if (ctrl)
            {
                MoveTextEnd(shift);
            }
            else
            {
                if (m_caretWordInfo.lineIndex >= 0 && m_caretWordInfo.lineIndex < m_textInfo.lineInfos.Count)
                {
                    LineInfo lineInfo = m_textInfo.lineInfos[m_caretWordInfo.lineIndex];
                    if (lineInfo != null && lineInfo.wordInfos.Count > 0)
                    {
                        WordInfo end = lineInfo.wordInfos[lineInfo.wordInfos.Count - 1];
                        bool isEndLine = lineInfo.index + 1 == m_textInfo.lineInfos.Count;
                        bool isNewLineChar = m_caretWordInfo.isWordRight && lineInfo.wordInfos[m_caretWordInfo.lineWordIndex].character == '\n';
                        if ((isEndLine && isNewLineChar) || (lineInfo.wordInfos.Count == 1 && end.character == '\n'))
                        {
                            return;
                        }
                        // For a line ending in a newline the index lands after that newline, with
                        // isWordRight false. ParseCaretPosition uses that side flag when choosing
                        // where to draw the caret.
                        m_caretWordInfo.isWordRight = end.character != '\n';
                        m_caretWordInfo.lineWordIndex = lineInfo.wordInfos.Count - 1;
                        m_caretWordInfo.wordInfo = end;
                        int index = end.index + 1;
                        MoveCaretTo(shift, index, false);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the anchor to the end and the focus to 0, so the range is reversed. It regenerates
        /// the text object. With empty text both ends are 0, so the caret is rebuilt and no event
        /// fires.
        /// </summary>
        public virtual void SelectAll()
        {
            selectionFocusPosition = 0;
            selectionAnchorPosition = text.Length;
            UpdateCaret(!hasSelection, true);
            if (hasSelection)
            {
                onSelectChange.Invoke(selectionAnchorPosition, selectionFocusPosition);
            }
        }

        /// <summary>
        /// 从数据中获取文本信息.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetSelectedString()
        {
            if (!hasSelection)
                return "";

            List<CharInfo> charInfoList = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, selectionAnchorPosition, selectionFocusPosition);
            StringBuilder text = new StringBuilder();
            List<RichTextTagType> ableRichTag = new List<RichTextTagType>(12);
            for (int i = 0; i < charInfoList.Count; i++)
            {
                ableRichTag.Clear();

                CharInfo ci = charInfoList[i];

                text.Append(CmdRichText.GetHeadTag(RichTextTagType.FontType, ((object)(ci.richInfo.fontFamilyName)).ToString()));
                ableRichTag.Insert(0, RichTextTagType.FontType);

                text.Append(CmdRichText.GetHeadTag(RichTextTagType.Size, (ci.richInfo.size).ToString()));
                ableRichTag.Insert(0, RichTextTagType.Size);

                text.Append(CmdRichText.GetHeadTag(RichTextTagType.Color, MathfHelper.EncodeColor(ci.richInfo.color)));
                ableRichTag.Insert(0, RichTextTagType.Color);

                text.Append(CmdRichText.GetHeadTag(RichTextTagType.Kerning, (ci.richInfo.characterSpacing).ToString()));
                ableRichTag.Insert(0, RichTextTagType.Kerning);

                text.Append(CmdRichText.GetHeadTag(RichTextTagType.Depth, (ci.richInfo.depth).ToString()));
                ableRichTag.Insert(0, RichTextTagType.Depth);

                text.Append(CmdRichText.GetHeadTag(RichTextTagType.SupSub, (ci.richInfo.supSubOffsetPercent).ToString()));
                ableRichTag.Insert(0, RichTextTagType.SupSub);

                if (ci.richInfo.isBold)
                {
                    text.Append(CmdRichText.GetHeadTag(RichTextTagType.Bold, (ci.richInfo.depth).ToString()));
                    ableRichTag.Insert(0, RichTextTagType.Bold);
                }
                if (ci.richInfo.isItalic)
                {
                    text.Append(CmdRichText.GetHeadTag(RichTextTagType.Italic, (ci.richInfo.depth).ToString()));
                    ableRichTag.Insert(0, RichTextTagType.Italic);
                }
                if (ci.richInfo.isShadow)
                {
                    text.Append(CmdRichText.GetHeadTag(RichTextTagType.Shadow, (ci.richInfo.depth).ToString()));
                    ableRichTag.Insert(0, RichTextTagType.Shadow);
                }
                if (ci.richInfo.isStrike)
                {
                    text.Append(CmdRichText.GetHeadTag(RichTextTagType.Strike, (ci.richInfo.depth).ToString()));
                    ableRichTag.Insert(0, RichTextTagType.Strike);
                }
                if (ci.richInfo.supSubOffsetPercent < 0)
                {
                    text.Append(CmdRichText.GetHeadTag(RichTextTagType.Sub, (ci.richInfo.depth).ToString()));
                    ableRichTag.Insert(0, RichTextTagType.Sub);
                }
                if (ci.richInfo.supSubOffsetPercent > 0)
                {
                    text.Append(CmdRichText.GetHeadTag(RichTextTagType.Sup, (ci.richInfo.depth).ToString()));
                    ableRichTag.Insert(0, RichTextTagType.Sup);
                }
                if (ci.richInfo.isUnderline)
                {
                    text.Append(CmdRichText.GetHeadTag(RichTextTagType.Underline, (ci.richInfo.depth).ToString()));
                    ableRichTag.Insert(0, RichTextTagType.Underline);
                }
                if (ci.richInfo.wordArtType != WordArtType.None)
                {
                    text.Append(CmdRichText.GetHeadTag(RichTextTagType.WordArtType, ((int)ci.richInfo.wordArtType).ToString()));
                    ableRichTag.Insert(0, RichTextTagType.WordArtType);
                }

                char tagChar = ci.charStr;

                // Angle brackets in the content are replaced by control characters before
                // EncodeUserTag, so they are not read as tag delimiters.
                if (tagChar == '<')
                {
                    tagChar = '\u0004';
                }
                else if (tagChar == '>')
                {
                    tagChar = '\u0005';
                }

                text.Append(CmdRichText.EncodeUserTag(tagChar));

                for (int j = 0; j < ableRichTag.Count; j++)
                {
                    text.Append(CmdRichText.GetTailTag(ableRichTag[j]));
                }
            }

            string result = text.ToString();
            result = CmdRichText.EncodeUserTag(CmdRichText.GetSelectRichText(result, 0, result.Length));
            return result;
        }

        /// <summary>
        /// 找到选择的文本信息.
        /// </summary>
        /// <param name="charInfoList"></param>
        /// <returns> </returns>
        protected virtual bool GetSelectedString(out List<CharInfo> charInfoList, out string selectString)
        {
            selectString = string.Empty;
            charInfoList = null;
            if (!hasSelection)
                return false;

            charInfoList = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, selectionAnchorPosition, selectionFocusPosition);
            for (int i = 0; i < charInfoList.Count; i++)
            {
                charInfoList[i] = charInfoList[i].Clone() as CharInfo;
            }
            selectString = selectText;
            return true;
        }

        /// <summary>
        /// 接受输入按键
        /// </summary>
        /// <param name="input"></param>
        private void AppendKeyPressed(string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                if ((input.Length == 1 && input == " " && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
                    || ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKey(KeyCode.M)))
                { return; }

                if (onStartKeyboardInput != null)
                {//允许输入，告诉系统，相当于Undo
                    if (!onStartKeyboardInput())
                    {//不允许输入
                        return;
                    }
                }

                List<CharInfo> charInfoList = CalcStringCharInfo(input);
                if (onInputChar != null)
                {
                    charInfoList = onInputChar(charInfoList);
                }
                Append(charInfoList);

                if (onEndKeyboardInput != null)
                {
                    onEndKeyboardInput.Invoke();
                }
            }
        }

        /// <summary>
        /// 外部字符串输入接口.
        /// </summary>
        /// <param name="input"></param>
        public virtual void Append(string input)
        {
            if (string.IsNullOrEmpty(input))
            { return; }
            List<CharInfo> charInfoList = CalcStringCharInfo(input);
            Append(charInfoList);
        }

        /// <summary>
        /// 计算入制作字符得到入制作字符列表.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private List<CharInfo> CalcStringCharInfo(string input)
        {
            input = input.Replace("\r", "");
            List<CharInfo> charInfoList = new List<CharInfo>();
            // Looked up once; each new character gets its own clone of it, so later style edits on
            // one character leave the others unchanged.
            CharInfo charInfo = ParagraphHelper.GetCaretCharInfo(ParagraphInfo, selectionAnchorPosition);
            bool canSetHyperlink = IsCanSetHyperlink();
            for (int i = 0; i < input.Length; i++)
            {
                CharInfo info = new CharInfo();
                if (charInfo == null)
                {
                    info.richInfo.fontFamilyName = fontFamilyName;
                    info.richInfo.size = fontSize;
                    info.richInfo.characterSpacing = characterSpacing;
                    info.richInfo.depth = depth;
                    info.richInfo.wordArtType = m_textInfo.wordArtType;
                    info.richInfo.wordArtGlyphType = m_textInfo.wordArtGlyphType;
                    info.richInfo.isBold = m_textInfo.isBold;
                    info.richInfo.isItalic = m_textInfo.isItalic;
                    info.richInfo.isShadow = m_textInfo.isShadow;
                    info.richInfo.isStrike = m_textInfo.isStrike;
                    info.richInfo.isUnderline = m_textInfo.isUnderline;
                    info.richInfo.textFilling.fillingType = FillingType.TrueColor;
                    info.richInfo.textFilling.color = color;
                    info.richInfo.outlineFilling.fillingType = FillingType.TrueColor;
                    info.richInfo.outlineFilling.color = m_textInfo.richInfo.outlineFilling.color;
                }
                else
                {
                    info = charInfo.Clone() as CharInfo;
                    if (!canSetHyperlink)
                    {//不能设置超链接.
                        info.hyperlinkInfo.hyperlinkData = null;
                    }
                    info.charType = CharType.Char;//这个CharType为其它类型时，从3pp控件复制字符串到此控件时会执行ExpandImageAssets逻辑.
                    info.extendStr = string.Empty;
                }

                for (int j = 0; j < m_listRemoveInputRichTag.Count; j++)
                {
                    switch (m_listRemoveInputRichTag[j])
                    {
                        case RichTextTagType.Bold:
                            info.richInfo.isBold = false;
                            break;
                        case RichTextTagType.Italic:
                            info.richInfo.isItalic = false;
                            break;
                        case RichTextTagType.Underline:
                            info.richInfo.isUnderline = false;
                            break;
                        case RichTextTagType.Strike:
                            info.richInfo.isStrike = false;
                            break;
                        case RichTextTagType.Shadow:
                            info.richInfo.isShadow = false;
                            break;
                    }
                }

                info.charStr = input[i];
                charInfoList.Add(info);
            }

            // Every position is checked by EmojiUtility.CheckEmojiChar only after the whole list
            // is built, since the check receives the list and an index.
            for (int i = 0; i < charInfoList.Count; i++)
            {
                EmojiUtility.CheckEmojiChar(charInfoList, i);
            }

            return charInfoList;
        }

        /// <summary>
        /// Selects everything, deletes it and appends the parsed paragraphs; null becomes empty,
        /// leaving the text empty.
        /// </summary>
        public virtual void ReplaceAll(string replaceText)
        {
            if (replaceText == null || replaceText == string.Empty)
            {
                replaceText = "";
            }
            selectionAnchorPosition = 0;
            selectionFocusPosition = text.Length;
            Delete();
            Append(AnalysisUtility.ParseText(CmdRichText.DeEncodeUserTag(replaceText)));
        }

        /// <summary>
        /// 插入段落数据.
        /// </summary>
        /// <param name="paragaphInfoList"></param>
        public virtual void Append(List<Paragraph> paragaphInfoList)
        {
            if (paragaphInfoList == null || paragaphInfoList.Count == 0)
            { return; }

            Delete();
            // Measured after Delete; the growth of the text afterwards is how far the caret
            // advances, so 10 characters before and 16 after moves it by 6.
            int beforetextLength = text.Length;
            List<Paragraph> copyParagraphInfos = new List<Paragraph>();
            for (int i = 0; i < paragaphInfoList.Count; i++)
            {//复制一份paragraph.
                copyParagraphInfos.Add(paragaphInfoList[i].Clone() as Paragraph);
            }
            // With the text already at the limit it returns with the selection deleted and nothing
            // inserted. Otherwise the clone is cut to fit: with limit 20, 15 present and 8 pasted,
            // only the first 5 pasted characters stay.
            if (characterLimit > 0)
            {
                if (beforetextLength >= characterLimit)
                {
                    return;
                }
                var paraText = ParagraphHelper.GetText(copyParagraphInfos);
                if (paraText.Length + beforetextLength > characterLimit)
                {
                    ParagraphHelper.DeleteRangeCharInfo(copyParagraphInfos, characterLimit - beforetextLength, paraText.Length, true);
                }
            }

            int anchor = selectionAnchorPosition;
            Paragraph parentParagraph;
            int inParagraphIndex;
            ParagraphHelper.GetCaretParagraph(ParagraphInfo, anchor, out parentParagraph, out inParagraphIndex);
            if (parentParagraph == null)
            {
                for (int i = 0; i < copyParagraphInfos.Count; i++)
                {
                    ParagraphInfo.Add(copyParagraphInfos[i].Clone() as Paragraph);
                }
            }
            else
            {
                char caretParagraphChar = parentParagraph.charInfos[inParagraphIndex].charStr;
                if (caretParagraphChar == '\n')
                {
                    for (int i = 0; i < copyParagraphInfos.Count; i++)
                    {
                        Paragraph para = new Paragraph();
                        para.CopyAttributeFrom(copyParagraphInfos[i]);
                        para.InsertCharInfo(copyParagraphInfos[i].charInfos, 0);
                        ParagraphInfo.Insert(parentParagraph.index + 1 + i, para);
                    }
                    ParagraphHelper.UpdateAllParagraphIndex(ParagraphInfo);
                }
                else
                {
                    // At position 0 the lookup finds the first character, and insertion goes
                    // before it; otherwise after the found character.
                    int insertIndex = anchor == 0 ? inParagraphIndex : inParagraphIndex + 1;
                    Paragraph lastParagraph = new Paragraph();
                    List<CharInfo> lastCharInfos = new List<CharInfo>();
                    int tempCount = parentParagraph.charInfos.Count - insertIndex;
                    // For paragraph "abcd\n" with the caret after "ab", insertIndex is 2 and
                    // tempCount is 3, so the tail "cd\n" is kept. A lone trailing newline is not
                    // kept; it is handled below.
                    bool keepTail = tempCount > 1 || (tempCount == 1 && parentParagraph.charInfos[insertIndex].charStr != '\n');
                    if (tempCount >= 0)
                    {
                        for (int i = 0; i < copyParagraphInfos.Count; i++)
                        {
                            if (i == 0)
                            {
                                // With more than one character after the caret, or a single one
                                // that is not a newline, that tail ("cd\n" in the example) is
                                // first saved in a paragraph that has the caret paragraph's
                                // attributes.
                                if (keepTail)
                                {
                                    for (int z = insertIndex; z < parentParagraph.charInfos.Count; z++)
                                    {
                                        lastCharInfos.Add(parentParagraph.charInfos[z].Clone() as CharInfo);
                                    }
                                    lastParagraph.CopyAttributeFrom(parentParagraph);
                                    lastParagraph.InsertCharInfo(lastCharInfos, 0);
                                }
                                // The first pasted paragraph's characters join the caret
                                // paragraph, and everything after them (the old tail) is cut off.
                                parentParagraph.InsertCharInfo(copyParagraphInfos[i].charInfos, insertIndex);
                                parentParagraph.DeleteCharInfo(insertIndex + copyParagraphInfos[i].charInfos.Count, parentParagraph.charInfos.Count);
                            }
                            else
                            {
                                // Later pasted paragraphs go in as separate paragraphs right after
                                // the caret paragraph.
                                Paragraph para = copyParagraphInfos[i].Clone() as Paragraph;
                                ParagraphInfo.Insert(parentParagraph.index + i, para);
                            }
                        }

                        // If the last pasted paragraph ends with a newline, the tail becomes its
                        // own paragraph. Otherwise it is appended to that paragraph: pasting
                        // "X\nY" into "ab|cd\n" gives "abX\n" and "Ycd\n".
                        if (keepTail)
                        {
                            Paragraph paraCharBack = ParagraphInfo[parentParagraph.index + copyParagraphInfos.Count - 1];
                            if (paraCharBack.charInfos[paraCharBack.charCount - 1].charStr == '\n')
                            {
                                ParagraphInfo.Insert(parentParagraph.index + copyParagraphInfos.Count, lastParagraph);
                            }
                            else
                            {
                                paraCharBack.InsertCharInfo(lastCharInfos, paraCharBack.charCount);
                            }
                        }

                        // With exactly one newline after the caret, that character was cut
                        // above. A newline is added to the last pasted paragraph when it does not
                        // already end with one.
                        if (tempCount == 1 && !keepTail)
                        {
                            Paragraph paraCharBack = ParagraphInfo[parentParagraph.index + copyParagraphInfos.Count - 1];
                            if (paraCharBack.charInfos[paraCharBack.charCount - 1].charStr != '\n')
                            {
                                paraCharBack.InsertCharInfo(new CharInfo() { charStr = '\n' }, paraCharBack.charCount);
                            }
                        }
                    }
                }
            }
            ParagraphHelper.AutoMergeParagraph(ParagraphInfo);
            ParagraphHelper.LogParagraph(ParagraphInfo);
            RefreshTextString();
            // Both ends move past the inserted text by the growth in length.
            selectionFocusPosition = selectionAnchorPosition = selectionAnchorPosition + (text.Length - beforetextLength);
            ParagraphHelper.UpdateTextNumber(ParagraphInfo);
            // Called for its side effect of resizing the text box in the word-adaption modes.
            GetAdjustPosition();
            UpdateCaret(true, true);
            ParseCaretLineIndex();
            SendOnValueChanged();
        }

        /// <summary>
        /// 插入制作字符数据.
        /// </summary>
        /// <param name="charInfoList"></param>
        public virtual void Append(List<CharInfo> charInfoList)
        {
            if (charInfoList == null || charInfoList.Count == 0)
            {
                return;
            }
            if (!IsCanAppend(charInfoList))
            {
                return;
            }
            Delete();
            if (characterLimit > 0)
            {
                if (text.Length >= characterLimit)
                {
                    return;
                }
                // With limit 10, 8 present and 5 incoming, RemoveRange(2, 3) keeps the first 2.
                if (text.Length + charInfoList.Count > characterLimit)
                {
                    charInfoList.RemoveRange(characterLimit - text.Length, text.Length + charInfoList.Count - characterLimit);
                }
            }
            // anchorIndex starts at the caret and advances by each piece's length, so pieces land
            // one after another.
            List<List<CharInfo>> charList = ParagraphHelper.SplitParagraph(charInfoList);
            int anchorIndex = selectionAnchorPosition;
            for (int i = 0; i < charList.Count; i++)
            {
                List<CharInfo> charNode = charList[i];
                Paragraph caretParagraph;
                int inParagraphIndex;
                ParagraphHelper.GetCaretParagraph(ParagraphInfo, anchorIndex, out caretParagraph, out inParagraphIndex);
                // No paragraph at the caret: the piece starts a new paragraph with the text's
                // default paragraph settings.
                if (caretParagraph == null)
                {
                    caretParagraph = new Paragraph();
                    caretParagraph.index = 0;
                    caretParagraph.paragraphExtend = m_textInfo.paragraphExtend.Clone() as ParagraphExtend;
                    caretParagraph.textNumberInfo.NumberType = m_textInfo.paragraphExtend.numberType;
                    caretParagraph.InsertCharInfo(charNode, 0);
                    ParagraphInfo.Add(caretParagraph);
                }
                else
                {
                    char caretChar = '\0';
                    if (inParagraphIndex < caretParagraph.charCount)
                    {
                        caretChar = caretParagraph.charInfos[inParagraphIndex].charStr;
                    }
                    // Right after a newline, except at position 0, the piece becomes a new
                    // paragraph. It copies the attributes of the following paragraph if there is
                    // one, otherwise of the caret paragraph.
                    if (caretChar == '\n' && anchorIndex != 0)
                    {
                        Paragraph newCharParagarph = new Paragraph();
                        newCharParagarph.CopyAttributeFrom(caretParagraph.index + 1 < ParagraphInfo.Count ? ParagraphInfo[caretParagraph.index + 1] : caretParagraph);
                        newCharParagarph.InsertCharInfo(charNode, 0);
                        ParagraphInfo.Insert(caretParagraph.index + 1, newCharParagarph);
                        ParagraphHelper.UpdateAllParagraphIndex(ParagraphInfo);
                    }
                    else
                    {
                        int insertIndex = anchorIndex == 0 ? inParagraphIndex : inParagraphIndex + 1;
                        // A piece ending in a newline first splits the caret paragraph at the
                        // insertion point and moves the rest into a new paragraph. Inserting "X\n"
                        // at 2 into "abcd" gives "abX\n" and "cd".
                        if (charNode[charNode.Count - 1].charStr == '\n')
                        {
                            int deleteCount = caretParagraph.charInfos.Count - insertIndex;
                            if (deleteCount > 0)
                            {
                                Paragraph splitPartparagraph = new Paragraph();
                                splitPartparagraph.CopyAttributeFrom(caretParagraph);
                                List<CharInfo> range = caretParagraph.charInfos.GetRange(insertIndex, deleteCount);
                                splitPartparagraph.InsertCharInfo(range, 0);
                                caretParagraph.DeleteCharInfo(insertIndex, caretParagraph.charInfos.Count);
                                ParagraphInfo.Insert(caretParagraph.index + 1, splitPartparagraph);
                                ParagraphHelper.UpdateAllParagraphIndex(ParagraphInfo);
                            }
                        }
                        caretParagraph.InsertCharInfo(charNode, insertIndex);
                    }
                }
                anchorIndex += charList[i].Count;
            }
            ParagraphHelper.AutoMergeParagraph(ParagraphInfo);
            RefreshTextString();
            ParagraphHelper.LogParagraph(ParagraphInfo);
            // Uses the count after trimming, so the caret lands right after what was actually
            // inserted.
            int selectFocus = selectionAnchorPosition + charInfoList.Count;
            SetInputRichTagEffect(selectionAnchorPosition, selectFocus);
            selectionFocusPosition = selectionAnchorPosition = selectFocus;
            ParagraphHelper.UpdateTextNumber(ParagraphInfo);
            GetAdjustPosition();
            UpdateCaret(true, true);
            ClearInputRichTagEffect();
            ParseCaretLineIndex();
            SendOnValueChanged();
        }

        /// <summary>
        /// Hook run before any change; returning false cancels the whole Append.
        /// </summary>
        protected virtual bool IsCanAppend(List<CharInfo> charInfoList)
        {//!<从部分编辑器复制文本到别的编辑器时不允许复制部分图片.
            
            return true;
        }

        /// <summary>
        /// A NUL character is dropped.
        /// </summary>
        protected virtual void Append(char input)
        {
            if (input == 0)
                return;

            Insert(input);
        }

        /// <summary>
        /// 插入字符.
        /// </summary>
        /// <param name="c"></param>
        private void Insert(char c)
        {
            if (c == '\t' && (!Input.GetKeyDown(KeyCode.Tab) && !Input.GetKey(KeyCode.Tab)))
            {
                return;
            }
            if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown(KeyCode.J))
            {
                return;
            }
            AppendKeyPressed(c.ToString());
        }

        /// <summary>
        /// 设置文字效果给插入的文字(解决光标插入在文字之间,改变文字属性问题).
        /// </summary>
        private void SetInputRichTagEffect(int anchorIndex, int focusIndex)
        {
            if (m_listInputRichTag.Count > 0)
            {
                for (int i = 0; i < m_listInputRichTag.Count; i++)
                {
                    SelectionRichEffect.SetSelectionRichEffect(ParagraphInfo, m_listInputRichTag[i].richTagType, m_listInputRichTag[i].richTagValue, anchorIndex, focusIndex);
                }
            }
        }

        /// <summary>
        /// 清除输入文字效果.
        /// </summary>
        private void ClearInputRichTagEffect()
        {
            m_listInputRichTag.Clear();
            m_listRemoveInputRichTag.Clear();
        }
        
        /// <summary>
        /// 删除选择的文本并刷新.
        /// </summary>
        public virtual void DeleteAndSendValueChange()
        {
            Delete();
            SendOnValueChangedAndUpdateLabel();
        }

        /// <summary>
        /// 删除选择的文本.
        /// </summary>
        protected virtual void Delete()
        {
            if (selectionAnchorPosition == selectionFocusPosition)
                return;

            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, selectionAnchorPosition, selectionFocusPosition);
            Paragraph parentParagraph;
            int inParagraphIndex;
            // Found before deletion, while the smaller end still addresses the first removed
            // character.
            ParagraphHelper.GetCaretParagraph(ParagraphInfo, Mathf.Min(selectionAnchorPosition, selectionFocusPosition), out parentParagraph, out inParagraphIndex);
            ParagraphHelper.DeleteRangeCharInfo(ParagraphInfo, selectionAnchorPosition, selectionFocusPosition, true);
            RefreshTextString();
            // For example, selection 8..3 becomes 3..3, and 3..8 also becomes 3..3.
            if (selectionAnchorPosition > selectionFocusPosition)
            {
                selectionAnchorPosition = selectionFocusPosition;
            }
            else
            {
                selectionFocusPosition = selectionAnchorPosition;
            }
            
            AddInputRichTagInfo(parentParagraph, charInfos[0]);
            ParagraphHelper.UpdateTextNumber(ParagraphInfo);
        }

        /// <summary>
        /// 光标向左移动一格.
        /// </summary>
        protected virtual void MoveLeft(bool shift, bool ctrl)
        {
            int originalPosition, position;
            if ((hasSelection) && (!shift))
            {
                // By convention, if we have a selection and move left without holding shift,
                // it is put at the left end of the selection (not the position one step left of the caret).
                this.selectionFocusPosition = position = Mathf.Min(this.selectionAnchorPosition, this.selectionFocusPosition);
                this.selectionAnchorPosition = position;
                UpdateCaret(selectionAnchorPosition == selectionFocusPosition, false);
                this.onSelectChange.Invoke(this.selectionAnchorPosition, this.selectionFocusPosition);
            }
            else
            {
                if (ctrl)
                    originalPosition = FindtPrevWordBegin();
                else
                    originalPosition = this.selectionFocusPosition - 1;

                if (shift)
                {
                    this.selectionFocusPosition = originalPosition;
                    if (hasSelection)
                    {
                        GenerateHightlight();
                        this.onSelectChange.Invoke(this.selectionAnchorPosition, this.selectionFocusPosition);
                    }
                }
                else
                    this.selectionFocusPosition = this.selectionAnchorPosition = position = originalPosition;
                m_prevArrowIsUpOrDown = false;
                ParseCaretLineIndex();
                UpdateCaret(!hasSelection, false);

                onStatisticMove.Invoke(0, shift, ctrl);
            }
        }

        /// <summary>
        /// 光标移到下一格.
        /// </summary>
        /// <param name="shift"></param>
        /// <param name="ctrl"></param>
        protected virtual void MoveRight(bool shift, bool ctrl)
        {
            int originalPosition, position;
            if ((hasSelection) && (!shift))
            {
                // By convention, if we have a selection and move right without holding shift,
                // it is put at the right end of the selection (not the position one step right of the caret).
                this.selectionFocusPosition = position = Mathf.Max(this.selectionAnchorPosition, this.selectionFocusPosition);
                this.selectionAnchorPosition = position;
                UpdateCaret(selectionAnchorPosition == selectionFocusPosition, false);
                this.onSelectChange.Invoke(this.selectionAnchorPosition, this.selectionFocusPosition);
            }
            else
            {
                if (ctrl)
                    originalPosition = FindtNextWordBegin();
                else
                    originalPosition = this.selectionFocusPosition + 1;

                if (shift)
                {
                    this.selectionFocusPosition = originalPosition;
                    if (hasSelection)
                    {
                        GenerateHightlight();
                        this.onSelectChange.Invoke(this.selectionAnchorPosition, this.selectionFocusPosition);
                    }
                }
                else
                    this.selectionFocusPosition = this.selectionAnchorPosition = position = originalPosition;

                m_prevArrowIsUpOrDown = false;
                ParseCaretLineIndex();
                UpdateCaret(!hasSelection, false);
                onStatisticMove.Invoke(1, shift, ctrl);
            }
        }

        /// <summary>
        /// 光标向上移动.
        /// </summary>
        /// <param name="shift"></param>
        /// <param name="ctrl"></param>
        protected virtual void MoveUp(bool shift, bool ctrl)
        {
            int originalPosition, position;
            if ((hasSelection) && (!shift))
            {
                // By convention, if we have a selection and move left without holding shift,
                // it is put at the left end of the selection (not the position one step left of the caret).
                this.selectionFocusPosition = position = Mathf.Min(this.selectionAnchorPosition, this.selectionFocusPosition);
                this.selectionAnchorPosition = position;
                this.onSelectChange.Invoke(this.selectionAnchorPosition, this.selectionFocusPosition);
            }
            if (ctrl)
                originalPosition = CtrlLineUpCharacterPosition(selectionFocusPosition);
            else
                originalPosition = LineUpCharacterPosition(selectionFocusPosition, shift);

            if (shift)
            {
                this.selectionFocusPosition = originalPosition;
                if (hasSelection)
                {
                    GenerateHightlight();
                    this.onSelectChange.Invoke(this.selectionAnchorPosition, this.selectionFocusPosition);
                }
            }
            else
                this.selectionFocusPosition = this.selectionAnchorPosition = position = originalPosition;
            UpdateCaret(!hasSelection, false);

            onStatisticMove.Invoke(2, shift, ctrl);
        }

        /// <summary>
        /// 光标向下移动.
        /// </summary>
        /// <param name="shift"></param>
        /// <param name="ctrl"></param>
        protected virtual void MoveDown(bool shift, bool ctrl)
        {
            int originalPosition, position;
            if ((hasSelection) && (!shift))
            {
                // By convention, if we have a selection and move down without holding shift,
                // it is put at the right end of the selection.
                this.selectionFocusPosition = position = Mathf.Max(this.selectionAnchorPosition, this.selectionFocusPosition);
                this.selectionAnchorPosition = position;
                this.onSelectChange.Invoke(this.selectionAnchorPosition, this.selectionFocusPosition);
            }
            if (ctrl)
                originalPosition = CtrlLineDownCharacterPosition(selectionFocusPosition);
            else
                originalPosition = LineDownCharacterPosition(selectionFocusPosition, shift);

            if (shift)
            {
                this.selectionFocusPosition = originalPosition;
                if (hasSelection)
                {
                    GenerateHightlight();
                    this.onSelectChange.Invoke(this.selectionAnchorPosition, this.selectionFocusPosition);
                }
            }
            else
                this.selectionFocusPosition = this.selectionAnchorPosition = position = originalPosition;
            UpdateCaret(!hasSelection, false);

            onStatisticMove.Invoke(3, shift, ctrl);
        }

        /// <summary>
        /// Only NUL and DEL are rejected; every other character, tab and newline included, is
        /// accepted.
        /// </summary>
        private bool IsValidChar(char c)
        {
            if (c == '\x7f' || c == 0)
                return false;

            if (c == '\t' || c == '\n')
                return true;

            return true;
        }

        /// <summary>
        /// Searching from focus - 2 skips a separator directly left of the caret, and the result is
        /// one past the separator found. In "ab cd ef", caret 8 searches from 6, finds the space at
        /// 5 and returns 6; caret 6 searches from 4 and returns 3. With no separator it returns 0.
        /// </summary>
        private int FindtPrevWordBegin()
        {
            if (this.selectionFocusPosition - 2 < 0)
                return 0;

            int stringIndex = text.LastIndexOfAny(m_kSeparators, this.selectionFocusPosition - 2);
            if (stringIndex == -1)
                stringIndex = 0;
            else
                stringIndex++;

            return stringIndex;
        }

        /// <summary>
        /// Searches from focus + 1 and returns one past the separator found, or the text end. In
        /// "ab cd ef", caret 0 gives 3, caret 3 gives 6 and caret 6 gives 8.
        /// </summary>
        private int FindtNextWordBegin()
        {
            if (this.selectionFocusPosition + 1 >= text.Length)
                return text.Length;

            int stringIndex = text.IndexOfAny(m_kSeparators, this.selectionFocusPosition + 1);
            if (stringIndex == -1)
                stringIndex = text.Length;
            else
                stringIndex++;

            return stringIndex;
        }

        /// <summary>
        /// Ctrl+Up goes to the start of the caret's paragraph. If the caret is already at that
        /// start, it goes to the start of the previous paragraph, and in the first paragraph to 0.
        /// m_caretWordInfo is then recomputed for the new position.
        /// </summary>
        private int CtrlLineUpCharacterPosition(int originalPos)
        {
            int newPos = originalPos;
            if (m_caretWordInfo.lineIndex >= 0 && m_caretWordInfo.lineIndex < m_textInfo.lineInfos.Count)
            {
                LineInfo lineInfo = m_textInfo.lineInfos[m_caretWordInfo.lineIndex];
                if (lineInfo.paragraphIndex > 0)
                {
                    bool hasSetNewPosition = false;
                    Paragraph paragraph = ParagraphInfo[lineInfo.paragraphIndex];
                    if (m_caretWordInfo.wordInfo != null)
                    {
                        int inParagraphIndex = paragraph.charInfos.IndexOf(m_caretWordInfo.wordInfo.charInfo);
                        // The caret counts as past the paragraph start when its word is not the
                        // paragraph's first character, or when it sits on that word's right side.
                        if (inParagraphIndex > 0 || m_caretWordInfo.isWordRight)
                        {
                            for (int i = 0; i < m_textInfo.lineInfos.Count; ++i)
                            {
                                LineInfo currentLineInfo = m_textInfo.lineInfos[i];
                                if (currentLineInfo.paragraphIndex == paragraph.index)
                                {
                                    if (currentLineInfo.wordInfos.Count > 0)
                                    {
                                        newPos = currentLineInfo.wordInfos[0].index;
                                        hasSetNewPosition = true;
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    // Finds the line holding the previous paragraph's first character and uses
                    // that line's first word.
                    if (!hasSetNewPosition)
                    {//上一个段落的最后一个Line跟着下一段的第一行
                        Paragraph perParagraph = ParagraphInfo[lineInfo.paragraphIndex - 1];
                        LineInfo firstParagprahLine = null;
                        for (int i = 0; i < m_textInfo.lineInfos.Count; ++i)
                        {
                            LineInfo currentLineInfo = m_textInfo.lineInfos[i];
                            for (int j = 0; j < currentLineInfo.wordInfos.Count; ++j)
                            {
                                if (currentLineInfo.wordInfos[j].charInfo == perParagraph.charInfos[0])
                                {
                                    firstParagprahLine = currentLineInfo;
                                    break;
                                }
                            }
                            if (firstParagprahLine != null)
                            {
                                break;
                            }
                        }
                        if (firstParagprahLine != null)
                        {
                            newPos = firstParagprahLine.wordInfos[0].index;
                        }
                    }
                }
                else
                {
                    newPos = 0;
                }
            }
            m_caretWordInfo = ParseCaretLineIndex(newPos);
            return newPos;
        }

        /// <summary>
        /// 光标向上移动一行.
        /// </summary>
        /// <param name="originalPos"></param>
        /// <returns></returns>
        private int LineUpCharacterPosition(int originalPos, bool shift)
        {
            int newPos = GetAfterArrowMoveCaretPos(originalPos, true, shift);
            if (!m_prevArrowIsUpOrDown)
            {
                m_prevArrowIsUpOrDown = true;
            }
            if (newPos <= -1)
                return originalPos;

            return newPos;
        }

        /// <summary>
        /// Ctrl+Down goes to the first word of the line holding the next paragraph's first
        /// character, or to the text end in the last paragraph.
        /// </summary>
        private int CtrlLineDownCharacterPosition(int originalPos)
        {
            int newPos = originalPos;
            if (m_caretWordInfo.lineIndex >= 0 && m_caretWordInfo.lineIndex < m_textInfo.lineInfos.Count)
            {
                var lineInfo = m_textInfo.lineInfos[m_caretWordInfo.lineIndex];
                if (lineInfo.paragraphIndex + 1 < ParagraphInfo.Count)
                {
                    Paragraph paragraph = ParagraphInfo[lineInfo.paragraphIndex + 1];
                    LineInfo firstParagprahLine = null;
                    for (int i = 0; i < m_textInfo.lineInfos.Count; ++i)
                    {
                        LineInfo currentLineInfo = m_textInfo.lineInfos[i];
                        for (int j = 0; j < currentLineInfo.wordInfos.Count; ++j)
                        {
                            if (currentLineInfo.wordInfos[j].charInfo == paragraph.charInfos[0])
                            {
                                firstParagprahLine = currentLineInfo;
                                break;
                            }
                        }
                        if (firstParagprahLine != null)
                        {
                            break;
                        }
                    }
                    if (firstParagprahLine != null)
                    {
                        newPos = firstParagprahLine.wordInfos[0].index;
                    }
                }
                else
                {
                    newPos = text.Length;
                }
            }
            m_caretWordInfo = ParseCaretLineIndex(newPos);
            return newPos;
        }

        /// <summary>
        /// 光标向下移动一行.
        /// </summary>
        /// <param name="originalPos"></param>
        /// <param name="shift"></param>
        /// <returns></returns>
        private int LineDownCharacterPosition(int originalPos, bool shift)
        {
            int newPos = GetAfterArrowMoveCaretPos(originalPos, false, shift);
            if (!m_prevArrowIsUpOrDown)
            {
                m_prevArrowIsUpOrDown = true;
            }
            if (newPos <= -1)
                return originalPos;

            return newPos;
        }

        /// <summary>
        /// 方向键上下移动光标返回的移动后的位置.
        /// </summary>
        /// <param name="originalPos"></param>
        /// <param name="isMoveUp"></param>
        /// <returns></returns>
        private int GetAfterArrowMoveCaretPos(int originalPos, bool isMoveUp, bool shift)
        {
            if (m_caretWordInfo.wordInfo == null || m_textInfo.lineInfos.Count == 0)
            {
                return originalPos;
            }

            Vector2 caretPosition;
            if (m_prevArrowIsUpOrDown)
            {
                caretPosition = m_prevArrowPosition;
            }
            else
            {
                caretPosition = m_caretPosition;
            }

            //取的新位置依据前一次在垂直方向上的位置
            int lineIndex;
            bool isAppendEnd = false;
            if (isMoveUp)
            {//当前文本含有\n时需要处理; 除非瞬间写"\nabc\nefg"这样的会改变相对的位置，但是目前为止这是个理想化的逻辑
                // A caret right of the trailing newline on the last line is treated as being on a
                // line below it, so moving up targets that last line itself.
                if (m_caretWordInfo.lineIndex + 1 == m_textInfo.lineInfos.Count  && m_caretWordInfo.wordInfo.character == '\n' && m_caretWordInfo.isWordRight)
                {//最后的是空行时
                    lineIndex = m_caretWordInfo.lineIndex;
                }
                else
                {
                    lineIndex = m_caretWordInfo.lineIndex - 1;
                    if (lineIndex < 0)
                    {//向上移动时最佳行不能继续向上
                        isAppendEnd = true;
                        lineIndex = 0;
                        if (shift && m_textInfo.lineInfos[lineIndex].wordInfos.Count > 0)
                        {
                            WordInfo word = m_textInfo.lineInfos[lineIndex].wordInfos[0];
                            switch (textDirection)
                            {
                                default:
                                case TextDirection.Horizontal:
                                    {
                                        caretPosition.x = word.positionX;
                                        break;
                                    }
                                case TextDirection.Vertical:
                                case TextDirection.Accumulation:
                                    {
                                        caretPosition.y = word.positionY + word.width;
                                        break;
                                    }
                                case TextDirection.Rotate90:
                                    {
                                        caretPosition.y = word.positionY + word.width;
                                        break;
                                    }
                                case TextDirection.Rotate270:
                                    {
                                        caretPosition.y = word.positionY;
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            else
            {
                lineIndex = m_caretWordInfo.lineIndex + 1;
                // Already on the last line: the target stays there. With shift the probe goes to
                // the last word's trailing edge, so the selection reaches the line end.
                if (lineIndex >= m_textInfo.lineInfos.Count)
                {//向下移动时最佳行不能继续向下
                    isAppendEnd = true;
                    lineIndex = m_textInfo.lineInfos.Count - 1;
                    if (shift && m_textInfo.lineInfos[lineIndex].wordInfos.Count > 0)
                    {
                        WordInfo word = m_textInfo.lineInfos[lineIndex].wordInfos[m_textInfo.lineInfos[lineIndex].wordInfos.Count - 1];
                        switch (textDirection)
                        {
                            default:
                            case TextDirection.Horizontal:
                                {
                                    caretPosition.x = word.positionX + word.width;
                                    break;
                                }
                            case TextDirection.Vertical:
                            case TextDirection.Accumulation:
                                {
                                    caretPosition.y = word.positionY;
                                    break;
                                }
                            case TextDirection.Rotate90:
                                {
                                    caretPosition.y = word.positionY;
                                    break;
                                }
                            case TextDirection.Rotate270:
                                {
                                    caretPosition.y = word.positionY + word.width;
                                    break;
                                }
                        }
                    }
                }
            }
            LineInfo lineInfo = m_textInfo.lineInfos[lineIndex];
            LineInfo currentLine = m_textInfo.lineInfos[m_caretWordInfo.lineIndex];
            // With several columns the probe shifts by the column difference times column width
            // plus gap. One column to the right with lineMaxWidth 100 and columnInterval 10 adds
            // 110 to x in horizontal text.
            if (lineInfo.columnIndex != currentLine.columnIndex)
            {
                switch (textDirection)
                {
                    default:
                    case TextDirection.Horizontal:
                        {
                            caretPosition.x += (lineInfo.columnIndex - currentLine.columnIndex) * (lineInfo.lineMaxWidth + m_textInfo.columnInterval);
                            break;
                        }
                    case TextDirection.Vertical:
                    case TextDirection.Rotate90:
                    case TextDirection.Accumulation:
                        {
                            caretPosition.y -= (lineInfo.columnIndex - currentLine.columnIndex) * (lineInfo.lineMaxWidth + m_textInfo.columnInterval);
                            break;
                        }
                    case TextDirection.Rotate270:
                        {
                            caretPosition.y += (lineInfo.columnIndex - currentLine.columnIndex) * (lineInfo.lineMaxWidth + m_textInfo.columnInterval);
                            break;
                        }
                }
            }

            //这里加0.01使光标找到的word与这一行的最后的是空格的word一致.例如: hellow\n888有最后0的空格的时候.
            switch (textDirection)
            {
                default:
                case TextDirection.Horizontal:
                    {
                        // Placed 1% of the line height past the line's position, for example
                        // positionY -30 and height 10 give -29.9. At the last line moving down,
                        // the probe is moved one more line height along the move direction.
                        caretPosition.y = lineInfo.positionY + lineInfo.height * 0.01f;
                        if (!isMoveUp && isAppendEnd)
                        {
                            caretPosition.y -= lineInfo.height;
                        }
                        break;
                    }
                case TextDirection.Vertical:
                case TextDirection.Accumulation:
                case TextDirection.Rotate90:
                    {
                        caretPosition.x = lineInfo.positionX + lineInfo.height * 0.01f;
                        if (!isMoveUp && isAppendEnd)
                        {
                            caretPosition.x -= lineInfo.height;
                        }
                        break;
                    }
                case TextDirection.Rotate270:
                    {
                        caretPosition.x = lineInfo.positionX + lineInfo.height * 0.01f;
                        if (!isMoveUp && isAppendEnd)
                        {
                            caretPosition.x += lineInfo.height;
                        }
                        break;
                    }
            }
            m_prevArrowPosition = caretPosition;

            Vector2 textSize = new Vector2(m_textInfo.GetTextBoxWidth(), m_textInfo.GetTextBoxHeight());
            // Positions run in negative y downward, so y is negated to get a positive fraction of
            // the box height.
            TextObjectInfo.FindWordInfo findWorkInfo = m_textInfo.GetWordByRatio(textSize, caretPosition.x / textSize.x, -caretPosition.y / textSize.y, false);
            if (findWorkInfo.wordInfo == null)
                return -1;
            m_caretWordInfo = findWorkInfo;
            // Right side of a word gives the index after it.
            return findWorkInfo.isWordRight ? findWorkInfo.wordInfo.index + 1 : findWorkInfo.wordInfo.index;
        }

        /// <summary>
        /// 检查开用户tag插入文本时的处理.
        /// </summary>
        /// <param name="inputTagIndex"></param>
        /// <param name="addText"></param>
        /// <param name="addStartIndex"></param>
        protected void CheckUserTagAdd(List<int> inputTagIndex, string addText, int addStartIndex)
        {
            bool isValueChange = false;
            List<int> changeValueTag = new List<int>();
            for (int i = 0; i < inputTagIndex.Count; i++)
            {
                int index = inputTagIndex[i];
                if (index >= addStartIndex)
                {
                    inputTagIndex[i] = index + addText.Length;
                }
            }
            for (int i = 0; i < addText.Length; i++)
            {
                if (addText[i] == '<' || addText[i] == '>')
                {
                    int index = addStartIndex + i;
                    if (!inputTagIndex.Contains(index))
                    {
                        inputTagIndex.Add(index);
                        changeValueTag.Add(index);
                        isValueChange = true;
                    }
                }
            }
            if (isValueChange)
            {
                inputTagIndex.Sort();
            }
        }

        /// <summary>
        /// 检查开系统究极tag插入文本时的处理.
        /// </summary>
        /// <param name="inputTagIndex"></param>
        /// <param name="addText"></param>
        /// <param name="addStartIndex"></param>
        protected void CheckSystemTagAdd(List<int> inputTagIndex, string addText, int addStartIndex)
        {
            for (int i = 0; i < inputTagIndex.Count; i++)
            {
                int index = inputTagIndex[i];
                if (index >= addStartIndex)
                {
                    inputTagIndex[i] = index + addText.Length;
                }
            }
        }
        #region Unsolved

        /// <summary>
        /// 将光标移动到鼠标的位置.
        /// </summary>
        protected virtual void SelectText()
        {
            if (m_isSelecting && m_text3DObjectTransform != null && (!m_isDragingWord))
            {
                if (IsHoverUI())
                {//划词选择时不点击UI.
                    return;
                }

                TextObjectInfo.FindWordInfo clickWordInfo;
                if (ParseMousePositionWord(m_textItemTransform, out clickWordInfo))
                {
                    if (clickWordInfo.wordInfo != null)
                    {
                        bool isWordRight = clickWordInfo.isWordRight;
                        int wordInfoIndex = clickWordInfo.wordInfo.index;
                        if (isWordRight)
                        {
                            wordInfoIndex++;
                        }
                        int oldSelectFocus = selectionFocusPosition;
                        selectionFocusPosition = wordInfoIndex;

                        if (oldSelectFocus != selectionFocusPosition)
                        {//划词选择重复改变不派发事件
                            onSelectChange.Invoke(selectionAnchorPosition, selectionFocusPosition);
                        }
                        GenerateHightlight();
                    }
                }
            }
            else
            {
                if (!hasSelection)
                    SetCaretVisible(false);
            }
        }

        /// <summary>
        /// 生成选中文本的高亮.
        /// </summary>
        public virtual void GenerateHightlight()
        {
            if (!hasSelection || !IsFocus)
                return;
            m_CaretVisible = false;
            int anchorIndex = selectionAnchorPosition;
            int focusIndex = selectionFocusPosition;
            if (focusIndex < anchorIndex)
            {
                int tmpIndex = anchorIndex;
                anchorIndex = focusIndex;
                focusIndex = tmpIndex;
            }
            m_hightlight = GenerateHightlightMesh.HightlightText(m_textInfo, anchorIndex, focusIndex, m_hightlight, default(Color));
        }

        /// <summary>
        /// 清除文本高亮.
        /// </summary>
        public virtual void ClearHightLight()
        {
            if (m_hightlight != null)
            {
                m_hightlight.SetActive(false);
                Destroy(m_hightlight);
                m_hightlight = null;
            }
        }

        /// <summary>
        /// 设置光标可见/不可见.这样可以从显示/关闭閃烁/隐藏这三个状态.
        /// </summary>
        public virtual void SetCaretVisible(bool restart = false)
        {
            if (m_hangCaretUpdate || !IsFocus)
            {
                return;
            }

            if (m_CaretBlinkRate > 0f)
            {
                if (m_BlinkCoroutine == null)
                {
                    m_BlinkStartTime = Time.unscaledTime;
                    m_BlinkCoroutine = StartCoroutine(CaretBlink());
                }
                else if (restart)
                {
                    m_BlinkStartTime = Time.unscaledTime;
                }
            }
            else
            {
                m_CaretVisible = true;
            }
        }

        /// <summary>
        /// 光标闪烁逻辑.
        /// </summary>
        /// <returns></returns>
        private IEnumerator CaretBlink()
        {
            m_CaretVisible = true;
            yield return null;

            while (m_isFocused && !hasSelection && m_CaretBlinkRate > 0f)
            {
                var blinkPeriod = 1f / m_CaretBlinkRate;
                var blinkState = ((Time.unscaledTime - m_BlinkStartTime) % blinkPeriod) < (blinkPeriod / 2);
                if (m_CaretVisible != blinkState)
                {
                    m_CaretVisible = blinkState;
                    UpdateCaret(blinkState, false);
                }
                yield return null;
            }
            m_BlinkCoroutine = null;
            if (hasSelection)
            {
                GenerateHightlight();
                SetActive(m_caretObj, false);
            }
            m_CaretVisible = false;
        }

        /// <summary>
        /// 重新生成光标.
        /// </summary>
        protected void UpdateCaret(bool isVisible, bool isUpdateText)
        {
            if (isUpdateText)
            {
                RefreshTextString();
                UpdateTextObject(GetObject(text));
                ParseCaretLineIndex();
            }

            if (IsFocus)
            {
                if (isVisible)
                {
                    m_BlinkStartTime = Time.unscaledTime;

                    m_caretObj = CreateCaret(m_caretObj, caretPosition, (Color32)Color.black);
                    Tools.SetTagLayer(m_caretObj);
                }
                else
                {
                    SetActive(m_caretObj, false);
                }
            }
        }

        /// <summary>
        /// 刷新光標的位置,与外部偏移一致.
        /// </summary>
        public void RefreshCaretPosition()
        {
            if (m_caretObj != null)
            {
                m_caretObj.transform.localPosition = localPositionOffset;
            }
        }

        /// <summary>
        /// 生成光标.
        /// </summary>
        private GameObject CreateCaret(GameObject caretObj, int caretShowPosition, Color32 caretColor)
        {
            if (m_textInfo != null)
            {
                m_caretPosition = Vector2.zero;
                WordInfo caretTargetWord = null;
                if (string.IsNullOrEmpty(text))
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.paragraphExtend = paragraphExtend;
                    paragraph.textNumberInfo.NumberType = paragraphExtend.numberType;
                    CharInfo charInfo = new CharInfo();//!<Text空时增加一个character,为了与字符串是空和一个字符时光标对齐.
                    charInfo.ResetRichInfo();
                    charInfo.charStr = ' ';
                    charInfo.richInfo = m_textInfo.richInfo;
                    paragraph.charInfos.Add(charInfo);
                    Attribute dataStruct = FlyingText.ParseToAttribute(TextInfo.ParseTextInfo(this));
                    dataStruct.paragraphInfo = new List<Paragraph>();
                    dataStruct.paragraphInfo.Add(paragraph);
                    TextDataConversionUtility.Conversion(ref dataStruct);
                    caretTargetWord = dataStruct.lineInfos[0].wordInfos[0];

                    m_caretPosition.x = caretTargetWord.positionX + caretTargetWord.meshOffset.x;
                    m_caretPosition.y = caretTargetWord.positionY + caretTargetWord.meshOffset.y;

                    if (FlyingText.IsVertical(textDirection))
                    {
                        m_caretPosition.y += caretTargetWord.width;
                    }
                }
                else if (m_caretWordInfo.wordInfo != null)
                {
                    bool isLastChar;//!<光标显示位置是否是当前行的最后一个字符后面.FlyingText并没有把\n添加到lineInfos，但是会添加到wordInfos.
                    bool isShowLeft;
                    int lineIndex;
                    LineInfo caretLine;
                    ParseCaretPosition(caretShowPosition, out isLastChar, out isShowLeft, out lineIndex, out caretLine, out caretTargetWord);
                    if (caretTargetWord != null)
                    {
                        int inLineWordIndex = caretLine.wordInfos.IndexOf(caretTargetWord);
                        // When the caret belongs on the left of the last character of a line and
                        // more lines follow, the first word of the next line is used. Otherwise
                        // "left of this word" becomes "right of the previous word", in this line
                        // or at the end of the previous line. Most positions are then drawn at a
                        // word's right edge.
                        if (isShowLeft)
                        {
                            if (isLastChar)
                            {
                                if (lineIndex + 1 < m_textInfo.lineInfos.Count)//这边暂定1  ,使用在鼠标第一次点击到表情上光标不正确,因为判断是左右的位置是右边,但是实际的位置是左边 
                                {//计算光标需要合并下一行的第一个字符.
                                    lineIndex++;
                                    caretLine = m_textInfo.lineInfos[lineIndex];
                                    caretTargetWord = caretLine.wordInfos[0];
                                    isLastChar = false;
                                }
                            }
                            else
                            {
                                if (inLineWordIndex > 0)
                                {
                                    inLineWordIndex--;
                                    caretTargetWord = caretLine.wordInfos[inLineWordIndex];
                                    isShowLeft = false;
                                }
                                else if (inLineWordIndex == 0 && lineIndex > 0)
                                {
                                    lineIndex--;
                                    caretLine = m_textInfo.lineInfos[lineIndex];
                                    inLineWordIndex = caretLine.wordInfos.Count - 1;
                                    caretTargetWord = caretLine.wordInfos[inLineWordIndex];
                                    isShowLeft = false;
                                }
                            }
                        }

                        bool isVerticalRotate = textDirection == TextDirection.Rotate90 || textDirection == TextDirection.Rotate270 || (textDirection == TextDirection.Vertical && FlyingText.IsRoateInVertical(caretTargetWord));
                        if (isShowLeft)
                        {
                            // Left side of the last character: the caret goes to the start of the
                            // next line. On the last line, the whole text plus an extra space
                            // paragraph is laid out to find where a new line would begin.
                            if (isLastChar)
                            {
                                LineInfo lineInfo;
                                if (lineIndex + 1 < m_textInfo.lineInfos.Count)//这边暂定1  ,避免和上一行挤到一起,在上一行的得到光标位置为下一行的光标,因为判断是左右的位置是右边,但是实际的位置是上一行
                                {//分成两个段落要换行显示光标
                                    lineInfo = m_textInfo.lineInfos[lineIndex + 1];
                                }
                                else
                                {//需要和一个字符的最后一行显示光标.
                                    Paragraph lastParagraph = new Paragraph();
                                    if (ParagraphInfo.Count > 0)
                                    {
                                        lastParagraph.paragraphExtend = ParagraphInfo[ParagraphInfo.Count - 1].paragraphExtend;
                                        lastParagraph.textNumberInfo = ParagraphInfo[ParagraphInfo.Count - 1].textNumberInfo;
                                    }
                                    else 
                                    {
                                        lastParagraph.paragraphExtend = paragraphExtend;
                                        lastParagraph.textNumberInfo.NumberType = paragraphExtend.numberType;
                                    }
                                    CharInfo charInfo = new CharInfo();//!<Text空时增加一个character,为了与字符串是空和一个字符时光标对齐.
                                    charInfo.ResetRichInfo();
                                    charInfo.charStr = ' ';
                                    if (caretLine != null && caretLine.wordInfos.Count > 0)
                                    {
                                        charInfo.richInfo = caretLine.wordInfos[caretLine.wordInfos.Count - 1].charInfo.richInfo;
                                    }
                                    else 
                                    {
                                        charInfo.richInfo = m_textInfo.richInfo;
                                    }
                                    lastParagraph.charInfos.Add(charInfo);

                                    Attribute dataStruct = FlyingText.ParseToAttribute(TextInfo.ParseTextInfo(this));
                                    dataStruct.paragraphInfo = new List<Paragraph>();
                                    for (int i = 0; i < ParagraphInfo.Count; i++)
                                    {
                                        dataStruct.paragraphInfo.Add(ParagraphInfo[i]);
                                    }
                                    dataStruct.paragraphInfo.Add(lastParagraph);
                                    TextDataConversionUtility.Conversion(ref dataStruct);

                                    lineInfo = dataStruct.lineInfos[dataStruct.lineInfos.Count - 1];
                                    if (lineInfo.wordInfos.Count > 0)
                                    {
                                        // The probe space is part of that justified line, so its
                                        // start is shifted by the space width for Right and by
                                        // half of it for Center and Stretch. With a width of 8 and
                                        // Center, that is 4.
                                        float offset = lineInfo.wordInfos[0].width;
                                        switch (textDirection)
                                        {
                                            default:
                                            case TextDirection.Horizontal:
                                                {
                                                    switch (lineInfo.justify)
                                                    {
                                                        case Justify.Right:
                                                            {
                                                                lineInfo.wordInfos[0].positionX += offset;
                                                                break;
                                                            }
                                                        case Justify.Center:
                                                        case Justify.Stretch:
                                                            {
                                                                lineInfo.wordInfos[0].positionX += offset * 0.5f;
                                                                break;
                                                            }
                                                    }
                                                    break;
                                                }
                                            case TextDirection.Vertical:
                                            case TextDirection.Accumulation:
                                            case TextDirection.Rotate90:
                                                {
                                                    switch (lineInfo.justify)
                                                    {
                                                        case Justify.Right:
                                                            {
                                                                lineInfo.wordInfos[0].positionY -= offset;
                                                                break;
                                                            }
                                                        case Justify.Center:
                                                        case Justify.Stretch:
                                                            {
                                                                lineInfo.wordInfos[0].positionY -= offset * 0.5f;
                                                                break;
                                                            }
                                                    }
                                                    break;
                                                }
                                            case TextDirection.Rotate270:
                                                {
                                                    switch (lineInfo.justify)
                                                    {
                                                        case Justify.Right:
                                                            {
                                                                lineInfo.wordInfos[0].positionY += offset;
                                                                break;
                                                            }
                                                        case Justify.Center:
                                                        case Justify.Stretch:
                                                            {
                                                                lineInfo.wordInfos[0].positionY += offset * 0.5f;
                                                                break;
                                                            }
                                                    }
                                                    break;
                                                }
                                        }
                                    }
                                }

                                if (lineInfo.wordInfos.Count > 0)
                                {
                                    m_caretPosition.x = lineInfo.wordInfos[0].positionX + lineInfo.wordInfos[0].meshOffset.x;
                                    m_caretPosition.y = lineInfo.wordInfos[0].positionY + lineInfo.wordInfos[0].meshOffset.y;

                                    if (textDirection == TextDirection.Vertical)
                                    {
                                        m_caretPosition.y += lineInfo.wordInfos[0].width;
                                        if (!FlyingText.IsRoateInVertical(lineInfo.wordInfos[0]))
                                        {
                                            m_caretPosition.y += lineInfo.wordInfos[0].rectFont.yMin;//!<实际测试得出差异,不知道为什么差异一致.
                                        }
                                    }
                                    else if(textDirection == TextDirection.Rotate90)//90度.
                                    {
                                       m_caretPosition.y += lineInfo.wordInfos[0].width;
                                    }
                                    else if (textDirection == TextDirection.Accumulation)
                                    {
                                       m_caretPosition.y += lineInfo.wordInfos[0].width + lineInfo.wordInfos[0].rectFont.yMin;
                                    }
                                }
                            }
                            else
                            {
                                m_caretPosition.x = caretTargetWord.positionX + caretTargetWord.meshOffset.x;
                                switch (textDirection)
                                {
                                    default:
                                    case TextDirection.Horizontal:
                                        {
                                            m_caretPosition.y = caretTargetWord.positionY + caretTargetWord.meshOffset.y;
                                            break;
                                        }
                                    case TextDirection.Vertical:
                                    case TextDirection.Rotate90:
                                        {
                                            m_caretPosition.y = caretTargetWord.positionY + caretTargetWord.width + caretTargetWord.meshOffset.y;
                                            if (!isVerticalRotate)
                                            {
                                                m_caretPosition.y += caretTargetWord.rectFont.yMin;
                                            }
                                            break;
                                        }
                                    case TextDirection.Accumulation:
                                        {
                                            m_caretPosition.y = caretTargetWord.positionY + caretTargetWord.width + caretTargetWord.meshOffset.y;
                                            m_caretPosition.y += caretTargetWord.rectFont.yMin;
                                            // For example, a font rect height of 20 and a word
                                            // height of 20 give (25 - 20) * 0.5 = 2.5 added to x.
                                            float lostOffsetX = (caretTargetWord.rectFont.height * 1.25f - caretTargetWord.height) * 0.5f;
                                            m_caretPosition.x += lostOffsetX;
                                            break;
                                        }
                                    case TextDirection.Rotate270:
                                        {
                                            m_caretPosition.y = caretTargetWord.positionY + caretTargetWord.meshOffset.y;
                                            if (!isVerticalRotate)
                                            {
                                                m_caretPosition.y += caretTargetWord.rectFont.yMin;
                                            }

                                            break;
                                        }
                                }
                            }
                        }
                        else
                        {
                            m_caretPosition.x += caretTargetWord.meshOffset.x;
                            m_caretPosition.y += caretTargetWord.meshOffset.y;
                            switch (textDirection)
                            {
                                default:
                                case TextDirection.Horizontal:
                                    {
                                        // Right side in horizontal text: the caret goes after the
                                        // word's width and padding.
                                        m_caretPosition.x += (caretTargetWord.positionX + caretTargetWord.width + caretTargetWord.padding);
                                        m_caretPosition.y += caretTargetWord.positionY;
                                        break;
                                    }
                                case TextDirection.Vertical:
                                case TextDirection.Rotate90:
                                    {
                                        m_caretPosition.x += caretTargetWord.positionX;
                                        m_caretPosition.y += (caretTargetWord.positionY - caretTargetWord.padding);

                                        if (!isVerticalRotate)
                                        {
                                            m_caretPosition.y += caretTargetWord.rectFont.yMin;
                                        }
                                        break;
                                    }
                                case TextDirection.Accumulation:
                                    {
                                        m_caretPosition.x += caretTargetWord.positionX;
                                        m_caretPosition.y += (caretTargetWord.positionY - caretTargetWord.padding);
                                        m_caretPosition.y += caretTargetWord.rectFont.yMin;
                                        float lostOffsetX = (caretTargetWord.height * 1.25f - caretTargetWord.height) * 0.5f;
                                        m_caretPosition.x += lostOffsetX;
                                        break;
                                    }
                                case TextDirection.Rotate270:
                                    {
                                        m_caretPosition.x += caretTargetWord.positionX;
                                        m_caretPosition.y += (caretTargetWord.positionY + caretTargetWord.width + caretTargetWord.padding);

                                        if (!isVerticalRotate)
                                        {
                                            m_caretPosition.y += caretTargetWord.rectFont.yMin;
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }

                // The material color is only chosen when the object is first created, so changing
                // NeedChangeColor or CaretShowColor later does not recolor an existing caret.
                if (caretObj == null)
                {
                    caretObj = new GameObject("Caret", typeof(MeshFilter), typeof(MeshRenderer));
                    Mesh caretMesh = new Mesh();
                    MeshFilter meshfilter = caretObj.GetComponent<MeshFilter>();
                    meshfilter.mesh = caretMesh;

                    MeshRenderer meshRender = caretObj.GetComponent<MeshRenderer>();
                    meshRender.material = ObjectPool<Material>.Get(StringDefine.CARET_MAT);
                    if (_needChangeColor)
                    {
                        meshRender.material.SetColor("_Color", _caretShowColor);
                    }
                    else
                    {
                        meshRender.material.SetColor("_Color", Color.black);
                    }
                }
                else
                {
                    Mesh caretMesh = caretObj.GetComponent<MeshFilter>().mesh;
                    caretMesh.Clear();
                }

                Vector3[] vertices;
                int[] triangles;
                Color32[] colors;
                // RichTextEffect.Caret returns geometry for the target word; it is then moved to
                // m_caretPosition, shifted by the text's addPos, and its UVs copy the vertex x and
                // y.
                RichTextEffect.Caret(caretTargetWord, caretColor, FlyingText.IsVertical(textDirection), m_textInfo.zAnchor, out vertices, out triangles, out colors);
                Vector2[] uv0 = new Vector2[vertices.Length];
                for (int i = 0; i < vertices.Length; i++)
                {
                    vertices[i].x += m_caretPosition.x;
                    vertices[i].y += m_caretPosition.y;
                    vertices[i] -= m_textInfo.addPos;

                    uv0[i].x = vertices[i].x;
                    uv0[i].y = vertices[i].y;
                }
                Mesh curMesh = caretObj.GetComponent<MeshFilter>().mesh;
                curMesh.vertices = vertices;
                curMesh.triangles = triangles;
                curMesh.uv = uv0;
                curMesh.colors32 = colors;
                // Parented to the text item once, taking the item's layer.
                if (caretObj.transform.parent == null)
                {
                    caretObj.transform.SetParent(m_textItemTransform, false);
                    caretObj.layer = m_textItemTransform.gameObject.layer;
                }
                SetActive(caretObj, true);
            }
            return caretObj;
        }

        /// <summary>
        /// 解析光标所在的行与字符.
        /// </summary>
        protected void ParseCaretLineIndex()
        {
            if (m_textInfo != null)
            {
                m_caretWordInfo = ParseCaretLineIndex(selectionAnchorPosition);
            }
        }

        /// <summary>
        /// 根据光标位置查找所在的行与字符.
        /// </summary>
        /// <param name="caretIndex"></param>
        /// <returns></returns>
        private TextObjectInfo.FindWordInfo ParseCaretLineIndex(int caretIndex)
        {
            TextObjectInfo.FindWordInfo findWordInfo = new TextObjectInfo.FindWordInfo();
            if (m_textInfo != null)
            {
                bool isFind = false;
                for (int i = 0; i < m_textInfo.lineInfos.Count; i++)
                {
                    LineInfo lineInfo = m_textInfo.lineInfos[i];
                    for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                    {
                        if (lineInfo.wordInfos[j].index == caretIndex)
                        {
                            findWordInfo.lineIndex = i;
                            findWordInfo.lineWordIndex = j;
                            findWordInfo.wordInfo = lineInfo.wordInfos[j];
                            findWordInfo.isWordRight = false;
                            isFind = true;
                            break;
                        }
                    }
                }

                if (!isFind && m_textInfo.lineInfos.Count > 0)
                {//光标在最后一个字符的后面.
                    LineInfo lastLine = m_textInfo.lineInfos[m_textInfo.lineInfos.Count - 1];
                    WordInfo lastWord = null;
                    if (lastLine.wordInfos.Count > 0)
                    {
                        lastWord = lastLine.wordInfos[lastLine.wordInfos.Count - 1];
                    }
                    findWordInfo.lineIndex = m_textInfo.lineInfos.Count - 1;
                    findWordInfo.lineWordIndex = lastLine.wordInfos.Count - 1;
                    findWordInfo.wordInfo = lastWord;
                    findWordInfo.isWordRight = true;
                }
            }
            return findWordInfo;
        }

        /// <summary>
        /// 获取光标位置: （是否光标在下一行， 是否光标在字符左侧， 行数， TextObjectInfo.LineInfo[行信息]， TextObjectInfo.WordInfo[字符信息]， 坐标）.
        /// </summary>
        /// <param name="caretShowPosition"> 光标显示的位置 </param>
        /// <param name="isCaretShowInNextLine"> 显示光标是否在下一行显示 </param>
        /// <param name="isShowLeft"> 是否显示在当前字符的左边,否则显示在右边 </param>
        /// <param name="index"> 光标所在行的行数 </param>
        /// <param name="caretLine"> 光标所在行的行信息 </param>
        /// <param name="targetWord"> 光标所在行的字符信息 </param>
        /// <returns></returns>
        protected void ParseCaretPosition(int caretPosition, out bool isCaretShowInNextLine, out bool isShowLeft, out int lineIndex, out LineInfo caretLine, out WordInfo caretWordInfo)
        {
            isCaretShowInNextLine = false;
            isShowLeft = false;
            lineIndex = 0;
            caretLine = null;
            caretWordInfo = null;
            bool isLastChar = false;
            int pos = caretPosition;
            if (pos > 0)
            {//光标是显示在上一个字符的后面
                pos--;
            }
            for (int i = 0; i < m_textInfo.lineInfos.Count; ++i)
            {
                caretLine = m_textInfo.lineInfos[i];
                if (pos < caretLine.wordInfos.Count)
                {
                    isLastChar = pos + 1 == caretLine.wordInfos.Count;
                    lineIndex = i;
                    if (caretPosition > 0 && !m_caretWordInfo.isWordRight)
                    {
                        if (pos < caretLine.wordInfos.Count - 1)//求余得到的0..n-1中
                        {
                            pos++;
                        }
                    }
                    caretWordInfo = caretLine.wordInfos[pos];
                    break;
                }
                else
                {
                    pos = pos - caretLine.wordInfos.Count;
                }
            }

            if (caretWordInfo != null)
            {
                // The caret is drawn on the next line at the last character of a line when that
                // line differs from the caret info's line, or when the caret is right of a
                // trailing newline.
                isCaretShowInNextLine = isLastChar && (lineIndex != m_caretWordInfo.lineIndex || m_caretWordInfo.isWordRight && caretLine.wordInfos[caretLine.wordInfos.Count - 1].character == '\n');
                if (isCaretShowInNextLine || caretPosition == 0 || !m_caretWordInfo.isWordRight)
                {
                    isShowLeft = true;
                }
            }
            else
            {
                Log.LogWarning("Can't get caret position word.");
            }
        }

        /// <summary>
        /// 获取文本.
        /// </summary>
        /// <returns></returns>
        protected string GetText()
        {
            return ParagraphHelper.GetText(ParagraphInfo);
        }

        /// <summary>
        /// 刷新文本字符串.
        /// </summary>
        public void RefreshTextString()
        {
            text = GetText();
        }

        /// <summary>
        /// 设置高亮.
        /// </summary>
        /// <param name="active"></param>
        public void SetHighlightActive(bool active)
        {
            SetActive(m_hightlight, active);
        }

        /// <summary>
        /// 设置光标显示.
        /// </summary>
        /// <param name="active"></param>
        public void SetCaretActive(bool active)
        {
            m_hangCaretUpdate = !active;
            m_CaretVisible = !active;
            
            if (active)
            {
                SetCaretVisible(false);
            }
            else
            {
                UpdateCaret(false, false);
                if (m_BlinkCoroutine != null)
                {
                    StopCoroutine(m_BlinkCoroutine);
                    m_BlinkCoroutine = null;
                }
            }
        }
       
        /// <summary>
        /// 显示在到文本上的鼠标光标.
        /// </summary>
        public static void ShowInputCursor(bool isVertical)
        {

            if (!Text3DSetting.UseText3DCursor)
            {
                CursorManager.Instance.onCaretChange.Invoke(isVertical ? CursorType.InputText_V : CursorType.InputText_H, true);
            }
            else
            {
                if (!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl) && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
                {
                    Texture2D txt = null;
                    CursorType type = CursorType.None;
                    CursorType otherType = CursorType.None;
                    if (isVertical)
                    {
                        txt = ObjectPool<Texture2D>.Get(StringDefine.CURSOR_INPUT_HORIZONTAL);
                        type = CursorType.InputText_V;
                        otherType = CursorType.InputText_H;
                    }
                    else
                    {
                        txt = ObjectPool<Texture2D>.Get(StringDefine.CURSOR_INPUT_VERTICAL);
                        type = CursorType.InputText_H;
                        otherType = CursorType.InputText_V;
                    }

                    if (txt != null)
                    {
                        CursorManager.Instance.RemoveCursor(otherType);
                        CursorManager.Instance.EnqueueCursor(type, txt, new Vector2(txt.width * 0.5f, txt.height * 0.5f), CursorMode.Auto);
                    }
                }
                else
                {
                    if (CursorManager.Instance.IsShowCursor(CursorType.InputText_H))
                    {
                        CursorManager.Instance.RemoveCursor(CursorType.InputText_H);
                    }
                    if (CursorManager.Instance.IsShowCursor(CursorType.InputText_V))
                    {
                        CursorManager.Instance.RemoveCursor(CursorType.InputText_V);
                    }
                }
            }
        }

        /// <summary>
        /// 比较两个class是否一致，如果一致就不替换为新的值，否则使用新值替代.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="currentValue"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            if (currentValue == null && newValue == null || (currentValue != null && currentValue.Equals(newValue)))
                return false;
            currentValue = newValue;
            return true;
        }

        /// <summary>
        /// 检测是否激活，并激活com.
        /// </summary>
        /// <param name="com"></param>
        /// <param name="active"></param>
        /// <returns></returns>
        public static bool SetActive(Component com, bool active = true)
        {
            if (com != null && com.gameObject.activeSelf != active)
            {
                com.gameObject.SetActive(active);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检测是否激活，并激活.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="active"></param>
        public static bool SetActive(GameObject g, bool active = true)
        {
            if (g != null && g.activeSelf != active)
            {
                g.SetActive(active);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Same test as IsClickUI, without the null check on each result's game object.
        /// </summary>
        public static bool IsHoverUI()
        {
            List<RaycastResult> results = GetPointerOverUIObject();
            bool result = false;
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].gameObject.layer == LayerID.LayerUI)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 检测鼠标是否在ui上.
        /// </summary>
        /// <returns></returns>
        public static List<RaycastResult> GetPointerOverUIObject()
        {
            List<RaycastResult> results = new List<RaycastResult>();
            if (EventSystem.current != null)
            {
                PointerEventData eventData = new PointerEventData(EventSystem.current);
                eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                EventSystem.current.RaycastAll(eventData, results);
            }
            return results;
        }

        /// <summary>
        /// Right clicks end editing only outside the text and off UI-layer objects; subclasses may
        /// override the rule.
        /// </summary>
        protected virtual bool RightMouseButtonDownNeDeactiveInput()
        {
            return !m_textInfo.MouseIsInText(true) && !IsClickUI();
        }

        /// <summary>
        /// 光标显示的类型变化(通知外部方法调用).
        /// </summary>
        /// <param name="type"></param>
        /// <param name="add"></param>
        private void OnCursorChange(CursorType type, bool add)
        {
            onCursorChange.Invoke(type, add);
        }
        
        #endregion Unsolved

        #region editor Package

        /// <summary>
        /// 更新文本
        /// </summary>
        public void UpdateText()
        {
            RefreshTextString();
            if (hasSelection)
            {
                UpdateTextObject(GetObject(text));
            }
            else
            {
                UpdateCaret();
            }
        }

        /// <summary>
        /// Writes the text into m_textInfo and has FlyingText regenerate the object from this
        /// field's settings.
        /// </summary>
        private GameObject GetObject(string text)
        {
            m_textInfo.text = text;
            return FlyingText.GetObject(m_textInfo.gameObject, null, TextInfo.ParseTextInfo(this), false);
        }

        /// <summary>
        /// 刷新文本外观.
        /// </summary>
        /// <param name="newText"></param>
        protected virtual void UpdateTextObject(GameObject newText)
        {
            if (m_text3DObjectTransform == null)
            {
                DestroyImmediate(newText);
                UpdateInputArea();
                GenerateHightlight();
            }
            else
            {
                if (m_textNoChange)
                {
                    TextObjectInfo textInfo = newText.GetComponent<TextObjectInfo>();
                    m_textInfo.UpdateTextInfo(textInfo);
                    CopyColliderToText(textInfo);
                    m_textNoChange = false;
                }
                else
                {
                    CopyColliderToText(m_textInfo);
                }
                UpdateInputArea();
                GenerateHightlight();
            }
        }
                
        /// <summary>
        /// Does nothing when the source is the text item itself. Otherwise the item's BoxColliders
        /// are reused or added to match each source collider's size and center. Source colliders
        /// are destroyed at once, and extra item colliders at the end of the frame.
        /// </summary>
        private void CopyColliderToText(TextObjectInfo textInfo)
        {
            if (m_textItemTransform == textInfo.transform)
            { }
            else
            {
                BoxCollider[] bcs = m_textItemTransform.GetComponents<BoxCollider>();
                BoxCollider[] textBcs = textInfo.GetComponents<BoxCollider>();
                for (int i = 0; i < textBcs.Length; i++)
                {
                    BoxCollider newbc;
                    if (i < bcs.Length)
                    {
                        newbc = bcs[i];
                    }
                    else
                    {
                        newbc = m_textItemTransform.gameObject.AddComponent<BoxCollider>();
                    }
                    newbc.size = textBcs[i].size;
                    newbc.center = textBcs[i].center;
                    DestroyImmediate(textBcs[i]);
                }
                if (bcs.Length > textBcs.Length)
                {
                    for (int i = bcs.Length - 1; i >= textBcs.Length; --i)
                    {
                        Destroy(bcs[i]);
                    }
                }
            }
        }
        #endregion editor Package end
        #region 对外接口

        /// <summary>
        /// 立即立即刷新Label布局更新结果到界面
        /// </summary>
        /// <param name="isPreview">true :不派发文本变化事件  false :派发文本变化事件 </param>
        public void UpdateParagraphLayoutImmediately(bool isPreview)
        {
            RefreshTextString();
            ParagraphHelper.UpdateTextNumber(ParagraphInfo);
            UpdateCaret(!hasSelection, true);
            if (!isPreview) SendOnValueChanged();
        }
        [Obsolete("Use ParagraphHelper.UpdateTextNumber")]
        public static void UpdateTextNumber(List<Paragraph> paragraphList)
        {
            if (paragraphList != null)
            {
                List<Paragraph> paragraphs = new List<Paragraph>(paragraphList.Count);
                for (int i = 0; i < paragraphList.Count; i++)
                {
                    paragraphs.Add(paragraphList[i]);
                }
                ParagraphHelper.UpdateTextNumber(paragraphs);
            }
        }
        /// <summary>
        /// 获取编辑器内选择的paragraph列表
        /// </summary>
        /// <returns></returns>
        public List<Paragraph> GetEffectiveParagraphList()
        {
            return ParagraphHelper.GetRangeParagraphInfos(ParagraphInfo, selectionAnchorPosition, selectionFocusPosition);
        }

        public List<Paragraph> GetEffectiveParagraphList(bool isCopy)
        {
            List<Paragraph> paragraphs = null;
            return paragraphs;
        }
        #endregion

        #region Hyperlink
        
        /// <summary>
        /// 设置超链接，有选择文本时才设置.
        /// </summary>
        /// <param name="hyperlinkData"></param>
        /// <param name="hyperlinkName"></param>
        public void SetHyperlinkData(IHyperlinkData hyperlinkData, string hyperlinkName)
        {
            if (string.IsNullOrEmpty(hyperlinkName))
            {
                hyperlinkName = "";
                Log.LogWarning("hyperlinkName is null.");
            }
            CharHyperlinkInfo hyperlinkInfo = new CharHyperlinkInfo();
            hyperlinkInfo.isClicked = false;
            hyperlinkInfo.hyperlinkData = hyperlinkData;
            if (hasSelection)
            {
                List<CharInfo> selectCharInfo = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, selectionAnchorPosition, selectionFocusPosition);
                for (int i = 0; i < selectCharInfo.Count; i++)
                {
                    selectCharInfo[i].hyperlinkInfo = hyperlinkInfo;
                }
            }
            else
            {
                CharInfo caretCharacter = ParagraphHelper.GetCaretCharInfo(ParagraphInfo, selectionAnchorPosition + 1);
                if (caretCharacter == null || caretCharacter.charStr == '\n')
                {
                    ClearInputRichTagEffect();
                    Append(AnalysisUtility.ParseTextWithHyperlink(CmdRichText.DeEncodeUserTag(hyperlinkName), hyperlinkData));
                }
                else
                {
                    if (caretCharacter.hasHyperlink)
                    {
                        List<CharInfo> sameHyperlinkChars = GetChooseHyperlinkCharInfos(caretCharacter);
                        for (int i = 0; i < sameHyperlinkChars.Count; i++)
                        {
                            sameHyperlinkChars[i].hyperlinkInfo.hyperlinkData = hyperlinkData;
                        }
                    }
                }
            }            
            SendOnValueChangedAndUpdateLabel();
        }

        /// <summary>
        /// 复制光标处的超名链接数据，以超链接为索引查找.
        /// </summary>
        /// <returns></returns>
        public IHyperlinkCopyData CopyHyperlinkData()
        {
            CharInfo charData = GetChooseHyperlinkCharInfo();
            List<CharInfo> hyperlinkInfo = GetChooseHyperlinkCharInfos(charData);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hyperlinkInfo.Count; i++)
            {
                sb.Append(hyperlinkInfo[i].charStr);
            }
            IHyperlinkCopyData hyperlinkContainer = new HyperlinkCopyData(charData.hyperlinkInfo.hyperlinkData, sb.ToString());
            return hyperlinkContainer;
        }

        /// <summary>
        /// 取消超链接功能.
        /// </summary>
        public void CancelHyperlink()
        {
            List<CharInfo> hyperlinkInfo = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, selectionAnchorPosition, selectionFocusPosition);
            if (hyperlinkInfo != null && hyperlinkInfo.Count > 0)
            {
                for (int i = 0; i < hyperlinkInfo.Count; i++)
                {
                    if (hyperlinkInfo[i].hasHyperlink)
                    {
                        hyperlinkInfo[i].hyperlinkInfo.hyperlinkData = null;
                    }
                }
            }
            else
            {
                CharInfo charData = ParagraphHelper.GetCaretCharInfo(ParagraphInfo, selectionAnchorPosition + 1);
                if (charData != null && charData.hasHyperlink)
                {
                    List<CharInfo> charDataList = GetChooseHyperlinkCharInfos(charData);
                    for (int i = 0; i < charDataList.Count; i++)
                    {
                        charDataList[i].hyperlinkInfo.hyperlinkData = null;
                    }
                }
            }
            SendOnValueChangedAndUpdateLabel();
        }

        /// <summary>
        /// False with a selection or at position 0. With the caret after a plain character it is
        /// true. After a linked character it is true only when the next character has Equals-equal
        /// data: true inside a link, false where a link meets plain text, and false at the text
        /// end.
        /// </summary>
        private bool IsCanSetHyperlink()
        {
            bool canSetHyperlink = false;
            if (!hasSelection)
            {//没有文本选择.
                List<CharInfo> previousChar = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, selectionAnchorPosition - 1, selectionAnchorPosition);
                List<CharInfo> nextChar = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, selectionAnchorPosition, selectionAnchorPosition + 1);
                if (previousChar != null && previousChar.Count > 0)
                {
                    if (previousChar[0].hasHyperlink)
                    {
                        if (nextChar != null && nextChar.Count > 0)
                        {
                            canSetHyperlink = previousChar[0].hyperlinkInfo.hyperlinkData.Equals(nextChar[0].hyperlinkInfo.hyperlinkData);
                        }
                    }
                    else
                    {
                        canSetHyperlink = true;
                    }
                }
            }
            return canSetHyperlink;
        }

        /// <summary>
        /// 获取鼠标选择的超链接文本.
        /// </summary>
        /// <returns></returns>
        public List<CharInfo> GetChooseHyperlinkCharInfos(CharInfo charInfo)
        {
            if (!IsFocus) return null;
            List<CharInfo> charData = new List<CharInfo>();
            if (charInfo != null && charInfo.hasHyperlink)
            {
                IHyperlinkData hyperlinkData = charInfo.hyperlinkInfo.hyperlinkData;
                List<CharInfo> allCharInfo = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, 0, text.Length);
                if (allCharInfo != null && allCharInfo.Count > 0)
                {
                    int chooseCharIndex = allCharInfo.IndexOf(charInfo);
                    if (chooseCharIndex > -1)
                    { //向光标所在位置右边查询.
                        for (int i = chooseCharIndex; i < allCharInfo.Count; i++)
                        {
                            if (allCharInfo[i].hasHyperlink && allCharInfo[i].hyperlinkInfo.hyperlinkData.Equals(hyperlinkData))
                            {
                                charData.Add(allCharInfo[i]);
                            }
                            else
                            {
                                break;
                            }
                        }//向左与向右查询.
                        for (int i = chooseCharIndex - 1; i >= 0; i--)
                        {
                            if (allCharInfo[i].hasHyperlink && allCharInfo[i].hyperlinkInfo.hyperlinkData.Equals(hyperlinkData))
                            {
                                charData.Insert(0, allCharInfo[i]);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return charData;
        }

        /// <summary>
        /// 获取文本框中鼠标选择文本 (当前光标所在处的超链接).
        /// </summary>
        /// <returns></returns>
        public CharInfo GetChooseHyperlinkCharInfo()
        {
            CharInfo charInfo = null;
            List<CharInfo> charList = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, selectionAnchorPosition, selectionFocusPosition);
            if (charList != null && charList.Count > 0)
            {//选择了文本.
                charInfo = charList[0];
            }
            else
            {
                charInfo = ParagraphHelper.GetCaretCharInfo(ParagraphInfo, selectionAnchorPosition + 1);
            }
            return charInfo;
        }

        /// <summary>
        /// 替换指定letter,应用文字对象时,替换文字前一字符一定存在.粘贴文本到编辑器.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="haveNewlineInLast"></param>
        public void ReplaceSelectionHyperlinkText(string text, bool haveNewlineInLast)
        {
            int anchor = selectionAnchorPosition;
            int focus = selectionFocusPosition;
            if (anchor == focus && !hasSelection)
            {//Use CharInfo
                List<Paragraph> paragraphInfos = ParagraphInfo;
                CharInfo charData = ParagraphHelper.GetCaretCharInfo(paragraphInfos, selectionAnchorPosition + 1);
                if (charData == null || charData.charStr == '\n')
                {
                    Append(text);
                    selectionAnchorPosition = anchor;
                    selectionFocusPosition = anchor + text.Length;
                }
                else if (charData.hasHyperlink)
                {
                    List<CharInfo> hyperlinkCharInfos = GetChooseHyperlinkCharInfos(charData);
                    if (hyperlinkCharInfos != null && hyperlinkCharInfos.Count > 0)
                    {
                        int selectAnchor = hyperlinkCharInfos[0].index;
                        selectionAnchorPosition = selectAnchor;
                        selectionFocusPosition = selectAnchor + hyperlinkCharInfos.Count;
                        Append(text);
                        selectionAnchorPosition = selectAnchor;
                        selectionFocusPosition = selectAnchor + text.Length;
                    }
                }
            }
            else if (anchor != focus)//Use Paragraph
            {
                int replaceAnchor;
                if (anchor > focus)
                {
                    if (haveNewlineInLast)
                    {
                        selectionAnchorPosition = selectionAnchorPosition - 1;
                    }
                    replaceAnchor = focus;
                }
                else
                {
                    if (haveNewlineInLast)
                    {
                        selectionFocusPosition = selectionFocusPosition - 1;
                    }
                    replaceAnchor = anchor;
                }
                Append(text);
                selectionAnchorPosition = replaceAnchor;
                selectionFocusPosition = replaceAnchor + text.Length;
            }
        }

        /// <summary>
        /// 替换选择的文本,粘贴到有选择的区域.
        /// </summary>
        /// <param name="replaceText"></param>
        public void ReplaceSelectText(string replaceText)
        {
            if (!hasSelection)
            { return; }

            if (replaceText == null || replaceText == string.Empty)
            {
                replaceText = "";
            }
            ParagraphHelper.ReplaceText(replaceText, ParagraphInfo, selectionAnchorPosition, selectionFocusPosition);
            RefreshTextString();
            int anchor = Mathf.Min(selectionAnchorPosition, selectionFocusPosition);
            int replaceTextLength = replaceText.Length;
            selectionFocusPosition = anchor + replaceTextLength;
            selectionAnchorPosition = anchor + replaceTextLength;
            SendOnValueChangedAndUpdateLabel();
        }
        #endregion

        /// <summary>
        /// Order: renumber paragraphs, rebuild text and caret, resize the box, restart blinking,
        /// re-read the caret line, then fire onValueChange.
        /// </summary>
        public void SendOnValueChangedAndUpdateLabel()
        {
            ParagraphHelper.UpdateTextNumber(ParagraphInfo);
            UpdateCaret(!hasSelection, true);
            GetAdjustPosition();
            SetCaretVisible();
            ParseCaretLineIndex();
            SendOnValueChanged();
        }

        /// <summary>
        /// 调用 onValueChange 事件方法.
        /// </summary>
        protected void SendOnValueChanged()
        {
            if (onValueChange != null)
                onValueChange.Invoke(m_text3DObjectTransform, text);
        }

        /// <summary>
        /// 调整位置.
        /// </summary>
        protected Vector3 GetAdjustPosition()
        {
            Vector3 newPosition = Vector3.zero;
            if (m_textInfo != null)
            {
                if (m_textInfo.textAdaption == TextAdaption.AdaptionByWordWhenEdit || m_textInfo.textAdaption == TextAdaption.AdaptionByWord)
                {
                    if (m_textInfo.AutoAdjustBorder(out newPosition, true))
                    {
                        if (FlyingText.IsVertical(m_textInfo.textDirection))
                        {
                            m_textInfo.width = m_textInfo.realWidth + m_textInfo.padding.Horizontal;
                        }
                        else
                        {
                            m_textInfo.height = m_textInfo.realHeight + m_textInfo.padding.Vertical;
                        }
                    }
                }
                else
                {
                    newPosition = m_textInfo.transform.position;
                }
            }
            return newPosition;
        }

        [Obsolete("Please use UpdateBackgroundColor(Color32 backColor) replace.")]
        public void UpdateBackgroundColor(bool hasBackColor, Color32 backColor)
        {
            UpdateBackgroundColor(backColor);
        }

        /// <summary>
        /// An alpha of 0 turns the background off; the label is then refreshed.
        /// </summary>
        public void UpdateBackgroundColor(Color32 backColor)
        {
            m_textInfo.hasBackColor = backColor.a > 0;
            m_textInfo.backColor = backColor;
            SendOnValueChangedAndUpdateLabel();
        }

        /// <summary>
        /// Copies the values without relayout or events.
        /// </summary>
        public void UdpateTextData(TextInfo textInfo)
        {
            m_textInfo.color = textInfo.color;
            m_textInfo.backColor = textInfo.backColor;
            m_textInfo.hasBackColor = textInfo.hasBackColor;
            m_textInfo.fontSize = textInfo.size;
            m_textInfo.depth = textInfo.depth;
            m_textInfo.characterSpacing = textInfo.characterSpacing;
        }

        /// <summary>
        /// 添加正在编辑的输入文字样式属性.
        /// </summary>
        /// <param name="inputRichTag"></param>
        public void AddInputRichTagInfo(InputRichTag inputRichTag)
        {
            if (inputRichTag.richTagType == RichTextTagType.Size)
            {
                float size = -1f;
                if (!float.TryParse(inputRichTag.richTagValue, out size))
                {//大小格式不是数字,兼容以前的代码.并改成：大于..
                    bool useInputRichTag = false;
                    for (int i = 0; i < m_listInputRichTag.Count; i++)
                    {
                        if (m_listInputRichTag[i].richTagType == RichTextTagType.Size)
                        {
                            float.TryParse(m_listInputRichTag[i].richTagValue, out size);
                            useInputRichTag = true;
                            break;
                        }
                    }
                    if (!useInputRichTag)
                    {
                        CharInfo tempChar = ParagraphHelper.GetCaretCharInfo(ParagraphInfo, selectionAnchorPosition);
                        if (tempChar == null)
                        {
                            size = textInfo.richInfo.size;
                        }
                        else 
                        {
                            size = tempChar.richInfo.size;
                        }
                    }
                    bool haveUp = false;
                    if (bool.TryParse(inputRichTag.richTagValue, out haveUp))
                    {
                        size = FlyingText.AddOrReduceSize(size, haveUp);
                        inputRichTag.richTagValue = size.ToString();
                        //添加传入的ize tag，替换之前的size tag.
                        if (useInputRichTag)
                        {
                            for (int i = 0; i < m_listInputRichTag.Count; i++)
                            {
                                if (m_listInputRichTag[i].richTagType == RichTextTagType.Size)
                                {
                                    m_listInputRichTag.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.LogError("Text3D: Can't parse font size.");
                        return;
                    }
                }
            }
            m_listInputRichTag.Add(inputRichTag);
            if (m_listRemoveInputRichTag.Contains(inputRichTag.richTagType))
            {
                m_listRemoveInputRichTag.Remove(inputRichTag.richTagType);
            }
        }

        /// <summary>
        /// 设置正在编辑时字符显示的属性.
        /// </summary>
        /// <param name="paragraph"></param>
        /// <param name="charInfo"></param>
        public void AddInputRichTagInfo(Paragraph paragraph, CharInfo charInfo)
        {
            bool needUpdateTextManager = string.IsNullOrEmpty(text);

            if (charInfo != null)
            {
                ClearInputRichTagEffect();
                List<RichTagInfo> cList = charInfo.richInfo.ConvertToRichInfo();
                for (int i = 0; i < cList.Count; )
                {
                    if (cList[i].tagValue == "False")
                    {
                        ++i;
                        continue;
                    }

                    if (cList[i].tagType == RichTextTagType.LineSpacing)
                    {
                        ++i;
                        continue;
                    }
                    
                    InputRichTag inputRichTag = new InputRichTag();
                    inputRichTag.richTagType = cList[i].tagType;
                    inputRichTag.richTagValue = cList[i].tagValue;
                    AddInputRichTagInfo(inputRichTag);
                    if (needUpdateTextManager)
                    {
                        SetTextRichTag(cList[i].tagType, cList[i].tagValue);
                    }
                    ++i;
                }
            }
            if (paragraph != null)
            {
                if (needUpdateTextManager)
                {
                    m_textInfo.paragraphExtend = paragraph.paragraphExtend.Clone() as ParagraphExtend;
                }
            }
        }
        [Obsolete("Please use AddInputRichTagInfo(Paragraph paragraph, CharInfo charInfo) replace.")]
        public void AddInputRichTagInfo(CharInfo charInfo)
        {
            AddInputRichTagInfo(null,charInfo);
        }

        /// <summary>
        /// 移除输入编辑时文本样式属性.
        /// </summary>
        /// <param name="removeRichTagType"></param>
        public void RemoveInputRichTag(RichTextTagType removeRichTagType)
        {
            for (int i = 0; i < m_listInputRichTag.Count; )
            {
                if (m_listInputRichTag[i].richTagType == removeRichTagType)
                {
                    m_listInputRichTag.RemoveAt(i);
                    continue;
                }
                ++i;
            }
        }

        /// <summary>
        /// 调用 onEndEdit 事件方法.
        /// </summary>
        protected void SendOnSubmit()
        {
            if (onEndEdit != null)
                onEndEdit.Invoke(text);
        }

        /// <summary>
        /// 检测光标是否有激活状态,并检测是否重新生成光标.
        /// </summary>
        protected void UpdateCaret()
        {
            UpdateCaret(m_CaretVisible, true);
            m_BlinkStartTime = 0;
            SetCaretVisible();
        }
        #region

        /// <summary>
        /// 更新光标点击区域.
        /// </summary>
        protected void UpdateInputArea()
        {
            if (m_textInfo != null && IsFocus)
            {
                if (Text3DSetting.InputAutoAdjustBorder)
                {
                    AdjustBorder(m_textInfo, m_textItemTransform, ref m_colliderSize);
                }
            }
        }

        /// <summary>
        /// 根据TextAnchor获取长宽偏移量.
        /// </summary>
        /// <returns> 偏移量 </returns>
        public Vector3 GetOffsetByTextAnchor()
        {
            Vector3 offset = Vector3.zero;
            switch (m_textInfo.anchor)//文字设置发生变化(主要发生到UpperLeft和MiddleLeft),此时需要调形态.
            {
                case TextAnchor.UpperLeft:
                    offset = new Vector3(-textWidth * 0.5f, textHeight * 0.5f, 0);
                    break;
                case TextAnchor.UpperCenter:
                    offset = new Vector3(0, textHeight * 0.5f, 0);
                    break;
                case TextAnchor.UpperRight:
                    offset = new Vector3(textWidth * 0.5f, textHeight * 0.5f, 0);
                    break;
                case TextAnchor.MiddleLeft:
                    offset = new Vector3(-textWidth * 0.5f, 0, 0);
                    break;
                case TextAnchor.MiddleCenter:
                    break;
                case TextAnchor.MiddleRight:
                    offset = new Vector3(textWidth * 0.5f, 0, 0);
                    break;
                case TextAnchor.LowerLeft:
                    offset = new Vector3(-textWidth * 0.5f, -textHeight * 0.5f, 0);
                    break;
                case TextAnchor.LowerCenter:
                    offset = new Vector3(0, -textHeight * 0.5f, 0);
                    break;
                case TextAnchor.LowerRight:
                    offset = new Vector3(textWidth * 0.5f, -textHeight * 0.5f, 0);
                    break;
            }
            return offset;
        }

        /// <summary>
        /// 根据TextAnchor、TextJustify、VerticalAlign、textDirection与width、height改变偏移.
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="textItemTransfrom"></param>
        /// <param name="prevColliderSize"></param>
        public static void AdjustBorder(TextObjectInfo textInfo, Transform textItemTransfrom, ref Vector3 prevColliderSize)
        {
            Vector3 newSize = GetTextSize(textInfo, textItemTransfrom);
            Vector3 offsetSize = newSize - prevColliderSize;

            switch (textInfo.anchor)//文字设置发生变化(主要发生到UpperLeft和MiddleLeft),此时需要调形态.
            {
                case TextAnchor.UpperLeft:
                    offsetSize.y = 0;
                    offsetSize.x = 0;
                    break;
                case TextAnchor.UpperCenter:
                    offsetSize.x *= 0.5f;
                    offsetSize.y = 0;
                    break;
                case TextAnchor.UpperRight:
                    offsetSize.y = 0;
                    break;
                case TextAnchor.MiddleLeft:
                    offsetSize *= 0.5f;
                    offsetSize.x = 0;
                    break;
                case TextAnchor.MiddleCenter:
                    offsetSize *= 0.5f;
                    break;
                case TextAnchor.MiddleRight:
                    offsetSize.y *= 0.5f;
                    break;
                case TextAnchor.LowerLeft:
                    offsetSize.x = 0;
                    break;
                case TextAnchor.LowerCenter:
                    offsetSize.x *= 0.5f;
                    break;
                case TextAnchor.LowerRight:
                    break;
            }

            switch (textInfo.textDirection)
            {
                default:
                case TextDirection.Horizontal:
                    {
                        switch (textInfo.verticalAlign)
                        {
                            default:
                            case VerticalAlign.Upper:
                            case VerticalAlign.UpperCenter:
                                {
                                    textItemTransfrom.position -= textItemTransfrom.up * offsetSize.y;
                                    if (textInfo.isInfinityLineWidth)
                                    {
                                        if (textInfo.justify == Justify.Left)
                                        {
                                            textItemTransfrom.position += textItemTransfrom.right * offsetSize.x;
                                        }
                                        else if (textInfo.justify == Justify.Right)
                                        {
                                            textItemTransfrom.position -= textItemTransfrom.right * offsetSize.x;
                                        }
                                    }
                                    break;
                                }
                            case VerticalAlign.Middle:
                            case VerticalAlign.MiddleCenter:
                                break;
                            case VerticalAlign.Lower:
                            case VerticalAlign.LowerCenter:
                                {
                                    textItemTransfrom.position += textItemTransfrom.up * offsetSize.y;
                                    if (textInfo.isInfinityLineWidth)
                                    {
                                        if (textInfo.justify == Justify.Left)
                                        {
                                            textItemTransfrom.position += textItemTransfrom.right * offsetSize.x;
                                        }
                                        else if (textInfo.justify == Justify.Right)
                                        {
                                            textItemTransfrom.position -= textItemTransfrom.right * offsetSize.x;
                                        }
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                case TextDirection.Vertical:
                case TextDirection.Rotate90:
                case TextDirection.Accumulation:
                    {
                        switch (textInfo.verticalAlign)
                        {
                            default:
                            case VerticalAlign.Upper:
                            case VerticalAlign.UpperCenter:
                                {
                                    textItemTransfrom.position -= textItemTransfrom.right * offsetSize.x;
                                    if (textInfo.isInfinityLineWidth)
                                    {
                                        if (textInfo.justify == Justify.Left)
                                        {
                                            textItemTransfrom.position -= textItemTransfrom.up * offsetSize.y;
                                        }
                                        else if (textInfo.justify == Justify.Right)
                                        {
                                            textItemTransfrom.position += textItemTransfrom.up * offsetSize.y;
                                        }
                                    }
                                    break;
                                }
                            case VerticalAlign.Middle:
                            case VerticalAlign.MiddleCenter:
                                break;
                            case VerticalAlign.Lower:
                            case VerticalAlign.LowerCenter:
                                {
                                    textItemTransfrom.position += textItemTransfrom.right * offsetSize.x;
                                    if (textInfo.isInfinityLineWidth)
                                    {
                                        if (textInfo.justify == Justify.Left)
                                        {
                                            textItemTransfrom.position -= textItemTransfrom.up * offsetSize.y;
                                        }
                                        else if (textInfo.justify == Justify.Right)
                                        {
                                            textItemTransfrom.position += textItemTransfrom.up * offsetSize.y;
                                        }
                                    }
                                    break;
                                }
                        }
                        break;
                    }

                case TextDirection.Rotate270:
                    {
                        switch (textInfo.verticalAlign)
                        {
                            default:
                            case VerticalAlign.Upper:
                            case VerticalAlign.UpperCenter:
                                {
                                    textItemTransfrom.position += textItemTransfrom.right * offsetSize.x;
                                    if (textInfo.isInfinityLineWidth)
                                    {
                                        if (textInfo.justify == Justify.Left)
                                        {
                                            textItemTransfrom.position += textItemTransfrom.up * offsetSize.y;
                                        }
                                        else if (textInfo.justify == Justify.Right)
                                        {
                                            textItemTransfrom.position -= textItemTransfrom.up * offsetSize.y;
                                        }
                                    }
                                    break;
                                }
                            case VerticalAlign.Middle:
                            case VerticalAlign.MiddleCenter:
                                break;
                            case VerticalAlign.Lower:
                            case VerticalAlign.LowerCenter:
                                {
                                    textItemTransfrom.position -= textItemTransfrom.right * offsetSize.x;
                                    if (textInfo.isInfinityLineWidth)
                                    {
                                        if (textInfo.justify == Justify.Left)
                                        {
                                            textItemTransfrom.position += textItemTransfrom.up * offsetSize.y;
                                        }
                                        else if (textInfo.justify == Justify.Right)
                                        {
                                            textItemTransfrom.position -= textItemTransfrom.up * offsetSize.y;
                                        }
                                    }
                                    break;
                                }
                        }
                        break;
                    }
            }
            // Stored so the next call measures only new growth.
            prevColliderSize = newSize;
        }

        /// <summary>
        /// 改变宽度与高度.
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="textItemTransfrom"></param>
        /// <returns></returns>
        public static Vector3 GetTextSize(TextObjectInfo textInfo, Transform textItemTransfrom)
        {
            BoxCollider bc = textItemTransfrom.GetComponent<BoxCollider>();
            if (bc != null)
            {
                Vector3 newSize = bc.size;
                //3d文本的宽度与高度不能因为boxcollider的宽度与高度的改变为改变.
                if (textInfo != null)
                {
                    newSize.x = Mathf.Max(textInfo.width, newSize.x);
                    newSize.y = Mathf.Max(textInfo.height, newSize.y);
                }
                
                newSize.x *= textItemTransfrom.lossyScale.x;//文字的大小乘以缩放的值.
                newSize.y *= textItemTransfrom.lossyScale.y;
                return newSize;
            }

            return Vector2.zero;
        }
        #endregion

        #region Unsolved

        /// <summary>
        /// Over a selection it hides the text cursor and sets mouseInSelectWord. Otherwise it shows
        /// or hides the text cursor only when the mouse enters or leaves the text.
        /// </summary>
        private void CheckShowInputCursor()
        {
            bool isSkip = false;
            if (hasSelection && !m_isSelecting && (!m_isDragingWord))
            {
                TextObjectInfo.FindWordInfo clickWordInfo;
                int mousePositionWord;
                GetMousePositionWordIndex(out clickWordInfo, out mousePositionWord);

                if (CheckMouseInSelectedWord(mousePositionWord, clickWordInfo, selectionAnchorPosition, selectionFocusPosition))
                { //划词时不显示输入光标.
                    if (Text3DSetting.UseText3DCursor)
                    {
                        if (CursorManager.Instance.IsShowCursor(CursorType.InputText_H))
                        {
                            CursorManager.Instance.RemoveCursor(CursorType.InputText_H);
                        }
                        if (CursorManager.Instance.IsShowCursor(CursorType.InputText_V))
                        {
                            CursorManager.Instance.RemoveCursor(CursorType.InputText_V);
                        }
                    }
                    else
                    {
                        CursorManager.Instance.onCaretChange.Invoke(CursorType.InputText_H, false);
                        CursorManager.Instance.onCaretChange.Invoke(CursorType.InputText_V, false);
                    }
                    mouseInSelectWord = true;
                    isSkip = true;
                }
            }
            
            if (!isSkip)
            {
                mouseInSelectWord = false;
                if (m_textInfo != null)
                {
                    bool isMouseInText = m_textInfo.MouseIsInText(false);
                    if (isMouseInText != m_prevMouseIsOverInputArea)
                    {
                        if (isMouseInText)
                        {
                            ShowInputCursor(FlyingText.IsVertical(m_textInfo.textDirection));
                        }
                        else
                        {
                            if (Text3DSetting.UseText3DCursor)
                            {
                                if (CursorManager.Instance.IsShowCursor(CursorType.InputText_H))
                                {
                                    CursorManager.Instance.RemoveCursor(CursorType.InputText_H);
                                }
                                if (CursorManager.Instance.IsShowCursor(CursorType.InputText_V))
                                {
                                    CursorManager.Instance.RemoveCursor(CursorType.InputText_V);
                                }
                            }
                            else
                            {
                                CursorManager.Instance.onCaretChange.Invoke(CursorType.InputText_H, false);
                                CursorManager.Instance.onCaretChange.Invoke(CursorType.InputText_V, false);
                            }
                        }
                    }
                    m_prevMouseIsOverInputArea = isMouseInText;
                }
            }
        }

        /// <summary>
        /// 获取光标位置的段落.
        /// </summary>
        /// <param name="caretShowPosition"></param>
        /// <param name="paragraph"></param>
        /// <param name="inParagraphIndex"></param>
        /// <returns></returns>
        protected bool GetCaretParagraph(int caretShowPosition, out Paragraph paragraph, out int inParagraphIndex)
        {
            paragraph = null;
            inParagraphIndex = 0;
            bool isLastChar;
            bool isShowLeft;
            int index;
            LineInfo caretLine;
            WordInfo word;
            ParseCaretPosition(caretShowPosition, out isLastChar, out isShowLeft, out index, out caretLine, out word);

            if (ParagraphHelper.GetCaretParagraph(ParagraphInfo, caretShowPosition, out paragraph, out inParagraphIndex))
            {
                if (isLastChar && isShowLeft && paragraph.charCount == inParagraphIndex + 1)
                {//判断是否将光标显示在下一个段落的第一行.
                    if (ParagraphInfo.Count > paragraph.index + 1)
                    {
                        paragraph = ParagraphInfo[paragraph.index + 1];
                        inParagraphIndex = 0;
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        public struct CharLineInfo
        {
            public int lineIndex;
            public Transform transform;
        }
        #endregion unsolved

        #region Package 

        /// <summary>
        /// 允许改变RichTag,现在暂时只有size可以改,用于调整字符串的大小, 或者取消下划线和划线.
        /// </summary>
        /// <param name="richTagType">enum tagType列表里拥有的，除Align之外可改变样式.</param>
        /// <param name="richTagValue">搜索tagType列表在末尾查找 上(大写[The]) 或 下(小写[The])来确定	 上大,下小. </param>
        /// <param name="updateText"></param>
        public void SetSelectionRichEffect(RichTextTagType richTagType, string richTagValue, bool updateText = true)
        {
            if (selectionAnchorPosition == selectionFocusPosition)
            {//暂没有字符被选中.true插入.
                if (richTagType == RichTextTagType.Align)
                {
                    int caretIndex = selectionAnchorPosition;
                    List<Paragraph> paragraphes = ParagraphHelper.GetRangeParagraphInfos(ParagraphInfo, caretIndex, caretIndex);
                    Justify justify = (Justify)Enum.Parse(typeof(Justify), richTagValue);
                    for (int i = 0; i < paragraphes.Count; i++)
                    {
                        paragraphes[i].paragraphExtend.justify = justify;
                    }
                    if (updateText)
                    {
                        SendOnValueChangedAndUpdateLabel();
                    }
                }
                else
                {//\nhello\nworld 这样用户删除世界上面的内容全部字符,此字符串的显示采用第一行的属性,但之前的new_lineinfo.characters修改了,现在还没有解决.
                    // The character at the caret lookup index, the one before the caret, decides
                    // the newline case and the base style below.
                    CharInfo charInfo = ParagraphHelper.GetCaretCharInfo(ParagraphInfo, selectionAnchorPosition);
                    if (charInfo != null && charInfo.charStr == '\n')
                    {
                        RemoveInputRichTag(richTagType);
                        SelectionRichEffect.SetSelectionRichEffect(ParagraphInfo, richTagType, richTagValue, selectionAnchorPosition - 1, selectionAnchorPosition);
                        InputRichTag inputRichTag = new InputRichTag();
                        inputRichTag.richTagType = richTagType;
                        inputRichTag.richTagValue = richTagValue;
                        AddInputRichTagInfo(inputRichTag);
                        if (updateText)
                        {
                            SendOnValueChangedAndUpdateLabel();
                        }
                    }
                    else
                    {
                        bool setRichTag = false;
                        if (string.IsNullOrEmpty(text))
                        {
                            setRichTag = SetTextRichTag(richTagType, richTagValue);
                        }
                        if (setRichTag)
                        {
                            RemoveInputRichTag(richTagType);
                            // Styling an empty field switches the edit-time word adaption to plain
                            // word adaption.
                            if (m_textInfo.textAdaption == TextAdaption.AdaptionByWordWhenEdit)
                            {//widthAndHeightchange
                                m_textInfo.textAdaption = TextAdaption.AdaptionByWord;
                            }
                            if (updateText)
                            {
                                SendOnValueChangedAndUpdateLabel();
                            }
                        }
                        else 
                        {
                            bool useOldStyle = false;
                            // Flag styles toggle. A matching pending tag is removed and the flag
                            // marked for removal. So is a flag the style under the caret already
                            // has: pressing bold after a bold character makes the next typed text
                            // not bold. Otherwise the tag becomes pending.
                            if (richTagType == RichTextTagType.Bold || richTagType == RichTextTagType.Italic || richTagType == RichTextTagType.Underline 
                              || richTagType == RichTextTagType.Strike || richTagType == RichTextTagType.Shadow)
                            {//切换的标签和临时输入的标签有重复或相反的，清除.
                                for (int i = 0; i < m_listInputRichTag.Count; )
                                {
                                    if (m_listInputRichTag[i].richTagType == richTagType)
                                    {
                                        m_listInputRichTag.RemoveAt(i);
                                        useOldStyle = true;
                                        continue;
                                    }
                                    ++i;
                                }
                                if (!useOldStyle && !m_listRemoveInputRichTag.Contains(richTagType))
                                {//没有要改变的输入状态时使用选择文本的属性.
                                    RichInfo tempRichInfo;
                                    if (charInfo == null)
                                    {
                                        tempRichInfo = m_textInfo.richInfo;
                                    }
                                    else 
                                    {
                                        tempRichInfo = charInfo.richInfo;
                                    }
                                    switch (richTagType)
                                    {
                                        case RichTextTagType.Bold:
                                            useOldStyle = tempRichInfo.isBold;
                                            break;
                                        case RichTextTagType.Italic:
                                            useOldStyle = tempRichInfo.isItalic;
                                            break;
                                        case RichTextTagType.Underline:
                                            useOldStyle = tempRichInfo.isUnderline;
                                            break;
                                        case RichTextTagType.Strike:
                                            useOldStyle = tempRichInfo.isStrike;
                                            break;
                                        case RichTextTagType.Shadow:
                                            useOldStyle = tempRichInfo.isShadow;
                                            break;
                                    }
                                }
                            }
                            if (useOldStyle)
                            {
                                if (!m_listRemoveInputRichTag.Contains(richTagType))
                                {
                                    m_listRemoveInputRichTag.Add(richTagType);
                                }
                            }
                            else
                            {
                                InputRichTag inputRichTag = new InputRichTag();
                                inputRichTag.richTagType = richTagType;
                                inputRichTag.richTagValue = richTagValue;
                                AddInputRichTagInfo(inputRichTag);
                            }
                        }
                    }
                }
            }
            else
            {//选中字符时进行的是在选择区域进行操作.
                if (isSellectAll)
                {//选择全部将此效果作用于全局也就是tmpText.这个在文本框中执行.
                    SetTextRichTag(richTagType, richTagValue);
                }
                SelectionRichEffect.SetSelectionRichEffect(ParagraphInfo, richTagType, richTagValue, selectionAnchorPosition, selectionFocusPosition);
                if (updateText)
                {
                    SendOnValueChangedAndUpdateLabel();
                }
            }
        }
        /// <summary>
        /// Writes one style value into the field defaults and reports whether it applied. Flag
        /// values that fail to parse count as true, and Kerning reports true even when its value
        /// fails to parse. Size takes a number or a bool step. None and Align do nothing.
        /// </summary>
        protected bool SetTextRichTag(RichTextTagType richTagType, string richTagValue)
        {
            bool setRichTag = false;
            switch (richTagType)
            {
                case RichTextTagType.None:
                    {
                        break;
                    }
                case RichTextTagType.Color:
                    {
                        m_textInfo.color = (Color32)MathfHelper.HexToColor(richTagValue);
                        setRichTag = true;
                        break;
                    }
                case RichTextTagType.Size:
                    {
                        float newSize;
                        if (float.TryParse(richTagValue, out newSize))
                        {
                            m_textInfo.fontSize = newSize;
                            setRichTag = true;
                        }
                        else
                        {
                            bool haveUp = false;
                            if (bool.TryParse(richTagValue, out haveUp))
                            {
                                m_textInfo.fontSize = FlyingText.AddOrReduceSize(m_textInfo.fontSize, haveUp);
                                setRichTag = true;
                            }
                        }
                        break;
                    }
                case RichTextTagType.Bold:
                    {
                        bool isBold;
                        if (!bool.TryParse(richTagValue, out isBold))
                        {
                            isBold = true;
                        }
                        m_textInfo.isBold = isBold;
                        setRichTag = true;
                        break;
                    }
                case RichTextTagType.Italic:
                    {
                        bool isItalic;
                        if (!bool.TryParse(richTagValue, out isItalic))
                        {
                            isItalic = true;
                        }
                        m_textInfo.isItalic = isItalic;
                        setRichTag = true;
                        break;
                    }
                case RichTextTagType.Underline:
                    {
                        bool isUnderline;
                        if (!bool.TryParse(richTagValue, out isUnderline))
                        {
                            isUnderline = true;
                        }
                        m_textInfo.isUnderline = isUnderline;
                        setRichTag = true;
                        break;
                    }
                case RichTextTagType.Strike:
                    {
                        bool isStrike;
                        if (!bool.TryParse(richTagValue, out isStrike))
                        {
                            isStrike = true;
                        }
                        m_textInfo.isStrike = isStrike;
                        setRichTag = true;
                        break;
                    }
                case RichTextTagType.Align:
                    {
                        break;
                    }
                case RichTextTagType.Kerning:
                    {
                        float newKerning;
                        if (float.TryParse(richTagValue, out newKerning))
                        {
                            m_textInfo.characterSpacing = newKerning;
                        }
                        setRichTag = true;
                        break;
                    }
                case RichTextTagType.Shadow:
                    {
                        bool isShadow;
                        if (!bool.TryParse(richTagValue, out isShadow))
                        {
                            isShadow = true;
                        }
                        m_textInfo.isShadow = isShadow;
                        setRichTag = true;
                        break;
                    }
                case RichTextTagType.FontType:
                    {
                        m_textInfo.fontFamilyName = richTagValue;
                        setRichTag = true;
                        break;
                    }
                case RichTextTagType.LineSpacing:
                    {
                        float newLineSpacing;
                        if (float.TryParse(richTagValue, out newLineSpacing))
                        {
                            m_textInfo.paragraphExtend.lineSpacing = newLineSpacing;
                            setRichTag = true;
                        }
                        break;
                    }
                case RichTextTagType.Depth:
                    {
                        float newDepth;
                        if (float.TryParse(richTagValue, out newDepth))
                        {
                            m_textInfo.depth = newDepth;
                            setRichTag = true;
                        }
                        break;
                    }
                case RichTextTagType.WordArtType:
                    {
                        int intValue;
                        if (int.TryParse(richTagValue, out intValue))
                        {
                            m_textInfo.wordArtType = (WordArtType)intValue;
                            setRichTag = true;
                        }
                        break;
                    }
                case RichTextTagType.WordArtGlyphType:
                    {
                        int intValue;
                        if (int.TryParse(richTagValue, out intValue))
                        {
                            m_textInfo.wordArtGlyphType = (WordArtGlyphType)intValue;
                            setRichTag = true;
                        }
                        break;
                    }
            }
            return setRichTag;
        }
        /// <summary>
        /// 重置所有选择的字符的属性( 回到当前默认的属性 ).
        /// </summary>
        public void ResetSelectonRichEffect()
        {
            int anchorIndex;
            int focusIndex;
            if (IsFocus)
            {
                anchorIndex = selectionAnchorPosition;
                focusIndex = selectionFocusPosition;
            }
            else
            {
                anchorIndex = 0;
                focusIndex = text.Length;
            }

            if (anchorIndex != focusIndex)
            {
                List<CharInfo> charInfoList = ParagraphHelper.GetRangeCharInfos(ParagraphInfo, anchorIndex, focusIndex);
                for (int i = 0; i < charInfoList.Count; i++)
                {
                    charInfoList[i].ResetRichInfo();
                }
                SendOnValueChangedAndUpdateLabel();
            }
        }

        /// <summary>
        /// 重置所有选择的字符的属性( 回到当前默认的属性 ).
        /// </summary>
        public void ResetSelectonRichEffect(RichTextTagType resetRichTagType, bool UpdateText = true)
        {
            if (isSellectAll || string.IsNullOrEmpty(text))
            {//选择整段文本或无文本时.
                ResetTextRichTag(resetRichTagType);
            }
            SelectionRichEffect.ResetRichTag(ParagraphHelper.GetRangeCharInfos(ParagraphInfo, selectionAnchorPosition, selectionFocusPosition), resetRichTagType);
            RemoveInputRichTag(resetRichTagType);
            if (!m_listRemoveInputRichTag.Contains(resetRichTagType))
            {
                switch (resetRichTagType)
                {
                    case RichTextTagType.Bold:
                    case RichTextTagType.Italic:
                    case RichTextTagType.Underline:
                    case RichTextTagType.Shadow:
                    case RichTextTagType.Strike:
                        {
                            m_listRemoveInputRichTag.Add(resetRichTagType);
                            break;
                        }
                }
            }

            if (UpdateText)
            {
                SendOnValueChangedAndUpdateLabel();
            }
        }

        /// <summary>
        /// Restores one field default from Text3DSetting. WordArtType also restores the depth, and
        /// unlisted types change nothing.
        /// </summary>
        protected void ResetTextRichTag(RichTextTagType resetRichTagType)
        {
            switch (resetRichTagType)
            {
                case RichTextTagType.Color:
                    {
                        m_textInfo.color = (Color32)Text3DSetting.FontColor;
                        m_textInfo.richInfo.textFilling.color = (Color32)Text3DSetting.FontColor;
                        break;
                    }
                case RichTextTagType.Size:
                    {
                        m_textInfo.fontSize = Text3DSetting.FontSize;
                        break;
                    }
                case RichTextTagType.FontType:
                    {
                        m_textInfo.fontFamilyName = Text3DSetting.FontName;
                        break;
                    }
                case RichTextTagType.Kerning:
                    {
                        m_textInfo.characterSpacing = Text3DSetting.CharacterSpacing;
                        break;
                    }
                case RichTextTagType.LineSpacing:
                    {
                        m_textInfo.paragraphExtend.lineSpacing = Text3DSetting.LineSpacing;
                        break;
                    }
                case RichTextTagType.Depth:
                    {
                        m_textInfo.depth = Text3DSetting.Depth;
                        break;
                    }
                case RichTextTagType.WordArtType:
                    {
                        m_textInfo.wordArtType = WordArtType.None;
                        m_textInfo.depth = Text3DSetting.Depth;
                        break;
                    }
                case RichTextTagType.WordArtGlyphType:
                    {
                        m_textInfo.wordArtGlyphType = WordArtGlyphType.None;
                        break;
                    }
                case RichTextTagType.Bold:
                    {
                        m_textInfo.isBold = false;
                        break;
                    }
                case RichTextTagType.Italic:
                    {
                        m_textInfo.isItalic = false;
                        break;
                    }
                case RichTextTagType.Shadow:
                    {
                        m_textInfo.isShadow = false;
                        break;
                    }
                case RichTextTagType.Strike:
                    {
                        m_textInfo.isStrike = false;
                        break;
                    }
                case RichTextTagType.Underline:
                    {
                        m_textInfo.isUnderline = false;
                        break;
                    }
                case RichTextTagType.OutlineColor:
                case RichTextTagType.EdgeColor:
                    {
                        m_textInfo.richInfo.outlineFilling.color = (Color32)Text3DSetting.OutlineColor;
                        break;
                    }
                case RichTextTagType.OutlineWidth:
                    {
                        m_textInfo.richInfo.outlineFilling.expand = Text3DSetting.OutlineWidth;
                        break;
                    }
            }
        }
        #endregion Package
    }
}
