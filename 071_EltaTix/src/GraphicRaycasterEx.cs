/*
 * Remaps pointer positions before Unity's UI raycast so clicks land correctly when the main
 * camera's view canvas shows a scaled or offset view. Raycast swaps in positions converted by the
 * canvas component, lets GraphicRaycaster test against them, then restores the originals so other
 * raycasters and handlers still see raw screen coordinates.
 */
using System.Collections.Generic;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace EltaTix
{
    public class GraphicRaycasterEx : GraphicRaycaster
    {
        private CanvasPlugin.ViewCanvasComp _viewCanvas;
        /// <summary>
        /// Looked up lazily from the main camera and cached; while either is missing, positions
        /// pass through unchanged.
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

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            //2021/12/03兼容当前视角动态大小
            _tempPosition = eventData.position;
            // Both position and press position are saved so they can be restored after the base
            // raycast.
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
            
            // The base raycast sees the converted positions; restoring them right after keeps the
            // shared event data unchanged for others.
            base.Raycast(eventData, resultAppendList);
            eventData.position = _tempPosition;
            eventData.pressPosition = _tempPressPosition;
        }
    }
}
