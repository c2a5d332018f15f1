/*
 * Turns pointer events on the shape-placing overlay into calls on Shape2DManager. A click with no
 * drag in progress places the pending shape by click, and a drag places it by drag. A left or
 * right button press while the pointer is off the overlay cancels the pending shape. _isDraged is
 * set between OnBeginDrag and OnEndDrag so that a click is ignored while a drag runs. Init must
 * run before any drag ends, because OnEndDrag hides the stored RectTransform.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SVGImporter;
using PriviZo.ShapeComponent;

namespace PriviZo.ShapeComponent
{
    public class MonoSvgDragOrClick : MonoBehaviour, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler,IPointerEnterHandler,IPointerExitHandler,IPointerUpHandler
    {
        /// <summary>
        /// Kept in step by OnPointerEnter and OnPointerExit. Update reads it to tell a press on the
        /// overlay from a press elsewhere.
        /// </summary>
        private        bool   _isMouseIn         = false;
        private RectTransform _target;
        private bool          _isDraged;

        /// <summary>
        /// Unity calls Update only while this object is active, which is while
        /// StartDragOrClick(true) has the overlay shown.
        /// </summary>
        void Update()
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                if(!_isMouseIn)
                    Shape2DManager.Instance.CancelCreatingShape();
            }
        }
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            _isDraged = true;
            // pressPosition is where the button went down, not where the drag threshold was
            // crossed, so the drag starts from the press point.
            Shape2DManager.Instance.OnBeginDrag(eventData.pressPosition);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Shape2DManager.Instance.OnDrag(Input.mousePosition);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _isDraged = false;
            // Hides the overlay before the manager finishes the drag.
            _target.gameObject.SetActive(false);
            Shape2DManager.Instance.OnEndDrag();
            Shape2DManager.Instance.DragEvent.ResetCursor();
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!_isDraged)
                Shape2DManager.Instance.OnMouseClick(Input.mousePosition);
            Shape2DManager.Instance.DragEvent.ResetCursor();
        }

        public void Init(RectTransform currentRect)
        {
            _target = currentRect;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isMouseIn = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isMouseIn = false;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Runs on every button release over the overlay, after both a click and a drag.
            ShapeModuleEvent.OnShapeDragOrClickGuideCallBack.Invoke();
        }
    }
}
