/*
 * Keeps a BoxCollider sized to a UI rect. LateUpdate recalculates it only when the RectTransform
 * reports a change or forceResize is set. In relative mode the collider covers this rect and its
 * children. Otherwise it covers the union of the rects list, measured in this rect's local space.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace _3DPPT_IMAGE
{
    [RequireComponent(typeof(BoxCollider))]
    public class UIAutoResizeBoxCollider : MonoBehaviour
    {
        private RectTransform rectTransform;
        private BoxCollider boxCollider;

        private static Vector3[] s_Corners = new Vector3[4];

        //是否相對與整個會direct3d 如圖片，如果是false的話就是panel 用來限制所有的rect的大小

        public bool relative = true;
        //如果是panel的話這個就是所有rect的集合用來判斷道底是哪個rect最大
        public List<RectTransform> rects = new List<RectTransform>();

        public bool forceResize = false;

        /// <summary>
        /// A missing component disables the script, so LateUpdate never runs with a null reference.
        /// </summary>
        private void Awake()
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
            }
        }

        private void LateUpdate()
        {
            if (rectTransform.hasChanged || forceResize)
            {
                // hasChanged is cleared so an unchanged rect is not recalculated again.
                // forceResize makes it resize every frame.
                rectTransform.hasChanged = false;
                ResizeBoxCollider();
            }
        }

        void ResizeBoxCollider()
        {
            if (relative)
            {
                Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(rectTransform);
                boxCollider.center = bounds.center;
                // Depth is 0, so the collider is flat in this mode.
                boxCollider.size = new Vector3(bounds.size.x, bounds.size.y, 0);
            }
            else
            {
                if (rects.Count > 0 && rectTransform != null)
                {
                    // Starting min at +max and max at -max lets the first corner replace both.
                    // Example: corners spanning x -1..1 and 0..3 give vMin.x -1 and vMax.x 3, so
                    // centre x is 1 and size x is 4. With an empty rects list the collider is left
                    // as it was.
                    var vMin = Vector3.one * float.MaxValue;
                    var vMax = -Vector3.one * float.MaxValue;
                    var toLocalMatrix = rectTransform.worldToLocalMatrix;
                    for (int i = 0; i < rects.Count; i++)
                    {
                        rects[i].GetWorldCorners(s_Corners);
                        for (int j = 0; j < 4; j++)
                        {
                            Vector3 v = toLocalMatrix.MultiplyPoint3x4(s_Corners[j]);
                            vMin = Vector3.Min(v, vMin);
                            vMax = Vector3.Max(v, vMax);
                        }
                    }
                    Bounds bounds = new Bounds(vMin, Vector3.zero);
                    bounds.Encapsulate(vMax);
                    boxCollider.center = bounds.center;
                    boxCollider.size = new Vector3(bounds.size.x, bounds.size.y, boxCollider.size.z);
                }
            }
        }
    }
}
