/*
 * Sets a word cloud's radius from how wide the main camera's view is at the cloud's distance,
 * scaled into the current page's units.
 */
using PriviZo.WordCloud;
using UnityEngine;

namespace EltaTix {
    class WordCloudUtility {
        public const float DEFAULT_RADIUS = 10;
        public static void CalcWordCloudRadius(ItemWordCloud itemWordCloud) {
            // Uses the scene track's camera position for the current page when one exists,
            // otherwise the main camera's own position.
            Vector3 cameraPos = SylaTec.CameraManager.MainCamera.transform.position;
            if (GalroRo.FileManager.Instance.CurrentFile!=null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null) {
                var track = SylaTec.SceneTrackController.Instance.GetSceneTrackByPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                if(track != null) {
                    cameraPos = track.GetCameraPos();
                }
            }
            Vector3 out_pos;
            // If no intersection point is found, the radius keeps its old value.
            if (BasicOperation.MathfHelper.CalPlaneLineIntersectPoint(SylaTec.CameraManager.MainCamera.transform.forward, cameraPos, SylaTec.CameraManager.MainCamera.transform.forward, itemWordCloud.Root.transform.position, out out_pos)) {
                float hypotenuse = Vector3.Distance(out_pos, itemWordCloud.Root.transform.position);
                Vector3[] points = SylaTec.Tools.GetCorners(SylaTec.CameraManager.MainCamera.transform, 
                    SylaTec.CameraManager.MainCamera.fieldOfView,
                    SylaTec.CameraManager.MainCamera.aspect,
                    hypotenuse);
                float distance = Vector3.Distance(points[0], points[2]);
                //World距离转换成unit距离
                float unitDistance = 0.0f;
                if(GalroRo.FileManager.Instance.CurrentFile!=null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null) {
                    unitDistance = GalroRo.FileManager.Instance.CurrentFile.CurrentPage.Root.transform.lossyScale.y;
                }

                // Falls back to a fixed scale when there is no page or its y scale is not
                // positive, so the division below never divides by zero.
                if(unitDistance <= 0.0f) {
                    unitDistance = 0.00182f;
                }

                // Example: distance 20 and page scale 0.5 give 20 * 0.25 / 0.5 * 0.8 = 8.
                itemWordCloud.ItemData.Radius = distance * 0.25f / unitDistance *  0.8f;
            }
        }
    }
}
