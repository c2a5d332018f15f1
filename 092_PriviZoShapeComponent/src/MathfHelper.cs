// The shape component's own helper: line and plane intersections (its missing file, written from its callers).
using UnityEngine;

namespace PriviZo.ShapeComponent
{
    public class MathfHelper
    {
        /// <summary>
        /// The crossing point of the line through p1 and p2 with the line through p3 and p4 (for
        /// lines that do not meet, the point on the first line nearest the second); zero for
        /// parallel lines.
        /// </summary>
        public static Vector3 LianZX_JD(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            Vector3 d1 = p2 - p1;
            Vector3 d2 = p4 - p3;
            Vector3 r = p1 - p3;
            float a = Vector3.Dot(d1, d1);
            float b = Vector3.Dot(d1, d2);
            float c = Vector3.Dot(d2, d2);
            float d = Vector3.Dot(d1, r);
            float e = Vector3.Dot(d2, r);
            float denom = a * c - b * b;
            if (Mathf.Approximately(denom, 0))
            {
                return Vector3.zero;
            }
            float t = (b * e - c * d) / denom;
            return p1 + d1 * t;
        }

        /// <summary>
        /// The point where a line meets a plane; false when the line runs parallel to it.
        /// </summary>
        public static bool CalPlaneLineIntersectPoint(Vector3 planeVector, Vector3 planePoint, Vector3 lineVector, Vector3 linePoint, out Vector3 crossPoint)
        {
            float dot = Vector3.Dot(planeVector, lineVector);
            if (Mathf.Approximately(dot, 0))
            {
                crossPoint = Vector3.zero;
                return false;
            }
            float t = Vector3.Dot(planePoint - linePoint, planeVector) / dot;
            crossPoint = linePoint + lineVector * t;
            return true;
        }
    }
}
