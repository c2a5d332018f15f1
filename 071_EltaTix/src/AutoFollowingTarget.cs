/*
 * Moves followObj so that its anchored position follows the screen position of the bottom-right
 * world corner of targetObj, as seen by the UI camera.
 */
using UnityEngine;

namespace EltaTix
{
    public sealed class AutoFollowingTarget
    {
        public static void SetAnchorPosition(RectTransform targetObj, RectTransform followObj)
        {
            if (followObj != null && targetObj != null)
            {
                var rtTran = targetObj.transform as RectTransform;
                var halfwidth = rtTran.sizeDelta.x / 2;
                var corners = new Vector3[4];
                // GetWorldCorners fills the corners bottom-left, top-left, top-right,
                // bottom-right, so index 3 is the bottom-right corner.
                rtTran.GetWorldCorners(corners);
                var p0 = RectTransformUtility.WorldToScreenPoint(SylaTec.CameraManager.UICamera, corners[3]);
                // Shifts left by half the target's width and subtracts the screen height, so y is
                // measured down from the top edge; with height 1080 and a corner at y 200 the
                // result is -880, truncated to whole pixels.
                p0.x -= halfwidth;
                p0.y -= Screen.height;
                followObj.anchoredPosition = new Vector2((int)p0.x, (int)p0.y);
            }
        }

    }
}
