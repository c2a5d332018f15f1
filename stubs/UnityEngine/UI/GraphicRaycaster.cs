// Stands in for Unity's UnityEngine.UI.GraphicRaycaster: finds the graphics of its canvas under a screen point (raycast targets whose rectangle holds it and that no mask or canvas group turns away), topmost first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects
        {
            None = 0,
            TwoD = 1,
            ThreeD = 2
        }

        /// <summary>Which 3D or 2D colliders in front may block the UI; physics is plain here and blocks nothing.</summary>
        public BlockingObjects blockingObjects { get; set; }

        private Canvas canvas
        {
            get { return GetComponent<Canvas>(); }
        }

        internal override int sortOrderPriority
        {
            get
            {
                Canvas c = canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
            }
        }

        public override Camera eventCamera
        {
            get
            {
                Canvas c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
                {
                    return null;
                }
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null)
            {
                return;
            }
            c.rootCanvas.FitToScreen();
            Camera cam = eventCamera;
            List<Graphic> hits = new List<Graphic>();
            List<int> depths = new List<int>();
            int depth = 0;
            // Depth here is the graphic's 1-based place in hierarchy order, not Unity's render
            // depth, and later graphics come first. Graphics that face away from the camera are
            // kept, unlike Unity, which drops them by default.
            foreach (Graphic graphic in c.GetComponentsInChildren<Graphic>())
            {
                depth++;
                if (graphic.canvas != c || !graphic.raycastTarget || !graphic.isActiveAndEnabled
                    || !RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, cam)
                    || !graphic.Raycast(eventData.position, cam))
                {
                    continue;
                }
                int at = 0;
                while (at < hits.Count && depths[at] > depth)
                {
                    at++;
                }
                hits.Insert(at, graphic);
                depths.Insert(at, depth);
            }
            for (int i = 0; i < hits.Count; i++)
            {
                GameObject go = hits[i].gameObject;
                float distance = 0;
                if (cam != null && c.renderMode != RenderMode.ScreenSpaceOverlay)
                {
                    Transform trans = go.transform;
                    Vector3 forward = trans.forward;
                    // Unity divides by the direction of the ray through the pointer, not by the
                    // camera's forward.
                    distance = Vector3.Dot(forward, trans.position - cam.transform.position) / Vector3.Dot(forward, cam.transform.forward);
                    if (distance < 0)
                    {
                        continue;
                    }
                }
                Vector3 worldPosition;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(hits[i].rectTransform, eventData.position, cam, out worldPosition);
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = go,
                    module = this,
                    distance = distance,
                    screenPosition = eventData.position,
                    worldPosition = worldPosition,
                    index = resultAppendList.Count,
                    depth = depths[i],
                    sortingOrder = c.sortingOrder
                });
            }
        }
    }
}
