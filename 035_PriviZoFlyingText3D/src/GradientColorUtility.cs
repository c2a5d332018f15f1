/*
 * Renders a linear gradient into a texture. For each pixel, its distance from a start line is
 * divided by the largest distance in the area, giving a position from 0 to 1. That position picks
 * the two surrounding colour stops, and the pixel colour is interpolated between them. Finished
 * textures are cached in GradientTexturePool and matched by gradient content.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    public class GradientColorUtility
    {
        /// <summary>
        /// The cache key is the gradient alone. angleOffset, width and height only take effect when
        /// no equal gradient is cached yet.
        /// </summary>
        public static Texture2D GetLinearGradientColorTexture(GradientColor gradientColor, float angleOffset, int width, int height)
        {
            if (!(gradientColor != null && gradientColor.aperture != null && width > 0 && height > 0))
            {
                Log.LogError("Some param are error.");
                return null;
            }
            // Sorts the caller's stop list in place by position; GetGradientAperture depends on
            // this order.
            gradientColor.aperture.Sort((a, b) => { return a.position.CompareTo(b.position); });
            Texture2D texture = GradientTexturePool.Get(gradientColor);
            if(texture == null)
            {
                texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
                float angle                   = gradientColor.angle + angleOffset;
                Vector3 vecStart;
                Vector3 vecEnd;
                float gradientMaxDistance;
                CalcLinearGradientColorData(texture.width, texture.height, angle, out vecStart, out vecEnd, out gradientMaxDistance);
                for (int x = 0; x < texture.width; ++x)
                {
                    for (int y = 0; y < texture.height; ++y)
                    {
                        // Example: angle 0 on a 100x50 area puts the start line at x = 0 and the
                        // maximum distance at 100, so the pixel at x = 25 gets position 0.25. At
                        // angle 0 the gradient runs left to right.
                        float gradientPosition = MathfHelper.DisPoint2Line(new Vector3(x, y, 0f), vecStart, vecEnd) / gradientMaxDistance;
                        GradientAperture minAperture;
                        GradientAperture maxAperture;
                        if (GetGradientAperture(gradientColor.aperture, gradientPosition, out minAperture, out maxAperture))
                        {
                            float lerp = 0;
                            // Both bounding stops are the same stop at the ends of the range; lerp
                            // stays 0 there so there is no division by zero.
                            if(!Mathf.Approximately(minAperture.position, maxAperture.position))
                            {
                                lerp = (gradientPosition - minAperture.position) / (maxAperture.position - minAperture.position);
                            }
                            texture.SetPixel(x, y, Color32.Lerp(minAperture.color, maxAperture.color, lerp));
                        }
                        else
                        {
                            // White is only reached when the gradient has no stops.
                            texture.SetPixel(x, y, Color.white);
                        }
                    }
                }
                texture.Compress(true);
                texture.Apply();
                GradientTexturePool.Add(gradientColor, texture);
            }
            return texture;
        }

        /// <summary>
        /// Normalises the angle to [0, 360) and picks one of four cases. Each case sets v1 at a
        /// corner of the area and v2 so that the line through them runs at the angle. The maximum
        /// distance is then measured from the opposite corner. Example: 90 degrees on height 50
        /// gives a horizontal line along y = 50 with maximum distance 50. Top rows then get
        /// position 0 and the bottom row position 1.
        /// </summary>
        internal static void CalcLinearGradientColorData(float areaWidth, float areaHeight, float angle, out Vector3 v1, out Vector3 v2, out float gradientMaxDistance)
        {
            angle               = Angle360(angle);
            v1                  = new Vector3();
            v2                  = new Vector3();
            gradientMaxDistance = 1f;
            if (angle < 90)
            {
                v1 = new Vector3(0, areaHeight);
                v2 = new Vector3(-Mathf.Tan(angle * Mathf.Deg2Rad) * areaHeight, 0);
                gradientMaxDistance = MathfHelper.DisPoint2Line(new Vector3(areaWidth, 0), v1, v2);
            }
            else if (angle < 180)
            {
                v1 = new Vector3(areaWidth, areaHeight);
                v2 = new Vector3(0, areaHeight + Mathf.Tan((angle - 90) * Mathf.Deg2Rad) * areaWidth);
                gradientMaxDistance = MathfHelper.DisPoint2Line(new Vector3(0, 0), v1, v2);
            }
            else if (angle < 270)
            {
                v1 = new Vector3(areaWidth, 0);
                v2 = new Vector3(areaWidth + Mathf.Tan((angle - 180) * Mathf.Deg2Rad) * areaHeight, areaHeight);
                gradientMaxDistance = MathfHelper.DisPoint2Line(new Vector3(0, areaHeight), v1, v2);
            }
            else if (angle < 360)
            {
                v1 = new Vector3(0, 0);
                v2 = new Vector3(areaWidth, -Mathf.Tan((angle - 270) * Mathf.Deg2Rad) * areaWidth);
                gradientMaxDistance = MathfHelper.DisPoint2Line(new Vector3(areaWidth, areaHeight), v1, v2);
            }
        }

        /// <summary>
        /// Finds the first stop whose position is at least the given value and pairs it with the
        /// stop before it. Example with stops red at 0.2 and blue at 0.8: 0.5 gives red to blue
        /// with lerp 0.5, 0.1 gives red for both, and 0.9 falls past every stop and takes blue for
        /// both. Returns false only for an empty list.
        /// </summary>
        static bool GetGradientAperture(List<GradientAperture> aperture, float gradientPosition, out GradientAperture minAperture, out GradientAperture maxAperture)
        {
            minAperture     = null;
            maxAperture     = null;
            for (int i = 0; i < aperture.Count; ++i)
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
            if (minAperture == null || maxAperture == null)
            {
                if (aperture.Count > 0)
                {
                    minAperture = maxAperture = aperture[aperture.Count - 1];
                }
            }
            return minAperture != null && maxAperture != null;
        }

        /// <summary>
        /// Shifts by 360 once per call and recurses until the value lies in [0, 360). Example: -450
        /// becomes -90 and then 270.
        /// </summary>
        static float Angle360(float angle)
        {
            if (angle < 0)
            {
                angle += 360;
            }
            else if (angle >= 360)
            {
                angle -= 360;
            }
            if (angle >= 0f && angle < 360f)
            {
                return angle;
            }
            return Angle360(angle);
        }
    }
}
