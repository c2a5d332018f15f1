/*
 * Lets a panel be dragged by its title bar while staying inside the main canvas. Awake finds the
 * canvas tagged "MainCanvas", falls back to its own RectTransform as the container, anchors the
 * container at top-left and moves it to the canvas centre. A drag starts only on the title object.
 * OnBeginDrag saves the offset between the panel and the pointer, OnDrag moves and clamps the
 * panel, and OnEndDrag clears the state.
 */
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EltaTix
{
    /// <summary>
    /// 标题栏容器 
    /// </summary>
    internal class UITitleDrag : MonoBehaviour,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        public UITitleDrag(RectTransform Container, GameObject TitleDrag)
        {
            if (Container != null)
            {
                _container = Container;
            }

            if (TitleDrag != null)
            {
                _titleDrag = TitleDrag;
            }
        }

        [SerializeField]
        public RectTransform _container;
        [SerializeField]
        public GameObject _titleDrag;

        private RectTransform _canvasRect;
        private bool _dragFlag = false;
        private Vector2 _dragOffset = Vector2.zero;
        private void Awake()
        {
            _canvasRect = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<RectTransform>();

            if (_container == null)
            {
                _container = transform as RectTransform;
            }

            if (_container != null)
            {
                _container.anchorMin = new Vector2(0, 1);
                _container.anchorMax = new Vector2(0, 1);

                float targetX = Mathf.RoundToInt(_canvasRect.rect.width / 2);
                float targetY = -Mathf.RoundToInt(_canvasRect.rect.height / 2);

                if (_container.anchoredPosition.x != targetX || _container.anchoredPosition.y != targetY)
                {
                    _container.anchoredPosition = new Vector2(targetX, targetY);
                }
            }
        }
        /// <summary>
        /// 当使用拖拽功能时, 将自动查找父级面板
        /// 之后的事件处理同 FormDarg 一致
        /// </summary>
        /// <param name="eventData">事件数据</param>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData == null)
                return;

            // Compares against the raycast hit object itself, so pressing a child of the title bar
            // does not start a drag.
            if (eventData.pointerCurrentRaycast.gameObject != _titleDrag) return;

            _dragFlag = true;
            Vector2 InPos = eventData.position;
            Vector2 OutPos = Vector2.zero;
            if (_canvasRect!= null)
            {
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRect, InPos, SylaTec.CameraManager.UICamera, out OutPos))
                {
                    // The offset is saved so the panel keeps its place under the pointer instead
                    // of jumping so its anchor point meets it.
                    _dragOffset = _container.anchoredPosition - OutPos;
                }
            }
        }
        public void OnDrag(PointerEventData eventData)
        {
            // Drags that did not start on the title bar are ignored here as well, since _dragFlag
            // stays false for them.
            if (!_dragFlag) return;

            Vector2 InPos = eventData.position;
            Vector2 OutPos = Vector2.zero;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRect, InPos, SylaTec.CameraManager.UICamera, out OutPos))
            {
                Vector2 pos = _dragOffset + OutPos;
                RectTransform container = _container;
                _container.anchoredPosition = _dragOffset + OutPos;
                //边界判断
                if (pos.x < container.rect.width / 2)
                {
                    pos.x = container.rect.width / 2;
                }
                if (pos.x + container.rect.width / 2 > _canvasRect.rect.width)
                {
                    pos.x = _canvasRect.rect.width - container.rect.width / 2;
                }
                if (pos.y > -container.rect.height / 2)
                {
                    pos.y = -container.rect.height / 2;
                }
                if (pos.y - container.rect.height / 2 < -_canvasRect.rect.height)
                {
                    pos.y = -_canvasRect.rect.height + container.rect.height / 2;
                }
                // This write of the clamped position replaces the unclamped one set just above.
                container.anchoredPosition = pos;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _dragFlag = false;
            _dragOffset = Vector2.zero;
        }
    }
}
