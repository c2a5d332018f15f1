/*
 * Lets the user resize a UI panel by dragging handles on its four edges and four corners. On Awake
 * it looks up each handle child by name and gives it an EventTrigger, whose entries send pointer
 * enter, drag, exit and up events to the handlers below. Enter handlers pick a cursor. Drag
 * handlers turn the pointer delta into a new width and height, clamp both to a minimum, and in
 * several cases also shift the anchored position. The shared _dragging flag is set by every drag
 * and cleared only on pointer up, and while it is set the enter and exit handlers leave the cursor
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace EvvoTix.MicroBlog
{
    /// <summary>
    /// 拖动面板八个方向拖拽操作实现
    /// </summary>
    public class ResizePanel : MonoBehaviour
    {
        /// <summary>
        /// RectTransform of this panel; it supplies the current size to every drag handler and
        /// receives the new size and position from them.
        /// </summary>
        private RectTransform _rectTrs;
        /// <summary>
        /// Set true at the start of each drag callback and set false only by the pointer-up
        /// handler; while it is true the enter and exit handlers return early.
        /// </summary>
        private bool _dragging = false;
        /// <summary>
        /// Minimum width and height. Every drag handler clamps both dimensions up to these values,
        /// so the panel never gets smaller than 400 by 400 through this component.
        /// </summary>
        private Vector2 _mainSize = new Vector2(400, 400);
        /// <summary>
        /// Handle transforms, one per direction. Each stays null when no child of the expected name
        /// exists, and that direction then gets no trigger.
        /// </summary>
        private Transform _singleXRight;
        private Transform _singleXLeft;
        private Transform _singleYUp;
        private Transform _singleYDown;
        private Transform _doubleUperLeft;
        private Transform _doubleDownRight;
        private Transform _doubleUperRight;
        private Transform _doubleDownLeft;

        private void Awake()
        {
            // Cached once here because every drag callback reads and writes it.
            _rectTrs = transform.GetComponent<RectTransform>();
            // X正方向
            _singleXRight = UIUtility.FindDeepChild(this.gameObject, "SingleXRight");
            // The null check lets a panel carry any subset of the eight handles; a missing name is
            // simply skipped.
            if (_singleXRight != null)
            {
                InitDragTrs(_singleXRight, ResizeType.SingleXRight);
            }
            // X负方向
            _singleXLeft = UIUtility.FindDeepChild(this.gameObject, "SingleXLeft");
            if (_singleXLeft != null)
            {
                InitDragTrs(_singleXLeft, ResizeType.SingleXLeft);
            }
            // Up上
            _singleYUp = UIUtility.FindDeepChild(this.gameObject, "SingleYUp");
            if (_singleYUp != null)
            {
                InitDragTrs(_singleYUp, ResizeType.SingleYUp);
            }
            // Down下
            _singleYDown = UIUtility.FindDeepChild(this.gameObject, "SingleYDown");
            if (_singleYDown != null)
            {
                InitDragTrs(_singleYDown, ResizeType.SingleYDown);
            }
            // 左上角
            _doubleUperLeft = UIUtility.FindDeepChild(this.gameObject, "DoubleUperLeft");
            if (_doubleUperLeft != null)
            {
                InitDragTrs(_doubleUperLeft, ResizeType.DoubleUperLeft);
            }
            // 右下角
            _doubleDownRight = UIUtility.FindDeepChild(this.gameObject, "DoubleDownRight");
            if (_doubleDownRight != null)
            {
                InitDragTrs(_doubleDownRight, ResizeType.DoubleDownRight);
            }
            // 右上角
            _doubleUperRight = UIUtility.FindDeepChild(this.gameObject, "DoubleUperRight");
            if (_doubleUperRight != null)
            {
                InitDragTrs(_doubleUperRight, ResizeType.DoubleUperRight);
            }
            // 左下角
            _doubleDownLeft = UIUtility.FindDeepChild(this.gameObject, "DoubleDownLeft");
            if (_doubleDownLeft != null)
            {
                InitDragTrs(_doubleDownLeft, ResizeType.DoubleDownLeft);
            }
        }

        /// <summary>
        /// Gives one handle an EventTrigger, reusing one already on the object if there is one. It
        /// adds a type-specific enter entry and drag entry, then appends the exit and pointer-up
        /// entries that all handles share.
        /// </summary>
        private void InitDragTrs(Transform trs, ResizeType type)
        {
            EventTrigger trigger = trs.gameObject.GetComponent<EventTrigger>();
            if (trigger == null)
                trigger = trs.gameObject.AddComponent<EventTrigger>();
            // Assigning a new list discards any entries the trigger already had, so calling this
            // again for the same handle does not stack duplicate callbacks.
            trigger.triggers = new List<EventTrigger.Entry>();

            switch (type)
            {
                case ResizeType.SingleXRight:
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.PointerEnter
                        , OnMouseEnterSingleXSideArea));
                    // * 拖拽
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.Drag,
                        OnMouseDragingSingleXRightArea));
                    break;
                case ResizeType.SingleXLeft:
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.PointerEnter
                        , OnMouseEnterSingleXSideArea));
                    // * 拖拽
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.Drag,
                        OnMouseDragingSingleXLeftArea));
                    break;
                case ResizeType.SingleYUp:
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.PointerEnter
                        , OnMouseEnterSingleYSideArea));
                    // * 拖拽
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.Drag,
                        OnMouseDragingSingleYUpArea));
                    break;
                case ResizeType.SingleYDown:
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.PointerEnter
                        , OnMouseEnterSingleYSideArea));
                    // * 拖拽
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.Drag,
                        OnMouseDragingSingleYDownArea));
                    break;
                case ResizeType.DoubleUperLeft:
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.PointerEnter
                        , OnMouseEnterDoubleUperLeftSideArea));
                    // * 拖拽
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.Drag,
                        OnMouseDragingDoubleUperLeftArea));
                    break;
                // The lower-right corner reuses the upper-left enter handler, so both corners show
                // the same cursor value.
                case ResizeType.DoubleDownRight:
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.PointerEnter
                        , OnMouseEnterDoubleUperLeftSideArea));
                    // * 拖拽
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.Drag,
                        OnMouseDragingDoubleDownRightArea));
                    break;
                case ResizeType.DoubleDownLeft:
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.PointerEnter
                        , OnMouseEnterDoubleDownLeftSideArea));
                    // * 拖拽
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.Drag,
                        OnMouseDragingDoubleDownLeftArea));
                    break;
                // The upper-right corner reuses the lower-left enter handler and shares its cursor
                // value.
                case ResizeType.DoubleUperRight:
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.PointerEnter
                        , OnMouseEnterDoubleDownLeftSideArea));
                    // * 拖拽
                    trigger.triggers.Add(AllocEventEntry(EventTriggerType.Drag,
                        OnMouseDragingDoubleUperRightArea));
                    break;
                // Any other ResizeType gets no enter or drag entry, only the shared exit and
                // pointer-up entries added below.
                default:
                    break;
            }
            // * OnMouseExit
            trigger.triggers.Add(AllocEventEntry(EventTriggerType.PointerExit
                , OnMouseLeaveArea));
            // * OnMousePointUp
            trigger.triggers.Add(AllocEventEntry(EventTriggerType.PointerUp
                , OnMousePointUpArea));
        }

        /// <summary>
        /// Wraps a single listener in a new Entry for the given event type. A fresh TriggerEvent is
        /// built on each call, so no two entries share a callback list.
        /// </summary>
        private EventTrigger.Entry AllocEventEntry(EventTriggerType type, UnityAction<BaseEventData> handler)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback = new EventTrigger.TriggerEvent();
            entry.callback.AddListener(handler);
            return entry;
        }
        #region -----------事件处理-----------
        // * 鼠标进入东西边区域
        private void OnMouseEnterSingleXSideArea(BaseEventData data)
        {
            // * 如果正在拖动窗体中，不需要再切换光标
            if (_dragging) return;
            // * 设置鼠标坐标
            HardCursor.SetCursorOffset(32644);
        }
        // * 鼠标进入南北边区域
        private void OnMouseEnterSingleYSideArea(BaseEventData data)
        {
            // Top and bottom edges share this handler and this cursor value.
            if (_dragging) return;
            HardCursor.SetCursorOffset(32645);
        }
        // * 鼠标进入斜左边区域
        private void OnMouseEnterDoubleUperLeftSideArea(BaseEventData data)
        {
            // Used by both the upper-left and lower-right handles.
            if (_dragging) return;
            HardCursor.SetCursorOffset(32642);
        }
        // * 鼠标进入斜右边区域
        private void OnMouseEnterDoubleDownLeftSideArea(BaseEventData data)
        {
            // Used by both the lower-left and upper-right handles.
            if (_dragging) return;
            HardCursor.SetCursorOffset(32643);
        }
        /// <summary>
        /// Restores the cursor value that pointer up also uses. During a drag this does nothing, so
        /// the resize cursor stays even when the pointer slides off a thin handle.
        /// </summary>
        private void OnMouseLeaveArea(BaseEventData data)
        {
            // * 如果正在拖动窗体中，不需要再切换光标
            if (_dragging) return;
            HardCursor.SetCursor(32512);
        }
        /// <summary>
        /// Ends the drag and resets the cursor whether or not the pointer is still over a handle.
        /// </summary>
        private void OnMousePointUpArea(BaseEventData data)
        {
            _dragging = false;
            HardCursor.SetCursor(32512);
        }
        /// <summary>
        /// Right edge: the width grows by the horizontal pointer delta. Example: width 500 with
        /// delta.x -30 gives 470, and delta.x -150 gives 350, which is clamped to 400. The height
        /// is kept but is still clamped.
        /// </summary>
        private void OnMouseDragingSingleXRightArea(BaseEventData data)
        {
            _dragging = true;
            // The cast assumes Drag entries deliver PointerEventData; any other type would leave
            // eData null and the delta read would throw.
            PointerEventData eData = data as PointerEventData;

            float width = _rectTrs.rect.size.x + eData.delta.x;
            float height = _rectTrs.rect.size.y;
            // * 专有操作
            if (width < _mainSize.x)
            {
                width = _mainSize.x;
            }
            if (height < _mainSize.y)
            {
                height = _mainSize.y;
            }

            // Both axes are written each time, so a height already under the minimum is raised
            // even though only the width is being dragged.
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            // * 设置鼠标坐标
            HardCursor.SetCursorOffset(32644);
        }
        /// <summary>
        /// Left edge: moving the pointer left (negative delta.x) widens the panel. Example: width
        /// 500 with delta.x -20 gives 520.
        /// </summary>
        private void OnMouseDragingSingleXLeftArea(BaseEventData data)
        {
            _dragging = true;
            PointerEventData eData = data as PointerEventData;

            float oldWidth = _rectTrs.rect.size.x;
            float newWidth = oldWidth - eData.delta.x;
            float newHeight = _rectTrs.rect.size.y;

            // * 专有操作
            if (newWidth < _mainSize.x)
            {
                newWidth = _mainSize.x;
            }
            if (newHeight < _mainSize.y)
            {
                newHeight = _mainSize.y;
            }

            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
            // Moves anchoredPosition.x by minus the clamped width change. In the example above x
            // decreases by 20. At the minimum width the change is zero, so the position stops
            // moving as well.
            _rectTrs.anchoredPosition = new Vector2(_rectTrs.anchoredPosition.x - (newWidth - oldWidth), _rectTrs.anchoredPosition.y);
            // * 设置鼠标坐标
            HardCursor.SetCursorOffset(32644);
        }
        /// <summary>
        /// Top edge: an upward drag (positive delta.y) grows the height. oldHeight is kept so the
        /// position can follow the change.
        /// </summary>
        private void OnMouseDragingSingleYUpArea(BaseEventData data)
        {
            _dragging = true;
            PointerEventData eData = data as PointerEventData;

            float oldHeight = _rectTrs.rect.size.y;
            float width = _rectTrs.rect.size.x;
            float newHeight = _rectTrs.rect.size.y + eData.delta.y;
            // * 专有操作
            if (width < _mainSize.x)
            {
                width = _mainSize.x;
            }
            if (newHeight < _mainSize.y)
            {
                newHeight = _mainSize.y;
            }
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
            // Shifts anchoredPosition.y up by the clamped height change. Example: height 450 with
            // delta.y 10 gives 460, and y rises by 10.
            _rectTrs.anchoredPosition = new Vector2(_rectTrs.anchoredPosition.x, _rectTrs.anchoredPosition.y + (newHeight - oldHeight));
            // * 设置鼠标坐标
            HardCursor.SetCursorOffset(32645);
        }
        /// <summary>
        /// Bottom edge: a downward drag (negative delta.y) grows the height. Unlike the top edge,
        /// this handler does not touch anchoredPosition.
        /// </summary>
        private void OnMouseDragingSingleYDownArea(BaseEventData data)
        {
            _dragging = true;
            PointerEventData eData = data as PointerEventData;

            float oldHeight = _rectTrs.rect.size.y;
            float width = _rectTrs.rect.size.x;
            float newHeight = oldHeight - eData.delta.y;
            // * 专有操作
            if (width < _mainSize.x)
            {
                width = _mainSize.x;
            }
            if (newHeight < _mainSize.y)
            {
                newHeight = _mainSize.y;
            }

            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
            // * 设置鼠标坐标
            HardCursor.SetCursorOffset(32645);
        }
        /// <summary>
        /// Upper-left corner: left and up both enlarge the panel. The corner handlers read
        /// sizeDelta rather than rect.size; the two match only when the min and max anchors
        /// coincide.
        /// </summary>
        private void OnMouseDragingDoubleUperLeftArea(BaseEventData data)
        {
            _dragging = true;
            PointerEventData eData = data as PointerEventData;

            float oldWidth = _rectTrs.sizeDelta.x;
            float oldHeight = _rectTrs.sizeDelta.y;
            float newWidth = oldWidth - eData.delta.x;
            // Up is positive y in the pointer delta, so adding it grows the height and subtracting
            // delta.x grows the width.
            float newHeight = oldHeight + eData.delta.y;
            // * 专有操作
            if (newWidth < _mainSize.x)
            {
                newWidth = _mainSize.x;
            }
            if (newHeight < _mainSize.y)
            {
                newHeight = _mainSize.y;
            }
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
            // Example: sizeDelta 500x450 with delta (-10, 5) gives 510x455, and the position moves
            // by (-10, +5). Clamped sizes give a smaller or zero shift.
            _rectTrs.anchoredPosition = new Vector2(_rectTrs.anchoredPosition.x - (newWidth - oldWidth),
                _rectTrs.anchoredPosition.y + (newHeight - oldHeight));
            // * 设置鼠标坐标
            HardCursor.SetCursorOffset(32642);
        }

        /// <summary>
        /// Lower-right corner: right and down enlarge the panel, and the position is left alone.
        /// </summary>
        private void OnMouseDragingDoubleDownRightArea(BaseEventData data)
        {
            _dragging = true;
            PointerEventData eData = data as PointerEventData;

            float oldWidth = _rectTrs.sizeDelta.x;
            float oldHeight = _rectTrs.sizeDelta.y;
            float newWidth = oldWidth + eData.delta.x;
            float newHeight = oldHeight - eData.delta.y;
            // * 专有操作
            if (newWidth < _mainSize.x)
            {
                newWidth = _mainSize.x;
            }
            if (newHeight < _mainSize.y)
            {
                newHeight = _mainSize.y;
            }
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
            // * 设置鼠标坐标
            HardCursor.SetCursorOffset(32642);
        }

        /// <summary>
        /// Upper-right corner: right and up enlarge the panel, and only the y position follows the
        /// height change.
        /// </summary>
        private void OnMouseDragingDoubleUperRightArea(BaseEventData data)
        {
            _dragging = true;
            PointerEventData eData = data as PointerEventData;

            float oldWidth = _rectTrs.sizeDelta.x;
            float oldHeight = _rectTrs.sizeDelta.y;
            float newWidth = oldWidth + eData.delta.x;
            float newHeight = oldHeight + eData.delta.y;
            // * 专有操作
            if (newWidth < _mainSize.x)
            {
                newWidth = _mainSize.x;
            }
            if (newHeight < _mainSize.y)
            {
                newHeight = _mainSize.y;
            }
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);

            _rectTrs.anchoredPosition = new Vector2(_rectTrs.anchoredPosition.x,
                _rectTrs.anchoredPosition.y + (newHeight - oldHeight));
            // * 设置鼠标坐标
            HardCursor.SetCursorOffset(32643);
        }

        /// <summary>
        /// Lower-left corner: left and down enlarge the panel, and only the x position follows the
        /// width change.
        /// </summary>
        private void OnMouseDragingDoubleDownLeftArea(BaseEventData data)
        {
            _dragging = true;
            PointerEventData eData = data as PointerEventData;

            float oldWidth = _rectTrs.sizeDelta.x;
            float oldHeight = _rectTrs.sizeDelta.y;
            float newWidth = oldWidth - eData.delta.x;
            float newHeight = oldHeight - eData.delta.y;
            // * 专有操作
            if (newWidth < _mainSize.x)
            {
                newWidth = _mainSize.x;
            }
            if (newHeight < _mainSize.y)
            {
                newHeight = _mainSize.y;
            }

            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
            _rectTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
            _rectTrs.anchoredPosition = new Vector2(_rectTrs.anchoredPosition.x - (newWidth - oldWidth), _rectTrs.anchoredPosition.y);
            // * 设置鼠标坐标
            HardCursor.SetCursorOffset(32643);
        }
        #endregion ---------
    }
}
