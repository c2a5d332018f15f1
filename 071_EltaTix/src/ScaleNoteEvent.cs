/*
 * Lets the user resize and move a note panel by dragging named child handles, and sets the mouse
 * cursor while the pointer is over them. OnPointerEnter maps the hovered object's name to a cursor
 * style and enqueues it, and OnPointerDown maps the same names to _scaleDir. OnBeginDrag snapshots
 * the panel offsets and pointer position. OnDrag then either pins the pivot to the corner opposite
 * the handle and resizes from the total pointer travel, or moves the panel by the frame delta,
 * clamping sizes between scaled minimums and screen-based maximums and keeping a band of
 * 60*ScaleRatio at the top clear. OnEndDrag releases the cursor and records the final position and
 * size in a statistics event, while ScaleData, assigned from outside, holds the pivot corner
 * across drags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using EltaTix.CursorSystem;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// Remembers one pivot corner; the list never holds more than one entry because the setter
    /// clears it before adding.
    /// </summary>
    public class ScaleData
    {
        private ScaleDirection _dir;

        /// <summary>
        /// Reads as none until a value has been set; the setter ignores a value already stored, so
        /// assigning the current corner again changes nothing.
        /// </summary>
        public ScaleDirection LastPivot
        {
            get
            {
                ScaleDirection temp = ScaleDirection.none;
                if (_lastPivot != null && _lastPivot.Contains(_dir))
                {
                    temp = _dir;
                }
                return temp;
            }
            set
            {
                if (_lastPivot != null && !_lastPivot.Contains(value))
                {
                    _lastPivot.Clear();
                    _dir = value;
                    _lastPivot.Add(_dir);
                }
            }
        }

        private List<ScaleDirection> _lastPivot = new List<ScaleDirection>();
    }

    public class ScaleNoteEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Chosen in OnPointerDown from the pressed object's name; OnDrag dispatches on it, and
        /// OnBeginDrag takes no snapshot while it is none.
        /// </summary>
        private ScaleDirection _scaleDir;
        /// <summary>
        /// The style last enqueued, kept so each Dequeue removes the same style that OnPointerEnter
        /// added.
        /// </summary>
        private CursorStyle _curStyle;

        public    RectTransform notePanel        = null;
        /// <summary>
        /// Must be assigned before a resize handle is dragged, since ChangeNotePivot reads and
        /// writes it directly.
        /// </summary>
        public    ScaleData     scaleData        = null;
        /// <summary>
        /// Offsets and pointer position at drag start; each resize step measures from these, so the
        /// size follows the total pointer travel rather than adding up per-frame changes.
        /// </summary>
        private   Vector2       _originOffsetMax = Vector2.zero;
        private   Vector2       _originOffsetMin = Vector2.zero;
        private   float         _dragBeginPosX   = 0;
        private   float         _dragBeginPosY   = 0;
        /// <summary>
        /// Minimum panel size in pixels grows with ScaleRatio; a ratio of 2 gives a floor of 668
        /// wide by 460 high.
        /// </summary>
        private   int           panelMinHeight   = 230*ScreenResolutionHelper.ScaleRatio;
        private   int           panelMinWidth    = 334*ScreenResolutionHelper.ScaleRatio;
        /// <summary>
        /// Set on pointer down, before any drag starts, and cleared on pointer up, so leaving the
        /// panel while the button is held keeps the cursor style queued.
        /// </summary>
        private   bool          isDraging        = false;
        /// <summary>
        /// Marks that the pointer left the panel, letting OnPointerUp drop the move cursor that
        /// OnPointerExit kept during the press.
        /// </summary>
        private   bool          isExit           = false;
        /// <summary>
        /// Raised after every resize step; moving through MoveArea does not raise it.
        /// </summary>
        public event Action OnChangeScaleEvent;
        public void OnBeginDrag(PointerEventData eventData)
        {
            // A press that did not land on a handle leaves the earlier snapshot untouched and sets
            // no drag flag here.
            if (_scaleDir == ScaleDirection.none)
            {
                return;
            }
            _originOffsetMax = notePanel.offsetMax;
            _originOffsetMin = notePanel.offsetMin;
            _dragBeginPosX = eventData.position.x;
            _dragBeginPosY = eventData.position.y;
            isDraging = true;
        }

        protected virtual void OnDisable()
        {
            // Removes the hover cursor so its style does not stay queued once the panel is
            // disabled.
            CursorManager.Dequeue(_curStyle);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Each resize first moves the pivot to the corner opposite the dragged edge, so that
            // corner stays put while the dragged side follows the pointer; Left and Top both use
            // RightAndBottom, Right and Bottom both use LeftAndTop. ChangeNotePivot returns at
            // once when the pivot already matches, so calling it every frame adds no extra shift.
            switch (_scaleDir)
            {
                case ScaleDirection.Left:
                    ChangeNotePivot(ScaleDirection.RightAndBottom);
                    LeftScale(eventData, notePanel);
                    break;
                case ScaleDirection.Right:
                    ChangeNotePivot(ScaleDirection.LeftAndTop);
                    RightScale(eventData, notePanel);
                    break;
                case ScaleDirection.Top:
                    ChangeNotePivot(ScaleDirection.RightAndBottom);
                    TopScale(eventData, notePanel);
                    break;
                case ScaleDirection.Bottom:
                    ChangeNotePivot(ScaleDirection.LeftAndTop);
                    BottomScale(eventData, notePanel);
                    break;
                case ScaleDirection.LeftAndTop:
                    ChangeNotePivot(ScaleDirection.RightAndBottom);
                    LeftAndTopScale(eventData, notePanel);
                    break;
                case ScaleDirection.RightAndTop:
                    ChangeNotePivot(ScaleDirection.LeftAndBottom);
                    RightAndTopScale(eventData, notePanel);
                    break;
                case ScaleDirection.LeftAndBottom:
                    ChangeNotePivot(ScaleDirection.RightAndTop);
                    LeftAndBottomScale(eventData, notePanel);
                    break;
                case ScaleDirection.RightAndBottom:
                    ChangeNotePivot(ScaleDirection.LeftAndTop);
                    RightAndBottomScale(eventData, notePanel);
                    break;
                case ScaleDirection.MoveArea:
                    // Moving uses the per-frame delta, not the drag-start snapshot.
                    RestrictMoveInWindow(eventData.delta, notePanel);
                    break;
                default:
                    // Any other value, such as a button press, is reset to none so the rest of the
                    // drag does nothing.
                    _scaleDir = ScaleDirection.none;
                    break;
            }

        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The move cursor is left queued here; OnPointerUp or OnPointerExit removes it
            // depending on where the pointer is.
            if (_scaleDir != ScaleDirection.MoveArea)
            {
                CursorManager.Dequeue(_curStyle);
            }

            // Reports position as "(x,y,z)" and size as "(x,y)" after any resize or move,
            // including one that changed nothing.
            if (_scaleDir != ScaleDirection.none)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("windowLocation", "(" + notePanel.anchoredPosition3D.x + "," + notePanel.anchoredPosition3D.y + "," + notePanel.anchoredPosition3D.z + ")");
                data.Add("windowSize","(" + notePanel.sizeDelta.x + "," + notePanel.sizeDelta.y + ")");
                PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_AdjustWindowLocationAndSize], data);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isExit = false;

            CursorInfo info = new CursorInfo();
            info.priority = 50;
            // Edges and corners enqueue at priority 51, the move area at 50 and the two buttons at
            // 52; any other name enqueues nothing and leaves _curStyle as it was.
            switch (eventData.pointerEnter.name)
            {
                case "Left":
                case "Right":
                    _curStyle = CursorStyle.Size_WE;
                    info.cursorStyle = CursorStyle.Size_WE;
                    info.priority = 51;
                    CursorManager.Enqueue(info);
                    break;
                case "Top":
                case "Bottom":
                    _curStyle = CursorStyle.Size_NS;
                    info.cursorStyle = CursorStyle.Size_NS;
                    info.priority = 51;
                    CursorManager.Enqueue(info);
                    break;
                case "LeftAndTop":
                case "RightAndBottom":
                    _curStyle = CursorStyle.Size_NWSE;
                    info.cursorStyle = CursorStyle.Size_NWSE;
                    info.priority = 51;
                    CursorManager.Enqueue(info);
                    break;
                case "RightAndTop":
                case "LeftAndBottom":
                    _curStyle = CursorStyle.Szie_NESW;
                    info.cursorStyle = CursorStyle.Szie_NESW;
                    info.priority = 51;
                    CursorManager.Enqueue(info);
                    break;
                case "MoveArea":
                    _curStyle = CursorStyle.SizeAll;
                    info.cursorStyle = CursorStyle.SizeAll;
                    info.priority = 50;
                    CursorManager.Enqueue(info);
                    break;
                case "BtnMin":
                case "BtnHide":
                    _curStyle = CursorStyle.Hand;
                    info.cursorStyle = CursorStyle.Hand;
                    info.priority = 52;
                    CursorManager.Enqueue(info);
                    break;
                default:
                    break;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // BtnMin, BtnHide and unknown names map to none, which makes a following drag a no-op.
            isDraging = true;
            if (eventData.pointerEnter != null)
            {
                switch (eventData.pointerEnter.name)
                {
                    case "Left":
                        _scaleDir = ScaleDirection.Left;
                        break;
                    case "Right":
                        _scaleDir = ScaleDirection.Right;
                        break;
                    case "Top":
                        _scaleDir = ScaleDirection.Top;
                        break;
                    case "Bottom":
                        _scaleDir = ScaleDirection.Bottom;
                        break;
                    case "LeftAndTop":
                        _scaleDir = ScaleDirection.LeftAndTop;
                        break;
                    case "RightAndTop":
                        _scaleDir = ScaleDirection.RightAndTop;
                        break;
                    case "LeftAndBottom":
                        _scaleDir = ScaleDirection.LeftAndBottom;
                        break;
                    case "RightAndBottom":
                        _scaleDir = ScaleDirection.RightAndBottom;
                        break;
                    case "MoveArea":
                        _scaleDir = ScaleDirection.MoveArea;
                        break;
                    default:
                        _scaleDir = ScaleDirection.none;
                        break;
                }
            }

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Resize cursors were already removed in OnEndDrag; only the move cursor takes this
            // path, and only when the pointer left during the press.
            if(isExit && _scaleDir == ScaleDirection.MoveArea)
            {
                CursorManager.Dequeue(_curStyle);
            }
            isDraging = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isExit = true;
            // While the button is held the style stays queued even with the pointer outside;
            // OnEndDrag or OnPointerUp removes it later.
            if (!isDraging)
            {
                CursorManager.Dequeue(_curStyle);
            }
        }

        private void RestrictMoveInWindow(Vector2 posDelta, RectTransform originTrans)
        {
            if (originTrans != null)
            {
                // The delta is applied first, then the resulting local position is clamped.
                originTrans.anchoredPosition += posDelta;
                Vector3 pos = originTrans.localPosition;
                // rect.min and rect.max are measured from the pivot, so subtracting them keeps the
                // whole rect between 0 and the screen size; with pivot (0,0), width 400 and a
                // screen 1920 wide, x is held between 0 and 1520.
                var minL = new Vector3(Vector2.zero.x,Vector2.zero.y) - (Vector3)originTrans.rect.min;
                var maxL = new Vector3(Screen.width, Screen.height) - (Vector3)originTrans.rect.max;
                pos.x = Mathf.Clamp(originTrans.localPosition.x, minL.x, maxL.x);
                //顶部Bar不可用
                pos.y = Mathf.Clamp(originTrans.localPosition.y, minL.y, (maxL.y - (60*ScreenResolutionHelper.ScaleRatio)));
                originTrans.localPosition = pos;
            }
        }

        /// <summary>
        /// Runs with the pivot at LeftAndTop: width becomes the drag-start offsetMax.x −
        /// offsetMin.x plus the x travel, and height becomes the start height minus the y travel,
        /// so dragging down grows the panel. Width is capped at −anchoredPosition.x and height at
        /// anchoredPosition.y. A 400 by 300 start with travel (+50, −20) gives 450 by 320 before
        /// clamping.
        /// </summary>
        private void RightAndBottomScale(PointerEventData eventData, RectTransform originTrans)
        {
            if (originTrans != null)
            {
                Vector2 maxDeltaSize = new Vector2(- originTrans.anchoredPosition.x, originTrans.anchoredPosition.y);

                var deltaX = eventData.position.x - _dragBeginPosX;
                Vector2 vecX = _originOffsetMax + new Vector2(deltaX, 0);
                var deltaY = eventData.position.y - _dragBeginPosY;
                Vector2 vecY = _originOffsetMin + new Vector2(0, deltaY);
                Vector2 newOffset = vecX - vecY;

                newOffset.x = Mathf.Clamp(newOffset.x, panelMinWidth, maxDeltaSize.x);
                newOffset.y = Mathf.Clamp(newOffset.y, panelMinHeight, maxDeltaSize.y);

                originTrans.sizeDelta = newOffset;
                if (OnChangeScaleEvent != null)
                {
                    this.OnChangeScaleEvent();
                }
            }
        }
        
        /// <summary>
        /// Pivot at RightAndTop: width is start width minus x travel, capped at Screen.width +
        /// anchoredPosition.x; height is start height minus y travel, capped at anchoredPosition.y.
        /// </summary>
        private void LeftAndBottomScale(PointerEventData eventData, RectTransform originTrans)
        {
            if (originTrans != null)
            {
                Vector2 maxDeltaSize = new Vector2(Screen.width + originTrans.anchoredPosition.x , originTrans.anchoredPosition.y);

                var deltaX = eventData.position.x - _dragBeginPosX;
                Vector2 vecX = _originOffsetMax - new Vector2(deltaX, 0);
                var deltaY = eventData.position.y - _dragBeginPosY;
                Vector2 vecY = _originOffsetMin + new Vector2(0, deltaY);
                Vector2 newOffset = vecX - vecY;

                newOffset.x = Mathf.Clamp(newOffset.x, panelMinWidth, maxDeltaSize.x);
                newOffset.y = Mathf.Clamp(newOffset.y, panelMinHeight, maxDeltaSize.y);


                originTrans.sizeDelta = newOffset;
                if (OnChangeScaleEvent != null)
                {
                    this.OnChangeScaleEvent();
                }
            }
        }

        /// <summary>
        /// Pivot at RightAndBottom: width shrinks with positive x travel and height grows with
        /// positive y travel; height is capped at Screen.height − anchoredPosition.y less the
        /// reserved top band.
        /// </summary>
        private void LeftAndTopScale(PointerEventData eventData, RectTransform originTrans)
        {
            if (originTrans != null)
            {
                Vector2 maxDeltaSize = new Vector2(Screen.width + originTrans.anchoredPosition.x , Screen.height - originTrans.anchoredPosition.y - (60*ScreenResolutionHelper.ScaleRatio));

                var deltaX = eventData.position.x - _dragBeginPosX;
                Vector2 vecX = _originOffsetMax - new Vector2(deltaX, 0);
                var deltaY = eventData.position.y - _dragBeginPosY;
                Vector2 vecY = _originOffsetMin - new Vector2(0, deltaY);
                Vector2 newOffset = vecX - vecY;

                newOffset.x = Mathf.Clamp(newOffset.x, panelMinWidth, maxDeltaSize.x);
                newOffset.y = Mathf.Clamp(newOffset.y, panelMinHeight, maxDeltaSize.y);


                originTrans.sizeDelta = newOffset;
                if (OnChangeScaleEvent != null)
                {
                    this.OnChangeScaleEvent();
                }
            }
        }

        /// <summary>
        /// Pivot at LeftAndBottom: width and height both grow with positive travel; width is capped
        /// at −anchoredPosition.x and height stays below the reserved top band.
        /// </summary>
        private void RightAndTopScale(PointerEventData eventData, RectTransform originTrans)
        {
            if(originTrans != null)
            {
                Vector2 maxDeltaSize = new Vector2(-originTrans.anchoredPosition.x, Screen.height - originTrans.anchoredPosition.y - (60*ScreenResolutionHelper.ScaleRatio));

                var deltaX = eventData.position.x - _dragBeginPosX;
                Vector2 vecX = _originOffsetMax + new Vector2(deltaX, 0);
                var deltaY = eventData.position.y - _dragBeginPosY;
                Vector2 vecY = _originOffsetMin - new Vector2(0, deltaY);
                Vector2 newOffset = vecX - vecY;

                newOffset.x = Mathf.Clamp(newOffset.x, panelMinWidth, maxDeltaSize.x);
                newOffset.y = Mathf.Clamp(newOffset.y, panelMinHeight, maxDeltaSize.y);


                originTrans.sizeDelta = newOffset;
                if (OnChangeScaleEvent != null)
                {
                    this.OnChangeScaleEvent();
                }
            }
        }

        /// <summary>
        /// Only width changes, start width minus x travel; the y of the new sizeDelta is the start
        /// height, and the y of maxDeltaSize is not read.
        /// </summary>
        private void LeftScale(PointerEventData eventData, RectTransform originTrans)
        {
            if (originTrans != null)
            {
                Vector2 maxDeltaSize = new Vector2(Screen.width + originTrans.anchoredPosition.x , 0);

                var d = eventData.position.x - _dragBeginPosX;
                var vec = _originOffsetMax - new Vector2(d, 0);
                Vector2 newOffset = vec - _originOffsetMin;

                newOffset.x = Mathf.Clamp(newOffset.x, panelMinWidth, maxDeltaSize.x);


                originTrans.sizeDelta = newOffset;
                if (OnChangeScaleEvent !=null)
                {
                    this.OnChangeScaleEvent();
                }
            }
        }
        /// <summary>
        /// Only height changes, start height plus y travel, capped below the reserved top band; x
        /// keeps the start width.
        /// </summary>
        private void TopScale(PointerEventData eventData, RectTransform originTrans)
        {
            if (originTrans != null)
            {
                Vector2 maxDeltaSize = new Vector2(0, Screen.height - originTrans.anchoredPosition.y - (60*ScreenResolutionHelper.ScaleRatio));

                var d = eventData.position.y - _dragBeginPosY;
                var vec = _originOffsetMin - new Vector2(0, d);
                Vector2 newOffset = _originOffsetMax - vec;

                newOffset.y = Mathf.Clamp(newOffset.y, panelMinHeight, maxDeltaSize.y);

                originTrans.sizeDelta = newOffset;
                if (OnChangeScaleEvent != null)
                {
                    this.OnChangeScaleEvent();
                }
            }
        }
        /// <summary>
        /// Width is start width plus x travel, capped at −anchoredPosition.x; height stays at the
        /// start value.
        /// </summary>
        private void RightScale(PointerEventData eventData, RectTransform originTrans)
        {
            if (originTrans != null)
            {
                Vector2 maxDeltaSize = new Vector2(-originTrans.anchoredPosition.x, 0);

                var d = eventData.position.x - _dragBeginPosX;
                var vec = _originOffsetMax + new Vector2(d, 0);
                Vector2 newOffset = vec - _originOffsetMin;

                newOffset.x = Mathf.Clamp(newOffset.x, panelMinWidth, maxDeltaSize.x);


                originTrans.sizeDelta = newOffset;
                if (OnChangeScaleEvent != null)
                {
                    this.OnChangeScaleEvent();
                }
            }
        }
        /// <summary>
        /// Height is start height minus y travel, capped at anchoredPosition.y; dragging down by 40
        /// on a 300 tall panel gives 340.
        /// </summary>
        private void BottomScale(PointerEventData eventData, RectTransform originTrans)
        {
            if (originTrans != null)
            {
                Vector2 maxDeltaSize = new Vector2(0,   originTrans.anchoredPosition.y);

                var d = eventData.position.y - _dragBeginPosY;
                var vec = _originOffsetMin + new Vector2(0, d);
                Vector2 newOffset = _originOffsetMax - vec;

                newOffset.y = Mathf.Clamp(newOffset.y, panelMinHeight, maxDeltaSize.y);

                originTrans.sizeDelta = newOffset;
                if (OnChangeScaleEvent != null)
                {
                    this.OnChangeScaleEvent();
                }
            }
        }

        /// <summary>
        /// When the pivot changes, anchoredPosition is shifted by the current size so the panel
        /// does not jump on screen. For example, going from right-bottom to left-top adds (−width,
        /// +height). The else branches assume the remaining previous corner; with none, the shift
        /// is taken from the panel's actual pivot instead.
        /// </summary>
        private void ChangeNotePivot(ScaleDirection curPivot)
        {
            if (curPivot == scaleData.LastPivot)
            {
                return;
            }
            // Captured before the switch because assigning LastPivot inside it changes what the
            // property returns.
            bool wasNone = scaleData.LastPivot == ScaleDirection.none;
            Vector2 oldPivot = notePanel.pivot;
            Vector2 oldPos = notePanel.anchoredPosition;
            switch (curPivot)
            {
                case ScaleDirection.LeftAndTop:
                    notePanel.pivot = new Vector2(0, 1);
                    if (scaleData.LastPivot == ScaleDirection.RightAndBottom)
                    {
                        notePanel.anchoredPosition += new Vector2(-notePanel.sizeDelta.x, notePanel.sizeDelta.y);
                    }
                    else if (scaleData.LastPivot == ScaleDirection.LeftAndBottom)
                    {
                        notePanel.anchoredPosition += new Vector2(0, notePanel.sizeDelta.y);
                    }
                    else
                    {
                        notePanel.anchoredPosition += new Vector2(-notePanel.sizeDelta.x, 0);
                    }
                    // Stored so the next call with the same corner returns early and the next
                    // change knows which corner its shift starts from.
                    scaleData.LastPivot = curPivot;
                    break;
                case ScaleDirection.RightAndTop:
                    notePanel.pivot = new Vector2(1, 1);
                    if (scaleData.LastPivot == ScaleDirection.RightAndBottom)
                    {
                        notePanel.anchoredPosition += new Vector2(0, notePanel.sizeDelta.y);
                    }
                    else if (scaleData.LastPivot == ScaleDirection.LeftAndBottom)
                    {
                        notePanel.anchoredPosition += new Vector2(notePanel.sizeDelta.x, notePanel.sizeDelta.y);
                    }
                    else
                    {
                        notePanel.anchoredPosition += new Vector2(notePanel.sizeDelta.x, 0);
                    }
                    scaleData.LastPivot = curPivot;
                    break;
                case ScaleDirection.LeftAndBottom:
                    notePanel.pivot = new Vector2(0, 0);
                    if (scaleData.LastPivot == ScaleDirection.RightAndBottom)
                    {
                        notePanel.anchoredPosition += new Vector2(-notePanel.sizeDelta.x, 0);
                    }
                    else if (scaleData.LastPivot == ScaleDirection.RightAndTop)
                    {
                        notePanel.anchoredPosition += new Vector2(-notePanel.sizeDelta.x, -notePanel.sizeDelta.y);
                    }
                    else
                    {
                        notePanel.anchoredPosition += new Vector2(0, -notePanel.sizeDelta.y);
                    }
                    scaleData.LastPivot = curPivot;
                    break;
                case ScaleDirection.RightAndBottom:
                    notePanel.pivot = new Vector2(1, 0);
                    if (scaleData.LastPivot == ScaleDirection.LeftAndTop)
                    {
                        notePanel.anchoredPosition += new Vector2(notePanel.sizeDelta.x, -notePanel.sizeDelta.y);
                    }
                    else if (scaleData.LastPivot == ScaleDirection.RightAndTop)
                    {
                        notePanel.anchoredPosition += new Vector2(0, -notePanel.sizeDelta.y);
                    }
                    else
                    {
                        notePanel.anchoredPosition += new Vector2(notePanel.sizeDelta.x, 0);
                    }
                    scaleData.LastPivot = curPivot;
                    break;
                default:
                    break;
            }
            if (wasNone)
            {
                // Replaces the branch shift with (new pivot − old pivot) × size; a centred pivot
                // (0.5, 0.5) moving to LeftAndTop on a 400 by 300 panel shifts by (−200, +150).
                notePanel.anchoredPosition = oldPos + Vector2.Scale(notePanel.pivot - oldPivot, notePanel.sizeDelta);
            }
        }
    }
}
