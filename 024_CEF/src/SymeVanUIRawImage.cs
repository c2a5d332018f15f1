/*
 * Draws a browser view into a Unity UI RawImage and turns Unity mouse input into browser pixel
 * coordinates. Render copies the view's texture into the image once the view has loaded. The mouse
 * handlers use a UI raycast to decide whether the pointer is over this image. They then convert
 * the screen position with one of two mappings: a rectangle-local one for overlay and
 * screen-space-camera canvases, or a ray-plane projection for world-space canvases or when no
 * canvas is found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CEF {
    [RequireComponent(typeof(RawImage))]
    internal class SymeVanUIRawImage : NdWebContent, IPointerExitHandler {
        /// <summary>
        /// Reused by every raycast so that hit testing does not allocate a new list on each call.
        /// </summary>
        List<RaycastResult> tempListRaycastResult = new List<RaycastResult>();

        PointerEventData data = null;
        Canvas _canvas;
        RawImage _imageRaw;
        RectTransform _rectTrans;

        void Awake() {
            _imageRaw = base.GetComponent<RawImage>();
            // A height of -1 draws the texture mirrored top to bottom. This pairs with the
            // top-left origin used by both coordinate mappings below.
            _imageRaw.uvRect = new Rect(0, 0, 1, -1);

            _rectTrans = base.GetComponent<RectTransform>();

            _canvas = GetCanvas();       
        }

        public override Texture MainTexture {
            get {
                return _imageRaw.texture;
            }
        }

        protected override void ViewClear() {
            base.ViewClear();
            _imageRaw.texture = null;
            // Only word-card content hides the image on clear; other content stays enabled with no
            // texture.
            if (ContentType == ContentType.WordCard) {
                _imageRaw.enabled = false;
            }
        }

        public override bool IsValidTexture {
            get {
                return _imageRaw != null && _imageRaw.texture != null;
            }
        }

        protected override void OnWordcardLoadReady(bool set) {
            base.OnWordcardLoadReady(set);
            // 隐藏 白卡
            if (set)
            {
                // Render turns the image back on once a loaded view supplies a texture.
                _imageRaw.enabled = false;
            }
        }

        Canvas GetCanvas() {
            // Walks up one level at a time and stops at the first ancestor carrying a Canvas. At
            // the top it takes the root's Canvas, which may be null, so this object's own Canvas
            // counts only when it is the root. Example: for Image under Panel under Canvas, Panel
            // has none, so the loop moves up and finds Canvas. A null result is not kept, so the
            // walk repeats on the next call.
            if (_canvas == null) {
                Transform parent = transform;
                while (true) {
                    if (parent == null) {
                        break;
                    }

                    Transform root = parent.parent;
                    if (root == null) {
                        _canvas = parent.gameObject.GetComponent<Canvas>();
                        break;
                    }
                    _canvas = root.gameObject.GetComponent<Canvas>();
                    if (_canvas != null) {
                        break;
                    }
                    parent = root;
                }
            }
            return _canvas;
        }

        public override void Render() {
            // Nothing is drawn until the view reports it has loaded, and the texture reference is
            // reassigned on every call.
            if (_imageRaw != null && webView != null && webView.IsLoaded) {
                _imageRaw.texture = webView.Texture;
                if (_imageRaw.texture != null) {
                    if (!_imageRaw.enabled) {
                        _imageRaw.enabled = true;
                    }

                    _imageRaw.texture.filterMode = FilterMode.Point;
                }
            }
        }

        public override bool IsMousePositionInRectangle() {
            return IsScreenPointValidOnCanvas();
        }


        protected override void OnMouseKeyDown() {
            Vector2 retMousePos = Vector2.zero;
            // A press starts tracking only when the topmost UI hit is this image; otherwise the
            // coordinates stay at (0,0).
            if (IsScreenPointValidOnCanvas()) {
                bMouseDownValid = true;
                retMousePos = MousePositionToWebCoord();
            }
            // A press off the image is dropped unless an earlier press left the flag set.
            if (!bMouseDownValid) {
                return;
            }
            lastMousePosition = Input.mousePosition;
            SendMouseKeyEvent((int)retMousePos.x, (int)retMousePos.y, GetMouseButton(), false, 1);
        }

        protected override void OnMouseKeyUp() {

            Vector2 retMousePos = Vector2.zero;
            if (IsScreenPointValidOnCanvas()) {
                retMousePos = MousePositionToWebCoord();
            }
            bMouseDownValid = false;
            lastMousePosition = Vector3.zero;
            // The release is sent wherever the pointer is, at (0,0) when it is off the image, and
            // press tracking is cleared first.
            SendMouseKeyEvent((int)retMousePos.x, (int)retMousePos.y, GetMouseButton(), true, 1);
        }
        protected override void OnMouseKeyMoving() {
            // Moves are sent only when the mouse position changed, and without a hit test, so
            // coordinates can fall outside the view's size.
            if (lastMousePosition != Input.mousePosition) {
                lastMousePosition = Input.mousePosition;
                Vector2 retMousePos = MousePositionToWebCoord();
                SendMouseMoveEvent((int)retMousePos.x, (int)retMousePos.y);
            }

        }

        protected override void OnMouseWheelEvents() {
            if (Input.mouseScrollDelta != Vector2.zero) {
                Vector2 retMousePos = Vector2.zero;
                if (IsScreenPointValidOnCanvas()) {
                    retMousePos = MousePositionToWebCoord();
                }
                // The scroll delta is scaled by wheelScaletor, and scrolls off the image still go
                // out at (0,0).
                SendMouseWheelEvent((int)retMousePos.x, (int)retMousePos.y, Input.mouseScrollDelta * wheelScaletor);
            }
        }

        /// <summary>
        /// 将屏幕坐标转换成浏览器坐标
        /// </summary>
        /// <returns></returns>
        Vector2 MousePositionToWebCoord() {
            Vector2 retMousePos = Vector2.zero;
            Canvas canvas = GetCanvas();
            if (canvas != null) {
                // When the found canvas has no camera, a world-space canvas borrows the camera of
                // a GameObject named "Canvas" and falls back to Camera.main. Other modes map with
                // a null camera, which RectTransformUtility expects for overlay canvases.
                if (canvas.worldCamera == null) {
                    switch (canvas.renderMode) {
                        case RenderMode.WorldSpace:
                            {
                                var canvasObj = GameObject.Find("Canvas");
                                if (canvasObj == null) {
                                    if (Camera.main == null) {
                                        Debug.Log("Cef MousePositionToWebCoord Error!!!!");
                                        return retMousePos;
                                    }
                                }

                                if (canvasObj != null) {
                                    var thisCanvas = canvasObj.GetComponent<Canvas>();
                                    if (thisCanvas != null && thisCanvas.worldCamera != null) {
                                        retMousePos = MappingMousePosToRawImagePos(Input.mousePosition, thisCanvas.worldCamera);
                                        return retMousePos;
                                    }
                                }

                                if (Camera.main != null) {
                                    retMousePos = MappingMousePosToRawImagePos(Input.mousePosition, Camera.main);
                                }
                            }
                            break;
                        default:
                            retMousePos = CanvasMousePositoionToBrowserCoord(Input.mousePosition, null);
                            break;
                    }
                }
                else {
                    // With a camera, world space uses the ray-plane projection, screen-space
                    // camera uses the local mapping with that camera, and overlay passes null.
                    switch (canvas.renderMode) {
                        case RenderMode.WorldSpace:
                            retMousePos = MappingMousePosToRawImagePos(Input.mousePosition, canvas.worldCamera);
                            break;
                        case RenderMode.ScreenSpaceCamera:
                            retMousePos = CanvasMousePositoionToBrowserCoord(Input.mousePosition, canvas.worldCamera);
                            break;
                        default:
                            retMousePos = CanvasMousePositoionToBrowserCoord(Input.mousePosition, null);
                            break;
                    }
                }
            }
            else {
                // With no canvas at all, the position is projected through the main camera, or
                // stays (0,0) if there is none.
                if (Camera.main != null) {
                    retMousePos = MappingMousePosToRawImagePos(Input.mousePosition, Camera.main);
                }
            }

            return retMousePos;
        }

        /// <summary>
        /// 当前屏幕的坐标和鼠标点击的坐标,是否有在其Canvas上
        /// </summary>
        /// <returns></returns>
        bool IsScreenPointValidOnCanvas() {
            // Only the first, topmost raycast result counts, so any UI element drawn over this
            // image makes the test fail. EventSystem.current must exist for the raycast to run.
            tempListRaycastResult.Clear();
            if (data == null) {
                data = new PointerEventData(EventSystem.current);
            }
            data.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            EventSystem.current.RaycastAll(data, tempListRaycastResult);
            if (tempListRaycastResult.Count > 0) {
                var go = tempListRaycastResult[0].gameObject;
                if (go != null && go == this.gameObject) {
                    return true;
                }
            }
            return false;
        }

        Vector3[] GetWorldCorners() {
            // Unity fills the corners as bottom-left, top-left, top-right, bottom-right, and the
            // projection below relies on that order.
            Vector3[] worldCorners = new Vector3[4];
            _rectTrans.GetWorldCorners(worldCorners);
            return worldCorners;
        }

        Vector3 ScreenPointToWorldPoint(Vector3 screenPos, Transform trans, Camera camera) {
            Vector3 result = Vector3.zero;
            // Intersects the camera ray with the plane through this transform facing its forward
            // axis. A ray that misses the plane leaves the result at Vector3.zero.
            Plane p = new Plane(trans.forward, trans.position);
            float dis = 0;
            Ray r = camera.ScreenPointToRay(screenPos);
            if (p.Raycast(r, out dis)) {
                result = r.GetPoint(dis);
            }
            return result;
        }

        Vector2 CanvasMousePositoionToBrowserCoord(Vector3 pos, Camera cam) {
            Vector3[] localCorners = new Vector3[4];
            _rectTrans.GetLocalCorners(localCorners);

            Vector2 localPos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTrans, pos, cam, out localPos);

            // These locals shadow the Width and Height properties and measure the rectangle in
            // local units. this.Width and this.Height below are the view's pixel size.
            int Width = (int)Mathf.Abs(localCorners[3].x - localCorners[0].x);
            int Height = (int)Mathf.Abs(localCorners[1].y - localCorners[0].y);

            if (Width == 0 || Height == 0)
                return Vector2.zero;

            float rateX = Mathf.Abs(localPos.x - localCorners[0].x) / Width;
            // The y rate counts from the bottom edge and is flipped because browser y grows
            // downward. Example: local corners (-100,-50) to (100,50), view 800x400, click at
            // local (0,25). rateX 100/200 = 0.5 gives x 400, and rateY 75/100 = 0.75 gives y
            // (1-0.75)*400 = 100.
            float rateY = Mathf.Abs(localPos.y - localCorners[0].y) / Height;

            return new Vector2(rateX * this.Width, (1 - rateY) * this.Height);
        }


        Vector2 MappingMousePosToRawImagePos(Vector3 screenPos, Camera camera) {
            Vector3[] worldCorners = GetWorldCorners();
            Vector3 p = ScreenPointToWorldPoint(screenPos, transform, camera);

            // Projects the hit point onto the top edge (corner 1 to 2) for x and the left edge
            // (corner 1 to 0) for y, measured from the top-left corner. Distances are unsigned, so
            // a point left of or above the rectangle also maps to a positive value. Example: a top
            // edge 2 units long, Width 800 and a projection 0.5 units along it give x 200.
            Vector3 targetX = worldCorners[1] + Vector3.Project((p - worldCorners[1]), (worldCorners[2] - worldCorners[1]));
            Vector3 targetY = worldCorners[1] + Vector3.Project((p - worldCorners[1]), (worldCorners[0] - worldCorners[1]));
            float uvX = Vector3.Distance(targetX, worldCorners[1]) * Width / Vector3.Distance(worldCorners[2], worldCorners[1]);
            float uvY = Vector3.Distance(targetY, worldCorners[1]) * Height / Vector3.Distance(worldCorners[0], worldCorners[1]);

            return new Vector2(uvX, uvY);
        }

        public void OnPointerExit(PointerEventData eventData) {
            // Restores the standard arrow cursor once the pointer leaves the image, whatever shape
            // was set while it was over it.
            HsCursor.HardCursor.SetCursor((int)HsCursor.HCursor.IDC_ARROW);
        }
    }

}
