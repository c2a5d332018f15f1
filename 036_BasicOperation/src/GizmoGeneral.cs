/*
 * Computes the eight screen-space handle points of a 2D selection frame around the active selected
 * objects, shifted into the gizmo camera's pixel space. The main path asks BoundsManager for
 * screen corner points, padded outward by EasyGizmoManager.GIZMO_FRAME_PADDING. Per-object centre
 * offsets from DynamicModelScreenBoundsOffset keep frames around objects with a ModelBoundsRange
 * from jittering. ModelBoundsRange.LastBoundsCenter is read and rewritten on each call, so results
 * depend on earlier calls. The fit mode instead projects the eight handle positions of the first
 * active object's BoundsInfo.
 */
using Vectrosity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using CanvasPlugin;
using BoundsInfo = PriviZo.ShapeComponent.BoundsInfo;
namespace BasicOperation
{
    /// <summary>
    /// 选中框位置边界。
    /// </summary>
    public struct GizmoControlBounds
    {
        public Vector2 upperLeft;
        public Vector2 upperCenter;
        public Vector2 upperRight;

        public Vector2 middleLeft;
        public Vector2 middleRight;

        public Vector2 lowerLeft;
        public Vector2 lowerCenter;
        public Vector2 lowerRight;

        /// <summary>
        /// Measured from middleLeft to upperRight, so it assumes the left column and right column
        /// share x coordinates.
        /// </summary>
        public float width
        {
            get
            {
                return upperRight.x - middleLeft.x;
            }
        }

        public float height
        {
            get
            {
                return upperCenter.y - lowerCenter.y;
            }
        }

        /// <summary>
        /// Midpoint of the top and bottom centre handles; for an upright rectangle this is the
        /// frame centre.
        /// </summary>
        public Vector2 middleCenter
        {
            get
            {
                return (upperCenter + lowerCenter) * 0.5f;
            }
        }

        /// <summary>
        /// Pixel shift already added to every point above, kept so callers can convert back to
        /// main-camera screen coordinates.
        /// </summary>
        public Vector2 offset;
    }

    /// <summary>
    /// Gizmo 常用工具。
    /// </summary>
    public class GizmoGeneral
    {
        //得到Tranform的基础信息
        public static GizmoTransfromInfo ParseTransfromInfo(Transform tran)
        {
            GizmoTransfromInfo transfromInfo = new GizmoTransfromInfo();
            transfromInfo.position = tran.position;
            transfromInfo.localPosition = tran.localPosition;
            transfromInfo.localEulerAngles = tran.localEulerAngles;
            transfromInfo.rotation = tran.rotation;
            if (tran is RectTransform)
            {
                // A RectTransform reports its sizeDelta here with z set to 0, not its localScale,
                // so localScale holds UI size for UI elements and scale for others.
                transfromInfo.localScale = new Vector3((tran as RectTransform).sizeDelta.x, (tran as RectTransform).sizeDelta.y, 0);
            }
            else
            {
                transfromInfo.localScale = tran.localScale;
            }

            return transfromInfo;
        }

        /// <summary>
        /// With isFitBounder false and no active objects, the default struct is returned with every
        /// point at zero; with isFitBounder true at least one active object is needed, since
        /// acts[0] is read without a count check.
        /// </summary>
        public static GizmoControlBounds GetGizmo2DBounds(List<GameObject> controlObjs, bool isFitBounder = false)
        {
            GizmoControlBounds gizmoControlBounds = new GizmoControlBounds();

            // Inactive objects are excluded, so hidden selections do not widen the frame.
            List<GameObject> acts = controlObjs.Where(x => x.activeSelf).ToList();
            Camera Maincamera = CameraManager.Instance.MainCam;

            if (isFitBounder)
            {
                // Subtracts where the gizmo camera's viewport starts in pixels: a rect.x of 0.25
                // on a 1920-pixel screen gives offset.x = -480.
                Vector2 offset = new Vector2(-CameraManager.Instance.GizmoCam.rect.x * Screen.width, -CameraManager.Instance.GizmoCam.rect.y * Screen.height);

                // Fit mode uses only the first active object, projecting its scaleball locations
                // through the main camera with no frame padding.
                BoundsInfo boundInfo = new BoundsInfo(acts[0].transform, acts[0].transform, true);
                int length = boundInfo.scaleballLocation.Length;
                Vector3[] temp = new Vector3[length];

                for (int i = 0; i < length; ++i)
                {
                    Vector2 screenPoint = Maincamera.WorldToScreenPoint(boundInfo.scaleballLocation[i]);
                    temp[i] = screenPoint;
                }

                // Index order of scaleballLocation as used here: 0 upper-left, 1 upper-centre, 2
                // upper-right, 3 lower-centre, 4 lower-left, 5 middle-left, 6 lower-right, 7
                // middle-right.
                gizmoControlBounds.upperCenter = new Vector2(temp[1].x, temp[1].y) + offset;
                gizmoControlBounds.middleRight = new Vector2(temp[7].x, temp[7].y) + offset;
                gizmoControlBounds.lowerCenter = new Vector2(temp[3].x, temp[3].y) + offset;
                gizmoControlBounds.middleLeft = new Vector2(temp[5].x, temp[5].y) + offset;
                gizmoControlBounds.upperLeft = new Vector2(temp[0].x, temp[0].y) + offset;
                gizmoControlBounds.upperRight = new Vector2(temp[2].x, temp[2].y) + offset;
                gizmoControlBounds.lowerLeft = new Vector2(temp[4].x, temp[4].y) + offset;
                gizmoControlBounds.lowerRight = new Vector2(temp[6].x, temp[6].y) + offset;
                gizmoControlBounds.offset = offset;
            }
            else
            {
                if (acts != null && acts.Count > 0)
                {
                    float framePadding = EasyGizmoManager.GIZMO_FRAME_PADDING;
                    Vector2 offset = new Vector2(-CameraManager.Instance.GizmoCam.rect.x * Screen.width, -CameraManager.Instance.GizmoCam.rect.y * Screen.height);

                    // Judging by the sums below, axis[0].y is the top, axis[1].y the bottom,
                    // axis[2].x the left and axis[3].x the right edge.
                    Vector2[] axis = BoundsManager.Instance.GetScreenCornorPoints(acts, DynamicModelScreenBoundsOffset(acts));

                    // Example with left 100, right 300, top 400, bottom 200 and padding 5:
                    // upperCenter is (200, 405) before the offset and upperLeft is (95, 405).
                    gizmoControlBounds.upperCenter = new Vector2((axis[2].x + axis[3].x) * 0.5f, axis[0].y + framePadding) + offset;
                    gizmoControlBounds.middleRight = new Vector2(axis[3].x + framePadding, (axis[0].y + axis[1].y) * 0.5f) + offset;
                    gizmoControlBounds.lowerCenter = new Vector2((axis[2].x + axis[3].x) * 0.5f, axis[1].y - framePadding) + offset;
                    gizmoControlBounds.middleLeft = new Vector2(axis[2].x - framePadding, (axis[0].y + axis[1].y) * 0.5f) + offset;

                    gizmoControlBounds.upperLeft = new Vector2(axis[2].x - framePadding, axis[0].y + framePadding) + offset;
                    gizmoControlBounds.upperRight = new Vector2(axis[3].x + framePadding, axis[0].y + framePadding) + offset;
                    gizmoControlBounds.lowerLeft = new Vector2(axis[2].x - framePadding, axis[1].y - framePadding) + offset;
                    gizmoControlBounds.lowerRight = new Vector2(axis[3].x + framePadding, axis[1].y - framePadding) + offset;
                    gizmoControlBounds.offset = offset;
                }
            }

            return gizmoControlBounds;
        }

        /// <summary>
        /// Returns one screen offset per object, or null for a null or empty list. The offset is
        /// zero unless the object has a ModelBoundsRange that is not paused and bakes non-empty
        /// bounds.
        /// </summary>
        private static Vector2[] DynamicModelScreenBoundsOffset(List<GameObject> activedGos)
        {
            Vector2[] offsetList = null;

            if (activedGos != null && activedGos.Count > 0)
            {
                Camera Maincamera = CameraManager.Instance.MainCam;
                ViewCanvasComp viewCanvasComp = Maincamera.gameObject.GetComponent<ViewCanvasComp>();
                offsetList = new Vector2[activedGos.Count];

                for (int i = 0; i < activedGos.Count; i++)
                {
                    Vector2 offset = Vector2.zero;
                    ModelBoundsRange range = activedGos[i].GetComponent<ModelBoundsRange>();
                    if (range != null && !range.IsPauseCalcBounds)
                    {
                        var bounds = range.BakeBounds();
                        if (bounds.size != Vector3.zero)
                        {
                            BoundsManager Instance = BoundsManager.Instance;
                            Vector2[] axis = Instance.GetScreenCornorPoints(new List<GameObject>() { activedGos[i] });

                            Vector2 centerMain = CameraManager.Instance.MainCam.WorldToScreenPoint(bounds.center);
                            Vector2 centerMain2 = centerMain;
                            if (viewCanvasComp != null)
                            {
                                // When the main camera has a ViewCanvasComp, the projected centre
                                // is remapped through it before the comparison.
                                centerMain2 = viewCanvasComp.GetScreenPos(centerMain.x, centerMain.y, Screen.width, Screen.height);

                            }
                            centerMain = centerMain2;

                            Vector2 boundsCenter = new Vector2((axis[2].x + axis[3].x) * 0.5f, (axis[0].y + axis[1].y) * 0.5f);
                            // Zero marks an unset centre, so the first pass seeds it with the
                            // corner-point centre.
                            if (range.LastBoundsCenter == Vector2.zero)
                            {
                                range.LastBoundsCenter = boundsCenter;
                            }

                            float factor = 0.5f;
                            // A dead zone of a quarter of the frame's width and height: for a 200
                            // by 100 frame the padding is (50, 25). With LastBoundsCenter
                            // (200,150), a bounds centre at (230,150) stays inside and keeps the
                            // old centre, while (260,150) moves outside and becomes the new stored
                            // centre.
                            Vector2 padding = new Vector2(axis[3].x - axis[2].x, axis[0].y - axis[1].y) * 0.5f * factor;
                            if (centerMain.x <= (range.LastBoundsCenter.x - padding.x) || centerMain.x >= (range.LastBoundsCenter.x + padding.x)
                                || centerMain.y <= (range.LastBoundsCenter.y - padding.y) || centerMain.y >= (range.LastBoundsCenter.y + padding.y))
                            {
                                offset = centerMain - boundsCenter;
                                range.LastBoundsCenter = centerMain;
                            }
                            else
                            {
                                offset = range.LastBoundsCenter - boundsCenter;
                            }
                        }
                    }

                    // The slot is written even when no offset applies, so indices line up with the
                    // object list.
                    offsetList[i] = offset;
                }
            }

            return offsetList;
        }
    }
}
