/*
 * Resizes a target RectTransform by dragging this element, in one of eight directions or none, and
 * reports each new size. SetTarget, SetDirection and SetDragLimit configure it before use. OnDrag
 * turns the pointer delta into a proposed size and lets PageViewScaleControl apply it within the
 * width limits. It then records a statistics event and passes the result to PPTRatioController and
 * to PgViewListWidthChangedEvt subscribers. The horizontal resize cursor is pushed to
 * CursorManager on hover or drag start and popped on exit or drag end; isDraging keeps it while
 * the pointer leaves mid-drag.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace EltaTix
{
    public class UIDragResize : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        RectTransform transTarget;
        /// <summary>
        /// With None, OnDrag keeps the current sizeDelta but still passes it through SetTargetSize,
        /// the ratio controller and the callbacks.
        /// </summary>
        UIDragDirection direction = UIDragDirection.None;
        bool isDraging = false;
        /// <summary>
        /// Both limits stay -1 until SetDragLimit is called, and they are passed to SetTargetSize
        /// unchanged.
        /// </summary>
        float minWidth = -1f;
        float maxWidth = -1f;
        /// <summary>
        /// This is a public field as well as being reachable through Register and Unregister, so
        /// callers can also assign it directly. OnDestroy sets it to null so the delegate no longer
        /// references its subscribers.
        /// </summary>
        public PageViewList.PgViewListWidthChangedDelegate PgViewListWidthChangedEvt;

        public void RegisterPgViewListWidthChangedEvt(PageViewList.PgViewListWidthChangedDelegate callback)
        {
            PgViewListWidthChangedEvt += callback;
        }

        public void UnregisterPgViewListWidthChangedEvt(PageViewList.PgViewListWidthChangedDelegate callback)
        {
            PgViewListWidthChangedEvt -= callback;
        }

        private void OnDestroy()
        {
            PgViewListWidthChangedEvt = null;

        }

        public void SetTarget(RectTransform transTarget)
        {
            this.transTarget = transTarget;
        }

        public void SetDragLimit(float minWidth, float maxWidth)
        {
            this.minWidth = minWidth;
            this.maxWidth = maxWidth;
        }

        public void SetDirection(UIDragDirection dragDirection)
        {
            direction = dragDirection;
        }

        /// <summary>
        /// The cursor is requested only when no mouse button is held, pressed or released this
        /// frame. This keeps a hover during another drag or click from changing the cursor. The
        /// request is queued with priority 50.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!Input.GetMouseButton(0)
               && !Input.GetMouseButtonUp(0)
               && !Input.GetMouseButtonDown(0)
               && !Input.GetMouseButton(1)
               && !Input.GetMouseButtonUp(1)
               && !Input.GetMouseButtonDown(1)
               && !Input.GetMouseButton(2)
               && !Input.GetMouseButtonUp(2)
               && !Input.GetMouseButtonDown(2)) {
                CursorSystem.CursorManager.Enqueue(new CursorSystem.CursorInfo() { cursorStyle = CursorSystem.CursorStyle.Size_WE, priority = 50 });
            }
        }

        /// <summary>
        /// isDraging keeps the resize cursor while a drag moves the pointer off the handle.
        /// OnEndDrag removes it in that case.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (!isDraging
               && !Input.GetMouseButton(0)
               && !Input.GetMouseButtonUp(0)
               && !Input.GetMouseButtonDown(0)
               && !Input.GetMouseButton(1)
               && !Input.GetMouseButtonUp(1)
               && !Input.GetMouseButtonDown(1)
               && !Input.GetMouseButton(2)
               && !Input.GetMouseButtonUp(2)
               && !Input.GetMouseButtonDown(2)) {
                CursorSystem.CursorManager.Dequeue(CursorSystem.CursorStyle.Size_WE);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Only a single-click left-button drag, with the right and middle buttons up, starts a
            // resize. Otherwise isDraging stays false and OnDrag does nothing.
            if (eventData != null && eventData.clickCount == 1 && eventData.button == PointerEventData.InputButton.Left
               && !Input.GetMouseButton(1)
               && !Input.GetMouseButton(2)) {
                isDraging = true;
                CursorSystem.CursorManager.Enqueue(new CursorSystem.CursorInfo() { cursorStyle = CursorSystem.CursorStyle.Size_WE, priority = 50 });
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (transTarget != null) {
                if (isDraging
                   && !Input.GetMouseButton(1)
                   && !Input.GetMouseButton(2)) {
                    // Each case adds or subtracts the pointer delta on the affected axes. For
                    // example, East with width 200 and delta.x 5 gives 205, West with the same
                    // delta gives 195, and North with height 300 and delta.y 4 gives 296.
                    Vector2 newSize = transTarget.sizeDelta;
                    switch (direction) {
                        case UIDragDirection.None:
                            break;
                        case UIDragDirection.East:
                            newSize = transTarget.sizeDelta + new Vector2(eventData.delta.x, 0);
                            break;
                        case UIDragDirection.West:
                            newSize = transTarget.sizeDelta - new Vector2(eventData.delta.x, 0);
                            break;
                        case UIDragDirection.North:
                            newSize = transTarget.sizeDelta - new Vector2(0, eventData.delta.y);
                            break;
                        case UIDragDirection.South:
                            newSize = transTarget.sizeDelta + new Vector2(0, eventData.delta.y);
                            break;
                        case UIDragDirection.SouthEast:
                            newSize = transTarget.sizeDelta + eventData.delta;
                            break;
                        case UIDragDirection.SouthWest:
                            newSize = transTarget.sizeDelta + new Vector2(-eventData.delta.x, eventData.delta.y);
                            break;
                        case UIDragDirection.NorthWest:
                            newSize = transTarget.sizeDelta - eventData.delta;
                            break;
                        case UIDragDirection.NorthEast:
                            newSize = transTarget.sizeDelta + new Vector2(eventData.delta.x, -eventData.delta.y);
                            break;
                    }

                    // The ratio controller and subscribers receive the size returned by
                    // SetTargetSize, not newSize. The statistic event fires for every accepted
                    // drag event, not once per drag.
                    var size = PageViewScaleControl.Instance.SetTargetSize(transTarget, newSize, minWidth, maxWidth);
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_DimensionsChange]);
                    PPTRatioController.Instance.SetPgViewList(size.x, size.y);

                    if (PgViewListWidthChangedEvt != null) {
                        PgViewListWidthChangedEvt(size);
                    }
                }

            }
        }

            /// <summary>
            /// Clears the flag that stopped OnPointerExit from popping the cursor, then pops the
            /// resize cursor.
            /// </summary>
            public void OnEndDrag(PointerEventData eventData)
            {
                isDraging = false;

                CursorSystem.CursorManager.Dequeue(CursorSystem.CursorStyle.Size_WE);
            }
        }
    }
