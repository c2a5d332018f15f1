/*
 * Does for 3D physics raycasts what GraphicRaycasterEx does for UI: it converts pointer and press
 * positions through the main camera's view canvas component, runs PhysicsRaycaster on the
 * converted values, and then restores the original positions on the shared event data.
 */
using System.Collections.Generic;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;


namespace EltaTix
{
    public class PhysicsRaycasterEx : PhysicsRaycaster
    {
        private CanvasPlugin.ViewCanvasComp _viewCanvas;
        /// <summary>
        /// Fetched from the main camera on first use and kept; without it positions are used as
        /// they arrive.
        /// </summary>
        private CanvasPlugin.ViewCanvasComp viewCanvas
        {
            get
            {
                if (_viewCanvas == null && CameraManager.MainCamera != null)
                {
                    _viewCanvas = CameraManager.MainCamera.GetComponent<CanvasPlugin.ViewCanvasComp>();
                }
                return _viewCanvas;
            }
        }

        private Vector2Int _screenWidth = Vector2Int.zero;
        private Vector2 _tempPosition = Vector2.zero;
        private Vector2 _tempPressPosition = Vector2.zero;
        /// <summary>
        /// Uses the current Screen width and height for each conversion, so resolution changes are
        /// picked up on every raycast.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            _tempPosition = eventData.position;
            _tempPressPosition = eventData.pressPosition;
            if (viewCanvas != null)
            {
                _screenWidth.x = Screen.width;
                _screenWidth.y = Screen.height;
                eventData.position = viewCanvas.GetMousePosByCurView(eventData.position.x, eventData.position.y,
                    _screenWidth.x, _screenWidth.y);
                eventData.pressPosition = viewCanvas.GetMousePosByCurView(eventData.pressPosition.x,
                    eventData.pressPosition.y, _screenWidth.x, _screenWidth.y);
            }
            // Restoring afterwards keeps the event data unchanged for any raycaster or handler
            // that runs later.
            base.Raycast(eventData, resultAppendList);
            eventData.position = _tempPosition;
            eventData.pressPosition = _tempPressPosition;
        }
    }
}
