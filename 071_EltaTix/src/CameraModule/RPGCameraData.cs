/*
 * Holds third-person camera tuning values and fills them from a JSON file. Parse reads the file
 * directly on Windows, returning silently when it is missing, and through a synchronous loader on
 * other platforms. It then copies each field whose name appears as a top-level key. Absent keys
 * leave the field unchanged, so values set before Parse survive, and empty content leaves every
 * field as it was.
 */
using SylaTec;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;

namespace EltaTix.CameraModule
{
    /// <summary>
    /// The JSON keys must match these field names, because Parse looks each one up with nameof.
    /// </summary>
    public class RPGCameraData
    {
        public float DistanceMax;                       /// 相机观察半径
        public float MouseSpeed;                        /// 鼠标左右(左右拉动鼠标,屏幕上的水平方向)
        public float MouseScroll;                       /// 鼠标滚轮灵敏度(屏幕上下方向)
        public float MouseSmoothingFactor;              /// 异常: MouseSmoothingFactor*4(越大相机运动轨迹越平滑, delta^2/factor).
        public float CamDistanceSpeed;                  /// 异常: Clamp(time*CamDistanceSpeed)(小数)；整数会有不平滑的效果.
        public float CamBottomDistance;                 /// 摄像机距地面的距离(比如地图为0,但是摄像机是从两米高度开始)
        public float FirstPersonThreshold;              /// 第三人称拉到接近第一人称角色模型旋转问题(解决小于此值时两种相机切换)
        public float CharacterFadeThreshold;            /// 第三人称下遮挡角色效果的灵敏度

        /// <summary>
        /// 解析json文件,取出需要的字段.
        /// </summary>
        /// <param name="path">json文件的全路径</param>
        public void Parse(string path)
        {
            string json = string.Empty;

            // On Windows the path is a plain file path; a missing file returns before anything is
            // read.
            if (PlatformUtility.IsWindows)
            {
                if (!File.Exists(path))
                {
                    return;
                }

                json = File.ReadAllText(path);
            }
            else
            {
                // Other platforms load through WWWUtility, so the path there is passed to that
                // loader rather than checked with File.Exists.
                json = WWWUtility.LoadTextSync(path);
            }

            // Empty content, on either branch, returns with all fields unchanged.
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            // JObject.Parse throws when the text is not valid JSON or its root is not an object;
            // that exception is not caught here.
            JObject jObj = JObject.Parse(json);
            if (jObj != null)
            {
                JToken jToken = null;

                // Every field follows the same pattern: it is assigned only when its key is
                // present, and the token is converted to float.
                if (jObj.TryGetValue(nameof(DistanceMax), out jToken))
                {
                    // A value that cannot be read as a float throws and stops the loop, leaving
                    // earlier fields set and later ones unchanged.
                    DistanceMax = jToken.Value<float>();
                }

                if (jObj.TryGetValue(nameof(MouseSpeed), out jToken))
                {
                    MouseSpeed = jToken.Value<float>();
                }

                if (jObj.TryGetValue(nameof(MouseScroll), out jToken))
                {
                    MouseScroll = jToken.Value<float>();
                }

                if (jObj.TryGetValue(nameof(MouseSmoothingFactor), out jToken))
                {
                    MouseSmoothingFactor = jToken.Value<float>();
                }

                if (jObj.TryGetValue(nameof(CamDistanceSpeed), out jToken))
                {
                    CamDistanceSpeed = jToken.Value<float>();
                }

                if (jObj.TryGetValue(nameof(CamBottomDistance), out jToken))
                {
                    CamBottomDistance = jToken.Value<float>();
                }

                if (jObj.TryGetValue(nameof(FirstPersonThreshold), out jToken))
                {
                    FirstPersonThreshold = jToken.Value<float>();
                }

                if (jObj.TryGetValue(nameof(CharacterFadeThreshold), out jToken))
                {
                    CharacterFadeThreshold = jToken.Value<float>();
                }
            }
        }
    }
}
