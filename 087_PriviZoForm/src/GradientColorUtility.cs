/*
 * Paints linear gradients into textures. GetLinearGradientColorTexture sorts the stops and asks
 * GradientTexturePool for a texture with an equal gradient and size. On a miss it scales each
 * pixel's distance from a reference line to 0..1 and interpolates between the stops around that
 * value. CalcLinearGradientColorData derives the line and the scale from the angle,
 * GetGradientAperture finds the surrounding stops, and DisPoint2Line measures the distance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace PriviZo.Form
{
	public class GradientColorUtility
	{
        /// <summary>
        /// 获取里加近色的Texture
        /// </summary>
        /// <param name="angleOffset">醉到旋转角度，主要是方便计算逆时针旋转的度数为正值</param>
        public static Texture2D GetLinearGradientColorTexture(GradientColor gradientColor, float angleOffset = 0, int width = 256, int height = 256)
        {
            // A null gradient or stop list, or a width or height of zero or less, logs an error
            // and returns null.
            if (!(gradientColor != null && gradientColor.aperture != null && width > 0 && height > 0))
            {
                Debug.LogError("Some param are error.");
                return null;
            }
            // Sorts the caller's list in place. GetGradientAperture needs this order for its scan,
            // and it puts the stops of each pool key in position order for Equal.
            gradientColor.aperture.Sort((a, b) => a.position.CompareTo(b.position));

            // The pool matches on angle, stops and size. The key is a copy whose angle includes
            // angleOffset, so the angle the texture is painted at is the one matched.
            GradientColor poolKey = gradientColor.Clone() as GradientColor;
            poolKey.angle += angleOffset;
            Texture2D texture = GradientTexturePool.Get(poolKey, width, height);
            if (texture == null)
            {
                texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
                float angle = gradientColor.angle + angleOffset;

                Vector3 v1, v2;
                float gradientMaxDistance;
                // At angle 0, v1 is (0,height) and v2 is (0,0), which is the left edge, and the
                // scale is the width. On a texture 256 pixels wide, column i gets position i/256,
                // from 0 at the left to about 0.996 at the right.
                CalcLinearGradientColorData(texture.width, texture.height, angle, out v1, out v2, out gradientMaxDistance);
                for (int i = 0; i < texture.width; i++)
                {
                    for (int j = 0; j < texture.height; j++)
                    {
                        var gradientPosition = DisPoint2Line(new Vector3(i, j, 0), v1, v2) / gradientMaxDistance;
                        GradientAperture minAperture, maxAperture;
                        // This fails only for an empty stop list, and such a pixel is painted
                        // white.
                        if (GetGradientAperture(gradientColor.aperture, gradientPosition, out minAperture, out maxAperture))
                        {
                            float lerpTime = 0;
                            // When both stops sit at the same position, for example a position
                            // below the first stop that maps both ends to that stop, lerpTime
                            // stays 0 instead of dividing by zero.
                            if (!Mathf.Approximately(minAperture.position, maxAperture.position))
                            {
                                // With stops at 0.2 and 0.6 and a position of 0.5, lerpTime is 0.3
                                // / 0.4 = 0.75.
                                lerpTime = (gradientPosition - minAperture.position) / (maxAperture.position - minAperture.position);
                            }
                            texture.SetPixel(i, j, Color32.Lerp(minAperture.color, maxAperture.color, lerpTime));
                        }
                        else
                        {
                            texture.SetPixel(i, j, Color.white);
                        }
                    }
                }
                // Compress(true) asks for high quality compression, and Apply then uploads the
                // finished pixels.
                texture.Compress(true);
                texture.Apply();
                // The copy becomes the key, so a later edit of the caller's gradient does not
                // change which lookups hit this entry.
                GradientTexturePool.Add(poolKey, texture);
            }
            return texture;
        }

		/// <summary>
        /// 计算获取里加近色需要的数据
        /// </summary>
        internal static void CalcLinearGradientColorData(float areaWidth, float areaHeight, float angle, out Vector3 v1, out Vector3 v2, out float gradientMaxDistance)
        {
            // Normalizing first means the four branches cover every angle. Each branch anchors v1
            // at a different corner, tilts the line through it by the angle within that quarter
            // turn, and measures the scale to the opposite corner.
            angle = Angle360(angle);
            v1 = new Vector3();
            v2 = new Vector3();
            gradientMaxDistance = 1;
            if (angle < 90)
            {
                v1 = new Vector3(0, areaHeight);
                v2 = new Vector3(-Mathf.Tan(angle * Mathf.Deg2Rad) * areaHeight, 0);
                gradientMaxDistance = DisPoint2Line(new Vector3(areaWidth, 0), v1, v2);
            }
            else if (angle < 180)
            {
                // At angle 90 the line is the top edge and the scale is the height, so position is
                // (height - row) / height, running from near 0 at the top row to 1 at row 0.
                v1 = new Vector3(areaWidth, areaHeight);
                v2 = new Vector3(0, areaHeight + Mathf.Tan((angle - 90) * Mathf.Deg2Rad) * areaWidth);
                gradientMaxDistance = DisPoint2Line(new Vector3(0, 0), v1, v2);
            }
            else if (angle < 270)
            {
                v1 = new Vector3(areaWidth, 0);
                v2 = new Vector3(areaWidth + Mathf.Tan((angle - 180) * Mathf.Deg2Rad) * areaHeight, areaHeight);
                gradientMaxDistance = DisPoint2Line(new Vector3(0, areaHeight), v1, v2);
            }
            else if (angle < 360)
            {
                v1 = new Vector3(0, 0);
                v2 = new Vector3(areaWidth, -Mathf.Tan((angle - 270) * Mathf.Deg2Rad) * areaWidth);
                gradientMaxDistance = DisPoint2Line(new Vector3(areaWidth, areaHeight), v1, v2);
            }
        }

		/// <summary>
        /// 根据位置，获取里该位置距离的前一个GradientAperture和后一个GradientAperture
        /// </summary>
        private static bool GetGradientAperture(List<GradientAperture> aperture, float gradientPosition, out GradientAperture minAperture, out GradientAperture maxAperture)
        {
            // Expects the stops sorted by position. The first stop at or past the position becomes
            // max, and the stop before it becomes min. If that is the first stop, or if the
            // position lies past the last stop, one stop fills both roles. With stops at 0.2 and
            // 0.6, position 0.1 yields the 0.2 stop twice, and 0.8 yields the 0.6 stop twice.
            minAperture = null;
            maxAperture = null;
            for (int i = 0; i < aperture.Count; i++)
            {
                if (gradientPosition <= aperture[i].position)
                {
                    if (i == 0)
                    {
                        minAperture = aperture[i];
                    }
                    else
                    {
                        minAperture = aperture[i - 1];
                    }
                    maxAperture = aperture[i];
                    break;
                }
            }
            if ((minAperture == null || maxAperture == null) && aperture.Count > 0)
            {
                minAperture = maxAperture = aperture[aperture.Count - 1];
            }
            return minAperture != null && maxAperture != null;
        }

        /// <summary>
        /// 将角度装换为0-360的途中
        /// </summary>
        private static float Angle360(float angle)
        {
            // Moves the angle by one turn per call and recurses until it lies in [0,360), so -450
            // becomes -90 and then 270.
            if (angle < 0)
            {
                angle += 360f;
            }
            else if (angle >= 360)
            {
                angle -= 360;
            }
            if (angle >= 0 && angle < 360)
            {
                return angle;
            }
            else
            {
                return Angle360(angle);
            } 
        }

		/// <summary>
        /// 计算点到直线的距离
        /// </summary>
        private static float DisPoint2Line(Vector3 point, Vector3 linePoint1, Vector3 linePoint2)
        {
            // Uses Pythagoras: the squared offset from linePoint1, minus the squared length of its
            // projection on the line, leaves the squared perpendicular distance. The result has no
            // sign, so points on either side of the line give the same value.
            Vector3 x1 = point - linePoint1;
            Vector3 x2 = linePoint2 - linePoint1;
            Vector3 prollV = Vector3.Project(x1, x2);
            return Mathf.Sqrt(Mathf.Pow(Vector3.Magnitude(x1), 2) - Mathf.Pow(Vector3.Magnitude(prollV), 2));
        }
	}
}
