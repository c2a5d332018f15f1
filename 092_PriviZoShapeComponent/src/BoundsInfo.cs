/*
 * Derives a transform's scaled width, height and depth from its BoxCollider (or, for UI shapes,
 * from its RectTransform rect) and places ten handle points around the collider's world-space
 * centre along the transform's own right, up and forward axes. The named direction fields and the
 * scaleballLocation array are filled by the same assignments, so both describe the same points
 * unless slots 0 and 2 are replaced for 3D boxes. Without a BoxCollider every size and point is
 * zero and empty is set.
 */
using UnityEngine;

namespace PriviZo.ShapeComponent {
    public struct BoundsInfo {
        public Vector3[] scaleballLocation;
        public float width;
        public float height;
        public float thick;

        public Vector3 forward;
        public Vector3 backward;
        public Vector3 right;
        public Vector3 left;
        public Vector3 up;
        public Vector3 down;
        public Vector3 left_up;
        public Vector3 left_down;
        public Vector3 right_up;
        public Vector3 right_down;
        public Vector3 center;
        public bool empty;

        public BoundsInfo(Transform trans, Transform rootTrans = null, bool isRect = false) {
            var collider = trans.GetComponent<BoxCollider>();
            scaleballLocation = new Vector3[10];
            if (collider != null) {
                if (isRect)
                {
                    var imageRect = trans.GetComponent<RectTransform>();
                    var parent = rootTrans.parent;
                    // When isRect is set, rootTrans must not be null because its parent is read;
                    // the rect size is scaled by the local scale and the root parent's world
                    // scale, and depth is zero.
                    width = imageRect.rect.width * trans.localScale.x * (parent == null ? 1 : parent.lossyScale.x);
                    height = imageRect.rect.height * trans.localScale.y * (parent == null ? 1 : parent.lossyScale.y);
                    thick = 0;
                }
                else
                {
                    width = collider.size.x * trans.lossyScale.x;
                    height = collider.size.y * trans.lossyScale.y;
                    thick = collider.size.z * trans.lossyScale.z;
                }
                center = collider.bounds.center;
                // Example: with the centre at the origin, no rotation, width 4 and height 2,
                // left_up is (-2, 1, 0).
                left_up = scaleballLocation[0] = center - trans.right * width / 2 + trans.up * height / 2;
                up = scaleballLocation[1] = center                            + trans.up    * height / 2;
                right_up = scaleballLocation[2] = center + trans.right * width / 2 + trans.up * height / 2;
                down = scaleballLocation[3] = center  - trans.up * height / 2;
                left_down = scaleballLocation[4] = center - trans.right * width / 2 - trans.up * height / 2;
                left = scaleballLocation[5] = center - trans.right * width / 2;
                right_down = scaleballLocation[6] = center + trans.right * width / 2 - trans.up * height / 2;
                right = scaleballLocation[7] = center + trans.right * width / 2;
                forward = scaleballLocation[8] = center  + trans.forward  * thick / 2;
                backward = scaleballLocation[9] = center - trans.forward * thick/ 2;

                if (!isRect) {
                    // For non-rect shapes the first and third handles move to the front and back
                    // face centres, while left_up and right_up still hold the corners.
                    scaleballLocation[0] = scaleballLocation[8];
                    scaleballLocation[2] = scaleballLocation[9];
                }

                empty = false;
            } else {
                width = height = thick = 0;
                left_up = left_down = right_up = right_down = left = right = up = down = backward = forward = center = Vector3.zero;
                empty = true;
            }
        }
    }
}
