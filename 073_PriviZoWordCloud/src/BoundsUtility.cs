/*
 * Turns one or more scene objects into a screen-space rectangle of eight handle points for drawing
 * 2D gizmos. Each object is reduced to world points: BoundsInfo handle points for UI objects with
 * a BoxCollider, or the eight oriented corners of a 3D object's BoxCollider. Those points are
 * projected through Tools.GetCamera. The default path keeps only the extreme projected coordinates
 * and builds an axis-aligned rectangle. The fit path instead maps the first object's projected
 * handle points directly, so its corners follow the object's rotation. Both paths shift their
 * results into the camera viewport's pixel frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.WordCloud
{
    class BoundsUtility
    {
        /// <summary>
        /// Returns a default ScreenRect, every point zero, when controlObjs is null or empty and
        /// isFitBounder is false.
        /// </summary>
        public static ScreenRect GetGizmo2DBounds(List<GameObject> controlObjs, bool isFitBounder = false)
        {
            ScreenRect screenRect = new ScreenRect();
            if (isFitBounder)
            {
                // Negated pixel origin of the camera viewport: a camera rect starting at x 0.25 on
                // a 1920-pixel-wide screen gives offset.x -480, making points relative to the
                // viewport corner.
                Vector2 offset = new Vector2(-Tools.GetCamera().rect.x * Screen.width,
                    -Tools.GetCamera().rect.y * Screen.height);
                // The first object serves as its own root, so its parent's lossy scale feeds the
                // rect size; the forward and backward points in slots 8 and 9 are projected but
                // not used.
                BoundsInfo boundsInfo = new BoundsInfo(controlObjs[0].transform, controlObjs[0].transform, true);
                int length = boundsInfo.scaleballLocation.Length;
                var screenPoints = new Vector3[length];
                for (int i = 0; i < length; i++)
                {
                    screenPoints[i] = Tools.GetCamera().WorldToScreenPoint(boundsInfo.scaleballLocation[i]);
                }

                var points = screenPoints;
                screenRect.upperCenter = new Vector2(points[1].x, points[1].y) + offset;
                screenRect.middleRight = new Vector2(points[7].x, points[7].y) + offset;
                screenRect.lowerCenter = new Vector2(points[3].x, points[3].y) + offset;
                screenRect.middleLeft = new Vector2(points[5].x, points[5].y) + offset;
                screenRect.upperLeft = new Vector2(points[0].x, points[0].y) + offset;
                screenRect.upperRight = new Vector2(points[2].x, points[2].y) + offset;
                screenRect.lowerLeft = new Vector2(points[4].x, points[4].y) + offset;
                screenRect.lowerRight = new Vector2(points[6].x, points[6].y) + offset;
                screenRect.offset = offset;
                return screenRect;
            }

            if (controlObjs != null && controlObjs.Count > 0)
            {
                Vector2 offset = new Vector2(-Tools.GetCamera().rect.x * Screen.width,
                    -Tools.GetCamera().rect.y * Screen.height);
                var points = GetScreenCornorPoints(controlObjs);
                // points holds the highest-y, lowest-y, lowest-x and highest-x screen points, so
                // edges take their y or x and centres are averages; e.g. lowest x 100 and highest
                // x 300 put upperCenter at x 200.
                screenRect.upperCenter = new Vector2((points[2].x + points[3].x) * 0.5f, points[0].y) + offset;
                screenRect.middleRight = new Vector2(points[3].x, (points[0].y + points[1].y) * 0.5f) + offset;
                screenRect.lowerCenter = new Vector2((points[2].x + points[3].x) * 0.5f, points[1].y) + offset;
                screenRect.middleLeft = new Vector2(points[2].x, (points[0].y + points[1].y) * 0.5f) + offset;
                screenRect.upperLeft = new Vector2(points[2].x, points[0].y) + offset;
                screenRect.upperRight = new Vector2(points[3].x, points[0].y) + offset;
                screenRect.lowerLeft = new Vector2(points[2].x, points[1].y) + offset;
                screenRect.lowerRight = new Vector2(points[3].x, points[1].y) + offset;
                screenRect.offset = offset;
            }

            return screenRect;
        }


        /// <summary>
        /// Collects world points for every non-null object and reduces them to four extreme screen
        /// points; objects with neither a RectTransform-plus-BoxCollider pair nor any Collider add
        /// nothing.
        /// </summary>
        static Vector3[] GetScreenCornorPoints(List<GameObject> listObj)
        {
            List<Vector3> controlPointList = new List<Vector3>();
            for (int i = 0; i < listObj.Count; i++)
            {
                if (listObj[i] == null) continue;
                RectTransform rt = listObj[i].GetComponent<RectTransform>();
                if (rt != null && listObj[i].GetComponent<BoxCollider>() != null)
                {
                    // Every UI object is measured with the list's first object as root, so all of
                    // them use that object's parent lossy scale.
                    var boundsInfo = new BoundsInfo(listObj[i].transform, listObj[0].transform, true);
                    controlPointList.AddRange(boundsInfo.scaleballLocation);
                    continue;
                }

                var col = listObj[i].GetComponent<Collider>();
                if (col != null)
                {
                    // A Collider that is not a BoxCollider gives null here and the object is
                    // skipped.
                    var handlerPoints = Calc3DHandlerPoints(listObj[i].gameObject, true);
                    if (handlerPoints != null)
                        controlPointList.AddRange(handlerPoints);
                }
            }

            var points = CalculateBoundsOfPosInScreen(controlPointList.ToArray());
            return points;
        }

        //计算屏幕上3D目标的8顶点或六个面的中心点坐标
        static Vector3[] Calc3DHandlerPoints(GameObject gobj, bool isCorner)
        {
            // The object is detached from its parent while the corners are read and reattached on
            // both return paths, so the hierarchy is left as found.
            var parentObj = gobj.transform.parent;
            gobj.transform.SetParent(null);
            var box = gobj.GetComponent<BoxCollider>();
            if (box == null)
            {
                gobj.transform.SetParent(parentObj);
                return null;
            }
            Vector3[] points = GetGObjPointsPos(gobj);
            gobj.transform.SetParent(parentObj);
            if (isCorner)
                return points;

            // Each face centre averages the four corners sharing one local sign: 0 is +y, 1 is -y,
            // 2 is -x, 3 is +x, 4 is -z and 5 is +z.
            var surfaceCenterPoints = new Vector3[6];
            surfaceCenterPoints[0] = (points[4] + points[5] + points[6] + points[7]) / 4;
            surfaceCenterPoints[1] = (points[0] + points[1] + points[2] + points[3]) / 4;
            surfaceCenterPoints[2] = (points[1] + points[2] + points[5] + points[6]) / 4;
            surfaceCenterPoints[3] = (points[0] + points[3] + points[4] + points[7]) / 4;
            surfaceCenterPoints[4] = (points[2] + points[3] + points[6] + points[7]) / 4;
            surfaceCenterPoints[5] = (points[0] + points[1] + points[4] + points[5]) / 4;

            return surfaceCenterPoints;
        }

        /// <summary>
        /// Returns the eight corners of the BoxCollider in world space, each taken in local space
        /// as centre plus half the size with one sign combination and moved through TransformPoint,
        /// so rotation and scale are included; corners 0-3 form the -y face and 4-7 the +y face. A
        /// BoxCollider is added when the object has none.
        /// </summary>
        static Vector3[] GetGObjPointsPos(GameObject gobj)
        {
            if (gobj == null)
                return null;

            BoxCollider boxCollider = gobj.GetComponent<BoxCollider>();
            if (boxCollider == null)
                boxCollider = gobj.AddComponent<BoxCollider>();

            Vector3[] boundsAABB = new Vector3[8];
            boundsAABB[0] =
                gobj.transform.TransformPoint(boxCollider.center +
                                              new Vector3(boxCollider.size.x, -boxCollider.size.y, boxCollider.size.z) *
                                              0.5f);
            boundsAABB[1] =
                gobj.transform.TransformPoint(boxCollider.center +
                                              new Vector3(-boxCollider.size.x, -boxCollider.size.y, boxCollider.size.z) *
                                              0.5f);
            boundsAABB[2] =
                gobj.transform.TransformPoint(boxCollider.center +
                                              new Vector3(-boxCollider.size.x, -boxCollider.size.y,
                                                  -boxCollider.size.z) * 0.5f);
            boundsAABB[3] =
                gobj.transform.TransformPoint(boxCollider.center +
                                              new Vector3(boxCollider.size.x, -boxCollider.size.y,
                                                  -boxCollider.size.z) * 0.5f);
            boundsAABB[4] =
                gobj.transform.TransformPoint(boxCollider.center +
                                              new Vector3(boxCollider.size.x, boxCollider.size.y, boxCollider.size.z) *
                                              0.5f);
            boundsAABB[5] =
                gobj.transform.TransformPoint(boxCollider.center +
                                              new Vector3(-boxCollider.size.x, boxCollider.size.y, boxCollider.size.z) *
                                              0.5f);
            boundsAABB[6] =
                gobj.transform.TransformPoint(boxCollider.center +
                                              new Vector3(-boxCollider.size.x, boxCollider.size.y, -boxCollider.size.z) *
                                              0.5f);
            boundsAABB[7] =
                gobj.transform.TransformPoint(boxCollider.center +
                                              new Vector3(boxCollider.size.x, boxCollider.size.y, -boxCollider.size.z) *
                                              0.5f);

            return boundsAABB;
        }

        /// <summary>
        /// Projects every point, rescales it by the ratio of screen size to the camera's scaled
        /// pixel size, e.g. factor 2 when the camera renders 960 pixels across a 1920-pixel screen,
        /// and keeps the extreme points in the four result slots.
        /// </summary>
        static Vector3[] CalculateBoundsOfPosInScreen(Vector3[] balls)
        {
            int length = balls.Length;
            Vector3[] result = new Vector3[4]; //0:y轴最大；1:y最小；2：x最小；3：x最大
            if (balls.Length == length)
            {
                //计算屏幕尺寸的变化
                var ScreenWid = (float) Screen.width / Tools.GetCamera().scaledPixelWidth;
                var ScreenHei = (float) Screen.height / Tools.GetCamera().scaledPixelHeight;
                var screenPoints = new Vector3[length];
                for (var i = 0; i < length; i++)
                {
                    screenPoints[i] = Tools.GetCamera().WorldToScreenPoint(balls[i]);
                    screenPoints[i].x *= ScreenWid;
                    screenPoints[i].y *= ScreenHei;
                }

                float xBottom = float.MaxValue;
                float xTop = float.MinValue;
                float yBottom = float.MaxValue;
                float yTop = float.MinValue;
                // Strict comparisons keep the first point reached on ties; with no input points
                // all four slots stay Vector3.zero.
                for (int i = 0; i < length; i++)
                {
                    if (screenPoints[i].x < xBottom)
                    {
                        xBottom = screenPoints[i].x;
                        result[2] = screenPoints[i];
                    }

                    if (screenPoints[i].x > xTop)
                    {
                        xTop = screenPoints[i].x;
                        result[3] = screenPoints[i];
                    }

                    if (screenPoints[i].y < yBottom)
                    {
                        yBottom = screenPoints[i].y;
                        result[1] = screenPoints[i];
                    }

                    if (screenPoints[i].y > yTop)
                    {
                        yTop = screenPoints[i].y;
                        result[0] = screenPoints[i];
                    }
                }
            }

            return result;
        }
    }
}
