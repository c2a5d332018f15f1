/*
 * Measures an object's box collider and derives ten world-space handle points around its centre,
 * laid out along the object's own right, up and forward axes. Size comes either from a
 * RectTransform rect, scaled by the object's local scale and the root's parent lossy scale, or
 * from the collider size times its lossy scale. An object with no BoxCollider yields an all-zero
 * result flagged empty.
 */
using UnityEngine;

namespace PriviZo.WordCloud
{
    struct BoundsInfo
    {
        /// <summary>
        /// 界限坐标,这个属性魔改过，重新排序，并且是world space上的坐标。
        /// </summary>
        internal Vector3[] scaleballLocation;

        internal float width;

        internal float height;

        internal float thick;

        internal Vector3 forward;
        internal Vector3 backward;

        internal Vector3 right;
        internal Vector3 left;

        internal Vector3 up;
        internal Vector3 down;

        internal Vector3 left_up;
        internal Vector3 left_down;
        internal Vector3 right_up;
        internal Vector3 right_down;

        internal Vector3 center;

        /// <summary>
        /// True only when the object had no BoxCollider; all points and sizes are then zero.
        /// </summary>
        internal bool empty;

        internal BoundsInfo(Transform trans, Transform rootTrans = null, bool isRect = false)
        {
            BoxCollider bc = trans.GetComponent<BoxCollider>();
            scaleballLocation = new Vector3[10];
            if (bc != null)
            {
                if (isRect)
                {
                    RectTransform rt = trans.GetComponent<RectTransform>();
                    width = rt.rect.width * trans.localScale.x * rootTrans.parent.lossyScale.x;
                    height = rt.rect.height * trans.localScale.y * rootTrans.parent.lossyScale.y;
                    thick = 0;
                }
                else
                {
                    width = bc.size.x * trans.lossyScale.x;
                    height = bc.size.y * trans.lossyScale.y;
                    thick = bc.size.z * trans.lossyScale.z;
                }
                center = bc.bounds.center;
                // Each point is the centre offset by half extents along the transform axes; e.g.
                // width 4, height 2, centre at the origin and identity axes give left_up (-2, 1,
                // 0).
                scaleballLocation[0] = left_up = center - trans.right * width / 2 + trans.up * height / 2;
                scaleballLocation[1] = up = center + trans.up * height / 2;
                scaleballLocation[2] = right_up = center + trans.right * width / 2 + trans.up * height / 2;
                scaleballLocation[3] = down = center - trans.up * height / 2;
                scaleballLocation[4] = left_down = center - trans.right * width / 2 - trans.up * height / 2;
                scaleballLocation[5] = left = center - trans.right * width / 2;
                scaleballLocation[6] = right_down = center + trans.right * width / 2 - trans.up * height / 2;
                scaleballLocation[7] = right = center + trans.right * width / 2;
                scaleballLocation[8] = forward = center + trans.forward * thick / 2;
                scaleballLocation[9] = backward = center - trans.forward * thick / 2;
                if (!isRect)
                {
                    scaleballLocation[0] = scaleballLocation[8]; // left_up = forward
                    scaleballLocation[2] = scaleballLocation[9]; // right_up = backward
                }
                empty = false;
            }
            else
            {
                center = forward = backward = right = left = up = down = left_up = left_down = right_up = right_down = Vector3.zero;
                width = height = thick = 0;
                empty = true;
            }
        }
    }
}
