/*
 * Does for the narrow note panel what NoteInputTextFocus does for the full one, with these
 * differences. Init always sets _isSwitchFile, so the first delayed reopening is skipped. The full
 * panel's minimize event sets the flag as well. OnFocusChanged only records the last focus target
 * and does not change the note layer. Scroll deltas and the text's anchored position are stored on
 * NoteNarrowModel.NoteNarrowPanel. A resize asks that panel to refresh the text position. OnEnter
 * and OnExit need NoteModel.NotePanel to exist, because they subscribe to and unsubscribe from its
 * minimize event.
 */
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using PriviZo.UndoRedo;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class NoteNarrowInputTextFocus : DlgModelBase,
        IPointerDownHandler,
        IScrollHandler,
        IPointerEnterHandler,
        IPointerExitHandler
    {
        private Text _placeHolder;

        private NoteInputField _inputText;

        /// <summary>
        /// Saved on pointer enter so that pointer exit and LostFocus remove the same style.
        /// </summary>
        private CursorSystem.CursorStyle _curStyle;

        /// <summary>
        /// The pending IsClickUI coroutine; it is stopped before a replacement starts.
        /// </summary>
        private Task _task = null;

        /// <summary>
        /// The last focus target seen while the narrow panel was active, excluding AppManager and
        /// DlgMain; read by OnMouseLeftClickDown.
        /// </summary>
        private IFocusable focusable;

        private bool _isSwitchFile = false; //切换文件的时候设置

        public void Init(NoteInputField inputText)
        {
            if (inputText != null)
            {
                _inputText = inputText;
                _placeHolder = _inputText.transform.Find("Placeholder").GetComponent<Text>();
                SetLanguage();
            }
            // Set even when inputText is null.
            _isSwitchFile = true;//处理挂起面板的时候会弹出一个聚焦框的问题
        }

        protected override void OnEnter()
        {
            base.OnEnter();

            FocusControl.Instance.OnFocusChanged += OnFocusChanged;
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left,
                OnMouseLeftClickDown);
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileCloseCompeleted += Instance_OnFileCloseCompeleted;
            // Clicking the full panel's minimize button marks _isSwitchFile, so the next IsClickUI
            // does not reopen this field.
            NoteModel.NotePanel.OnBtnMinClickEvent += EnterNoteNarrowPanel;
        }
        protected override void OnExit()
        {
            base.OnExit();
            FocusControl.Instance.OnFocusChanged -= OnFocusChanged;
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left,
                OnMouseLeftClickDown);
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileCloseCompeleted -= Instance_OnFileCloseCompeleted;
            NoteModel.NotePanel.OnBtnMinClickEvent -= EnterNoteNarrowPanel;
        }
        public override void LostFocus()
        {
            base.LostFocus();
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(OnKeyboardEventListener);
            CursorSystem.CursorManager.Dequeue(_curStyle);
        }

        private void OnKeyboardEventListener(ShortcutKeysResonseinfo eventinfo)
        {
            if (eventinfo != null)
            {
                if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Undo, eventinfo))
                {
                    UndoRedoManager.Instance.Undo();
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Redo, eventinfo))
                {
                    UndoRedoManager.Instance.Redo();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData) //屏蔽右侧item地点击
        {
            if (NoteModel.NotePanel != null)
            {
                // Clears the full panel's entry flag, not the narrow panel's.
                NoteModel.NotePanel.IsEnterNote = false;
            }
        }

        private void Update()
        {
            if (_inputText != null)
            {
                if (_inputText.isFocused && _placeHolder.enabled)
                {
                    _placeHolder.enabled = false;
                }
            }

            // Nothing happens here until Init has received an input.
            if (_inputText != null && _inputText.isFocused && NoteNarrowModel.NoteNarrowPanel != null)
            {
                KeyboardInputControl.Instance.AddResponseKeyboardTarget(OnKeyboardEventListener);
                //记录focus状态下的光标位置
                NoteNarrowModel.NoteNarrowPanel.CurPos = _inputText.caretPosition;
                // Stored every focused frame together with the caret position.
                NoteNarrowModel.NoteNarrowPanel.LastTextPos = _inputText.textComponent.rectTransform.anchoredPosition;
                IContainerEx container = DependencyInjection.Container;
                ItemSelection selection = container.Resolve<ItemSelection>();
                selection.Select(null);

                if (Text3DInputUtility.Instance.isFocus)
                    Text3DInputUtility.Instance.DeactivateInput();
            }
        }

        public void OnScroll(PointerEventData eventData)
        {
            if (NoteNarrowModel.NoteNarrowPanel != null)
            {
                // Keeps only the latest vertical scroll amount on the narrow panel.
                NoteNarrowModel.NoteNarrowPanel.ScrollDeltaY = eventData.scrollDelta.y;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            CursorSystem.CursorInfo cursorInfo = new CursorSystem.CursorInfo();
            // Priority 53 and Input_H match the full field's cursor request.
            cursorInfo.priority = 53;
            cursorInfo.cursorStyle = CursorSystem.CursorStyle.Input_H;
            _curStyle = CursorSystem.CursorStyle.Input_H;
            CursorSystem.CursorManager.Enqueue(cursorInfo);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            CursorSystem.CursorManager.Dequeue(_curStyle);
        }

        IEnumerator IsClickUI()
        {
            yield return new WaitForSeconds(0.1f);
            // Skipped once after a file switch, a file close, the minimize event or Init; the flag
            // and focusable are then cleared.
            if (!_isSwitchFile)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    NoteNarrowModel.NoteNarrowPanel.noteHelper.CreateNoteText(FileManager.Instance.CurrentFile.CurrentPage.NoteContent);
                }
                NoteNarrowModel.NoteNarrowPanel.ActivateInputField();
                _isSwitchFile = false;
            }
            else
            {
                _isSwitchFile = false;
                focusable = null;
            }
        }

        private void OnFocusChanged(object sender, UIFocusChangedEventArgs e)
        {
            try
            {
                if (NoteNarrowModel.NoteNarrowPanel.Root != null)
                {
                    // Focus moves to AppManager or DlgMain are ignored, so focusable keeps the
                    // earlier target.
                    if (e.CurrentFocus == AppManager.Instance || e.CurrentFocus == UIManager.Instance.GetExistDlg<DlgMain>())
                    {
                        return;
                    }

                    if (NoteNarrowModel.NoteNarrowPanel.Root.gameObject.activeSelf)
                    {
                        // Records the target only; the note layer is not changed here.
                        focusable = e.CurrentFocus;
                    }
                }
            }
            catch (System.Exception e1)
            {
                // Any exception, such as a null NoteNarrowPanel, is logged and the event is
                // dropped.
                Debug.LogError(e1);
            }
        }

        private void OnMouseLeftClickDown(MouseManager.ResonseInfo eventinfo)
        {
            // Clicks are ignored while the narrow panel's root is hidden; a null Root does not
            // stop the checks below.
            if (NoteNarrowModel.NoteNarrowPanel.Root != null && !NoteNarrowModel.NoteNarrowPanel.Root.gameObject.activeSelf)
            {
                return;
            }
            //根据是否有点击笔记列表来确定是否进入焦点状态
            if (eventinfo.objTarget != null)
            {
                if (eventinfo.objTarget.transform.parent != null)
                {
                    // A click under a NoteTogListener object leaves narrow note mode and stops
                    // here.
                    if (eventinfo.objTarget.transform.parent.GetComponent<NoteTogListener>() != null)
                    {
                        NoteNarrowModel.NoteNarrowPanel.IsEnterNoteNarrow = false;
                        NoteNarrowModel.OnNoteTextChange?.Invoke();
                        return;
                    }
                }


                // A click while this field holds focus reloads the page's note text and enters
                // narrow note mode.
                if (FocusControl.Instance.CurrentFocus == this)
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        NoteNarrowModel.NoteNarrowPanel.noteHelper.CreateNoteText(FileManager.Instance.CurrentFile.CurrentPage.NoteContent);
                    }
                    NoteNarrowModel.NoteNarrowPanel.IsEnterNoteNarrow = true;
                    NoteNarrowModel.OnNoteTextChange?.Invoke();
                }
                else if (FocusControl.Instance.CurrentFocus == UIManager.Instance.GetExistDlg<DlgMain>() && focusable == this)
                {
                    if (_task != null)
                    {
                        _task.Stop();
                    }
                    _task = Task.CreateTask(IsClickUI(), true);//直接设置会导致这边的逻辑比inputname的quit逻辑快，导致无法正常进入聚焦
                }
                else
                {
                    NoteNarrowModel.NoteNarrowPanel.IsEnterNoteNarrow = false;
                    NoteNarrowModel.OnNoteTextChange?.Invoke();
                }
            }
            else
            {
                NoteNarrowModel.NoteNarrowPanel.IsEnterNoteNarrow = false;
                NoteNarrowModel.OnNoteTextChange?.Invoke();
            }
        }

        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (NoteNarrowModel.NoteNarrowPanel.Root != null)
            {
                if (NoteNarrowModel.NoteNarrowPanel.Root.gameObject.activeSelf)
                {
                    // Makes a pending or next IsClickUI skip reactivation; focus held by this
                    // field moves to AppManager.
                    _isSwitchFile = true;
                    //如果当前是输入笔记的焦点 设置焦点到心跳上面
                    if (FocusControl.Instance.CurrentFocus == this)
                    {
                        FocusControl.Instance.SetFocus(AppManager.Instance);
                    }
                }
            }
        }
        private void Instance_OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            if (NoteNarrowModel.NoteNarrowPanel.Root != null)
            {
                if (NoteNarrowModel.NoteNarrowPanel.Root.gameObject.activeSelf)
                {
                    // Also leaves narrow note mode, but focus is not moved.
                    _isSwitchFile = true;
                    NoteNarrowModel.NoteNarrowPanel.IsEnterNoteNarrow = false;
                    NoteNarrowModel.OnNoteTextChange?.Invoke();
                }
            }
        }
        private void EnterNoteNarrowPanel(NoteData data)
        {
            // The note data is not used; only the flag is set.
            _isSwitchFile = true;
        }


        private void OnRectTransformDimensionsChange()
        {
            // Unity calls this on every size change and it needs NoteNarrowPanel to exist.
            NoteNarrowModel.NoteNarrowPanel.RefreshTextPos();
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // Needs _placeHolder, which only Init with a non-null field sets.
            _placeHolder.text = MultiLanguageDef.NotePlaceholder;
        }
    }
}
