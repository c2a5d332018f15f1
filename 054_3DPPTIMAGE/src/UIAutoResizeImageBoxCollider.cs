/*
 * Fits a BoxCollider to an Image's rect every frame, in edit mode as well. For Horizontal or
 * Vertical filled images it shrinks and shifts the collider along the fill direction. scale
 * multiplies the final width and height but not the centre shift, and the collider keeps its
 * current z size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _3DPPT_IMAGE
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(BoxCollider))]
    public class UIAutoResizeImageBoxCollider : MonoBehaviour
    {
        private RectTransform rectTransform;
        private BoxCollider boxCollider;
        private Image image;
        public Vector2 scale = Vector2.one;
        private static Vector3[] s_Corners = new Vector3[4];

        private void Start()
        {

        }

        /// <summary>
        /// Components are fetched on every enable, and a missing one disables the script before any
        /// resize.
        /// </summary>
        void OnEnable()
        {
            rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null)
            {
                Debug.LogWarning("reqire RectTransform component!");
                this.enabled = false;
                return;
            }

            boxCollider = GetComponent<BoxCollider>();
            if (boxCollider == null)
            {
                Debug.LogWarning("reqire BoxCollider component!");
                this.enabled = false;
                return;
            }

            image = GetComponent<Image>();
            if (image == null)
            {
                Debug.LogWarning("reqire image component!");
                this.enabled = false;
                return;
            }
            ResizeBoxCollider();
        }

        private void LateUpdate()
        {
            ResizeBoxCollider();
        }

        void ResizeBoxCollider()
        {
            Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(rectTransform);
            boxCollider.center = bounds.center;

            // GetLocalCorners returns bottom-left, top-left, top-right, bottom-right. So corner 3
            // minus corner 0 points along the rect's x axis, and corner 1 minus corner 0 along its
            // y axis.
            if (image.type == Image.Type.Filled)
            {
                rectTransform.GetLocalCorners(s_Corners);
                var width = bounds.size.x;
                var height = bounds.size.y;
                if (image.fillMethod == Image.FillMethod.Horizontal)
                {
                    // Example: width 100 and fillAmount 0.6 give a width of 60 and an offset of
                    // 20. With fillOrigin 0 the centre moves 20 toward the left edge, so the
                    // collider covers the filled 60 units from that edge.
                    width = width * image.fillAmount;
                    Vector3 offset = (s_Corners[3] - s_Corners[0]).normalized * (bounds.size.x - width) / 2;
                    if (image.fillOrigin == 0)
                        boxCollider.center -= offset;
                    else
                        boxCollider.center += offset;
                    boxCollider.size = new Vector3(width * scale.x, bounds.size.y * scale.y, boxCollider.size.z);
                }
                else if (image.fillMethod == Image.FillMethod.Vertical)
                {
                    height = height * image.fillAmount;
                    Vector3 offset = (s_Corners[1] - s_Corners[0]).normalized * (bounds.size.y - height) / 2;
                    if (image.fillOrigin == 0)
                        boxCollider.center -= offset;
                    else
                        boxCollider.center += offset;
                    boxCollider.size = new Vector3(bounds.size.x * scale.x, height * scale.y, boxCollider.size.z);
                }
                else
                {
                    // Any other fill method, such as the radial ones, keeps the full rect size.
                    boxCollider.size = new Vector3(bounds.size.x * scale.x, bounds.size.y * scale.y, boxCollider.size.z);
                }
            }
            else
            {
                boxCollider.size = new Vector3(bounds.size.x * scale.x, bounds.size.y* scale.y, boxCollider.size.z);
            }
        }
    }
}
