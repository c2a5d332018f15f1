/*
 * Plays a timed transition with three tracks driven from one timer in FixedUpdate rather than
 * coroutines: it fades selected scene objects out and back in, fades the page, and applies a
 * radial blur. Play picks the timing set for EffectDatakey and points the effect at
 * EffectCamCompl01, rendering into a texture. It also records each registered item's original
 * layers, then moves the items onto layer 16. On the first tick, a dedicated item camera is
 * created that sees only layer 16, while both effect cameras stop drawing it. OnRenderImage then
 * stacks the page fade, the item image at the current alpha, and the blur. Once the timer passes
 * the longest track end, OnEffectComplete fires, and Release restores layers, culling masks and
 * clear flags, frees the textures and destroys the item camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;


namespace PriviZo.TransitionEffect
{
    public class CustomTwoDFadeEffect : EffectBase
    {
        private const string EffectDataBaseKey = "base";

        /// <summary>
        /// The shared clock in seconds, advanced by fixedDeltaTime in each FixedUpdate while
        /// playing; every track reads its phase from it.
        /// </summary>
        float _timer = 0;

        /// <summary>
        /// Keeps OnEffectMiddle to one call per play.
        /// </summary>
        bool _isMidActionInvoke = false;

        Shader _effectShader2;
        Shader _effectShader3;

        RenderTexture _renderTexture;    // 渲染到这个Tetxure上面的内容，是最终上图片的重要一步。
        /// <summary>
        /// Target of the item camera; it is bound to Material3 as _TargetTex once the item camera
        /// exists.
        /// </summary>
        public RenderTexture _renderTextureItems;
        string _effectDatakey = EffectDataBaseKey;
        CustomTwoDFadeEffectData _currEffectData;

        /// <summary>
        /// Item opacity from 0 to 1, recomputed each tick and sent to Material3 as _alpha.
        /// </summary>
        float _alpha;

        GameObject _itemCamera;

        /// <summary>
        /// Makes the culling restore at the end of the item fade-in happen only once.
        /// </summary>
        bool _fadeItemEnd = false;

        List<GameObject> _items = new List<GameObject>();
        /// <summary>
        /// Stores the original layer of every object under each item, in GetComponentsInChildren
        /// order, so the move to layer 16 can be undone.
        /// </summary>
        Dictionary<GameObject, int[]> _itemLayers = new Dictionary<GameObject, int[]>();

        /// <summary>
        /// The same layer that the code below writes as the literal 16.
        /// </summary>
        public const int itemsLayer = 16; // Item所在的层。

        /// <summary>
        /// The default timeline, in seconds, works as follows. Items fade out from 0 to 0.6, stay
        /// hidden until 1.0, and fade in by 1.4. The blur rises from 1.0 to 1.25 and falls from
        /// 1.25 to 1.5, and the page fades from 1.05 to 1.25.
        /// </summary>
        public class CustomTwoDFadeEffectData
        {
            /// <summary>
            /// 根据设置的时间获取特效时长。
            /// </summary>
            /// <returns>特效时长</returns>
            public float GetEffectTime()
            {
                // The total is the latest of the blur, page-fade and item-fade ends, computed on
                // the first call and then cached: the defaults give max(1.5, 1.25, 1.4) = 1.5.
                // Once cached, later edits to those fields are not picked up; if all three are 0,
                // it recomputes and returns 0 on every call.
                if (_effectTime == 0)
                {
                    _effectTime = BlurInTimeEnd;

                    if (_effectTime < FadePageEndTime)
                    {
                        _effectTime = FadePageEndTime;
                    }

                    if (_effectTime < FadeItemInTimeEnd)
                    {
                        _effectTime = FadeItemInTimeEnd;
                    }
                }
                return _effectTime;
            }

            public float Level = 2.0f;   // 模糊程度。

            public float BlurOutTimeStart = 1f; // 开始模糊
            public float BlurOutTimeEnd = 1.25f; // 模糊结束
            public float BlurInTimeStart = 1.25f; // 开始不模糊
            public float BlurInTimeEnd = 1.5f; // 结束不模糊

            public float FadePageStratTime = 1.05f;
            public float FadePageEndTime = 1.25f;

            public float FadeItemOutTimeStart = 0f;
            public float FadeItemOutTimeEnd = 0.6f;
            public float FadeItemInTimeStart = 1.0f;
            public float FadeItemInTimeEnd = 1.4f;

            private float _effectTime = 0;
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
        static Dictionary<string, CustomTwoDFadeEffectData> _effectDatas;
        /// <summary>
        /// 效果实例
        /// </summary>
        public static Dictionary<string, CustomTwoDFadeEffectData> EffectDatas
        {
            get
            {
                if (_effectDatas == null)
                {
                    _effectDatas = new Dictionary<string, CustomTwoDFadeEffectData>();
                    _effectDatas.Add(EffectDataBaseKey, new CustomTwoDFadeEffectData());
                }

                return _effectDatas;
            }

            set
            {
                _effectDatas = value;

                if (_effectDatas != null)
                {
                    if (!_effectDatas.ContainsKey(EffectDataBaseKey))
                    {
                        _effectDatas.Add(EffectDataBaseKey, new CustomTwoDFadeEffectData());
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
                if (_effectMt2 == null)
                {
                    _effectMt2 = new Material(_effectShader2);
                    _effectMt2.hideFlags = HideFlags.HideAndDontSave;
                }
                return _effectMt2;
            }
        }

        [SerializeField]
        protected Material _effectMt3 = null;
        virtual public Material Material3
        {
            get
            {
                if (_effectMt3 == null)
                {
                    // Built on first use from the item-fade shader; CreateCamera sets its
                    // _TargetTex to the item texture.
                    _effectMt3 = new Material(_effectShader3);
                    _effectMt3.hideFlags = HideFlags.HideAndDontSave;
                }
                return _effectMt3;
            }
        }
        #endregion

        #region Unit事件
        /// <summary>
        /// Loads the blur, page-fade and item-fade shaders together when no blur shader is set.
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
                _effectShader3 = assetBundle.LoadAsset<Shader>("Assets/Resources/Shaders/TransitionEffect/FadingEffect.shader");
            }

            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
                return;
            }
        }

        void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {
            // The effect draws nothing unless a play is running; otherwise frames pass through
            // untouched.
            if (_bPlay)
            {
                if (_renderTexture == null)
                {
                    _renderTexture = RenderTexture.GetTemporary(sourceTexture.width, sourceTexture.height);
                }
                
                // A temporary texture stands in until CreateCamera assigns the item camera's own
                // texture.
                if(_renderTextureItems == null)
                {
                    _renderTextureItems = RenderTexture.GetTemporary(sourceTexture.width, sourceTexture.height);
                }

                if (_effectShader != null && material != null && _targetCam != null)
                {
                    // The default Level of 2 with full progress gives a strength of 2.
                    float strength = Mathf.Max(0, _progress * _currEffectData.Level);
                    material.SetFloat("_fSampleStrength", strength);
                    Material3.SetFloat("_alpha", _alpha);

                    // Three passes, in this order: the target camera image faded by Material2 into
                    // the source, the item texture blended over it in place at _alpha, and the
                    // radial blur into the destination.
                    Graphics.Blit(_renderTexture, sourceTexture, Material2);
                    Graphics.Blit(sourceTexture, sourceTexture, Material3);
                    Graphics.Blit(sourceTexture, destTexture, material);
                }
                else
                {
                    Graphics.Blit(sourceTexture, destTexture);
                }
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
        public override void Play(bool back = false)
        {
            fixedDeltaTime = back ? Time.fixedDeltaTime * EffectManager.BackSpeedRate : Time.fixedDeltaTime;
            // A second Play while running, or on an inactive object, only updates the step size
            // and returns.
            if (_bPlay || !gameObject.activeSelf)
            {
                return;
            }

            // The target camera is always taken from the effect manager here, replacing anything
            // set through TargetCam.
            _targetCam = TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01;
            // The timing set is fixed for the whole play, so a change to EffectDatakey only takes
            // effect on the next Play.
            _currEffectData = GetCustomEffectData(_effectDatakey);
            _bBack = back;
            _bPlay = true;

            this.enabled = true;

            _fadeItemEnd = false;

            _isMidActionInvoke = false;

            _timer = 0;

            StopAllCoroutines();

            // The order matters: InitBlurAnim needs the target camera set above, InitFadeBgAnim
            // needs _currEffectData, and item layers are recorded and then moved last.
            InitBlurAnim();
            InitFadeBgAnim();
            InitFadeItemAnim();
        }

        void FixedUpdate()
        {
            if (_bPlay)
            {
                // Advancing the clock first lets all three tracks read the same time on this tick.
                _timer += fixedDeltaTime;
                PlayBlur();
                PlayFadeBg();
                PlayFadeItem();

                // Completion happens on the first tick past the total time; with the defaults,
                // that is the first tick beyond 1.5 s.
                if (_timer > _currEffectData.GetEffectTime())
                {
                    OnEffectComplete?.Invoke();
                    Release();
                }
            }
        }
        #endregion

        #region 径向模糊相关
        /// <summary>
        /// 初始化模糊动画。
        /// </summary>
        public void InitBlurAnim()
        {
            // Resets the clock and progress, switches on the target camera and redirects it into a
            // fresh screen-sized texture with a 24-bit depth buffer.
            _timer = 0;
            _progress = 0;

            _targetCam.gameObject.SetActive(true);
            _renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            _targetCam.targetTexture = _renderTexture;
        }

        private void PlayBlur()
        {
            // Progress stays at 0 before the blur window. From BlurOutTimeStart to BlurOutTimeEnd
            // it rises each tick by step / window (0.02 / 0.25 = 0.08 by default). It holds at 1
            // until BlurInTimeStart, then falls at the matching rate to 0 by BlurInTimeEnd.
            if (_timer < _currEffectData.BlurOutTimeStart)
            {
                _progress = 0;
            }
            else if (_timer < _currEffectData.BlurOutTimeEnd)
            {
                _progress += fixedDeltaTime / (_currEffectData.BlurOutTimeEnd - _currEffectData.BlurOutTimeStart);
                if (_progress > 1)
                {
                    _progress = 1;
                }
            }
            else if (_timer < _currEffectData.BlurInTimeStart)
            {
                _progress = 1;
            }
            else if (_timer < _currEffectData.BlurInTimeEnd)
            {
                _progress -= fixedDeltaTime / (_currEffectData.BlurInTimeEnd - _currEffectData.BlurInTimeStart);
                if (_progress < 0)
                {
                    _progress = 0;
                }
            }
            else
            {
                _progress = 0;
            }
        }

        /// <summary>
        /// This reads _currEffectData every frame, and Play is what sets it. OnEffectMiddle fires
        /// once the timer passes both the page-fade start and half the total: with the defaults
        /// that is after 1.05 s, since half of 1.5 is only 0.75.
        /// </summary>
        private void Update()
        {
            if (_timer > _currEffectData.FadePageStratTime && !_isMidActionInvoke && _timer > _currEffectData.GetEffectTime() / 2) 
            {
                OnEffectMiddle?.Invoke();
                _isMidActionInvoke = true;
            }
        }
        #endregion

        #region 淡入淡出相关
        public void InitFadeBgAnim()
        {
            // Sends the page-fade length (1.25 - 1.05 = 0.2 s by default) and resets its elapsed
            // time to 0.
            float effectTime = _currEffectData.FadePageEndTime - _currEffectData.FadePageStratTime;
            Material2.SetFloat("_fTime", effectTime);
            Material2.SetFloat("_fThisTime", 0);
        }

        private void PlayFadeBg()
        {
            // The elapsed page-fade time is 0 before the window, timer minus start inside it, and
            // the full length afterwards, so the material holds its end state.
            if (_timer < _currEffectData.FadePageStratTime)
            {
                Material2.SetFloat("_fThisTime", 0);
            }
            else if(_timer < _currEffectData.FadePageEndTime)
            {
                Material2.SetFloat("_fThisTime", _timer - _currEffectData.FadePageStratTime);
            }
            else
            {
                Material2.SetFloat("_fThisTime", _currEffectData.FadePageEndTime - _currEffectData.FadePageStratTime);
            }
        }

        private void InitFadeItemAnim()
        {
            // Layers must be recorded before they are overwritten with 16; otherwise the originals
            // are lost.
            RecordItemsLayers();
            SetItemMaskLayers();
        }
        /// <summary>
        /// 播放淡入淡出动画。
        /// </summary>
        private void PlayFadeItem()
        {
            // Called on every tick, but it only builds the item camera on the first one.
            CreateCamera();
            if (_timer < _currEffectData.FadeItemOutTimeStart)
            {
                _alpha = 1;
            }
            else if (_timer < _currEffectData.FadeItemOutTimeEnd)
            {
                // Linear fade-out: with the defaults, at 0.3 s alpha = (0.6 - 0.3) / 0.6 = 0.5.
                _alpha = (_currEffectData.FadeItemOutTimeEnd - _timer) / (_currEffectData.FadeItemOutTimeEnd - _currEffectData.FadeItemOutTimeStart);
            }
            else if (_timer < _currEffectData.FadeItemInTimeStart)
            {
                _alpha = 0;

                // While items are hidden, the item camera is moved under the target camera at its
                // origin with no rotation, so the fade-in renders from that camera's viewpoint.
                _itemCamera.transform.SetParent(_targetCam.transform);
                _itemCamera.transform.localPosition = Vector3.zero;
                _itemCamera.transform.localRotation = Quaternion.identity;
            }
            else if (_timer < _currEffectData.FadeItemInTimeEnd)
            {
                // Linear fade-in: at 1.2 s, alpha = (1.2 - 1.0) / 0.4 = 0.5.
                _alpha = (_timer - _currEffectData.FadeItemInTimeStart) / (_currEffectData.FadeItemInTimeEnd - _currEffectData.FadeItemInTimeStart);
            }
            else
            {
                _alpha = 1;
                // Once the fade-in ends, both effect cameras get the main culling mask back and
                // clear to skybox; the flag stops this repeating on every later tick.
                if(!_fadeItemEnd)
                {
                    _fadeItemEnd = true;
                    TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.cullingMask = TransitionEffectComponent.Instance.MainCamCullingMask;
                    TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.clearFlags = CameraClearFlags.Skybox;
                    _targetCam.cullingMask = TransitionEffectComponent.Instance.MainCamCullingMask;
                    _targetCam.clearFlags = CameraClearFlags.Skybox;
                }
            }
        }
        #endregion

        #region 基础功能
        public override void Stop()
        {
            base.Stop();
            _targetCam = null;
        }

        public override void Release()
        {
            base.Release();

            // Without a target camera, only the base release runs, leaving item layers, camera
            // masks and the item camera as they are.
            if (_targetCam == null)
            {
                return;
            }

            _isMidActionInvoke = false;

            _fadeItemEnd = false;

            // Item layers are restored before the cameras go back to the main culling mask.
            SetItemsOriLayers();
            var mainCamera = TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00;
            mainCamera.cullingMask = TransitionEffectComponent.Instance.MainCamCullingMask; // 还原相机遮罩。
            mainCamera.clearFlags = CameraClearFlags.Skybox; // 还原相机渲染清除类型。
            _targetCam.cullingMask = TransitionEffectComponent.Instance.MainCamCullingMask;
            _targetCam.clearFlags = CameraClearFlags.Skybox;

            if (_targetCam.targetTexture != null)
            {
                _targetCam.targetTexture.Release();
            }
            _targetCam.targetTexture = null;

            // The item camera's texture is released and detached before the object is destroyed.
            // Unity destroys it at the end of the frame, after which the field compares equal to
            // null, so the next play builds a new camera.
            var mCamera = _itemCamera.GetComponent<Camera>();
            if (mCamera.targetTexture != null)
            {
                mCamera.targetTexture.Release();
            }
            mCamera.targetTexture = null;

            Destroy(_itemCamera);


            RenderTexture.active = null;

            gameObject.SetActive(false);
        }

        /// <summary>
        /// 根据key获取转场效果模块的数据,如果获取不到则返回一个基础数据。
        /// </summary>
        /// <param name="key">获取key</param>
        /// <returns>根据key获取的数据</returns>
        private CustomTwoDFadeEffectData GetCustomEffectData(string key)
        {
            // Null, empty or unknown keys fall back to the "base" entry, which EffectDatas keeps
            // present.
            if (!string.IsNullOrEmpty(key) && EffectDatas.ContainsKey(key))
            {
                return EffectDatas[key];
            }
            else
            {
                return EffectDatas[EffectDataBaseKey];
            }
        }

        /// <summary>
        /// 创建Item渲染使用的相机。
        /// </summary>
        private void CreateCamera()
        {
            if (_itemCamera == null)
            {
                // Both effect cameras drop layer 16 and clear to skybox, and the target camera
                // then copies the main effect camera's whole mask, so neither draws the items
                // directly.
                CameraRemoveCullingMask(TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00);
                CameraRemoveCullingMask(_targetCam);
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.cullingMask &= ~(1 << 16);
                _targetCam.cullingMask = TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.cullingMask;

                _itemCamera = new GameObject("TransitionEffectItemCamera");
                _itemCamera.AddComponent<Camera>();
                // A new Camera culls everything by default, so masking with 1 << 16 leaves only
                // layer 16. The item camera therefore sees just the moved items, on a solid-colour
                // background.
                _itemCamera.GetComponent<Camera>().cullingMask &= 1<<16;
                _itemCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
                _itemCamera.GetComponent<Camera>().allowMSAA = false;


                // The camera starts attached to the main effect camera at zero offset;
                // PlayFadeItem later moves it under the target camera.
                _itemCamera.transform.SetParent(TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.transform);
                _itemCamera.transform.localPosition = Vector3.zero;
                _itemCamera.transform.localRotation = Quaternion.identity;

                // A screen-sized item texture with a 24-bit depth buffer and 8x MSAA, replacing
                // any temporary one from OnRenderImage.
                _renderTextureItems = new RenderTexture(Screen.width, Screen.height, 24);
                _renderTextureItems.antiAliasing = 8;
                if (_itemCamera != null)
                {
                    _itemCamera.GetComponent<Camera>().targetTexture = _renderTextureItems;
                    Material3?.SetTexture("_TargetTex", _renderTextureItems);
                }
            }
        }

        public void SetItems(List<GameObject> items)
        {
            // Keeps the caller's list itself rather than a copy, so later changes to that list
            // alter which items are recorded and restored.
            _items = items;
        }

        /// <summary>
        /// 记录Item的原始Mask，以便资源的恢复。
        /// </summary>
        private void RecordItemsLayers()
        {
            // Overwrites any entry that an earlier play left for the same object.
            for (int i = 0; i < _items.Count; i++)
            {
                _itemLayers[_items[i]] = GetGoLayers(_items[i]);
            }
        }

        private int[] GetGoLayers(GameObject go)
        {
            int[] layers = null;
            try
            {
                // GetComponentsInChildren returns the object itself plus, by default, only active
                // descendants. Indices therefore line up with SetGoLayers' walk as long as the
                // hierarchy is unchanged. On an exception, the error is logged and null is
                // returned.
                Transform[] transforms = go.GetComponentsInChildren<Transform>(); // 获取子集的所有层的数量。
                layers = new int[transforms.Length];
                for (int i = 0; i < transforms.Length; i++)
                {
                    layers[i] = transforms[i].gameObject.layer; // 获取所有child层级所在的layer。
                }
            }
            catch (System.Exception err)
            {
                Debug.LogError(err);
            }
            return layers;
        }

        private void SetItemsOriLayers()
        {
            for(int i=0; i < _items.Count; ++i)
            {
                if(_items[i] != null)
                {
                    // Null and destroyed items are skipped, since Unity's overloaded comparison
                    // treats destroyed objects as null.
                    SetGoLayers(_items[i], _itemLayers[_items[i]]);
                }
            }
        }

        private void SetGoLayers(GameObject go, int[] layers)
        {
            try
            {
                Transform[] transforms = go.GetComponentsInChildren<Transform>(); // 获取子集的所有层的数量。
                for (int i = 0; i < transforms.Length; i++)
                {
                    // Objects beyond the recorded count keep their current layer; a null array
                    // throws inside the try and is only logged.
                    if (layers.Length > i)
                    {
                        transforms[i].gameObject.layer = layers[i];
                    }
                }
            }
            catch (System.Exception err)
            {
                Debug.LogError(err);
            }
        }

        private void SetItemMaskLayers()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i] != null)
                {
                    // Each non-null item is handed to Tools.SetLayerForEntireHierarchy with layer
                    // 16; the layers recorded just before are what Release puts back.
                    Tools.SetLayerForEntireHierarchy(_items[i],16);
                }
            }
        }

        void CameraRemoveCullingMask(Camera cam)
        {
            // Clears only bit 16, leaving every other layer in the mask as it was.
            cam.cullingMask &= ~(1 << 16); // 去掉Item Mask。
            cam.clearFlags = CameraClearFlags.Skybox;
        }
        #endregion
    }
}
