/*
 * Selects and launches page-to-page transition effects for a presentation. Init reads the
 * transition list from a JSON file under streaming assets, subscribes handlers to the effect
 * component, scene controller, state manager and theme manager, then initializes the effect
 * component with a saved main-camera culling mask. Theme changes narrow the list to entries whose
 * ThemeType is one of the theme's types and choose a default entry, which is used when a requested
 * effect ID has no match. StartEffect maps the chosen entry's EffectType to a numeric range and
 * calls the matching effect-component method with both pages' track camera poses. Around playback,
 * handlers blank the main camera's culling mask and later restore the saved mask, and a scene-load
 * flag holds StartEffect to type -1 until a load succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriviZo.PPTPage;
using PriviZo.TransitionEffect;
using PriviZo.PPTSceneModule;
using PriviZo.DataProvider;
using PriviZo.PPTFile;
using System.IO;
using Newtonsoft.Json;
using System;
using System.Linq;
using static PriviZo.TransitionEffect.CustomRadialBlurEffect;
using static PriviZo.TransitionEffect.CustomTwoDFadeEffect;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using GalroRo;
using Autofac;

namespace SylaTec
{
    [Autofac.Register (Singleton = true)]
    public class CustomTransitionManager
    {
        /// <summary>
        /// Effect types at or above 1000 bypass the effect component's numbered effects in
        /// StartEffect. Smooth starts the CustomSmooth effect there, Timeline starts nothing there,
        /// and a current list that contains a Timeline entry makes the theme handler load the
        /// customized scene-transition config.
        /// </summary>
        public enum CustomTransitionEffect
        {
            Smooth = 1001,
            Timeline = 2001,
        }


        /// <summary>
        /// 转场特效的每个效果的json数据集合
        /// </summary>
        private TransitionEffectData _transitionEffectDatas = null;

        /// <summary>
        /// Set together with _currPageInstance only by StartEffect, after both scene tracks are
        /// found; OnTransEffectMid and GetItems read the pair.
        /// </summary>
        private PageInstance _lastPageInstance = null;
        public PageInstance LastPageInstance
        {
            get { return _lastPageInstance; }
        }

        private PageInstance _currPageInstance = null;
        public PageInstance CurrPageInstance
        {
            get
            { return _currPageInstance; }
        }

        /// <summary>
        /// False until the scene controller reports a successful load; while false, StartEffect
        /// replaces any requested effect with type -1.
        /// </summary>
        private bool _isScenceLoadComplete = false;

        /// <summary>
        /// The entries StartEffect and GetTransitionData search by EffectID; it holds the whole
        /// config after Init and the theme-filtered subset after each theme change, falling back to
        /// the whole config when the filter finds nothing.
        /// </summary>
        public List<TransitionData> CurrTransitionDatas { get; set; }


        /// <summary>
        /// Fallback entry used when a requested effect ID is not in CurrTransitionDatas; it is null
        /// when that list is empty.
        /// </summary>
        public TransitionData CurrDefaultTransition { get; set; }

        /// <summary>
        /// 当前的主题的转场类型数据）
        /// </summary>
        public List<string> ThemeEffectTypes { get; set; }

        /// <summary>
        /// Accumulates the layers the main camera should show after a transition: each Init and
        /// each path start ORs in the camera's current mask, and the path start then clears the
        /// FilterCullingMask bits.
        /// </summary>
        private int _oriMainCamCullingMask = 1; //initial value to get object render 

        /// <summary>
        /// Layers removed from the saved mask at each path start, so they stay hidden on the main
        /// camera after the transition finishes.
        /// </summary>
        private int _filterCullingMask = 0;
        public int FilterCullingMask
        {
            get
            { return _filterCullingMask; }
            set
            {
                _filterCullingMask = value;
            }
        }

        /// <summary>
        /// 切换动画
        /// </summary>
        public UnityEngine.Events.UnityAction<UnityEngine.Events.UnityAction> onDelayStartEffect;



        /// <summary>
        /// Type actually dispatched by the last StartEffect call after remapping, not the raw
        /// EffectType from the config entry.
        /// </summary>
        private int _currEffectType;

        /// <summary>
        /// 当前播放的转场类型
        /// </summary>
        public int CurrEffectType
        {
            get
            { return _currEffectType; }
        }

        /// <summary>
        /// Realtime timestamp taken at path start, used to log how long the effect took to begin.
        /// </summary>
        private float _timeSpan = 0.0f;


        public bool IsUITransition = false;    


        /// <summary>
        /// Order matters: the effect data must be loaded first, because it fills
        /// CurrTransitionDatas and the static effect parameter tables before any handler can run.
        /// </summary>
        public void Init()
        {

            InitEffectData();

            InitListener();

            TransitionEffectComponentInit();
        }

        void TransitionEffectComponentInit()
        {
            // The OR keeps the initial bit, so the layer-0 bit stays in the saved mask even if the
            // main camera starts without it.
            _oriMainCamCullingMask |= CameraManager.MainCamera.cullingMask;
            // Same folder that ReadConfig reads TransitionConfig.json from.
            string path = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Transition");
            TransitionEffectComponent.Instance.Initialize(path);
            TransitionEffectComponent.Instance.MainCamCullingMask = _oriMainCamCullingMask;
        }

        /// <summary>
        /// Each effect-component, state and theme handler is removed before it is added, so calling
        /// this again leaves a single subscription for those events.
        /// </summary>
        void InitListener()
        {
            TransitionEffectComponent.Instance.OnTransEffectPathStartListener -= OnTransEffectPathStart;
            TransitionEffectComponent.Instance.OnTransEffectPathStartListener += OnTransEffectPathStart;

            TransitionEffectComponent.Instance.OnTransitEffectStartListener -= OnTransitEffectStartListener;
            TransitionEffectComponent.Instance.OnTransitEffectStartListener += OnTransitEffectStartListener;

            TransitionEffectComponent.Instance.OnTransitEfctCompletedListener -= OnTransitEfctCompleted;
            TransitionEffectComponent.Instance.OnTransitEfctCompletedListener += OnTransitEfctCompleted;

            TransitionEffectComponent.Instance.OnTransitExitListener -= OnTransitExit;
            TransitionEffectComponent.Instance.OnTransitExitListener += OnTransitExit;

            TransitionEffectComponent.Instance.OnTransEffectMidListener -= OnTransEffectMid;
            TransitionEffectComponent.Instance.OnTransEffectMidListener += OnTransEffectMid;

            PPTSceneController.Instance.OnSceneLoadStart += OnScenceLoadStart;

            PPTSceneController.Instance.OnSceneLoadCompleted += OnScenceLoadCompleted;

            // 给PPTStateManager添加委托
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

            ThemeManager.Instance.OnThemeTransitionChanged -= OnThemeTransitionChanged;
            ThemeManager.Instance.OnThemeTransitionChanged += OnThemeTransitionChanged;
        }

        /// <summary>
        /// Detaches handlers that InitListener attached; Release calls it after destroying the
        /// effect component.
        /// </summary>
        void UnInitListener()
        {
            TransitionEffectComponent.Instance.OnTransEffectPathStartListener -= OnTransEffectPathStart;

            TransitionEffectComponent.Instance.OnTransitEfctCompletedListener -= OnTransitEfctCompleted;

            TransitionEffectComponent.Instance.OnTransitExitListener -= OnTransitExit;

            TransitionEffectComponent.Instance.OnTransEffectMidListener -= OnTransEffectMid;

            PPTSceneController.Instance.OnSceneLoadStart -= OnScenceLoadStart;

            PPTSceneController.Instance.OnSceneLoadCompleted -= OnScenceLoadCompleted;

            ThemeManager.Instance.OnThemeTransitionChanged -= OnThemeTransitionChanged;

        }


        /// <summary>
        /// Runs on every theme change and expects a non-null list, since both GetEffectByType and
        /// OnPageDefaultTransitionEffect iterate or query it.
        /// </summary>
        private void OnThemeTransitionChanged(List<string> obj)
        {
            ThemeEffectTypes = obj;

            CurrTransitionDatas = GetEffectByType(obj);

            if (CurrTransitionDatas == null || CurrTransitionDatas.Count == 0)
            {
                // An empty match, for example from theme types with no configured entries, falls
                // back to the full list so StartEffect always has entries to search.
                CurrTransitionDatas = _transitionEffectDatas.TransitionDatas;
            }
            // The default is computed only after CurrTransitionDatas and ThemeEffectTypes are both
            // updated, because GetDefaultEffect reads both.
            CurrDefaultTransition = GetDefaultEffect();
            OnPageDefaultTransitionEffect();

            // Presence of any Timeline entry in the new list decides whether the customized
            // scene-transition config is loaded or unloaded.
            var transData = CurrTransitionDatas.Find (tran => tran.EffectID == (int)CustomTransitionEffect.Timeline);
            if (transData != null)
            {
                SceneTransitionCustomizedDataManager.Instance.LoadConfig();
            }
            else
            {
                SceneTransitionCustomizedDataManager.Instance.UnloadConfig();
            }
        }

        /// <summary>
        /// Result order follows the type list first, then config order (sorted by ShowIndex); for
        /// types ["A","B"] all A entries come before all B entries, and a repeated type adds
        /// nothing because of the Contains check.
        /// </summary>
        private List<TransitionData> GetEffectByType(List<string> types)
        {
            List<TransitionData> res = new List<TransitionData>();
            for (int j = 0; j < types.Count; j++)
            {
                var type = types[j];

                for (int i = 0; i < _transitionEffectDatas.TransitionDatas.Count; i++)
                {
                    var item = _transitionEffectDatas.TransitionDatas[i];
                    if (item.ThemeType == type && !res.Contains(item))
                    {
                        res.Add(item);
                    }
                }

            }

            return res;
        }

        /// <summary>
        /// Filters only the currently active list, so entries dropped by the last theme change are
        /// not returned even if their ThemeType matches.
        /// </summary>
        public List<TransitionData> GetCurEffectByType(string type)
        {
            List<TransitionData> res = new List<TransitionData>();
            for (int i = 0; i < CurrTransitionDatas.Count; i++)
            {
                var item = CurrTransitionDatas[i];
                if (item.ThemeType == type && !res.Contains(item))
                {
                    res.Add(item);
                }
            }

            return res;

        }



        /// <summary>
        /// 获得主题的默认类型
        /// </summary>
        /// <returns></returns>
        private string GetDefaultEffectType()
        {
            if (ThemeEffectTypes != null && ThemeEffectTypes.Count > 0)
            {
                return ThemeEffectTypes[0];
            }
            return null;
        }

        /// <summary>
        /// Returns the first IsDefault entry whose ThemeType equals the default type; otherwise the
        /// loop leaves data at the list's first element, and an empty list returns null. With no
        /// theme types the type is null, so only entries with a null ThemeType can match.
        /// </summary>
        public TransitionData GetDefaultEffect()
        {
            string type = GetDefaultEffectType();
            TransitionData data = null;
            for (int i = 0; i < CurrTransitionDatas.Count; i++)
            {
                data = CurrTransitionDatas[0];
                if (CurrTransitionDatas[i].IsDefault && CurrTransitionDatas[i].ThemeType == type)
                {
                    data = CurrTransitionDatas[i];
                    break;
                }
            }
            return data;
        }

        private void OnTransEffectMid()
        {
            // Only the radial-blur effect swaps pages here: at its midpoint the old page root is
            // hidden and the new one shown, using the instances stored by StartEffect.
            if (TransitionEffectComponent.Instance.EffectMgr.CurEffectType == EffectType.ST_CamRadialBlurEffect)
            {
                _lastPageInstance.Root.SetActive(false);
                _currPageInstance.Root.SetActive(true);
            }
        }

        /// <summary>
        /// Clears a page's stored effect to -1 when that effect's config entry belongs to a theme
        /// type outside ThemeEffectTypes; for example a page set to an entry of type "X" is reset
        /// when the theme's types are ["Y"].
        /// </summary>
        private void OnPageDefaultTransitionEffect()
        {
            var file = FileManager.Instance.CurrentFile;
            if (file != null)
            {
                PageInstance page;
                for (int i = 0; i < file.PageCount; i++)
                {
                    page = file.GetPage(i);
                    if (page != null)
                    {
                        // Scans the full config, not the filtered list, so a page whose effect ID
                        // matches several entries is reset if any of them has a ThemeType outside
                        // the current theme.
                        for (int j = 0; j < _transitionEffectDatas.TransitionDatas.Count; j++)
                        {
                            var transData = _transitionEffectDatas.TransitionDatas[j];
                            if (transData.EffectID == page.pageData.EffectType && !ThemeEffectTypes.Contains(transData.ThemeType))
                            {
                                page.pageData.EffectType = -1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取模型转场效果设置数据
        /// </summary>
        private void InitEffectData()
        {
            // Uses the generic JSON deserializer; an unreadable or empty file yields null and is
            // replaced by an empty instance.
            _transitionEffectDatas = ReadConfig<TransitionEffectData>("TransitionConfig");
            if (_transitionEffectDatas == null)
            {
                LogHelper.Log("Can't get TransitionConfig file.", LogHelper.LogType.Error);
                _transitionEffectDatas = new TransitionEffectData();
            }
            else
            {
                // Sorting by ShowIndex fixes the order every later filter preserves, since
                // GetEffectByType copies entries in this order.
                _transitionEffectDatas.TransitionDatas.Sort((x, y) => x.ShowIndex.CompareTo(y.ShowIndex));
            }

            // These static tables on the effect classes are filled here, so the effect classes can
            // only read them after Init.
            CustomRadialBlurEffect.EffectDatas = _transitionEffectDatas.EffectDatas.RadialBlurEffectDatas;
            CustomTwoDFadeEffect.EffectDatas = _transitionEffectDatas.EffectDatas.TwoDFadeEffectDatas;

            CurrTransitionDatas = _transitionEffectDatas.TransitionDatas;
        }

        /// <summary>
        /// Destroys the component before detaching, so the -= calls in UnInitListener go through
        /// TransitionEffectComponent.Instance again after Destroy.
        /// </summary>
        public void Release()
        {
            TransitionEffectComponent.Instance.Destroy();
            UnInitListener();
        }

        /// <summary>
        /// Any presentation state change aborts a playing transition; Exit then triggers
        /// OnTransitExit, which restores the main camera mask.
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            if (TransitionEffectComponent.Instance.IsPlaying())
            {
                TransitionEffectComponent.Instance.Exit();
            }
        }

        /// <summary>
        /// Saves the camera's current layers, drops the filtered ones, then sets the main camera
        /// mask to 0 so it renders nothing while the effect cameras draw; for example a current
        /// mask of 0b0111 with filter 0b0100 is saved as 0b0011 and restored as 0b0011.
        /// </summary>
        private void OnTransEffectPathStart()
        {
            _oriMainCamCullingMask |= CameraManager.MainCamera.cullingMask;
            _oriMainCamCullingMask &= ~_filterCullingMask;
            CameraManager.MainCamera.cullingMask = 0;
            _timeSpan = Time.realtimeSinceStartup;
        }

        private void OnTransitEffectStartListener()
        {
            // Logs seconds elapsed between path start and effect start, measured with
            // realtimeSinceStartup so time scaling does not affect it.
            LogHelper.Log(null, this.GetType().Name, "OnTransitEffectStartListener", duration: Time.realtimeSinceStartup - _timeSpan);
        }

        /// <summary>
        /// Resets the effect cameras to the default clip range of 0.01 to 5000 before handing
        /// rendering back to the main camera.
        /// </summary>
        private void OnTransitEfctCompleted()
        {
            SetEffectCamClips();
            CameraManager.MainCamera.cullingMask = _oriMainCamCullingMask;
        }

        /// <summary>
        /// An aborted transition restores only the main camera mask; the effect camera clip planes
        /// are left as they were.
        /// </summary>
        private void OnTransitExit()
        {
            CameraManager.MainCamera.cullingMask = _oriMainCamCullingMask;
        }

        private void OnScenceLoadStart(string id)
        {
            _isScenceLoadComplete = false;
        }

        /// <summary>
        /// A failed load leaves the flag false, so later StartEffect calls keep playing type -1
        /// until a load succeeds.
        /// </summary>
        private void OnScenceLoadCompleted(string id, bool isSuccess)
        {
            if (isSuccess)
            {
                _isScenceLoadComplete = true;
            }
        }

        /// <summary>
        /// 获取当前页面转场效果的图片路径和类型
        /// </summary>
        /// <param name="effectID"></param>
        /// <returns></returns>
        public TransitionData GetTransitionData(int effectID)
        {
            TransitionData data = null;
            IEnumerable<TransitionData> tdIE = CurrTransitionDatas.Where((TransitionData td, int i) => td.EffectID == effectID);
            if (tdIE.Count() > 0)
            {
                data = tdIE.ElementAt(0);
            }
            else
            {
                data = CurrDefaultTransition;
            }
            return data;
        }


        /// <summary>
        /// 延迟决定用什么动画
        /// </summary>
        /// <param name="effectID"></param>
        /// <param name="lastPageInstance"></param>
        /// <param name="currPageInstance"></param>
        /// <param name="bMoveBack"></param>
        /// <param name="time"></param>
        public void DelayStartEffect(int effectID, PageInstance lastPageInstance, PageInstance currPageInstance,
            bool bMoveBack = false, float time = 1)
        {
            // The value is inverted, so a time of 2 becomes 0.5, but StartEffect replaces its time
            // argument with one derived from the current page's SwitchTime once both tracks are
            // found.
            time = 1.0F / time;

            // When a handler is registered it receives the start action as a callback and decides
            // when, or whether, the effect starts; with no handler the effect starts at once.
            if (onDelayStartEffect != null)
            {
                onDelayStartEffect(() =>
                {
                    StartEffect(effectID, lastPageInstance, currPageInstance, bMoveBack, time);
                });
            }
            else
                StartEffect(effectID, lastPageInstance, currPageInstance, bMoveBack, time);
        }

        /// <summary>
        /// 开始播放特效。
        /// </summary>
        public void StartEffect(int effectID, PageInstance lastPageInstance, PageInstance currPageInstance,
            bool bMoveBack = false, float time = 1)
        {
            IEnumerable<TransitionData> tdIE = CurrTransitionDatas.Where((TransitionData td, int i) => td.EffectID == effectID);
            TransitionData data = null;
            if (tdIE.Count() > 0)
            {
                data = tdIE.ElementAt(0);
            }
            else
            {
                data = CurrDefaultTransition;
            }

            // An ID of -2, or a scene still loading, replaces the entry with a fresh one of
            // EffectType -1, so data is never null past this point when that case applies.
            if (effectID == -2 || !_isScenceLoadComplete)
            {
                data = new TransitionData();
                data.EffectType = -1;
            }

            if (data != null)
            {
                int type = data.EffectType;
                // Types 0 through 5 are all played as type 8; for example 3 becomes 8 while 6 is
                // left as 6.
                if(type < 6 && type >= 0)
                {
                    type = 8;
                }

                if (!_isScenceLoadComplete)
                {
                    type = -1;
                }

                _currEffectType = type;

                SceneTrack lastTrack;
                SceneTrack currTrack;

                lastTrack = SceneTrackController.Instance.GetSceneTrackByPage(lastPageInstance);
                currTrack = SceneTrackController.Instance.GetSceneTrackByPage(currPageInstance);

                // A missing track aborts the transition with only a log, after _currEffectType was
                // already updated but before the page pair is stored.
                if (lastTrack == null || currTrack == null)
                {
                    Debug.LogError("TrackInfo is null");
                    return;
                }
                _lastPageInstance = lastPageInstance;
                _currPageInstance = currPageInstance;
                // Converts the page's switch time into the rate passed to the effect; a SwitchTime
                // of 2 gives 0.5, and 0 gives positive infinity under float division.
                time = 1f / _currPageInstance.pageData.SwitchTime;
                if (type < 1000)
                {
                    PageScaleController.Instance.SetPageScale(1.0F);
                    string path1, path2;
                    // Moving back uses the reverse pair of paths, XmlPath3 and XmlPath4; forward
                    // uses XmlPath1 and XmlPath2.
                    if (bMoveBack)
                    {
                        path1 = data.XmlPath3;
                        path2 = data.XmlPath4;
                    }
                    else
                    {
                        path1 = data.XmlPath1;
                        path2 = data.XmlPath2;
                    }

                    if (type < 200)
                    {
                        // Type -1 from the not-loaded or -2 case also lands here, cast straight to
                        // EffectType.
                        TransitionEffectComponent.Instance.StartEffect((EffectType)type,
                            lastTrack.GetCameraPos(), currTrack.GetCameraPos(),
                            lastTrack.GetCameraRot(), currTrack.GetCameraRot(),
                            path1, path2, data.EffectDataKey, bMoveBack, time);
                    }
                    else if (type < 300)
                    {
                        // The fade and move effects also receive the non-NPC item roots of both
                        // pages from GetItems, which relies on the page pair stored just above.
                        TransitionEffectComponent.Instance.StartTwoDFadeEffect(
                            lastTrack.GetCameraPos(), currTrack.GetCameraPos(),
                            lastTrack.GetCameraRot(), currTrack.GetCameraRot(),
                            path1, path2, data.EffectDataKey, GetItems(), bMoveBack, time);
                    }
                    else
                    {
                        TransitionEffectComponent.Instance.StartTwoDMoveEffect(
                             lastTrack.GetCameraPos(), currTrack.GetCameraPos(),
                             lastTrack.GetCameraRot(), currTrack.GetCameraRot(),
                             GetItems(), bMoveBack, time);
                    }
                }
                else if (type >= (int)CustomTransitionEffect.Smooth)
                {
                    switch (type)
                    {
                        case (int)CustomTransitionEffect.Smooth:
                            PageScaleController.Instance.SetPageScale(1.0F);
                            TransitionEffectComponent.Instance.StartEffect<CustomSmooth>(
                            lastTrack.GetCameraPos(), currTrack.GetCameraPos(),
                            lastTrack.GetCameraRot(), currTrack.GetCameraRot(), bMoveBack, time);
                            // The CustomSmooth instance's item camera is handed to the
                            // QualityManager only when the component's current completion effect
                            // is that type.
                            if (TransitionEffectComponent.Instance.EffectMgr.EffectCompl is CustomSmooth)
                            {
                                Autofac.DependencyInjection.Container.Resolve<QualityManager>().AddCamera((TransitionEffectComponent.Instance.EffectMgr.EffectCompl as CustomSmooth).ItemCamera);
                            }
                            break;
                        case (int)CustomTransitionEffect.Timeline:
                            break;
                    }
                }

                #region 静态处理 特效纹理占用显存过大
                // Both effect cameras are handed to the container-resolved QualityManager after
                // every start that reaches this point, including the type -1 and Timeline cases.
                EffectManager effectManager = TransitionEffectComponent.Instance.EffectMgr;
                if (effectManager != null)
                {
                    Camera cam010 = effectManager.EffectCamCompl00;
                    Camera cam01 = effectManager.EffectCamCompl01;

                    Autofac.DependencyInjection.Container.Resolve<QualityManager>().AddCamera(cam010);
                    Autofac.DependencyInjection.Container.Resolve<QualityManager>().AddCamera(cam01);
                }
                #endregion
            }
        }

        /// <summary>
        /// Applies the clip range to both effect cameras; each missing camera, or a missing effect
        /// manager, only logs a warning and the remaining camera is still set.
        /// </summary>
        public void SetEffectCamClips(float nearClip = 0.01f, float farClip = 5000f)
        {
            EffectManager effectManager = TransitionEffectComponent.Instance.EffectMgr;
            if (effectManager != null)
            {
                Camera cam010 = effectManager.EffectCamCompl00;
                if (cam010 != null)
                {
                    cam010.nearClipPlane = nearClip;
                    cam010.farClipPlane = farClip;
                }
                else
                {
                    Debug.LogWarning("## Uni Output ## cls:CustomTransitionManager func:SetEffectCam info: effect cam00 not found ! ");
                }

                Camera cam01 = effectManager.EffectCamCompl01;
                if (cam01 != null)
                {
                    cam01.nearClipPlane = nearClip;
                    cam01.farClipPlane = farClip;
                }
                else
                {
                    Debug.LogWarning("## Uni Output ## cls:CustomTransitionManager func:SetEffectCam info: effect cam01 not found ! ");
                }
            }
            else
            {
                Debug.LogWarning("## Uni Output ## cls:CustomTransitionManager func:SetEffectCam info: EffectMgr not found ! ");
            }
        }

        /// <summary>
        /// 2DFade 获取item列表
        /// </summary>
        /// <returns></returns>
        private List<GameObject> GetItems()
        {
            List<GameObject> objs = new List<GameObject>();
            if (_lastPageInstance != null)
            {
                for (int i = 0; i < _lastPageInstance.ListItems.Count; i++)
                {
                    if (!_lastPageInstance.ListItems[i].Root.CompareTag("NPC"))
                        objs.Add(_lastPageInstance.ListItems[i].Root);
                }
            }

            if (_currPageInstance != null)
            {
                for (int i = 0; i < _currPageInstance.ListItems.Count; i++)
                {
                    if (!_currPageInstance.ListItems[i].Root.CompareTag("NPC"))
                        objs.Add(_currPageInstance.ListItems[i].Root);
                }
            }
            return objs;
        }

        /// <summary>
        /// Builds a fresh TransitionEffectData by reading the JSON field by field instead of
        /// deserializing, replacing the stored data even if reading fails. Keys absent from an
        /// entry leave the TransitionData defaults, and some JSON keys differ in case from their
        /// properties, such as Thumbimagepath and Themetext.
        /// </summary>
        private void ReadConfig(string fileName)
        {
            _transitionEffectDatas = new TransitionEffectData();
            string strJson = string.Empty;


            string strFullPath = Path.Combine(Application.streamingAssetsPath,
                                        "ThirdPlugins/Transition/"
                                        + fileName + ".json");
            try
            {
                if (PlatformUtility.IsWindows)
                {
                    // Forward slashes are used on Windows before the existence check and read.
                    strFullPath = strFullPath.Replace('\\', '/');
                    if (File.Exists(strFullPath))
                    {
                        strJson = File.ReadAllText(strFullPath);
                    }
                    else
                    {
                        LogHelper.Log(string.Format("File:[{0}] not exist!!", strFullPath),
                            LogHelper.LogType.Error);
                    }

                }
                else
                {
                    // Other platforms load through WWWUtility synchronously and skip the existence
                    // check.
                    strJson = WWWUtility.LoadTextSync(strFullPath);
                }

                if (!string.IsNullOrEmpty(strJson))
                {

                    JObject jObject = JObject.Parse(strJson);
                    JToken jtoken = null;
                    JArray transJA = jObject["TransitionDatas"] as JArray;
                    // A missing or empty TransitionDatas array adds no entries but still goes on
                    // to read EffectDatas.
                    if (transJA != null && transJA.Count > 0)
                    {
                        for (int i = 0; i < transJA.Count; i++)
                        {
                            // An array element that is not an object gives null here, and the
                            // following TryGetValue throws into the catch, ending the parse with
                            // the entries read so far.
                            JObject childObj = transJA[i] as JObject;

                            TransitionData transData = new TransitionData();
                            if (childObj.TryGetValue("EffectID", out jtoken))
                            {
                                // Explicit JToken conversions such as this throw when the value
                                // cannot convert, which also ends the parse through the catch.
                                transData.EffectID = (int)jtoken;
                            }

                            if (childObj.TryGetValue("Thumbimagepath", out jtoken))
                            {
                                transData.ThumbImagePath = jtoken.ToString();
                            }

                            if (childObj.TryGetValue("PicImage", out jtoken))
                            {
                                transData.PicImage = jtoken.ToString();
                            }

                            if (childObj.TryGetValue("XmlPath1", out jtoken))
                            {
                                transData.XmlPath1 = jtoken.ToString();
                            }

                            if (childObj.TryGetValue("XmlPath2", out jtoken))
                            {
                                transData.XmlPath2 = jtoken.ToString();
                            }

                            if (childObj.TryGetValue("XmlPath3", out jtoken))
                            {
                                transData.XmlPath3 = jtoken.ToString();
                            }

                            if (childObj.TryGetValue("XmlPath4", out jtoken))
                            {
                                transData.XmlPath4 = jtoken.ToString();
                            }

                            if (childObj.TryGetValue("Themetext", out jtoken))
                            {
                                transData.ThemeText = jtoken.ToString();
                            }

                            if (childObj.TryGetValue("EffectType", out jtoken))
                            {
                                transData.EffectType = (int)jtoken;
                            }

                            if (childObj.TryGetValue("Tags", out jtoken))
                            {
                                JArray tagArr = jtoken as JArray;
                                if (tagArr != null && tagArr.Count > 0)
                                {
                                    foreach (JToken item in tagArr)
                                    {
                                        transData.Tags.Add(item.ToString());
                                    }
                                }
                            }

                            if (childObj.TryGetValue("ThemeType", out jtoken))
                            {
                                transData.ThemeType = jtoken.ToString();
                            }

                            if (childObj.TryGetValue("EffectDataKey", out jtoken))
                            {
                                transData.EffectDataKey = jtoken.ToString();
                            }


                            if (childObj.TryGetValue("Data", out jtoken))
                            {
                                // Kept as the raw JSON token rather than converted, so the effect
                                // code that uses it decides its shape.
                                transData.Data = jtoken;
                            }

                            if (childObj.TryGetValue("ShowIndex", out jtoken))
                            {
                                transData.ShowIndex = (int)jtoken;
                            }

                            if (childObj.TryGetValue("IsDefault", out jtoken))
                            {
                                transData.IsDefault = (bool)jtoken;
                            }

                            if (childObj.TryGetValue("isNew", out jtoken))
                            {
                                transData.isNew = (bool)jtoken;
                            }
                            if (childObj.TryGetValue("ForwardMediaPath", out jtoken))
                            {
                                transData.ForwardMediaPath = jtoken.ToString();
                            }
                            if (childObj.TryGetValue("ReverseMediaPath", out jtoken))
                            {
                                transData.ReverseMediaPath = jtoken.ToString();
                            }
                            if (childObj.TryGetValue("ContentAnimationInForward", out jtoken))
                            {
                                transData.ContentAnimationInForward = jtoken.ToString();
                            }
                            if (childObj.TryGetValue("ContentAnimationOutForward", out jtoken))
                            {
                                transData.ContentAnimationOutForward = jtoken.ToString();
                            }
                            if (childObj.TryGetValue("ContentAnimationInReverse", out jtoken))
                            {
                                transData.ContentAnimationInReverse = jtoken.ToString();
                            }
                            if (childObj.TryGetValue("ContentAnimationOutReverse", out jtoken))
                            {
                                transData.ContentAnimationOutReverse = jtoken.ToString();
                            }
                            _transitionEffectDatas.TransitionDatas.Add(transData);
                        }
                    }

                    // Only the listed radial-blur keys and the single 2D fade key are copied;
                    // other keys in the file are ignored, and a missing EffectDatas section throws
                    // into the catch.
                    JToken token = jObject["EffectDatas"];

                    JObject childObj0 = token["RadialBlurEffectDatas"] as JObject;
                    string key = "base";
                    if (childObj0.TryGetValue(key, out jtoken))
                    {
                        SetRadialBlurEffectDatas(jtoken, key);
                    }

                    key = "c4";
                    if (childObj0.TryGetValue(key, out jtoken))
                    {
                        SetRadialBlurEffectDatas(jtoken, key);
                    }

                    key = "c5";
                    if (childObj0.TryGetValue(key, out jtoken))
                    {
                        SetRadialBlurEffectDatas(jtoken, key);
                    }

                    key = "pull";
                    if (childObj0.TryGetValue(key, out jtoken))
                    {
                        SetRadialBlurEffectDatas(jtoken, key);
                    }

                    key = "pull_rot";
                    if (childObj0.TryGetValue(key, out jtoken))
                    {
                        SetRadialBlurEffectDatas(jtoken, key);
                    }

                    key = "push";
                    if (childObj0.TryGetValue(key, out jtoken))
                    {
                        SetRadialBlurEffectDatas(jtoken, key);
                    }

                    key = "push_rot";
                    if (childObj0.TryGetValue(key, out jtoken))
                    {
                        SetRadialBlurEffectDatas(jtoken, key);
                    }

                    key = "rot";
                    if (childObj0.TryGetValue(key, out jtoken))
                    {
                        SetRadialBlurEffectDatas(jtoken, key);
                    }

                    key = "2D model";
                    if (childObj0.TryGetValue(key, out jtoken))
                    {
                        SetRadialBlurEffectDatas(jtoken, key);
                    }
                    key = "2D model2";
                    if (childObj0.TryGetValue(key, out jtoken))
                    {
                        SetRadialBlurEffectDatas(jtoken, key);
                    }

                    JObject childObj1 = token["TwoDFadeEffectDatas"] as JObject;
                    key = "2D model";
                    if (childObj1.TryGetValue(key, out jtoken))
                    {
                        SetTwoDFadeEffectDatas(jtoken, key);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }
        }

        /// <summary>
        /// On Windows every read or parse error is caught, logged and turned into default(T), as is
        /// an empty file. The non-Windows branch is not wrapped, so a parse error there reaches the
        /// caller, while empty text returns default(T).
        /// </summary>
        public T ReadConfig<T>(string fileName) where T : new()
        {
            string strFullPath = Path.Combine (Application.streamingAssetsPath,
                                        "ThirdPlugins/Transition/"
                                        + fileName + ".json");
            if (PlatformUtility.IsWindows)
            {
                strFullPath = strFullPath.Replace ('\\', '/');
                if (File.Exists (strFullPath))
                {
                    try
                    {
                        string jsonStr = string.Empty;
                        using (StreamReader sr = new StreamReader (strFullPath))
                        {
                            jsonStr = sr.ReadToEnd ();
                            sr.Close ();
                        }
                        if (jsonStr == string.Empty)
                            return default (T);
                        return JsonConvert.DeserializeObject<T> (jsonStr);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError (ex);
                    }
                }
                else
                {
                    LogHelper.Log (string.Format ("File:[{0}] not exist!!", strFullPath),
                        LogHelper.LogType.Error);
                }
            }
            else
            {
                string jsonStr = WWWUtility.LoadTextSync (strFullPath);
                if (!string.IsNullOrEmpty (jsonStr))
                {
                    return JsonConvert.DeserializeObject<T> (jsonStr);
                }
            }

            return default (T);
        }

        /// <summary>
        /// The entry is stored in the dictionary before its fields are set, so if a field read
        /// throws, for example on a missing key, the dictionary keeps a partly filled entry under
        /// that key.
        /// </summary>
        private void SetTwoDFadeEffectDatas(JToken jValue, string key)
        {
            CustomTwoDFadeEffectData data = new CustomTwoDFadeEffectData();
            _transitionEffectDatas.EffectDatas.TwoDFadeEffectDatas[key] = data;
            data.Level = (float)jValue["Level"];
            data.BlurOutTimeStart = (float)jValue["BlurOutTimeStart"];
            data.BlurOutTimeEnd = (float)jValue["BlurOutTimeEnd"];
            data.BlurInTimeStart = (float)jValue["BlurInTimeStart"];
            data.BlurInTimeEnd = (float)jValue["BlurInTimeEnd"];
            data.FadePageStratTime = (float)jValue["FadePageStratTime"];
            data.FadePageEndTime = (float)jValue["FadePageEndTime"];
            data.FadeItemOutTimeStart = (float)jValue["FadeItemOutTimeStart"];
            data.FadeItemOutTimeEnd = (float)jValue["FadeItemOutTimeEnd"];
            data.FadeItemInTimeStart = (float)jValue["FadeItemInTimeStart"];
            data.FadeItemInTimeEnd = (float)jValue["FadeItemInTimeEnd"];
        }

        /// <summary>
        /// Same store-then-fill order as the fade reader, with the five radial-blur timing fields
        /// read as floats.
        /// </summary>
        private void SetRadialBlurEffectDatas(JToken jValue, string key)
        {
            CustomRadialBlurEffectData data = new CustomRadialBlurEffectData();
            _transitionEffectDatas.EffectDatas.RadialBlurEffectDatas[key] = data;
            data.Level = (float)jValue["Level"];
            data.EffectTime1 = (float)jValue["EffectTime1"];
            data.EffectTime2 = (float)jValue["EffectTime2"];
            data.Effect2StratTime = (float)jValue["Effect2StratTime"];
            data.Effect2EndTime = (float)jValue["Effect2EndTime"];
        }

        /// <summary>
        /// Coroutine variant that reads the .ini file of the given name instead of .json and
        /// reports through the callback: true with the deserialized object on a successful load,
        /// false with default(T) otherwise.
        /// </summary>
        private IEnumerator ReadConfig<T>(string fileName, Action<bool, T> callback) where T : new()
        {
            string strFullPath = Path.Combine(Application.streamingAssetsPath,
                                        "ThirdPlugins/Transition/"
                                        + fileName
                                        + ".ini");
            yield return WWWUtility.LoadText(strFullPath, new Action<bool, string>((bool b, string d) =>
                        {
                            if (b)
                            {
                                callback?.Invoke(true, JsonConvert.DeserializeObject<T>(d));
                            }
                            else
                            {
                                callback?.Invoke(false, default(T));
                            }
                        }));
        }


    }
}
