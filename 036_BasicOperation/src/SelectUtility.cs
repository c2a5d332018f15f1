/*
 * Classifies how a screen-space drag rectangle relates to a scene object, for box selection and
 * hover. GetRelation projects the object's outline to screen points: either the BoundsManager
 * handler points of a 3D object, or four bounds corners of a RectTransform. Non-UI points are
 * ordered by polar angle with GetOrderVertice and reduced to a convex hull with MelkmanPolygon.
 * GetRelationOfRectWidthPolygon then tries, in turn, a bounding-box rejection, a count of outline
 * vertices inside the rectangle and an edge-crossing test. A disjoint result is upgraded to
 * inverseContain when both drag corners lie inside the outline.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    //选择辅助
    public static class SelectUtility
    {
        #region  判断物体是否在2D 选框内
        //矩形框和多边形之间的关系
        public enum PolygonRelation
        {
            //相离
            disjoint = 0,
            //相交
            intersect = 1,
            //包含
            contain = 2,
            //被包含
            inverseContain = 3,
        }

        

        /// <summary>
        /// Returns disjoint whenever no outline can be built, for example when Calc3DHandlerPoints
        /// returns null or the 2D bounds list is empty. Assigning WorldToScreenPoint's Vector3 to a
        /// Vector2 drops the depth component, so every test below works in pixel x and y only.
        /// </summary>
        public static PolygonRelation GetRelation(Vector2 rectStart,Vector2 rectEnd, GameObject target, bool needItersection = true)
        {

            PolygonRelation result = PolygonRelation.disjoint;
            Vector2[] vertices = null;

            RectTransform rt = target.GetComponent<RectTransform>();
            if (rt == null)
            {
                Vector3[] points = BoundsManager.Instance.Calc3DHandlerPoints(target, true);
                if (points != null)
                {
                    List<Vector2> temples = new List<Vector2>();
                    for (int i = 0; i < points.Length; i++)
                    {
                        temples.Add(CameraManager.Instance.MainCam.WorldToScreenPoint(points[i]));
                    }

                    // Both branches build an ordered convex outline: points are sorted by
                    // angle and then run through the hull.
                    if(needItersection)
                    {
                        Vector2[] temple = GetOrderVertice(temples.ToArray());
                        vertices = MelkmanPolygon(temple);
                    }
                    else
                    {
                        vertices = MelkmanPolygon(GetOrderVertice(temples.ToArray()));
                    }
                }
            }
            else
            {
                List<Vector3> bounds = PositionHelper.Get2DBounds(target.transform);
                if(bounds.Count > 0)
                {
                    // For RectTransform targets, the Get2DBounds entries at indices 0, 2, 6 and 4
                    // are taken in that order as a four-corner outline, with no sorting or hull
                    // step.
                    List<Vector2> temple = new List<Vector2>();
                    temple.Add(CameraManager.Instance.MainCam.WorldToScreenPoint(bounds[0]));
                    temple.Add(CameraManager.Instance.MainCam.WorldToScreenPoint(bounds[2]));
                    temple.Add(CameraManager.Instance.MainCam.WorldToScreenPoint(bounds[6]));
                    temple.Add(CameraManager.Instance.MainCam.WorldToScreenPoint(bounds[4]));
                    vertices = temple.ToArray();
                }
            }
            
            // An outline of one point or none leaves the result disjoint.
            if(vertices != null && vertices.Length > 1)
            {
                // needItersection is passed through, so calls that skip the edge test still reach
                // the inverseContain check below.
                result = GetRelationOfRectWidthPolygon(rectStart,rectEnd, vertices, needItersection);
                // 矩形框在物体内部，此时判定为被包围个情况 是需要被选中的
                if(result == PolygonRelation.disjoint && IsGameObjectInSelectBox(rectStart,rectEnd,vertices))
                {
                    result = PolygonRelation.inverseContain;
                }
            }

            return result;
        }


        /// <summary>
        /// True only when both points passed in as rectStart and rectEnd pass
        /// MathfHelper.PointInPolygon against the outline.
        /// </summary>
        private static bool IsGameObjectInSelectBox(Vector2 rectStart,Vector2 rectEnd,Vector2[] vertices)
        {
            bool result = false;
            Vector2 trueStart = Vector2.zero;
            trueStart.x = rectStart.x < rectEnd.x ? rectStart.x : rectEnd.x;
            trueStart.y = rectStart.y < rectEnd.y ? rectStart.y : rectEnd.y;

            Vector2 trueEnd = Vector2.zero;
            trueEnd.x = rectStart.x > rectEnd.x ? rectStart.x : rectEnd.x;
            trueEnd.y = rectStart.y > rectEnd.y ? rectStart.y : rectEnd.y;

            if(MathfHelper.PointInPolygon(vertices,rectStart) && MathfHelper.PointInPolygon(vertices,rectEnd))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Maps x to its sign, -1, 0 or 1, counting values that Mathf.Approximately finds equal to
        /// 0 as 0. The tests below use it to read the orientation of cross and dot products.
        /// </summary>
        private static int dcmp(float x)
        {
            if (Mathf.Approximately(x, 0)) {
                return 0;
            } else {
                return x < 0 ? -1 : 1;
            }
        }

        // 叉积
        private static float Cross(Vector2 a, Vector2 b)
        {
            // This is the z component of the 3D cross product: positive when b is
            // counter-clockwise from a, e.g. a (1,0) and b (0,1) give 1.
            return a.x * b.y - a.y * b.x;
        }

        // 点积
        private static float Dot(Vector2 a, Vector2 b)
        {
            return a.x * b.x + a.y * b.y;
        }

        // 判断点在不在线段上
        private static bool InSegment(Vector2 p, Vector2 p1, Vector2 p2)
        {
            // A zero cross product puts p on the line through p1 and p2, and a negative dot
            // product means p1 and p2 lie on opposite sides of p, so p is strictly between them. A
            // p equal to an endpoint gives a dot of 0 and is rejected.
            if (dcmp(Cross(p1 - p, p2 - p)) == 0 && dcmp(Dot(p1 - p, p2 - p)) < 0) {
                return true;
            } else {
                return false;
            }
        }

        // 判断线段和线段的相交性 
        public static bool SegmentIntersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
        {
            // c1 and c2 tell on which side of segment a the points b1 and b2 fall, and c3 and c4
            // do the same for a1 and a2 against segment b; opposite signs in both pairs is a
            // proper crossing.
            float c1 = Cross(a2 - a1, b1 - a1);
            float c2 = Cross(a2 - a1, b2 - a1);
            float c3 = Cross(b2 - b1, a1 - b1);
            float c4 = Cross(b2 - b1, a2 - b1);
            if (dcmp(c1) * dcmp(c2) < 0 && dcmp(c3) * dcmp(c4) < 0) {
                return true;
            } else if (dcmp(c1) == 0 && InSegment(b1, a1, a2)) {
                return true;
            } else if (dcmp(c2) == 0 && InSegment(b2, a1, a2)) {
                return true;
            } else if (dcmp(c3) == 0 && InSegment(a1, b1, b2)) {
                return true;
            } else if (dcmp(c4) == 0 && InSegment(a2, b1, b2)) {
                return true;
            } else return false;
        }


        //堆栈上的矩形和 多边形之间的关系 输入为屏幕空间二维坐标
        //矩形 起点和结束点 多边形的所有点
        //needIntersection 是否需要考虑 矩形包住物体的情况 Select需要 Hover不需要
        private static PolygonRelation GetRelationOfRectWidthPolygon(Vector2 rectStart, Vector2 rectEnd, Vector2[] polygon, bool needIntersection)
        {
            PolygonRelation result = PolygonRelation.disjoint;
            Vector2[] rect = GetVerticesOfRect(rectStart,rectEnd);
            // polygonBorder holds minX, maxX, maxY, minY and rect runs top-left, top-right,
            // bottom-right, bottom-left. The test below therefore rejects when the rectangle lies
            // wholly above, below, left or right of the outline's bounding box.
            float[] polygonBorder = GetMinBorderOfPolygon(polygon);

            //矩形AABB包围盒和polygon AABB包围盒相交检测
            if (rect[3].y > polygonBorder[2] || rect[0].y < polygonBorder[3] || rect[1].x < polygonBorder[0] || rect[0].x > polygonBorder[1])
            {
                result = PolygonRelation.disjoint;
                return result;
            }
            else
            {
                //包围盒测试没通过 进行进一步计算
                int insideCount = 0;
                // The loop stops at the first outside vertex after any inside one, so insideCount
                // reaches polygon.Length only when every vertex is inside. Example: with four
                // vertices where v0 and v1 are inside and v2 is outside, it breaks at 2 and yields
                // intersect.
                for (int i = 0; i < polygon.Length; i++)
                {
                    if (InRect(polygon[i], rect))
                    {
                        insideCount++;
                    }
                    else
                    {
                        if (insideCount != 0)
                        {
                            break;
                        }
                    }
                }

                if (insideCount >= polygon.Length)
                {
                    result = PolygonRelation.contain;
                    return result;
                }
                else if (insideCount != 0)
                {
                    result = PolygonRelation.intersect;
                    return result;
                }

                // Here no outline vertex is in the rectangle. Without needIntersection, a box that
                // crosses the outline without enclosing a vertex reads as disjoint.
                if (!needIntersection)
                {
                    return PolygonRelation.disjoint;
                }

                //断是否有线段相交
                for (int i = 0; i < rect.Length; i++)
                {
                    Vector2 rectStartPos = rect[i];
                    // The last index wraps to 0 so the closing edge of both shapes is tested, up
                    // to 4 × polygon.Length segment pairs.
                    Vector2 rectEndPos = (i == rect.Length - 1) ? rect[0] : rect[i + 1];

                    for (int j = 0; j < polygon.Length; j++)
                    {
                        Vector2 polygonStartPos = polygon[j];
                        Vector2 polygonEndPos = (j == polygon.Length - 1) ? polygon[0] : polygon[j + 1];

                        if (SegmentIntersection(rectStartPos, rectEndPos, polygonStartPos, polygonEndPos))
                        {
                            result = PolygonRelation.intersect;
                            return result;
                        }
                    }
                }

                // No crossing was found: the outline is either apart from the box or encloses it,
                // and GetRelation separates those two cases.
                result = PolygonRelation.disjoint;
                return result;
            }
        }

        /// <summary>
        /// An inclusive bounds test, so points on an edge count as inside. It reads minX, maxX,
        /// maxY and minY from rect[0], rect[1] and rect[3], so it depends on GetVerticesOfRect's
        /// corner order.
        /// </summary>
        private static bool InRect(Vector2 point,Vector2[] rect)
        {
            if(point.x >= rect[0].x && point.x <= rect[1].x && point.y <= rect[0].y && point.y >= rect[3].y)
            {
                return true;
            }
            else
                return false;
        }

        //获取 多边形包围盒的边界值
        private static float[] GetMinBorderOfPolygon(Vector2[] polygon)
        {
            // Each extreme starts at the opposite end of the float range, so the first vertex sets
            // all four values.
            float[] border = new float[4] { float.MaxValue, float.MinValue,float.MinValue, float.MaxValue };
            for (int i = 0; i < polygon.Length; i++)
            {
                if (polygon[i].x < border[0])
                {
                    border[0] = polygon[i].x;
                }
                if (polygon[i].x > border[1])
                {
                    border[1] = polygon[i].x;
                }
                if (polygon[i].y > border[2])
                {
                    border[2] = polygon[i].y;
                }
                if (polygon[i].y < border[3])
                {
                    border[3] = polygon[i].y;
                }
            }
            return border;
        }

        

        //获取2D矩形 四点顶点
        //左上 -> 右上 -> 右下 -> 左下 顺时针旋转
        private static Vector2[] GetVerticesOfRect(Vector2 rectStart,Vector2 rectEnd)
        {
            // The drag may run in any direction, so both points are normalised to min and max
            // first. Example: start (100,50) and end (20,80) give (20,80), (100,80), (100,50),
            // (20,50).
            Vector2[] result = new Vector2[4];
            float minX = 0.0f ;
            float maxX = 0.0f;
            float minY = 0.0f;
            float maxY = 0.0f;

            if(rectStart.x < rectEnd.x)
            {
                minX = rectStart.x;
                maxX = rectEnd.x;
            }
            else
            {
                minX = rectEnd.x;
                maxX = rectStart.x;
            }

            if(rectStart.y < rectEnd.y)
            {
                minY = rectStart.y;
                maxY = rectEnd.y;
            }
            else
            {
                minY = rectEnd.y;
                maxY = rectStart.y;
            }

            result[0] = new Vector2(minX,maxY);
            result[1] = new Vector2(maxX,maxY);
            result[2] = new Vector2(maxX,minY);
            result[3] = new Vector2(minX,minY);

            return result;
        }
       
        //判断左侧
        private static float Isleft(Vector2 p, Vector2 a, Vector2 b)
        {
            // Positive when p, a, b turn counter-clockwise, i.e. b is left of the directed line
            // from p to a, and zero when the three are collinear. Example: p (0,0), a (1,0), b
            // (0,1) gives 1.
            Vector2 v1 = a - p;
            Vector2 v2 = b - p;
            return Cross(v1, v2);
        }

        //多边形逆时针摆放顺序
        private static Vector2[] MelkmanPolygon(Vector2[] vertices)
        {
            // Melkman's convex hull over points already ordered as a simple polyline, here the
            // angle-sorted output of GetOrderVertice. The deque is an int array of size 2n that
            // starts in the middle, so it can grow n slots either way. Its live part runs from
            // bot+1 to top-1, and the newest hull vertex sits at both ends.
            int m = 0, i = 0;
            int n = vertices.Length;

            //这是一个创新点 双端队列存储
            int[] dequeue = new int[n << 1];
            int bot = n - 1,top = n;
            dequeue[top++] = 0;
            dequeue[top++] = 1;

            // Points collinear with the first two replace the second slot until one leaves that
            // line.
            for(i = 2;i < n;i++)
            {
                //判断是否在平行线上
                if(Isleft(vertices[dequeue[top - 2]],vertices[dequeue[top-1]],vertices[i]) != 0.0f)
                {
                    break;
                }
                dequeue[top - 1] = i;
            }
            // That first off-line point goes on both ends, forming the start triangle in slots n,
            // n+1 and n+2.
            dequeue[bot--] = i;
            dequeue[top++] = i;

            // A clockwise start triangle has its first two entries swapped, so the hull is built
            // counter-clockwise.
            if(Isleft(vertices[dequeue[n]],vertices[dequeue[n+1]],vertices[dequeue[n+2]]) < 0.0f)
            {
                m = dequeue[n];
                dequeue[n] = dequeue[n + 1];
                dequeue[n + 1] = m;
            }

            for(i++;i < n;i++)
            {
                // A point strictly left of both the top edge and the bottom edge lies inside the
                // current hull and is skipped.
                if(Isleft(vertices[dequeue[top - 2]],vertices[dequeue[top - 1]],vertices[i]) > 0.0f && Isleft(vertices[dequeue[bot + 1]],vertices[dequeue[bot + 2]],vertices[i]) > 0.0f)
                {
                    continue;
                }
                // Otherwise, vertices that would make a right turn or a straight line are popped
                // from the top, then from the bottom, and the point is pushed onto both ends.
                while(Isleft(vertices[dequeue[top - 2]],vertices[dequeue[top - 1]],vertices[i]) <= 0.0f)
                {
                    top--;
                }

                dequeue[top++] = i;
                while(Isleft(vertices[dequeue[bot + 1]],vertices[dequeue[bot + 2]],vertices[i]) <= 0.0f)
                {
                    bot++;
                }
                dequeue[bot--] = i;
            }

            //统计有效面片
            Vector2[] vertices1 = new Vector2[top - bot - 2];
            // The same vertex sits at bot+1 and top-1, so copying slots bot+1 to top-2 yields each
            // hull vertex once, top-bot-2 in all.
            int index = 0;
            for(i = bot + 1;i < top - 1;i++)
            {
                vertices1[index++] = vertices[dequeue[i]];
            }
            return vertices1;
        }

        //按极角排序 逆时针摆放
        private static Vector2[] GetOrderVertice(Vector2[] vertices)
        {
            //查找 Y最小的点
            float minY = vertices[0].y;
            // The lowest point, with ties going to the smaller x, becomes the pivot and is swapped
            // into slot 0. The input array is reordered in place and returned.
            float minX = vertices[0].x;
            int index = 0;
            for (int i = 1;i < vertices.Length;i++)
            {
                if(vertices[i].y < minY || (vertices[i].y == minY && vertices[i].x < minX))
                {
                    index = i;
                    minY = vertices[i].y;
                    minX = vertices[i].x;
                }
            }

            Vector2 temp = vertices[index];
            vertices[index] = vertices[0];
            vertices[0] = temp;


            PointInfo[] pointInfo = new PointInfo[vertices.Length];
            // Vector2.Angle is unsigned (0 to 180) and equals the polar angle here, because no
            // other point is below the pivot. Example: pivot (0,0) with (2,0), (-1,1) and (1,1)
            // sorts to (2,0) at 0°, (1,1) at 45°, then (-1,1) at 135°.
            Vector2 vector = new Vector2(1.0f, 0.0f);
            for (int i = 1; i < vertices.Length;i++)
            {
                Vector2 direction = vertices[i] - vertices[0];
                pointInfo[i] = new PointInfo();
                pointInfo[i].angle = Vector2.Angle(vector,direction);
                pointInfo[i].distance = Vector2.Distance(vertices[i],vertices[0]);
            }
            // pointInfo[0] stays null, but the sort covers only indices 1 to Length-1, so it is
            // never read.
            QsortVertices(vertices,pointInfo,1,vertices.Length-1);

            return vertices;
        }

        //用于功能辅助的点
        private class PointInfo
        {
            /// <summary>
            /// Sort key for one point: the angle from the +x axis to it as seen from the pivot, and
            /// its distance from the pivot.
            /// </summary>
            public float angle;
            public float distance;

            /// <summary>
            /// Orders by angle, then by distance when angles are equal, so nearer collinear points
            /// come first; equal keys satisfy both &lt; and &gt;.
            /// </summary>
            public static bool operator <(PointInfo p1,PointInfo p2)
            {
                if(p1.angle < p2.angle)
                {
                    return true;
                }
                else if(p1.angle == p2.angle && p1.distance <= p2.distance)
                {
                    return true;
                }
                return false;
            }

            public static bool operator >(PointInfo p1,PointInfo p2)
            {
                if(p1.angle > p2.angle)
                {
                    return true;
                }
                else if(p1.angle == p2.angle && p1.distance >= p2.distance)
                {
                    return true;
                }
                return false;
            } 
        }

        /// <summary>
        /// Recursive quicksort on the inclusive range top to bot, where top is the low index.
        /// </summary>
        private static void QsortVertices(Vector2[] vertices,PointInfo[] pointInfo,int top,int bot)
        {
            if (top < bot)
            {
                int key = Loc(vertices,pointInfo,top,bot);
                QsortVertices(vertices,pointInfo,top,key - 1);
                QsortVertices(vertices,pointInfo,key + 1,bot);
            }
        }

        /// <summary>
        /// Partitions around the key at top. first scans up past smaller keys and last scans down
        /// past larger ones, and out-of-place pairs are swapped until the scans meet. The key is
        /// then swapped into last, which is returned as its final position; the first &lt; bot and
        /// last &gt; top limits keep both scans within the range.
        /// </summary>
        private static int Loc(Vector2[] vertices,PointInfo[] pointInfo,int top,int bot)
        {
            int first = top + 1,last = bot;
            while (true)
            {
                //元素交换
                while(first < bot && pointInfo[first] < pointInfo[top])
                {
                    first++;
                }
                while(last > top && pointInfo[last] > pointInfo[top])
                {
                    last--;
                }
                if(first >= last)
                {
                    break;
                }
                Swap(vertices,pointInfo,first,last);
            }
            //两端元素交换
            Swap(vertices,pointInfo,top,last);
            return last;
        }

        /// <summary>
        /// Swaps both arrays together, so each point stays paired with its sort key.
        /// </summary>
        private static void Swap(Vector2[] vertices,PointInfo[] pointInfo,int i,int j)
        {
            Vector2 temple = vertices[i];
            vertices[i] = vertices[j];
            vertices[j] = temple;

            PointInfo temple1 = pointInfo[i];
            pointInfo[i] = pointInfo[j];
            pointInfo[j] = temple1;
        }
        #endregion
    }
}
