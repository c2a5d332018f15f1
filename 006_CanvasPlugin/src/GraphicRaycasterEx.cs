/*
 * UI raycaster that hit-tests pointer events in the scaled view's coordinates instead of raw
 * screen pixels. Raycast remaps position and pressPosition through a ViewCanvasComp and runs the
 * standard GraphicRaycaster. It then restores both values. The component comes from the public
 * field when that is set, otherwise from the main camera.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CanvasPlugin
{
    public class GraphicRaycasterEx : GraphicRaycaster
    {
        #region public properties

        public ViewCanvasComp viewCanvasComp;

        #endregion

        #region private properties

        /// <summary>
        /// Camera.main is queried only while this cache is null. Because the cache is static, all
        /// instances share it.
        /// </summary>
        private static Camera MainCamera
        {
            get
            {
                if (_mainCamera == null)
                {
                    _mainCamera = Camera.main;
                }
                return _mainCamera;
            }
        }

        private ViewCanvasComp viewCanvas
        {
            get
            {
                if(viewCanvasComp != null)
                {
                    return viewCanvasComp;
                }
                if (_viewCanvas == null)
                {
                    if (MainCamera != null)
                    {
                        _viewCanvas = MainCamera.GetComponent<ViewCanvasComp>();
                    }
                }
                return _viewCanvas;
            }
        }

        #endregion

        #region public methods

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            _tempPosition = eventData.position;
            _tempPressPosition = eventData.pressPosition;

            // Without a ViewCanvasComp, the event is raycast with its original positions.
            if (viewCanvas != null)
            {
                _screenWidth.x = Screen.width;
                _screenWidth.y = Screen.height;
                eventData.position = viewCanvas.GetMousePosByCurView(eventData.position.x, eventData.position.y, _screenWidth.x, _screenWidth.y);
                eventData.pressPosition = viewCanvas.GetMousePosByCurView(eventData.pressPosition.x, eventData.pressPosition.y, _screenWidth.x, _screenWidth.y);
            }

            base.Raycast(eventData, resultAppendList);

            // Restoring is needed because the same PointerEventData goes on to other raycasters
            // and to event handlers.
            eventData.position = _tempPosition;
            eventData.pressPosition = _tempPressPosition;
        }

        #endregion

        #region field

        private static Camera _mainCamera;

        private Vector2Int _screenWidth = Vector2Int.zero;

        private Vector2 _tempPosition = Vector2.zero;
        private Vector2 _tempPressPosition = Vector2.zero;

        private ViewCanvasComp _viewCanvas;

        #endregion
    }
}
