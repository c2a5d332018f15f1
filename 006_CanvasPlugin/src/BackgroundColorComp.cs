/*
 * Camera post-process that puts a background drawn through a shader, loaded via ResourcesPool, in
 * place of the rendered image. Start caches the camera and binds the Background texture to the
 * material's _MainTex. OnRenderImage then blits that texture, or the camera image, through the
 * material. Without a material it makes a plain copy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CanvasPlugin
{
    [RequireComponent(typeof(Camera))]
    public class BackgroundColorComp : MonoBehaviour
    {
        #region public properties

        public Material BgCanvasMt
        {
            get
            {
                // The material is built on first access. If the shader load returns null, the
                // field stays null and the load is tried again on the next access.
                if (_bgCanvasMt == null)
                {
                    Shader tmpShader = ResourcesPool.Instance.GetShader("canvasresource.assetbundle", "Custom/BgCanvasShader", null);
                    if (tmpShader != null)
                    {
                        _bgCanvasMt = new Material(tmpShader);
                    }
                }
                return _bgCanvasMt;
            }
        }

        #endregion

        #region public methods

        void Start()
        {
            _bgColorCam = gameObject.GetComponent<Camera>();
            Texture tmpTex = ResourcesPool.Instance.GetTexture("canvasresource.assetbundle", "Background", null);
            if (BgCanvasMt != null)
            {
                BgCanvasMt.SetTexture("_MainTex", tmpTex);
            }
        }

        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            if (BgCanvasMt != null)
            {
                if (_bgColorCam != null)
                {
                    // Once Start has cached the camera, src is ignored and the material's main
                    // texture is drawn through the shader. src is used only while _bgColorCam is
                    // unset.
                    Graphics.Blit(BgCanvasMt.mainTexture, dest, BgCanvasMt);
                    return;
                }
                Graphics.Blit(src, dest, BgCanvasMt);
                return;
            }
            Graphics.Blit(src, dest);
        }

        #endregion

        #region field

        [SerializeField]
        private Material _bgCanvasMt;
        private Camera _bgColorCam;

        #endregion
    }
}
