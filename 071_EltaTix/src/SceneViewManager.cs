/*
 * Each frame in Edit state, keeps the main camera's vertical field of view wide enough that a 16:9
 * view fits on screens narrower than 16:9, recomputing only when the screen size changes. Outside
 * Edit it restores OriFov and clears the stored size so the next Edit frame recomputes.
 */
using UnityEngine;
using BasicOperation;
using SylaTec;
using CameraManager = SylaTec.CameraManager;

namespace EltaTix
{
    public class SceneViewManager : MonoSingletonBase<SceneViewManager>
    {
        float widthRatio = 16f;
        float heightRatio = 9f;

        float lastScreenHeight = 0;
        float lastScreenHeightRatio = 0;
        float lastScreenWidth = 0;

        public float OriFov = 60;
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {

        }


        private void Update()
        {

            CaculateViewport();
        }

        void CaculateViewport()
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                float screenHeight = Screen.height;
                float screenWidth = Screen.width;

                // lastScreenHeightRatio is the height a 16:9 area would have: at 1280x1024 it is
                // 1280·9/16 = 720; at 16:9 or wider it is the screen height.
                if (screenWidth / screenHeight < widthRatio / heightRatio)
                {
                    lastScreenHeightRatio = screenWidth * heightRatio / widthRatio;
                }
                else
                {
                    lastScreenHeightRatio = screenHeight;
                }
                if (lastScreenHeight != screenHeight || lastScreenWidth != screenWidth)
                {
                    Camera cam = CameraManager.MainCamera;
                    Rect rect = new Rect(0, 0, 1f, 1f);
                    cam.rect = rect;
                    cam.ResetProjectionMatrix();

                    // Scales the tangent by screen height over the 16:9 height. On a 16:9 or wider
                    // screen the ratio is 1, giving 2·atan(tan(OriFov / 2)) = OriFov.
                    var halfFovTan = (screenHeight / lastScreenHeightRatio) * Mathf.Tan(OriFov * 0.5f * Mathf.PI / 180);

                    // For 1280x1024 with OriFov 60: 1024/720 ≈ 1.422, times tan 30° ≈ 0.821, atan
                    // ≈ 39.4°, so the field of view becomes about 78.8°.
                    var newFov = 2 * Mathf.Atan(halfFovTan) * 180 / Mathf.PI;

                    cam.fieldOfView = newFov;

                    lastScreenWidth = screenWidth;
                    lastScreenHeight = screenHeight;
                }
            }
            else
            {
                CameraManager.MainCamera.fieldOfView = OriFov;
                lastScreenWidth = 0f;
                lastScreenHeight = 0f;
            }

        }
    }
}
