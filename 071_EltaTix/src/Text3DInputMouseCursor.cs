/*
 * A Unity component attached with FlyingText3DInput. While the box has focus and no screen effect
 * runs, it shows a resize cursor over the edit area, an arrow over the current selection and a
 * drag arrow during a drag. It does this by queueing and dequeuing CursorInfo entries with
 * CursorManager. Update fetches the input lazily and hooks its drag events, then detects each
 * frame when the mouse enters or leaves the text and the selection, using paired flags so that
 * each transition triggers only one Enqueue or Dequeue. _showingCursorList records the queued
 * styles so that HideShowingCursor can remove them on disable, on destroy or when a screen effect
 * starts.
 */
using Autofac;
using PriviZo.FlyingText3D;
using EltaTix.CursorSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using CursorManager = EltaTix.CursorSystem.CursorManager;

namespace EltaTix
{
    // 标识文字框的鼠标样式
    [RequireComponent(typeof(FlyingText3DInput))]
    internal sealed class Text3DInputMouseCursor : MonoBehaviour
    {
        /// <summary>
        /// This is cleared on disable, on destroy and at the start of a screen effect, so the next
        /// Update fetches it again and adds the drag listeners again.
        /// </summary>
        private FlyingText3DInput _input;

        /// <summary>
        /// Set between onDragStart and onDragEnd; while it is true, edit-area enter and exit
        /// detection pauses.
        /// </summary>
        private bool _isDrag = false;
        /// <summary>
        /// These two flags are always opposites. They start in the outside state, so the first
        /// frame with the mouse in the text raises an enter.
        /// </summary>
        private bool _isPrevMouseEnterEditArea = false;
        private bool _isPrevMouseOutEditArea = true;
        /// <summary>
        /// Set while the selection arrow is queued; it is cleared only in OnMouseExitHighlightArea.
        /// </summary>
        private bool _isPrevMouseInHighlightArea = false;
        private bool _isScreenEffect = false;

        /// <summary>
        /// Each Contains check before Add keeps a style in this list at most once.
        /// </summary>
        private List<CursorStyle> _showingCursorList = new List<CursorStyle>();

        private void OnEnable()
        {
            // The flags return to the outside state, so a re-enabled component detects the mouse
            // position fresh.
            _isDrag = false;
            _isPrevMouseEnterEditArea = false;
            _isPrevMouseOutEditArea = true;
            _isPrevMouseInHighlightArea = false;
            _isScreenEffect = false;

            PresenterViewController.Instance.OnScreenEffectStartEvent += OnScreenEffectStart;
            PresenterViewController.Instance.OnScreenEffectCompletedEvent += OnScreenEffectCompleted;
        }

        private void OnDisable()
        {
            PresenterViewController.Instance.OnScreenEffectStartEvent -= OnScreenEffectStart;
            PresenterViewController.Instance.OnScreenEffectCompletedEvent -= OnScreenEffectCompleted;

            // Every style this component queued is removed, so no cursor stays behind after the
            // component is disabled.
            HideShowingCursor();
            _input = null;
        }

        private void OnDestroy()
        {
            HideShowingCursor();
            _input = null;
        }

        private void Update()
        {
            // RequireComponent makes Unity add FlyingText3DInput with this component, so this
            // lookup is expected to find it.
            if (_input == null)
            {
                _input = gameObject.GetComponent<FlyingText3DInput>();
                _input.onDragStart.AddListener(OnDragStart);
                _input.onDragEnd.AddListener(OnDragEnd);
            }

            // No cursor work happens during a screen effect, while the box is unfocused or while
            // the mouse is over UI. When detection resumes, the stored flags decide whether the
            // next change counts as a transition.
            if (_isScreenEffect || !_input.IsFocus || Autofac.DependencyInjection.Container.Resolve<EnterAndExitUI>().mouseHoverUI)
                return;

            // 检查编辑区域鼠标
            CheckEditAreaMouseCursor();

            // 检查高亮区域鼠标
            CehckShowHighlightCursor();
        }

        private void CheckEditAreaMouseCursor()
        {
            if (_isDrag)
                return;

            // Without a TextObjectInfo on the same object, edit-area detection does nothing.
            var textInfo = GetComponent<TextObjectInfo>();
            if (textInfo != null)
            {
                bool isMouseInText = textInfo.MouseIsInText(true);
                if (isMouseInText)
                {
                    if (!_isPrevMouseEnterEditArea)
                    {
                        _isPrevMouseEnterEditArea = true;
                        _isPrevMouseOutEditArea = false;

                        OnMouseEnterEditArea(textInfo);
                    }
                }
                else
                {
                    if (!_isPrevMouseOutEditArea)
                    {
                        _isPrevMouseEnterEditArea = false;
                        _isPrevMouseOutEditArea = true;

                        OnMouseExitEditArea(textInfo);
                    }
                }
            }
        }

        private void CehckShowHighlightCursor()
        {
            // The selection arrow is only considered while the mouse is inside the edit area.
            if (_isPrevMouseEnterEditArea)
            {
                bool isInHighlight = false;
                // An arrow over the selection is only offered while a selection exists and no word
                // selection or word drag is in progress.
                if (_input.hasSelection && !_input.IsSelectingWord && !_input.IsDragingWord)
                {
                    _input.GetMousePositionWordIndex(out var findWordInfo, out var index, false);
                    if (_input.CheckMouseInSelectedWord(index, findWordInfo, _input.selectionAnchorPosition, _input.selectionFocusPosition))
                    {
                        if (!_isPrevMouseInHighlightArea)
                        {
                            OnMouseEnterHighlightArea();
                        }

                        isInHighlight = true;
                        _isPrevMouseInHighlightArea = true;
                    }
                }

                // This handles both the mouse leaving the selection and the selection disappearing
                // while the mouse rests on it.
                if (!isInHighlight && _isPrevMouseInHighlightArea)
                {
                    OnMouseExitHighlightArea();
                }
            }
        }

        private void OnMouseEnterHighlightArea()
        {
            if (!_showingCursorList.Contains(CursorStyle.Arrow))
            {
                _showingCursorList.Add(CursorStyle.Arrow);
            }

            // The arrow uses priority 3, while the edit-area cursor uses 2.
            CursorManager.Enqueue(new CursorInfo()
            {
                cursorStyle = CursorStyle.Arrow,
                bindObj = gameObject,
                priority = 3,
            });
        }

        private void OnMouseExitHighlightArea()
        {
            // The flag is cleared here, so OnMouseExitEditArea and CehckShowHighlightCursor can
            // call this without touching it.
            _isPrevMouseInHighlightArea = false;

            if (_showingCursorList.Contains(CursorStyle.Arrow))
            {
                _showingCursorList.Remove(CursorStyle.Arrow);
            }

            CursorManager.Dequeue(CursorStyle.Arrow);
        }

        private void OnDragStart()
        {
            _isDrag = true;

            if (!_showingCursorList.Contains(CursorStyle.Drag_Arrow))
            {
                _showingCursorList.Add(CursorStyle.Drag_Arrow);
            }

            CursorManager.Enqueue(new CursorInfo(){
                cursorStyle = CursorStyle.Drag_Arrow,
                bindObj = gameObject,
                priority = 3,
                enterUIAction = OnDragCursorEnterUI
            });
        }

        private void OnDragEnd()
        {
            _isDrag = false;

            if (_showingCursorList.Contains(CursorStyle.Drag_Arrow))
            {
                _showingCursorList.Remove(CursorStyle.Drag_Arrow);
            }

            CursorManager.Dequeue(CursorStyle.Drag_Arrow);
        }

        /// <summary>
        /// This is the UI callback handed to CursorManager with the drag cursor; it reports OS_No
        /// and returns true.
        /// </summary>
        private bool OnDragCursorEnterUI(out CursorStyle cursorStyle)
        {
            cursorStyle = CursorStyle.OS_No;
            return true;
        }

        private void OnMouseEnterEditArea(TextObjectInfo textInfo)
        {
            // Vertical text gets Size_NS and other directions get Size_WE.
            var mouseArrowStyle = (CursorStyle)(FlyingText.IsVertical(textInfo.textDirection) ? CursorStyle.Size_NS : CursorStyle.Size_WE);
            if (!_showingCursorList.Contains(mouseArrowStyle))
            {
                _showingCursorList.Add(mouseArrowStyle);
            }

            CursorManager.Enqueue(new CursorInfo()
            {
                cursorStyle = mouseArrowStyle,
                bindObj = gameObject,
                priority = 2,
                enterUIAction = OnEditAreaCursorEnterUI,
            });
        }

        private void OnMouseExitEditArea(TextObjectInfo textInfo)
        {
            // The selection arrow is dropped before the edit-area cursor, so leaving the text
            // removes both.
            if (_isPrevMouseInHighlightArea)
            {
                OnMouseExitHighlightArea();
            }

            // The style is worked out again from textDirection, just as on enter, so it matches
            // the queued one as long as the direction has not changed in between.
            var mouseArrowStyle = (CursorStyle)(FlyingText.IsVertical(textInfo.textDirection) ? CursorStyle.Size_NS : CursorStyle.Size_WE);
            if (_showingCursorList.Contains(mouseArrowStyle))
            {
                _showingCursorList.Remove(mouseArrowStyle);
            }

            CursorManager.Dequeue(mouseArrowStyle);
        }

        private bool OnEditAreaCursorEnterUI(out CursorStyle cursorStyle)
        {
            cursorStyle = CursorStyle.Arrow;
            return true;
        }

        private void HideShowingCursor()
        {
            // Each recorded style is dequeued and the list is then cleared, so a later call does
            // nothing until new styles are queued.
            for (int i = 0; i < _showingCursorList.Count; i++)
            {
                CursorManager.Dequeue(_showingCursorList[i]);
            }
            _showingCursorList.Clear();
        }

        private void OnScreenEffectStart()
        {
            _isScreenEffect = true;

            HideShowingCursor();

            // Clearing the input makes Update fetch it again once the effect ends.
            _input = null;
        }

        private void OnScreenEffectCompleted()
        {
            _isScreenEffect = false;

            // This check does not use _input, so it can run at once; it only queues a cursor if
            // the flags show a transition.
            CheckEditAreaMouseCursor();

            // Update fetches the input before its early return even during an effect, so _input
            // may or may not be set here. The highlight check dereferences it, so it runs only
            // when it is set.
            if (_input != null)
                CehckShowHighlightCursor();
        }
    }
}
