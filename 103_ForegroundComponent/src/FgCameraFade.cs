/*
 * Passes a second camera's rendered image to a fading shader as a full-screen effect. Awake builds
 * a material from the ForegroundFading shader. SetCamera makes the given camera render into a
 * texture that is bound as _TargetTex. OnRenderImage then blits each frame through the material
 * with _fprogress set to _timer/_fadeTime. DoFade drives _timer. SetCamera must run before
 * rendering, because OnRenderImage reads _renderTexture and _cam.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace ForegroundComponent
{
    public class FgCameraFade : MonoBehaviour
    {
        public float _timer = 1f;
        public float _fadeTime = 1f;
        public Material _material;
        public RenderTexture _renderTexture;
        public Camera _cam;
        void Awake()
        {
            Shader shader = Resources.Load<Shader>("ForegroundFading");
            _material = new Material(shader);

            // The material is created either way, and a disabled component gets no OnRenderImage
            // calls.
            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
                return;
            }
        }

        public void SetCamera(Camera cam)
        {
            _cam = cam;
            _renderTexture = _cam.targetTexture;
            if (_renderTexture == null)
            {
                _renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height);
                _cam.targetTexture = _renderTexture;
            }

            _cam.clearFlags = CameraClearFlags.SolidColor;
            _material.SetTexture("_TargetTex", _renderTexture);

        }
        void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {
            // Keeps the target texture the same size as this camera's source image and binds the
            // new texture to both the camera and the material.
            if (_renderTexture.width != sourceTexture.width || _renderTexture.height != sourceTexture.height)
            {
                if (_renderTexture != null)
                {
                    _renderTexture.Release();
                }
                _renderTexture = RenderTexture.GetTemporary(sourceTexture.width, sourceTexture.height);
                _cam.targetTexture = _renderTexture;
                _material.SetTexture("_TargetTex", _renderTexture);
            }
            if (_material != null)
            {
                var progress = _timer/_fadeTime;
                _material.SetFloat("_fprogress", progress);
                Graphics.Blit(sourceTexture, destTexture, _material);
            }
        }

        /// <summary>
        /// 淡入 淡出
        /// </summary>
        public void DoFade(bool direction, UnityAction complete = null)
        {
            // Only one fade runs at a time, and a stopped fade never calls its complete callback.
            StopAllCoroutines();
            StartCoroutine(Fade(direction, complete));
        }
        /// <summary>
        /// Moves _timer by one fixedDeltaTime per physics step, so a _fadeTime of 1 at a step of
        /// 0.02 takes 50 steps. Direction true runs from 0 to _fadeTime and false runs the reverse,
        /// and the final assignment clamps any overshoot.
        /// </summary>
        IEnumerator Fade(bool direction, UnityAction complete = null)
        {

            var itemStep = Time.fixedDeltaTime;
            var step = itemStep;
            if (direction == false)
            {
                _timer = _fadeTime;
                while (_timer > 0)
                {
                    _timer -= step;
                    yield return new WaitForFixedUpdate();
                }
                _timer = 0;

            }
            else
            {
                _timer = 0;
                while (_timer < _fadeTime)
                {

                    _timer += step;
                    yield return new WaitForFixedUpdate();
                }
                _timer = _fadeTime;
            }
            complete?.Invoke();
        }
    }
}
