using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Geometry helpers of the gizmos; the line and plane intersections are the shape component's.
    /// </summary>
    public static class MathfHelper
    {
        public static bool CalPlaneLineIntersectPoint(Vector3 planeVector, Vector3 planePoint, Vector3 lineVector, Vector3 linePoint, out Vector3 crossPoint)
        {
            return PriviZo.ShapeComponent.MathfHelper.CalPlaneLineIntersectPoint(planeVector, planePoint, lineVector, linePoint, out crossPoint);
        }

        public static Vector3 LianZX_JD(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            return PriviZo.ShapeComponent.MathfHelper.LianZX_JD(p1, p2, p3, p4);
        }

        public static float DisPoint2Line(Vector3 point, Vector3 linePoint1, Vector3 linePoint2)
        {
            return PriviZo.FlyingText3D.MathfHelper.DisPoint2Line(point, linePoint1, linePoint2);
        }

        /// <summary>
        /// The distance from the point to the segment; true when the point's foot falls within the
        /// segment (the distance is then to the line), false when it falls outside (the distance is
        /// then to the nearer end).
        /// </summary>
        public static bool DisPoint2LineSegment(Vector3 point, Vector3 linePoint1, Vector3 linePoint2, out float distance)
        {
            Vector3 segment = linePoint2 - linePoint1;
            float lengthSqr = segment.sqrMagnitude;
            if (lengthSqr < Mathf.Epsilon)
            {
                distance = Vector3.Distance(point, linePoint1);
                return false;
            }
            float t = Vector3.Dot(point - linePoint1, segment) / lengthSqr;
            if (t < 0f)
            {
                distance = Vector3.Distance(point, linePoint1);
                return false;
            }
            if (t > 1f)
            {
                distance = Vector3.Distance(point, linePoint2);
                return false;
            }
            distance = Vector3.Distance(point, linePoint1 + segment * t);
            return true;
        }

        /// <summary>
        /// Whether the point lies inside the polygon (x and y; crossing-number test).
        /// </summary>
        public static bool PointInPolygon(Vector2[] polygon, Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                if ((polygon[i].y > point.y) != (polygon[j].y > point.y)
                    && point.x < (polygon[j].x - polygon[i].x) * (point.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
