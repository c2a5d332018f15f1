/*
 * Works on 2D convex outlines held in PolygonData. IsInterSect runs a GJK-style search on the
 * Minkowski difference, which Support builds one point at a time from each polygon's
 * GetFarthestPoint, and reports whether the origin lies inside it. GetUnionPolygon gathers the
 * points of the overlap: the vertices of each polygon that lie inside the other, plus the crossing
 * points of their edges, which GetSegIntersection finds.
 */
using System.Linq;
using UnityEngine;

namespace BasicOperation
{
    public class PolygonAlgrithom
    {
        public static PolygonData Get()
        {
            return null;
        }
        public static bool IsInterSect(PolygonData poly1, PolygonData poly2)
        {
            Vector2 a;
            Vector2 b;
            Vector2 q;

            Vector2 da = new Vector2(-1, -1);
            a = Support(poly1, poly2, da);
            // Support gives the difference point that reaches farthest along da. If even that
            // point does not pass the origin in that direction, the origin lies outside and the
            // shapes are apart.
            if (Vector2.Dot(a, da) <= 0)
            {
                return false;
            }

            // The next search runs from a back toward the origin.
            da = -a;
            b = Support(poly1, poly2, da);
            if (Vector2.Dot(b, da) <= 0)
            {
                return false;
            }

            Vector2 ab = b - a;
            // TripleProduct(ab, -a, ab) is the normal of segment ab on the origin's side. Example:
            // a=(1,0) and b=(0,1) give ab=(-1,1), crossz=1 and the direction (-1,-1), which points
            // from the line x+y=1 toward the origin.
            da = TripleProduct(ab, (-a), ab);

            // There are at most 25 refinement rounds; if none of them settles the answer, the
            // shapes are reported as not overlapping.
            for (int i = 25; i > 0; i--)
            {
                // A zero direction means the origin sits on the line of the current edge, which
                // counts as overlap.
                if (da.x == 0f && da.y == 0f)
                {
                    return true;
                }

                q = Support(poly1, poly2, da);

                if (Vector2.Dot(q, da) <= 0)
                {
                    return false;
                }

                // Each round forms a triangle from a, b and the new point q and tests the two
                // edges that meet at q. It keeps the vertex on the side the test picks and points
                // da along the negated edge normal. When neither test passes, the origin is taken
                // to be inside the triangle.
                Vector2 AO = a - b;
                Vector2 AB = q - a;
                Vector2 AC = q - b;

                Vector2 ABperp = TripleProduct(AB, (-AO), AB);
                Vector2 ACperp = TripleProduct(AC, AO, AC);

                if (Vector2.Dot(ABperp, a) > 0)
                {
                    b = q;
                    da = -ABperp;
                }
                else if (Vector2.Dot(ACperp, b) > 0)
                {
                    a = q;
                    da = -ACperp;
                }
                else { return true; }
            }

            return false;
        }


        private static Vector2 Support(PolygonData poly1, PolygonData poly2, Vector2 dir)
        {
            Vector2 p1 = poly1.GetFarthestPoint(dir);
            Vector2 p2 = poly2.GetFarthestPoint(-dir);

            Vector2 result = p1 - p2;
            return result;
        }

        private static Vector2 TripleProduct(Vector2 v1, Vector2 v2, Vector2 v3)
        {
            // crossz is the z part of v1 × v2. Crossing (0,0,crossz) with v3 gives (-crossz·v3.y,
            // crossz·v3.x), a vector perpendicular to v3 whose side follows the sign of crossz.
            float crossz = (v1.x * v2.y - v1.y * v2.x);
            return new Vector2((-crossz) * v3.y, crossz * v3.x);
        }

        private static bool IsZero(Vector2 vect, float tolerance = 0.05f)
        {
            return Mathf.Abs(vect.x) < tolerance && Mathf.Abs(vect.y) < tolerance;
        }

        /// <summary>
        /// 获取两个多边形的交集
        /// </summary>
        /// <param name="polygon1"></param>
        /// <param name="polygon2"></param>
        /// <returns></returns>
        public static PolygonData GetUnionPolygon(PolygonData polygon1, PolygonData polygon2)
        {
            PolygonData result = new PolygonData();
            // If either polygon is null or has fewer than three points, the result is an empty
            // PolygonData, not null.
            if (polygon1 != null && polygon1.points.Count > 2 && polygon2 != null && polygon2.points.Count > 2)
            {
                int p1Count = polygon1.points.Count;
                int p2Count = polygon2.points.Count;

                for (int i = 0; i < p1Count; i++)
                {
                    Vector2 first1 = polygon1.points[i];
                    Vector2 second1 = polygon1.points[(i + 1) % p1Count];

                    // The start vertex of each polygon1 edge is kept when it lies inside polygon2.
                    if (MathfHelper.PointInPolygon(polygon2.points.ToArray(), first1))
                    {
                        result.points.Add(first1);
                    }

                    for (int j = 0; j < p2Count; j++)
                    {
                        Vector2 first2 = polygon2.points[j];
                        Vector2 second2 = polygon2.points[(j + 1) % p2Count];

                        // 判断线段是否存在交点，并且保存交点，如果有，保存交点到Union列表
                        Vector2 intersectPoint = new Vector2();
                        if (GetSegIntersection(first1, second1, first2, second2, out intersectPoint))
                        {
                            result.points.Add(intersectPoint);
                        }

                        // polygon2's vertices are tested only on the first outer pass, so each one
                        // is checked once.
                        if (i == 0)
                        {
                            if (MathfHelper.PointInPolygon(polygon1.points.ToArray(), first2))
                            {
                                result.points.Add(first2);
                            }
                        }
                    }
                }
            }
            // Points are appended in the order they are found; nothing here sorts them around the
            // shape or drops repeats.
            return result;
        }

        private static bool GetSegIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 intersectPoint)
        {
            intersectPoint = Vector2.zero;

            if (SelectUtility.SegmentIntersection(p1, p2, p3, p4))
            {
                // 简要算法：假定线段1两端点坐标p1和p2，线段2端点为p3和p4，P点是交点，求交点P点坐标
                // 求三角形P p1 p2的面积s1,三角形P p3 p4的面积s2
                // 根据 s1/s2 的比计算出P的坐标
                Vector2 line1 = p2 - p1;
                Vector2 temp1 = p3 - p1;
                Vector2 temp2 = p4 - p1;
                // s1 and s2 are twice the areas of the triangles p1 p2 p3 and p1 p2 p4, so they
                // are proportional to the distances of p3 and p4 from the line p1 p2.
                float s1 = Mathf.Abs(Cross(line1, temp1));
                float s2 = Mathf.Abs(Cross(line1, temp2));

                // Both are zero when p3 and p4 lie on the line p1 p2, and then no single crossing
                // point is given.
                if (s1 + s2 == 0)
                {
                    // 两直线平行或重合   
                    return false;
                }
                // P splits p3 p4 in the ratio of those distances. Example: p1=(0,0), p2=(2,0),
                // p3=(1,1) and p4=(1,-3) give s1=2 and s2=6, so P.x=(1·2+1·6)/8=1 and
                // P.y=(-3·2+1·6)/8=0, which is the point (1,0).
                intersectPoint.x = (p4.x * s1 + p3.x * s2) / (s1 + s2);
                intersectPoint.y = (p4.y * s1 + p3.y * s2) / (s1 + s2);

                return true;
            }
            return false;
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            // This is the z part of the 2D cross product; its sign tells which side of a the
            // vector b falls on.
            float result = a.x * b.y - b.x * a.y;
            return result;
        }
    }
}
