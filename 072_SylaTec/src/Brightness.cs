/*
 * Applies a full-screen brightness post effect: the first Awake loads BrightnessShader into a
 * material shared by every instance, OnRenderImage blits each frame through it, and
 * ChangeBrightness writes _Brightness to it and to _uiMat when that is set.
 */
using UnityEngine;

namespace SylaTec
{
    public class Brightness : MonoBehaviour
    {
        public static Shader _shader;
        public static Material _mat;
        public static Material _uiMat;

        void Awake()
        {
            if (_mat == null)
            {
                _shader = Resources.Load<Shader>("BrightnessShader");
                _mat = new Material(_shader);
            }
        }

        /// <summary>
        /// Needs an Awake to have run first, since _mat is only created there.
        /// </summary>
        public static void ChangeBrightness(float brightness)
        {
            _mat.SetFloat("_Brightness", brightness);
            _uiMat?.SetFloat("_Brightness", brightness);
        }

        // 后处理脚本回调函数。
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (_mat != null)
            {
                Graphics.Blit(source, destination, _mat);
            }
            else
            {
                Graphics.Blit(source, destination);
            }
        }
    }
}
