/*
 * Image that takes pointer hits only inside a screen-space box built from the Rectangle component
 * on the same object. The box center and size are scaled by the graphic's on-screen width divided
 * by its rect width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BasicOperation
{
    [RequireComponent(typeof(Rectangle))]
    public class RectangleImage : Image
    {
        Rectangle _rectangle = null;
        /// <summary>
        /// Reused four-corner buffer for GetWorldCorners, so hit tests do not allocate each call.
        /// </summary>
        Vector3[] _wordPoint = null;

        Rectangle rectangle
        {
            get { return _rectangle ?? (_rectangle = GetComponent<Rectangle>()); }
        }

        Vector3[] wordPoint
        {
            get { return _wordPoint ?? (_wordPoint = new Vector3[4]); }
        }

        protected RectangleImage()
        {
            useLegacyMeshGeneration = false;
        }

        public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            if (base.IsRaycastLocationValid(screenPoint, eventCamera))
            {
                // Without a Rectangle or an event camera, the whole graphic accepts hits.
                if (!rectangle || !eventCamera)
                {
                    return true;
                }

                rectTransform.GetWorldCorners(wordPoint);

                // Corners 0 and 2 are bottom-left and top-right, so their projected midpoint is
                // the on-screen center.
                Vector2 pointA = eventCamera.WorldToScreenPoint(wordPoint[0]);
                Vector2 pointB = eventCamera.WorldToScreenPoint(wordPoint[2]);

                float realWidth = Mathf.Abs(pointB.x - pointA.x);
                Vector2 centerPos = (pointA + pointB) * 0.5f;

                // Screen pixels per local unit, or 1 when the rect width is zero. Example: width
                // 200 drawn 100 pixels wide gives 0.5, so a size of (100, 50) centered at zero
                // covers 25 pixels either side and 12.5 above and below the center.
                float scaleRate = rectTransform.rect.width == 0 ? 1 : realWidth / rectTransform.rect.width;

                Vector2 pointLU = centerPos + new Vector2((rectangle.center.x - rectangle.size.x * 0.5f) * scaleRate, (rectangle.center.y - rectangle.size.y * 0.5f) * scaleRate);
                Vector2 pointRD = centerPos + new Vector2((rectangle.center.x + rectangle.size.x * 0.5f) * scaleRate, (rectangle.center.y + rectangle.size.y * 0.5f) * scaleRate);

                return screenPoint.x >= pointLU.x && screenPoint.x <= pointRD.x && screenPoint.y >= pointLU.y && screenPoint.y <=pointRD.y;
            }

            return false;
        }
    }
}
