// The 3D text engine's own geometry and colour helpers (its missing file, written from its callers).
using System.Globalization;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    internal class MathfHelper
    {
        /// <summary>
        /// The distance of a point from the line through two others.
        /// </summary>
        public static float DisPoint2Line(Vector3 point, Vector3 linePoint1, Vector3 linePoint2)
        {
            Vector3 dir = linePoint2 - linePoint1;
            if (dir.sqrMagnitude < 1e-12f)
            {
                return Vector3.Distance(point, linePoint1);
            }
            return Vector3.Cross(point - linePoint1, dir).magnitude / dir.magnitude;
        }

        /// <summary>
        /// Where the segment a1-a2 crosses the segment b1-b2 (in x and y); false when they do not.
        /// </summary>
        public static bool GetIntersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 cross)
        {
            cross = Vector2.zero;
            Vector2 r = a2 - a1;
            Vector2 s = b2 - b1;
            float denom = r.x * s.y - r.y * s.x;
            if (Mathf.Approximately(denom, 0))
            {
                return false;
            }
            Vector2 d = b1 - a1;
            float t = (d.x * s.y - d.y * s.x) / denom;
            float u = (d.x * r.y - d.y * r.x) / denom;
            if (t < 0 || t > 1 || u < 0 || u > 1)
            {
                return false;
            }
            cross = a1 + r * t;
            return true;
        }

        /// <summary>
        /// The crossing point of the line through p1 and p2 with the line through p3 and p4 (for
        /// lines that do not meet, the point on the first line nearest the second); false for
        /// parallel lines.
        /// </summary>
        public static bool LianZX_JD(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 point)
        {
            Vector3 d1 = p2 - p1;
            Vector3 d2 = p4 - p3;
            Vector3 r = p1 - p3;
            float a = Vector3.Dot(d1, d1), b = Vector3.Dot(d1, d2), c = Vector3.Dot(d2, d2);
            float denom = a * c - b * b;
            if (Mathf.Approximately(denom, 0))
            {
                point = Vector3.zero;
                return false;
            }
            float t = (b * Vector3.Dot(d2, r) - c * Vector3.Dot(d1, r)) / denom;
            point = p1 + d1 * t;
            return true;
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
            crossPoint = linePoint + lineVector * (Vector3.Dot(planePoint - linePoint, planeVector) / dot);
            return true;
        }

        /// <summary>
        /// A colour as "#RRGGBBAA", as the rich-text tags write it.
        /// </summary>
        public static string EncodeColor(Color32 c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
        }

        /// <summary>
        /// "#RRGGBB" or "#RRGGBBAA" (the "#" may be left out) as a colour; opaque without alpha.
        /// </summary>
        public static Color32 HexToColor(string hex)
        {
            hex = hex.TrimStart('#');
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
            return new Color32(r, g, b, a);
        }
    }
}
