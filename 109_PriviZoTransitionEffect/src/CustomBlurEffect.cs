/*
 * Blurs a camera image as a post effect whose strength rises and then falls over time.
 * OnRenderImage downsamples the frame and applies repeated blur passes, one pair per unit of
 * _blurIterations. StartEffectAnim drives that value from 1 up to EffectStrength and back down,
 * raising OnEffectMiddle at the peak and OnEffectComplete at the end. Release clears the target
 * camera's render texture and deactivates the GameObject.
 */
using UnityEngine;
using System.Collections;

namespace PriviZo.TransitionEffect
{

    /// <summary>
    /// 自定义模糊特效
    /// </summary>
    public class CustomBlurEffect : EffectBase
    {
        /// <summary>
        /// Downsample shift: 2 divides width and height by 4.
        /// </summary>
        private int DownSampleNum = 2;
        private float BlurSpreadSize = 3f;

        public float _blurIterations = 0;

        public float _delayTime = 0;//特效延时播放

        private Coroutine _efctTask = null;

        [SerializeField]
        private Camera _targetCam;
        public Camera TargetCam { get { return _targetCam; } set { _targetCam = value; } }

        /// <summary>
        /// 模糊速率
        /// </summary>
        private float _effectSpeed = 40;
        /// <summary>
        /// 模糊强度
        /// </summary>
        private float _effetStrength = 8;
        public float EffectSpeed { get { return _effectSpeed; } set { _effectSpeed = value; } }
        public float EffectStrength { get { return _effetStrength; } set { _effetStrength = value; } }

        void Awake()
        {
            // When no shader is assigned, it is loaded from the default bundle folder through
            // AssetBundleLoader.
            if (_effectShader == null)
            {
                //in cs tools we need get shader from ab 
                string path = EffectManager.DefaultAssetBundleFolder + "/TransitionEffect/3dppt_transition.ab";
                AssetBundle asset = AssetBundleLoader.Instance.LoadAssetBundle(path);
                _effectShader = asset.LoadAsset<Shader>("Assets/Resources/Shaders/TransitionEffect/BlurEffect.shader");
            }

            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
            }
        }
        void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {
            if (_effectShader != null && _blurIterations != 0)
            {
                // Example: DownSampleNum 2 gives 1/4, so the spread is 3 * 0.25 = 0.75 and a
                // 1920x1080 frame is blurred at 480x270.
                float widthMod = 1.0f / (1.0f * (1 << DownSampleNum));

                material.SetFloat("_DownSampleValue", BlurSpreadSize * widthMod);

                sourceTexture.filterMode = FilterMode.Bilinear;

                int renderWidth = sourceTexture.width >> DownSampleNum;
                int renderHeight = sourceTexture.height >> DownSampleNum;

                RenderTexture renderBuffer = RenderTexture.GetTemporary(renderWidth, renderHeight, 0, sourceTexture.format);
                renderBuffer.filterMode = FilterMode.Bilinear;

                // Pass 0 downsamples into the small buffer.
                Graphics.Blit(sourceTexture, renderBuffer, material, 0);

                // _blurIterations is a float, so the loop runs its value rounded up: 2.4 gives
                // three rounds. Each round widens the offset by one and swaps buffers, releasing
                // the old one so only one temporary is held between rounds.
                for (int i = 0; i < _blurIterations; i++)
                {
                    float iterationOffs = i * 1.0f;
                    material.SetFloat("_DownSampleValue", BlurSpreadSize * widthMod + iterationOffs);

                    RenderTexture tempBuffer = RenderTexture.GetTemporary(renderWidth, renderHeight, 0, sourceTexture.format);
                    Graphics.Blit(renderBuffer, tempBuffer, material, 1);
                    RenderTexture.ReleaseTemporary(renderBuffer);
                    renderBuffer = tempBuffer;

                    tempBuffer = RenderTexture.GetTemporary(renderWidth, renderHeight, 0, sourceTexture.format);
                    Graphics.Blit(renderBuffer, tempBuffer, _effectMt, 2);
                    RenderTexture.ReleaseTemporary(renderBuffer);
                    renderBuffer = tempBuffer;
                }
                Graphics.Blit(renderBuffer, destTexture);
                RenderTexture.ReleaseTemporary(renderBuffer);
            }
            else
            {
                // With no shader or a zero strength, the frame is copied unchanged.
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

        public override void Play(bool back = false)
        {
            float delayTime = 0;
            // Ignored while already playing or while the GameObject is inactive, which it is after
            // Release until something activates it again.
            if (_bPlay || gameObject.activeSelf == false)
            {
                return;
            }

            _bPlay = true;
            enabled = true;
            _bBack = back;
            // Moving back scales the step by EffectManager.BackSpeedRate.
            fixedDeltaTime = _bBack ? Time.fixedDeltaTime * EffectManager.BackSpeedRate : Time.fixedDeltaTime;
            _delayTime = delayTime;

            if (_efctTask != null)
            {
                StopCoroutine(_efctTask);
            }
            _efctTask = StartCoroutine(StartEffectAnim());
        }

        public override void Stop()
        {
            if (_bPlay)
            {
                enabled = false;
                Release();
            }

            // Progress is reset and the running coroutine stopped, so a later Play starts from the
            // beginning.
            _progress = 0;
            if (_efctTask != null)
            {
                StopCoroutine(_efctTask);
            }
            Release();
        }

        public override IEnumerator StartEffectAnim()
        {
            //特效延时播放
            yield return new WaitForSeconds(_delayTime);

            _progress = 1;
            _blurIterations = 0f;
            float dir = 1;

            // Example with the defaults and a 0.02 s step: progress gains 0.8 per fixed step,
            // passes 8 after nine steps, raises OnEffectMiddle and turns around, then falls by 0.8
            // per step until it drops below 1 and the loop ends.
            while (_progress >= 1)
            {
                _bPlay = true;
                if (_progress >= _effetStrength)
                {
                    if (OnEffectMiddle != null)
                    {
                        OnEffectMiddle();
                    }
                    dir = -1;
                }
                _progress += (fixedDeltaTime * _effectSpeed) * dir;
                _blurIterations = _progress;
                yield return new WaitForFixedUpdate();
            }
            if (OnEffectComplete != null)
            {
                OnEffectComplete();
            }
            Release();
        }

        public override void Release()
        {
            base.Release();

            if (_targetCam == null) return;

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
