/*
 * Checks that FitInCamera places its object in front of the main camera at 0.9 of the far plane,
 * turned the way the camera faces and scaled to fill the view at that distance. It then checks
 * that the object keeps doing so after the camera moves and turns.
 */
using ImageBgComponent;
using UnityEngine;
using Xunit;

namespace Tests.ImageBg
{
    public class FitInCameraTests
    {
        [Fact]
        public void BackdropFillsTheMainCameraViewNearItsFarPlaneAndFollowsTheCamera()
        {
            // The MainCamera tag makes this the scene's Camera.main. The 60 degree field of view
            // and the 1000 far plane give the numbers asserted below.
            var cameraObject = new GameObject("Backdrop Camera", typeof(Camera)) { tag = "MainCamera" };
            Camera camera = cameraObject.GetComponent<Camera>();
            camera.fieldOfView = 60;
            camera.farClipPlane = 1000;
            var backdrop = new GameObject("Backdrop");
            try
            {
                backdrop.AddComponent<FitInCamera>();
                PlayerLoopHost.RunFrame();

                // 0.9 of the far plane, facing as the camera does, the window's width to height.
                float height = 2 * 900 * Mathf.Tan(30 * Mathf.Deg2Rad);
                Assert.True(Vector3.Distance(new Vector3(0, 0, 900), backdrop.transform.position) < 0.01f);
                // Half the 60 degree field of view gives a height of 1800 × tan 30° ≈ 1039.2. The
                // width is that height times the screen's width over its height.
                Assert.True(Mathf.Abs(height - backdrop.transform.localScale.y) < 0.01f);
                Assert.True(Mathf.Abs(height * Screen.width / Screen.height - backdrop.transform.localScale.x) < 0.01f);

                // Moving the camera to x 5 and turning it 90 degrees about y points it along +x.
                // The backdrop should then sit at 5 + 900 = 905 on x and face right.
                cameraObject.transform.position = new Vector3(5, 0, 0);
                cameraObject.transform.rotation = Quaternion.Euler(0, 90, 0);
                PlayerLoopHost.RunFrame();

                Assert.True(Vector3.Distance(new Vector3(905, 0, 0), backdrop.transform.position) < 0.01f);
                Assert.True(Vector3.Distance(Vector3.right, backdrop.transform.forward) < 0.001f);
            }
            finally
            {
                // Both objects are destroyed even on failure, so no stray main camera is left for
                // later tests.
                Object.DestroyImmediate(backdrop);
                Object.DestroyImmediate(cameraObject);
            }
        }
    }
}
