/*
 * Static helpers for the word cloud: a cached camera that callers can replace, a line–plane
 * intersection, and a brightness shift that returns an opaque Color32. WordCloudBG uses the camera
 * and the intersection to place its background each frame.
 */
using UnityEngine;

namespace PriviZo.WordCloud
{
    /// <summary>
    /// 工具类
    /// </summary>
    class Tools
    {
        static Camera _mainCamera = null;

        /// <summary>
        /// 获取摄像机
        /// </summary>
        public static Camera GetCamera()
        {
            // Camera.main is looked up only while the cache is null; after SetCamera, the given
            // camera is returned instead.
            if (_mainCamera == null)
            {
                _mainCamera = Camera.main;
            }
            return _mainCamera;
        }
        /// <summary>
        /// 设置摄像机
        /// </summary>
        /// <param name="camera">摄像机</param>
        public static void SetCamera(Camera camera)
        {
            _mainCamera = camera;
        }

        /// <summary>
        /// 计算平面与直线的交点
        /// </summary>
        /// <param name="planeVector">平面的法向量</param>
        /// <param name="planePoint">平面过的一个点</param>
        /// <param name="lineVector">直线方向向量</param>
        /// <param name="linePoint">直线过的一个点</param>
        /// <param name="crossPoint">交点</param>
        public static bool CalPlaneLineIntersectPoint(Vector3 planeVector, Vector3 planePoint, Vector3 lineVector, Vector3 linePoint, out Vector3 crossPoint)
        {
            // A zero dot product means the line is parallel to the plane, so there is no single
            // crossing and false is returned.
            if (Mathf.Approximately(Vector3.Dot(planeVector, lineVector), 0))
            {
                crossPoint = Vector3.zero;
                return false;
            }

            // With a unit-length lineVector, d is the signed distance along the line: a plane with
            // normal (0,0,1) through (0,0,10), and a line from the origin along (0,0,1), give d =
            // 10 and crossPoint (0,0,10).
            float d = Vector3.Dot(planePoint - linePoint, planeVector) / Vector3.Dot(lineVector, planeVector);
            crossPoint = d * lineVector.normalized + linePoint;
            return true;
        }

        /// <summary>
        /// 浅色-15% 浅色-25% 浅色-35% 浅色-50% 浅色-75% 深色-25% 深色-50% 深色-75%
        /// </summary>
        public static Color32 ChangeColorBrightness(Color color, float correctionFactor)
        {
            float red = color.r * 255;
            float green = color.g * 255;
            float blue = color.b * 255;

            // Negative factors scale each channel toward 0 (-0.25 turns 200 into 150); positive
            // ones move each channel that fraction of the way toward 255 (0.5 turns 100 into
            // 177.5, which the byte cast makes 177).
            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                red = (255 - red) * correctionFactor + red;
                green = (255 - green) * correctionFactor + green;
                blue = (255 - blue) * correctionFactor + blue;
            }

            // Clamping catches factors outside -1..1, such as -1.5, which makes the multiplier
            // negative.
            if (red < 0)
                red = 0;
            if (red > 255)
                red = 255;

            if (green < 0)
                green = 0;
            if (green > 255)
                green = 255;

            if (blue < 0)
                blue = 0;
            if (blue > 255)
                blue = 255;

            // The input alpha is ignored, so the result is always opaque.
            return new Color32((byte)red, (byte)green, (byte)blue, (byte)255);
        }
    }
}
