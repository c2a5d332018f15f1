/*
 * Scales and places this object as a camera-facing background that covers one word cloud root's
 * area on screen. SetRoot stores the root and fits it at once. LateUpdate refits it every frame
 * after other updates, so it follows any movement of the camera or the cloud.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.WordCloud
{
    /// <summary>
    /// 背景
    /// </summary>
    class WordCloudBG : MonoBehaviour
    {
        ItemWordCloud _itemWordCloud = null;
        [System.NonSerialized]
        List<GameObject> _objs = null;

        /// <summary>
        /// 设置根物体
        /// </summary>
        public void SetRoot(ItemWordCloud itemWordCloud)
        {
            _itemWordCloud = itemWordCloud;
            // With a null item or root, _objs is cleared and FitCamera does nothing until a
            // valid root is set.
            if (_itemWordCloud != null && _itemWordCloud.Root != null)
            {
                _objs = new List<GameObject>(1);
                _objs.Add(_itemWordCloud.Root);
            }
            else
            {
                _objs = null;
            }
            FitCamera();
        }

        private void LateUpdate()
        {
            FitCamera();
        }

        /// <summary>
        /// 填充摄像机
        /// </summary>
        public void FitCamera()
        {
            if (_objs != null)
            {
                // w and h are treated as pixels, since they are multiplied by world units per
                // pixel below.
                ScreenRect screenRect = BoundsUtility.GetGizmo2DBounds(_objs, false);
                float w = screenRect.width;
                float h = screenRect.height;

                // 摄像机中心点与文字云在同一个平面
                if (Tools.CalPlaneLineIntersectPoint(Tools.GetCamera().transform.forward, Tools.GetCamera().transform.position, Tools.GetCamera().transform.forward, _objs[0].transform.position, out Vector3 point))
                {
                    Vector3 ts = _itemWordCloud.Root.transform.lossyScale;
                    float sphereZ = _itemWordCloud.radius * ts.z;
                    // point is the root projected onto the camera's own plane, so its distance to
                    // the root is the root's depth. Adding radius times the root's z scale pushes
                    // the background further back: depth 10, radius 2 and scale 1 give 12.
                    float distance = Vector3.Distance(point, _objs[0].transform.position) + sphereZ;
                    Vector3[] pos = GetCorners(Tools.GetCamera(), distance);

                    float distanceX = Vector3.Distance(pos[0], pos[1]);
                    float distanceY = Vector3.Distance(pos[0], pos[2]);
                    // These are world units per screen pixel at that depth: an FOV of 60 at
                    // distance 10 gives a frame height near 11.55, or about 0.0107 per pixel on a
                    // 1080-pixel-high screen.
                    float rateX = distanceX / UnityEngine.Screen.width;
                    float rateY = distanceY / UnityEngine.Screen.height;
                    float sizeX = rateX * w;
                    float sizeY = rateY * h;
                    transform.localScale = new Vector3(sizeX / ts.x, sizeY / ts.y, 1);

                    float x = rateX * screenRect.middleCenter.x;
                    float y = rateY * screenRect.middleCenter.y;
                    // The position starts at the bottom-left corner and moves right by x and up by
                    // y, so middleCenter is read as pixels from the screen's bottom-left.
                    transform.position = pos[2] + (pos[1] - pos[0]).normalized * x + (pos[0] - pos[2]).normalized * y;
                    // Matching the camera's rotation keeps the object parallel to the camera
                    // frame.
                    transform.rotation = Tools.GetCamera().transform.rotation;
                }
            }
        }

        /// <summary>
        /// 计算一定到摄像机距离对应平面的四个顶点 左上 右上 左下 右下
        /// </summary>
        /// <param name="camera">摄像机</param>
        /// <param name="distance">距离</param>
        Vector3[] GetCorners(Camera camera, float distance)
        {
            // fieldOfView is vertical in Unity, so the half height comes from it and the half
            // width from aspect. FitCamera takes corners 0 to 1 as the width and corners 0 to 2 as
            // the height.
            Vector3[] corners = new Vector3[4];

            // 计算forward方向上的 到摄像机distance距离的 平面的一半宽度
            float halfFOV = (camera.fieldOfView * 0.5f) * Mathf.Deg2Rad;  // 一半视域角度
            float aspect = camera.aspect;  // 纵横比

            float height = distance * Mathf.Tan(halfFOV); // 根据正切函数 求出对边，即以distance为相邻边的一半高度
            float width = height * aspect; // 进一步求出新的一半宽度

            // 依次为 左上 右上 左下 右下
            Transform cameraTransform = camera.transform;
            corners[0] = cameraTransform.position - cameraTransform.right * width;
            corners[0] += cameraTransform.up * height;
            corners[0] += cameraTransform.forward * distance;

            corners[1] = cameraTransform.position + cameraTransform.right * width;
            corners[1] += cameraTransform.up * height;
            corners[1] += cameraTransform.forward * distance;

            corners[2] = cameraTransform.position - cameraTransform.right * width;
            corners[2] -= cameraTransform.up * height;
            corners[2] += cameraTransform.forward * distance;

            corners[3] = cameraTransform.position + cameraTransform.right * width;
            corners[3] -= cameraTransform.up * height;
            corners[3] += cameraTransform.forward * distance;

            return corners;
        }
    }
}
