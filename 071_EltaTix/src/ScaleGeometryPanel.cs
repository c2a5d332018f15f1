/*
 * Lets the user resize a panel by dragging this handle. The drag start records the panel's offsets
 * and the pointer position, and each drag event rebuilds the size from the total movement since
 * then. Moving right widens the panel and moving down makes it taller, down to minimums scaled by
 * ScaleRatio. While the panel is pulled taller, a Content child that was pushed up moves back
 * toward zero. The cursor flag is only recorded in this code.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SylaTec;
using UnityEngine.UI;

namespace EltaTix
{
    public class ScaleGeometryPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        public RectTransform uiPanel = null;

        private Vector2 _originOffsetMax = Vector2.zero;

        private Vector2 _originOffsetMin = Vector2.zero;

        private float _dragBeginPosX = 0;

        private float _dragBeginPosY = 0;
        /// <summary>
        /// Minimum height and width in reference pixels; both are multiplied by ScaleRatio before
        /// clamping.
        /// </summary>
        private const int panelMinHeight = 74;
        private const int panelMinWidth = 284;
        private bool _isChangeCursor = false;

        //主调整几何图形大小界面
        private RectTransform contentRect = null;
        void Start()
        {
            contentRect = uiPanel.FindDeepChildComponent<RectTransform>("Content");
        }
        public void OnBeginDrag(PointerEventData eventData)
        {
            _originOffsetMax = uiPanel.offsetMax;
            _originOffsetMin = uiPanel.offsetMin;

            _dragBeginPosX = eventData.position.x;
            _dragBeginPosY = eventData.position.y;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Example: offsetMin (0,-100) and offsetMax (300,0) give a size of 300x100. A drag of
            // 20 right and 30 down moves offsetMax.x to 320 and offsetMin.y to -130, so the new
            // size is 320x130.
            float dragCurrentPosX = eventData.position.x - _dragBeginPosX;
            Vector2 currentOffsetMax = _originOffsetMax + new Vector2(dragCurrentPosX, 0);

            float dragCurrentPoxY = eventData.position.y - _dragBeginPosY;
            Vector2 currentOffsetMin = _originOffsetMin + new Vector2(0, dragCurrentPoxY);

            Vector2 delta = currentOffsetMax - currentOffsetMin;
            // Using the value itself as the maximum means the clamp only enforces the minimum:
            // with ScaleRatio 1, a width of 250 becomes 284. Setting sizeDelta keeps
            // anchoredPosition, so the pivot decides which edges move.
            delta.x = Mathf.Clamp(delta.x, panelMinWidth * ScreenResolutionHelper.ScaleRatio, delta.x);
            delta.y = Mathf.Clamp(delta.y, panelMinHeight * ScreenResolutionHelper.ScaleRatio, delta.y);
            uiPanel.sizeDelta = delta;
            if (!_isChangeCursor)
            {
                changeCursor();
            }
            // 拖动时 允许大小不够时上拉遮罩内容
            // 要求 下拉且内容区展示一部分
            if (contentRect.anchoredPosition.y > 0 && dragCurrentPoxY < 0)
            {
                // eventData.delta.y is this frame's movement, which is negative when moving down,
                // so the content moves down by the same amount. The condition above uses the total
                // movement since the drag began.
                contentRect.anchoredPosition += new Vector2(0, eventData.delta.y);
            }
            // 拉到底部归0
            if (contentRect.anchoredPosition.y < 0)
            {
                contentRect.anchoredPosition = Vector2.zero;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            RecoverMouseCursorToNormal();
        }

        public void OnPointerEnter(PointerEventData pointData)
        {
            changeCursor();
        }

        public void OnPointerExit(PointerEventData pointData)
        {
            RecoverMouseCursorToNormal();
        }

        private void changeCursor()
        {
            if (_isChangeCursor)
                return;

            _isChangeCursor = true;
        }

        private void RecoverMouseCursorToNormal()
        {
            if (!_isChangeCursor)
                return;

            _isChangeCursor = false;
        }
    }
}
