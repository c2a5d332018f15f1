/*
 * Renders this camera's view a second time through a hidden duplicate camera into a temporary
 * render texture, then blends that texture into the final image. Start builds the duplicate once.
 * Each Update keeps the duplicate's pose, field of view and texture size in step with this camera,
 * and pushes Sub and Multy into the shared material. OnRenderImage runs two material passes before
 * writing to the screen. DuplicateCamera must run before Update, since Update uses camDup and mat
 * without checking them.
 */
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    [RequireComponent(typeof(Camera))]
    public class CameraForOutLine : MonoBehaviour
    {
        GameObject camMain;
        GameObject camDup;
        RenderTexture rt;
        Material mat;


        public float Sub;
        public float Multy;
        void Start()
        {
            DuplicateCamera();
        }

        void Update()
        {

            // The duplicate is a separate root object, not a child, so its pose has to be copied
            // every frame.
            camDup.transform.position = camMain.transform.position;
            camDup.transform.rotation = camMain.transform.rotation;
            // Sub and Multy are sent every frame, so changes made in the inspector take effect at
            // once.
            mat.SetFloat("_brightSub", Sub);
            mat.SetFloat("_brightMulty", Multy);


            // Check if we need to re-initialize...
            if (thisCamera != null)
            {

                // Update the fov just in case...
                thisCamera.fieldOfView = targetCamera.fieldOfView;

                // Check if the size of our target camera has changed...
                if (!Mathf.Approximately(oldTargetCameraRect.x, targetCamera.rect.x) ||
                    !Mathf.Approximately(oldTargetCameraRect.y, targetCamera.rect.y) ||
                    !Mathf.Approximately(oldTargetCameraRect.width, targetCamera.rect.width) ||
                    !Mathf.Approximately(oldTargetCameraRect.height, targetCamera.rect.height))
                {

                    // Release the old render texture, if we have one.
                    if (rt != null)
                    {
                        // The texture came from GetTemporary, so it goes back to the pool before a
                        // new one replaces it.
                        RenderTexture.ReleaseTemporary(rt);
                    }

                    // Re-assign the target texture...
                    rt = RenderTexture.GetTemporary((int)(Screen.width * targetCamera.rect.width), (int)(Screen.height * targetCamera.rect.height), 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 4);
                    // Size follows the target viewport; for example, a 1920x1080 screen with rect
                    // width 0.5 and height 1 gives a 960x1080 texture with no depth buffer and 4x
                    // antialiasing.
                    thisCamera.targetTexture = rt;

                    // And update our cache...
                    oldTargetCameraRect = targetCamera.rect;
                }

            }

        }

        void DuplicateCamera()
        {
            mat = ObjectPool<Material>.Get(StringDefine.ART_CRYSTAL_CAMERA_MAT);

            camMain = gameObject;
            targetCamera = camMain.GetComponent<Camera>();

            if (camMain)
            {

                //Create RT
                rt = RenderTexture.GetTemporary((int)(Screen.width * targetCamera.rect.width), (int)(Screen.height * targetCamera.rect.height), 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 4);

                // Create a new camera
                camDup = new GameObject();
                camDup.name = "Text3DWordArtCamera(DO NOT MODIFY)";

                // Add a camera component...
                thisCamera = camDup.AddComponent<Camera>();

                // Set it up for our copy duty...
                thisCamera.CopyFrom(targetCamera);

                thisCamera.depthTextureMode = DepthTextureMode.Depth;

                thisCamera.targetTexture = rt;

                // The duplicate always draws to the full texture, and the full-viewport starting
                // cache makes the first Update rebuild the texture when the target rect differs.
                oldTargetCameraRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
                thisCamera.rect = oldTargetCameraRect;

                thisCamera.clearFlags = CameraClearFlags.SolidColor;

                thisCamera.backgroundColor = Color.gray;


                // Only objects whose shaders carry the ForCustomOutLine tag are drawn by this
                // camera, using the matching replacement subshader.
                thisCamera.SetReplacementShader(
                    ObjectPool<Shader>.Get(StringDefine.ART_CRYSTAL_CAMERA_SHADER)
                    , "ForCustomOutLine");
                


                // A global value, so it reaches every shader that reads _fVertexMove.
                Shader.SetGlobalFloat("_fVertexMove", -0.01f);

            }
            else
            {
                Debug.Log("Need a MainCam for capture OutLine Render Texture");
            }
        }

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // Pass 0 processes rt, pass 1 draws it into source, then source is copied to the
            // destination.
            Graphics.Blit(rt, rt, mat, 0);
            Graphics.Blit(rt, source, mat, 1);
            Graphics.Blit(source, destination);
            
        }

        /// <summary>
        /// thisCamera stays null until DuplicateCamera succeeds, and Update's resize check is
        /// skipped while it is null.
        /// </summary>
        private Camera targetCamera = null;
        private Camera thisCamera = null;
        private Rect oldTargetCameraRect = new Rect();
    }
}
