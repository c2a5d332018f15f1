/*
 * Runs a radial blur that first strengthens and then weakens, together with a delayed page fade,
 * over the output of a separate target camera. Play sets the per-step time for forward or backward
 * playback and starts the fade coroutine alongside the base play. StartEffectAnim redirects the
 * target camera into a render texture and moves _progress from 0 to 1 over EffectTime1, then back
 * to 0 over EffectTime2. Each frame, OnRenderImage draws the target camera's texture through the
 * fade material onto the source, then blurs the result by _progress times Level. Timings come from
 * a static table keyed by EffectDatakey, with a "base" entry that lookups fall back to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace PriviZo.TransitionEffect
{
    public class CustomRadialBlurEffect : EffectBase
    {
        private const string EffectDataBaseKey = "base";

        /// <summary>
        /// _timer spans both halves of the blur animation, while _timer2 counts only the fade after
        /// its start delay.
        /// </summary>
        float _timer = 0;
        float _timer2 = 0;

        Shader _effectShader2;

        RenderTexture _renderTexture;    // 渲染到这个Tetxure上面的内容，是最终上图片的重要一步。

        string _effectDatakey = EffectDataBaseKey;

        /// <summary>
        /// Timing and strength for one named variant, with times in seconds. The fade runs from
        /// Effect2StratTime to Effect2EndTime (0.2 to 0.6 s by default), independently of the two
        /// blur halves.
        /// </summary>
        public class CustomRadialBlurEffectData
        {
            public float Level = 10.0f;   // 模糊程度。

            public float EffectTime1 = 0.35f;   // 单次时长（有两次）。
            public float EffectTime2 = 0.35f;   // 单次时长（有两次）。
            public float Effect2StratTime = 0.2f;
            public float Effect2EndTime = 0.6f;
        }

        [SerializeField]
        Camera _targetCam;

        /// <summary>
        /// 效果数据的键。
        /// </summary>
        public string EffectDatakey { get => _effectDatakey; set => _effectDatakey = value; }

        /// <summary>
        /// 目标相机。
        /// </summary>
        public Camera TargetCam { get => _targetCam; set => _targetCam = value; }

        #region 效果模块数据
        static Dictionary<string, CustomRadialBlurEffectData> _effectDatas;
        /// <summary>
        /// 效果实例
        /// </summary>
        public static Dictionary<string, CustomRadialBlurEffectData> EffectDatas
        {
            // The table is built lazily with a default "base" entry, so a lookup of the base key
            // does not miss.
            get
            {
                if (_effectDatas == null)
                {
                    _effectDatas = new Dictionary<string, CustomRadialBlurEffectData>();
                    _effectDatas.Add(EffectDataBaseKey, new CustomRadialBlurEffectData());
                }

                return _effectDatas;
            }

            // Assigning a table that lacks a "base" entry adds a default one. Assigning null makes
            // the next get build a fresh table.
            set
            {
                _effectDatas = value;

                if (_effectDatas != null)
                {
                    if (!_effectDatas.ContainsKey(EffectDataBaseKey))
                    {
                        _effectDatas.Add(EffectDataBaseKey, new CustomRadialBlurEffectData());
                    }
                }
            }
        }
        #endregion

        #region 材质实例
        [SerializeField]
        protected Material _effectMt2 = null;
        virtual public Material Material2
        {
            get
            {
                // Built on first use from the fade shader and flagged HideAndDontSave, so it is
                // neither shown in the hierarchy nor saved with the scene.
                if (_effectMt2 == null)
                {
                    _effectMt2 = new Material(_effectShader2);
                    _effectMt2.hideFlags = HideFlags.HideAndDontSave;
                }
                return _effectMt2;
            }
        }
        #endregion

        #region Unit事件
        /// <summary>
        /// Loads both the blur and the fade shaders from the shared transition bundle when no blur
        /// shader is set; the fade shader is loaded only on this path.
        /// </summary>
        private void Awake()
        {
            // 加载特效的Shader文件。
            if (_effectShader == null)
            {
                string assetBundlePath = EffectManager.DefaultAssetBundleFolder + "/TransitionEffect/3dppt_transition.ab";
                var assetBundle = AssetBundleLoader.Instance.LoadAssetBundle(assetBundlePath);
                _effectShader = assetBundle.LoadAsset<Shader>("Assets/Resources/Shaders/TransitionEffect/RadialBlur.shader");
                _effectShader2 = assetBundle.LoadAsset<Shader>("Assets/Resources/Shaders/TransitionEffect/Fading.shader");
            }

            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
                return;
            }
        }

        void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {
            // A temporary texture covers frames drawn before StartEffectAnim assigns its own
            // screen-sized texture.
            if (_renderTexture == null)
            {
                _renderTexture = RenderTexture.GetTemporary(sourceTexture.width, sourceTexture.height);
            }

            if (_effectShader != null && material != null && _targetCam != null)
            {
                // Blur strength is progress times Level, floored at 0: with the default Level of
                // 10, progress 0.5 gives 5.
                float strength = Mathf.Max(0, _progress * GetCustomRadialBlurEffectData(_effectDatakey).Level);
                material.SetFloat("_fSampleStrength", strength);

                // The fade pass overwrites the source with the target camera's image faded by
                // Material2, so the blur below acts on that faded picture.
                Graphics.Blit(_renderTexture, sourceTexture, Material2);

                Graphics.Blit(sourceTexture, destTexture, material);

            }
            else
            {
                // Without the blur shader, its material or a target camera, the fade pass alone
                // goes straight to the destination.
                Graphics.Blit(sourceTexture, destTexture, Material2);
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
        public override void Play(bool back = false)
        {
            // The step is set before base.Play and before the fade coroutine starts, so both
            // animations use the back-scaled step when playing in reverse.
            fixedDeltaTime = back ? Time.fixedDeltaTime * EffectManager.BackSpeedRate : Time.fixedDeltaTime;
            base.Play(back);

            // Coroutines cannot be started on an inactive GameObject, so the fade is skipped in
            // that case.
            if (!gameObject.activeSelf)
            {
                return;
            }

            StartCoroutine(StartEffect2Anim());
        }

        /// <summary>
        /// 播放第二个效果动画。
        /// </summary>
        /// <returns></returns>
        public IEnumerator StartEffect2Anim()
        {
            _timer2 = 0;
            // The fade length is end minus start, 0.6 - 0.2 = 0.4 s by default. It is written as
            // _fTime, alongside the running elapsed time in _fThisTime.
            float effectTime = GetCustomRadialBlurEffectData(_effectDatakey).Effect2EndTime - GetCustomRadialBlurEffectData(_effectDatakey).Effect2StratTime;
            Material2.SetFloat("_fTime", effectTime);
            Material2.SetFloat("_fThisTime", _timer2);

            // The start delay uses WaitForSeconds, so BackSpeedRate does not shorten it.
            yield return new WaitForSeconds(GetCustomRadialBlurEffectData(_effectDatakey).Effect2StratTime);

            while (_timer2 < effectTime)
            {
                _timer2 += fixedDeltaTime;

                // _timer2 is clamped to the fade length so the value sent never overshoots; with
                // 0.02 s steps and a 0.4 s fade, the loop runs about 20 passes.
                if (_timer2 > effectTime)
                {
                    _timer2 = effectTime;
                }
                Material2.SetFloat("_fThisTime", _timer2);
                yield return new WaitForFixedUpdate();
            }
            Material2.SetFloat("_fThisTime", effectTime);
        }

        public override IEnumerator StartEffectAnim()
        {
            _timer = 0;

            _progress = 0;

            _targetCam.gameObject.SetActive(true);
            _renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            _targetCam.targetTexture = _renderTexture;

            // Waits one frame after redirecting the target camera, and only then marks the effect
            // as playing.
            yield return null;

            _bPlay = true;

            var data = GetCustomRadialBlurEffectData(_effectDatakey);
            // The first half raises progress linearly to 1 over EffectTime1. With 0.02 s steps and
            // 0.35 s that is about 0.057 per step, or some 18 steps.
            if (data != null)
            {
                // 播放第一次特效。
                while (_timer < data.EffectTime1)
                {
                    _timer += fixedDeltaTime;
                    _progress = _timer / data.EffectTime1;
                    if (_progress > 1)
                    {
                        _progress = 1;
                    }
                    yield return new WaitForFixedUpdate();
                }
            }

            // OnEffectMiddle fires between the two halves, when the blur is at its strongest.
            if (OnEffectMiddle != null)
            {
                OnEffectMiddle();
            }

            // The second half carries _timer up to EffectTime1 + EffectTime2 (0.7 s by default),
            // while progress drops at the same per-step rate and is clamped at 0.
            float effectTime = GetCustomRadialBlurEffectData(_effectDatakey).EffectTime2 + GetCustomRadialBlurEffectData(_effectDatakey).EffectTime1;
            // 继续播放第二次特效。
            while (_timer < effectTime)
            {
                _timer += fixedDeltaTime;
                _progress -= fixedDeltaTime / GetCustomRadialBlurEffectData(_effectDatakey).EffectTime2;
                if(_timer > effectTime)
                {
                    _timer = effectTime;
                }
                if(_progress < 0)
                {
                    _progress = 0;
                }

                // This half waits Time.fixedDeltaTime seconds between steps rather than
                // WaitForFixedUpdate, while the amount subtracted still uses the possibly
                // back-scaled step.
                yield return new WaitForSeconds(Time.fixedDeltaTime);
            }

            if (OnEffectComplete != null)
            {
                OnEffectComplete();
            }
            // Release restores the target camera and deactivates this GameObject after
            // OnEffectComplete has run.
            Release();
        }

        public override void Stop()
        {
            base.Stop();
            // Once this is null, a later Release returns right after the base release and leaves
            // the camera untouched.
            _targetCam = null;
        }

        public override void Release()
        {
            // Only when a target camera is set does this release and detach its render texture,
            // clear the active render texture and hide this GameObject.
            base.Release();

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
        #endregion

        /// <summary>
        /// 根据key获取径向模糊效果模块的数据,如果获取不到则返回一个基础数据。
        /// </summary>
        /// <param name="key">获取key</param>
        /// <returns>根据key获取的数据</returns>
        private CustomRadialBlurEffectData GetCustomRadialBlurEffectData(string key)
        {
            // Returns null if the lookup throws.
            CustomRadialBlurEffectData data = null;
            try
            {
                // Null, empty or unknown keys resolve to the "base" entry, which the table setter
                // and getter both make sure exists.
                if (!string.IsNullOrEmpty(key) && EffectDatas.ContainsKey(key))
                {
                    data = EffectDatas[key];
                }
                else
                {
                    data = EffectDatas[EffectDataBaseKey];
                }
            }catch (System.Exception err)
            {
                Debug.LogError(err);
            }
            return data;
        }
    }
}
