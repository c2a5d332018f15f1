/*
 * Pointer handler on the overlay used while a new shape is being inserted. It forwards drag and
 * click input to Shape2DManager. Its own state is the overlay RectTransform and two flags: whether
 * a drag is running and whether the pointer is over the overlay. Init must supply the overlay
 * before the first drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace PriviZo.ItemCut
{
    public class MonoSvgDragOrClick : MonoBehaviour, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler ,IPointerEnterHandler,IPointerExitHandler,IPointerUpHandler
    {
        RectTransform _target;
        bool _isDraged;
        bool _isMouseIn = false;

        private void Update()
        {
            // Any left or right press made while the pointer is outside this object cancels the
            // shape being created.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                if (!_isMouseIn)
                {
                    Shape2DManager.Instance.CancelCreatingShape();
                }
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _isDraged = true;
            // pressPosition is where the button went down, not where the drag threshold was
            // crossed, so the shape is anchored at the original press.
            Shape2DManager.Instance.OnBeginDrag(eventData.pressPosition);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Shape2DManager.Instance.OnDrag(Input.mousePosition);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _isDraged = false;
            // Hides the overlay passed to Init; this throws if Init was never called.
            _target.gameObject.SetActive(false);
            Shape2DManager.Instance.OnEndDrag();
            Shape2DManager.Instance.DragEvent.ResetCursor();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click inserts the shape only while no drag is flagged as running.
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
            // Fires the guide callback on every button release over this object, whether it ended
            // a drag or a click.
            ShapeModuleEvent.OnShapeDragOrClickGuideCallBack.Invoke();
        }
    }

}
