/*
 * Static helpers for geometry and colour parsing. LianZX_JD finds where two 3D lines meet, with
 * each line given by two points. CalPlaneLineIntersectPoint finds where a line crosses a plane and
 * uses its bool result to report the parallel case. ParseHexstringToColor turns a hex RGBA string
 * into a Unity Color. The methods are independent and share no state.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class MathfHelper
    {
        #region  LianZX_JD求两条三维直线的交点
        /// <summary>
        /// 求两条直线的交点
        /// p1,p2为第一条直线上的两点，p3,p4为第二条直线上的两点，根据向量算法求交点，并返回结果
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <returns></returns>
        public static Vector3 LianZX_JD(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            Vector3 vector_3_result = Vector3.zero;
            float yx1_z = 0.0f, yx1_y = 0.0f, yx1_x = 0.0f;

            //一种情况前提是p1坐标不等于p2坐标
            double xJD_v1v2_X = p2.x - p1.x;//向量 p1p2 X轴坐标
            double yJD_v1v2_Y = p2.y - p1.y;//向量p1p2  Y轴坐标
            double zJD_v1v2_Z = p2.z - p1.z;//向量p1p2  Z轴坐标
            double xJD_v3v4_X = p4.x - p3.x;//向量 v3v4 X轴坐标
            double yJD_v3v4_Y = p4.y - p3.y;//向量 v3v4  Y轴坐标
            double zJD_v3v4_Z = p4.z - p3.z;//向量 v3v4  Z轴坐标
            double t = 1;
            // Axes are checked in x, y, z order, and the first axis where exactly one direction
            // has a zero component picks the branch. The line with the zero component sits at a
            // fixed coordinate on that axis, so the other line is solved for where it reaches that
            // coordinate. Example: p1 (0,0,0), p2 (2,2,0), p3 (1,5,0), p4 (1,-5,0) give directions
            // (2,2,0) and (0,-10,0), so t = (1-0)/2 = 0.5 and the result is (1,1,0).
            if ((xJD_v1v2_X != 0 && xJD_v3v4_X == 0) || (xJD_v1v2_X == 0 && xJD_v3v4_X != 0))
            {
                //表示X轴值两个值只有一个为零值，
                if (xJD_v3v4_X == 0)
                {   //如果是u0,那么固定是 x = p3.x，带入到直线向量方程中求解得y z为交点p

                    t = (p3.x - p1.x) / xJD_v1v2_X;
                    yx1_x = (float)(p1.x + t * xJD_v1v2_X);
                    yx1_y = (float)(p1.y + t * yJD_v1v2_Y);
                    yx1_z = (float)(p1.z + t * zJD_v1v2_Z);
                    vector_3_result = new Vector3(yx1_x, yx1_y, yx1_z);
                    return vector_3_result;

                }
                else
                {   //如果是u0,那么固定是 x = p1.x，带入到直线向量方程中求解得y z为交点p

                    t = (p1.x - p3.x) / xJD_v3v4_X;
                    yx1_x = (float)(p3.x + t * xJD_v3v4_X);
                    yx1_y = (float)(p3.y + t * yJD_v3v4_Y);
                    yx1_z = (float)(p3.z + t * zJD_v3v4_Z);
                    vector_3_result = new Vector3(yx1_x, yx1_y, yx1_z);
                    return vector_3_result;
                }
            }
            else if ((yJD_v1v2_Y != 0 && yJD_v3v4_Y == 0) || (yJD_v1v2_Y == 0 && yJD_v3v4_Y != 0))
            {
                if (yJD_v3v4_Y == 0)
                {     //如果是u0,那么固定是 y = p3.y，带入到直线向量方程中求解得x z为交点p
                    t = (p3.y - p1.y) / yJD_v1v2_Y;
                    yx1_x = (float)(p1.x + t * xJD_v1v2_X);
                    yx1_y = (float)(p1.y + t * yJD_v1v2_Y);
                    yx1_z = (float)(p1.z + t * zJD_v1v2_Z);
                    vector_3_result = new Vector3(yx1_x, yx1_y, yx1_z);
                    return vector_3_result;

                }
                else
                {   //如果是u0,那么固定是 y = p1.y，带入到直线向量方程中求解得x z为交点p
                    t = (p1.y - p3.y) / yJD_v3v4_Y;
                    yx1_x = (float)(p3.x + t * xJD_v3v4_X);
                    yx1_y = (float)(p3.y + t * yJD_v3v4_Y);
                    yx1_z = (float)(p3.z + t * zJD_v3v4_Z);
                    vector_3_result = new Vector3(yx1_x, yx1_y, yx1_z);
                    return vector_3_result;
                }
            }
            else if ((zJD_v1v2_Z != 0 && zJD_v3v4_Z == 0) || (zJD_v1v2_Z == 0 && zJD_v3v4_Z != 0))
            {
                if (zJD_v3v4_Z == 0)
                {
                    //如果是u0,那么固定是 z = p3.z，
                    t = (p3.z - p1.z) / zJD_v1v2_Z;
                    yx1_x = (float)(p1.x + t * xJD_v1v2_X);
                    yx1_y = (float)(p1.y + t * yJD_v1v2_Y);
                    yx1_z = (float)(p1.z + t * zJD_v1v2_Z);
                    vector_3_result = new Vector3(yx1_x, yx1_y, yx1_z);
                    return vector_3_result;
                }
                else
                {   //如果是u0,那么固定是 z = p1.z，
                    t = (p1.z - p3.z) / zJD_v3v4_Z;
                    yx1_x = (float)(p3.x + t * xJD_v3v4_X);
                    yx1_y = (float)(p3.y + t * yJD_v3v4_Y);
                    yx1_z = (float)(p3.z + t * zJD_v3v4_Z);
                    vector_3_result = new Vector3(yx1_x, yx1_y, yx1_z);
                    return vector_3_result;
                }

            }
            else
            {
                // 各轴方向分量同为零或同不为零时，
                // 求两直线的交点，此时用两个轴的分量求解
                if (xJD_v1v2_X != 0 && xJD_v3v4_X != 0 && yJD_v1v2_Y != 0 && yJD_v3v4_Y != 0)
                {
                    //xy
                    double tempt = (p3.x * yJD_v3v4_Y - p3.y * xJD_v3v4_X - yJD_v3v4_Y * p1.x + xJD_v3v4_X * p1.y);
                    double tempb = (xJD_v1v2_X * yJD_v3v4_Y - yJD_v1v2_Y * xJD_v3v4_X);
                    t = tempt / tempb;
                    yx1_x = (float)(p1.x + t * xJD_v1v2_X);
                    yx1_y = (float)(p1.y + t * yJD_v1v2_Y);
                    yx1_z = (float)(p1.z + t * zJD_v1v2_Z);
                    vector_3_result = new Vector3(yx1_x, yx1_y, yx1_z);
                    return vector_3_result;
                }
                else if (xJD_v1v2_X != 0 && xJD_v3v4_X != 0 && zJD_v1v2_Z != 0 && zJD_v3v4_Z != 0)
                {
                    //xz
                    double tempt = (p3.x * zJD_v3v4_Z - p3.z * xJD_v3v4_X - zJD_v3v4_Z * p1.x + xJD_v3v4_X * p1.z);
                    // Reached when the y components are zero on both lines; this is the same
                    // cross-product solve using x and z.
                    double tempb = (xJD_v1v2_X * zJD_v3v4_Z - zJD_v1v2_Z * xJD_v3v4_X);
                    t = tempt / tempb;
                    yx1_x = (float)(p1.x + t * xJD_v1v2_X);
                    yx1_y = (float)(p1.y + t * yJD_v1v2_Y);
                    yx1_z = (float)(p1.z + t * zJD_v1v2_Z);
                    vector_3_result = new Vector3(yx1_x, yx1_y, yx1_z);
                    return vector_3_result;
                }
                else if (yJD_v1v2_Y != 0 && yJD_v3v4_Y != 0 && zJD_v1v2_Z != 0 && zJD_v3v4_Z != 0)
                {
                    //yz
                    double tempt = (p3.y * zJD_v3v4_Z - p3.z * yJD_v3v4_Y - zJD_v3v4_Z * p1.y + yJD_v3v4_Y * p1.z);
                    // Reached when the x components are zero on both lines; the solve uses y and
                    // z.
                    double tempb = (yJD_v1v2_Y * zJD_v3v4_Z - zJD_v1v2_Z * yJD_v3v4_Y);
                    t = tempt / tempb;
                    yx1_x = (float)(p1.x + t * xJD_v1v2_X);
                    yx1_y = (float)(p1.y + t * yJD_v1v2_Y);
                    yx1_z = (float)(p1.z + t * zJD_v1v2_Z);
                    vector_3_result = new Vector3(yx1_x, yx1_y, yx1_z);
                    return vector_3_result;
                }
                else
                {
                    //无法求得交点时返回零向量
                    vector_3_result = Vector3.zero;
                    return vector_3_result;
                }
            }
        }

        #endregion

        #region  CalPlaneLineIntersectPoint
        /// <summary>
        /// 计算平面与直线的交点
        /// </summary>
        /// <param name="planeVector">平面法向量</param>
        /// <param name="planePoint">平面上的点</param>
        /// <param name="lineVector">直线方向</param>
        /// <param name="linePoint">直线上一点</param>
        /// <param name="crossPoint">交点</param>
        /// <returns>是否相交</returns>
        public static bool CalPlaneLineIntersectPoint(Vector3 planeVector, Vector3 planePoint, Vector3 lineVector, Vector3 linePoint, out Vector3 crossPoint)
        {
            // A near-zero dot product means the line direction is perpendicular to the plane
            // normal. The line then runs parallel to the plane or lies in it, so there is no
            // single crossing point.
            if (Mathf.Approximately(Vector3.Dot(planeVector, lineVector), 0))
            {
                crossPoint = Vector3.zero;
                return false;
            }

            // t counts how many lineVector lengths separate linePoint from the plane. Example:
            // normal (0,1,0), planePoint (0,2,0), lineVector (0,1,0) and linePoint (0,0,0) give t
            // = 2/1 = 2 and crossPoint (0,2,0).
            var t = Vector3.Dot(planePoint - linePoint, planeVector) / Vector3.Dot(lineVector, planeVector);
            crossPoint = t * lineVector + linePoint;
            return true;
        }
        #endregion

        /// <summary>
        /// Reads four two-digit hex pairs starting at index 1, so the first character (such as '#')
        /// is skipped and the string needs at least nine characters; Substring throws on a shorter
        /// one. Each pair is divided by 255, so "#FF800040" gives r 1, g about 0.502, b 0 and a
        /// about 0.251.
        /// </summary>
        public static Color ParseHexstringToColor(string ColorHex)
        {
            //convert color
            float r = int.Parse(ColorHex.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier) / 255f;
            float g = int.Parse(ColorHex.Substring(3, 2), System.Globalization.NumberStyles.AllowHexSpecifier) / 255f;
            float b = int.Parse(ColorHex.Substring(5, 2), System.Globalization.NumberStyles.AllowHexSpecifier) / 255f;
            float a = int.Parse(ColorHex.Substring(7, 2), System.Globalization.NumberStyles.AllowHexSpecifier) / 255f;
            Color color = new Color(r, g, b, a);
            return color;
        }
    }
}
