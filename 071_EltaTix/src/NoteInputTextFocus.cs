/*
 * Manages focus, keyboard and cursor behaviour for the full note text field, and decides whether
 * the note panel is in note-entry mode. Init binds the field and its placeholder. OnEnter
 * subscribes to focus changes, left mouse-down and file switch and close, and OnExit removes each
 * handler. While the field is focused, Update registers undo and redo keys, stores the caret
 * position, clears item selection and ends 3D text input; LostFocus removes the keys and the
 * cursor. Each left click sets IsEnterNote and raises OnNoteTextChange. A click while DlgMain has
 * focus and this field had it last starts IsClickUI, which reopens the field after 0.1 seconds
 * unless a file switch or close set _isSwitchFile.
 */
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using PriviZo.UndoRedo;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class NoteInputTextFocus : DlgModelBase,
        IPointerDownHandler,
        IPointerEnterHandler,
        IPointerExitHandler
    {
        private Text _placeHolder;

        private NoteInputField _inputText;

        /// <summary>
        /// Saved on pointer enter so that pointer exit and LostFocus remove the same style from the
        /// cursor queue.
        /// </summary>
        private CursorSystem.CursorStyle _curStyle;

        /// <summary>
        /// The pending IsClickUI coroutine; it is stopped before a new one starts, so at most one
        /// delayed reopening is queued.
        /// </summary>
        private Task _task = null;

        /// <summary>
        /// The last focus target seen while the panel was active; focus moves to AppManager or
        /// DlgMain are not recorded.
        /// </summary>
        private IFocusable _lastFocusable;

        private bool _isSwitchFile = false; //切换文件的时候设置

        public void Init(NoteInputField inputText)
        {
            // A null field leaves everything unset, so Update does nothing until Init receives a
            // field.
            if (inputText != null)
            {
                _inputText = inputText;
                _placeHolder = _inputText.transform.Find("Placeholder").GetComponent<Text>();
                SetLanguage();
            }
        }

        protected override void OnEnter()
        {
            base.OnEnter();

            // Each subscription here has a matching removal in OnExit, so adding a handler needs
            // its removal there too.
            FocusControl.Instance.OnFocusChanged += OnFocusChanged;
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left,
                OnMouseLeftClickDown);

            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileCloseCompeleted += Instance_OnFileCloseCompeleted;
        }
        protected override void OnExit()
        {
            base.OnExit();

            FocusControl.Instance.OnFocusChanged -= OnFocusChanged;
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left,
                OnMouseLeftClickDown);

            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileCloseCompeleted -= Instance_OnFileCloseCompeleted;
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
                // Undo is checked first, so a key event that matches both shortcuts only undoes.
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
            if (NoteNarrowModel.NoteNarrowPanel != null)
            {
                // Clears the narrow panel's entry flag, not the full panel's.
                NoteNarrowModel.NoteNarrowPanel.IsEnterNoteNarrow = false;
            }
        }

        private void Update()
        {
            if (_inputText != null)
            {
                // The placeholder is hidden once the field is focused and is not turned back on in
                // this class.
                if (_inputText.isFocused && _placeHolder.enabled)
                {
                    _placeHolder.enabled = false;
                }

                // A scrollbar size of 1 means all text fits, so the bar is hidden; this class
                // never shows it again.
                if (_inputText.verticalScrollbar.size == 1 && _inputText.verticalScrollbar.gameObject != null)
                {
                    _inputText.verticalScrollbar.gameObject.SetActive(false);
                }

                // Runs every frame while the field is focused and NotePanel exists.
                if (_inputText.isFocused && NoteModel.NotePanel != null)
                {
                    KeyboardInputControl.Instance.AddResponseKeyboardTarget(OnKeyboardEventListener);
                    //记录focus状态下的光标位置
                    NoteModel.NotePanel.CurPos = _inputText.caretPosition;

                    IContainerEx container = DependencyInjection.Container;
                    ItemSelection selection = container.Resolve<ItemSelection>();
                    // Selecting null leaves no item selected while the note field is being edited.
                    selection.Select(null);

                    if (Text3DInputUtility.Instance.isFocus)
                        Text3DInputUtility.Instance.DeactivateInput();
                }
            }

        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            CursorSystem.CursorInfo cursorInfo = new CursorSystem.CursorInfo();
            cursorInfo.priority = 53;
            cursorInfo.cursorStyle = CursorSystem.CursorStyle.Input_H;
            _curStyle = CursorSystem.CursorStyle.Input_H;
            // The style is queued with priority 53 and is dequeued by style in OnPointerExit and
            // LostFocus.
            CursorSystem.CursorManager.Enqueue(cursorInfo);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            CursorSystem.CursorManager.Dequeue(_curStyle);
        }

        IEnumerator IsClickUI()
        {
            // After the 0.1-second wait, a pending file switch or close only clears the flag and
            // _lastFocusable instead of reloading the page's note text and reactivating the field.
            yield return new WaitForSeconds(0.1f);
            if (!_isSwitchFile)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    NoteModel.NotePanel.noteHelper.CreateNoteText(FileManager.Instance.CurrentFile.CurrentPage.NoteContent);
                }
                NoteModel.NotePanel.ActivateInputField();
                _isSwitchFile = false;
            }
            else
            {
                _isSwitchFile = false;
                _lastFocusable = null;
            }
        }

        private void OnFocusChanged(object sender, UIFocusChangedEventArgs e)
        {
            try
            {
                if (NoteModel.NotePanel.Root != null)
                {
                    // Focus moves to AppManager or DlgMain return early, so _lastFocusable keeps
                    // the earlier target. This lets a later click on DlgMain see that this field
                    // was focused last.
                    if (e.CurrentFocus == AppManager.Instance || e.CurrentFocus == UIManager.Instance.GetExistDlg<DlgMain>())
                    {
                        return;
                    }

                    if (NoteModel.NotePanel.Root.gameObject.activeSelf)
                    {
                        // The layer is lowered when focus is NoteFocus or this field and raised
                        // for any other target.
                        if (e.CurrentFocus == NoteFocus.Instance || e.CurrentFocus == this)
                        {
                            NoteManager.Instance.SetNoteLayer(false);
                        }
                        else
                        {
                            NoteManager.Instance.SetNoteLayer(true);
                        }
                        //上一个焦点在笔记面板 移动到心跳面板   因为没有画布所以用lastfocusable判断
                        if (_lastFocusable == NoteFocus.Instance && e.PreFocus == this)
                        {
                            FocusControl.Instance.SetFocus(AppManager.Instance);
                        }
                        _lastFocusable = e.CurrentFocus;
                    }
                }
            }
            catch (Exception e1)
            {
                // Any exception, such as a null NotePanel, is logged and the focus change is
                // otherwise ignored.
                Debug.LogError(e1);
            }
        }

        private void OnMouseLeftClickDown(MouseManager.ResonseInfo eventinfo)
        {
            // Clicks are ignored while the panel root is hidden; a null Root does not stop the
            // checks below.
            if (NoteModel.NotePanel.Root != null && !NoteModel.NotePanel.Root.gameObject.activeSelf)
            {
                return;
            }
            //根据是否有点击笔记列表来确定是否进入焦点状态
            if (eventinfo.objTarget != null)
            {
                if (eventinfo.objTarget.transform.parent != null)
                {
                    // A click on a child of a NoteTogListener object leaves note mode and stops
                    // here.
                    if (eventinfo.objTarget.transform.parent.GetComponent<NoteTogListener>() != null)
                    {
                        NoteModel.NotePanel.IsEnterNote = false;
                        NoteModel.OnNoteTextChange?.Invoke();
                        return;
                    }
                }

                // A click while this field holds focus reloads the current page's note text before
                // entering note mode.
                if (FocusControl.Instance.CurrentFocus == this)
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        NoteModel.NotePanel.noteHelper.CreateNoteText(FileManager.Instance.CurrentFile.CurrentPage.NoteContent);
                    }
                    NoteModel.NotePanel.IsEnterNote = true;
                    NoteModel.OnNoteTextChange?.Invoke();
                }
                else if (FocusControl.Instance.CurrentFocus == UIManager.Instance.GetExistDlg<DlgMain>() && _lastFocusable == this)
                {
                    if (_task != null)
                    {
                        _task.Stop();
                    }
                    _task = Task.CreateTask(IsClickUI(), true);
                }
                else
                {
                    NoteModel.NotePanel.IsEnterNote = false;
                    NoteModel.OnNoteTextChange?.Invoke();
                }
            }
            else
            {
                NoteModel.NotePanel.IsEnterNote = false;
                NoteModel.OnNoteTextChange?.Invoke();
            }
        }

        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (NoteModel.NotePanel.Root != null)
            {
                if (NoteModel.NotePanel.Root.gameObject.activeSelf)
                {
                    // Makes the pending or next IsClickUI skip reactivation; focus held by this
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
            if (NoteModel.NotePanel.Root != null)
            {
                if (NoteModel.NotePanel.Root.gameObject.activeSelf)
                {
                    // Unlike a switch, a close also leaves note mode, but it does not move focus.
                    _isSwitchFile = true;
                    NoteModel.NotePanel.IsEnterNote = false;
                    NoteModel.OnNoteTextChange?.Invoke();
                }
            }
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // Needs _placeHolder, which is only set by Init with a non-null field.
            _placeHolder.text = MultiLanguageDef.NotePlaceholder;
        }
    }
}
