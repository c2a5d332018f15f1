/*
 * Plays a directional wipe as an image effect on the camera it is attached to. A coroutine drives
 * a progress value from 0 past 1, and each rendered frame passes that progress, the visible rect
 * size and the output of a separate target camera to the wipe material. When the animation starts,
 * the target camera is switched on and redirected into a screen-sized render texture. When it
 * ends, Release detaches that texture and hides this effect's GameObject.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

namespace PriviZo.TransitionEffect
{
    /// <summary>
    /// 方向推屏。
    /// <para>备注：仅限于主相机向侧面方向推屏。</para>
    /// </summary>
    public class CustomDirectionWipeEffect : EffectBase
    {
        /// <summary>
        /// Receives what the target camera renders during the wipe; it is created in
        /// StartEffectAnim and handed to the shader as _TargetTex each frame.
        /// </summary>
        RenderTexture _renderTexture;

        float _effectTime = 0.3f;  // 推屏时间。

        float _rectWidth = 1;   // 有效显示区域。
        float _rectHeight = 1;   // 有效显示区域。

        [SerializeField]
        Camera _targetCam;   // 目标相机。
        public Camera TargetCam { get => _targetCam; set => _targetCam = value; }

        #region Unit事件
        /// <summary>
        /// Loads the wipe shader from the shared transition asset bundle only when none was
        /// assigned. It then turns the component off on hardware without image-effect support, so
        /// OnRenderImage never runs there.
        /// </summary>
        void Awake()
        {
            // 加载一些必要的资源。
            if (_effectShader == null)
            {
                string assetBundlePath = EffectManager.DefaultAssetBundleFolder + "/TransitionEffect/3dppt_transition.ab";
                var assetBundle = AssetBundleLoader.Instance.LoadAssetBundle(assetBundlePath);
                _effectShader = assetBundle.LoadAsset<Shader>("Assets/Resources/Shaders/TransitionEffect/DirectionWipe.shader");
            }

            if (!SystemInfo.supportsImageEffects)
            {
                this.enabled = false;
                return;
            }
        }

        void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {
            // Without a shader or a target camera the frame is copied through unchanged, so the
            // screen shows the plain camera image instead of the wipe.
            if (_effectShader != null && _targetCam != null)
            {
                material.SetFloat("_TRectWidth", _rectWidth);
                material.SetFloat("_TRectHeight", _rectHeight);

                material.SetFloat("_Progress", _progress);

                material.SetTexture("_TargetTex", _renderTexture);

                Graphics.Blit(sourceTexture, destTexture, material);
            }
            else
            {
                Graphics.Blit(sourceTexture, destTexture);
            }
        }

        void OnDisable()
        {
            if (_effectMt)
            {
                DestroyImmediate(_effectMt);
            }
        }
        #endregion

        #region 实现TransitionEffect
        public override IEnumerator StartEffectAnim()
        {
            _progress = 0;

            _targetCam.gameObject.SetActive(true);
            _renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            _targetCam.targetTexture = _renderTexture;

            // When playing backwards, each fixed step is scaled by EffectManager.BackSpeedRate,
            // which changes how fast progress climbs.
            fixedDeltaTime = _bBack ? Time.fixedDeltaTime * EffectManager.BackSpeedRate : Time.fixedDeltaTime;

            // If a play is already flagged as running, waits one frame before the animation loop
            // begins.
            if (_bPlay)
            {
                yield return null;
            }

            // 适应缩放屏幕.
            float w = 1;
            float h = 1;
            // Scales the shorter side of the main camera's viewport rect against the longer one: a
            // rect 1 wide and 0.5 high gives w = 1, h = 0.5, and a square rect leaves both at 1.
            if (Camera.main.rect.width > Camera.main.rect.height)
            {
                h = Camera.main.rect.height / Camera.main.rect.width;
            }
            else
            {
                w = Camera.main.rect.width / Camera.main.rect.height;
            }
            SetRectSize(w, h);

            bool hEffMid = false;
            while (_progress <= 1)
            {
                _bPlay = true;

                // OnEffectMiddle fires once, on the first pass where progress has reached 0.25.
                // The check runs before the increment, so with the default 0.3 s and a 0.02 s step
                // it fires on the fifth pass, at about 0.267.
                if (_progress >= 0.25f && !hEffMid)
                {
                    if (OnEffectMiddle != null)
                    {
                        OnEffectMiddle();
                    }
                    hEffMid = true;
                }

                // Each step adds fixedDeltaTime / _effectTime, which is 0.02 / 0.3 ≈ 0.067, so the
                // loop ends after about 15 to 16 fixed updates; the exact count depends on float
                // rounding near 1.
                _progress += fixedDeltaTime / _effectTime;

                yield return new WaitForFixedUpdate();
            }

            if (OnEffectComplete != null)
            {
                OnEffectComplete();
            }

            // The coroutine's own texture is released here; Release then frees whatever the target
            // camera still holds and deactivates this GameObject.
            _renderTexture.Release();
            Release();
        }

        public override void Stop()
        {
            // Release has to run before _targetCam is cleared, because it returns early once the
            // camera is null and would leave the camera's target texture attached.
            base.Stop();
            Release();
            _targetCam = null;
        }
        #endregion

        /// <summary>
        /// 设置Shader的滑动方向。
        /// <para>备注：一定要在Play之前调用，否则不起效果。</para>
        /// </summary>
        /// <param name="radians">方向（弧度制）</param>
        public void SetMatDirection(float radians)
        {
            // The direction sent is (-cos, sin) of the angle: 0 gives (-1, 0), and π/2 gives about
            // (0, 1).
            float x = -Mathf.Cos(radians);
            float y = Mathf.Sin(radians);
            material.SetVector("_Direction", new Vector4(x, y, 0, 0));
        }

        /// <summary>
        /// 设置渐变程度。
        /// </summary>
        /// <param name="smoothness">渐变程度</param>
        public void SetSmoothness(float smoothness)
        {
            material.SetFloat("_Smoothness", smoothness);
        }

        /// <summary>
        /// 设置效果显示时长。
        /// </summary>
        /// <param name="effectTime">显示时长。</param>
        public void SetEffectTime(float effectTime)
        {
            _effectTime = effectTime;
        }

        /// <summary>
        /// 设置显示区域尺寸。
        /// </summary>
        /// <param name="width">显示区域宽</param>
        /// <param name="height">显示区域高</param>
        public void SetRectSize(float width, float height)
        {
            this._rectWidth = width;
            this._rectHeight = height;
        }

        public override void Release()
        {
            base.Release();

            // With no target camera, only the base release runs and the GameObject stays active.
            if (_targetCam == null)
            {
                return;
            }

            if (_targetCam.targetTexture != null)
            {
                _targetCam.targetTexture.Release();
            }
            _targetCam.targetTexture = null;
            RenderTexture.active = null;


            gameObject.SetActive(false);
        }
    }
}
