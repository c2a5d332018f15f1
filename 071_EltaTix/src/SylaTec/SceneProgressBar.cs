/*
 * Drives a scene-loading overlay. It listens to scene-load and asset-bundle download events from
 * the scene controller and data manager, moves a masked slider and a percentage label, and reports
 * the outcome through its own events. Progress below zero hides the overlay, and a non-negative
 * value shows it, resetting its state if it was hidden. Real download progress fills the bar up to
 * 70%; while the scene loads without a download, Update eases the bar toward a random point
 * between 70% and 90% over a time derived from the bundle size, and a successful load finishes it
 * to 100% over 20 frames before hiding it. The cancel and reload handlers act through
 * SceneDataManager and record a statistics event when a scene is known.
 */
using System;
using System.Collections;
using System.IO;
using MultiLanguage;
using ND3DPPTCommon;
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GarreLor;
using EltaTix;

namespace SylaTec
{
    public class SceneProgressBar : UIBehaviour
    {
        public event Action OnUnloadAction;

        public event Action OnReloadAction;

        public event Action<bool> OnProgressOverAction;

        private RectTransform _progressSlider;
        private Text _progressTitle;
        private Text _percentageTip;
        private Text _progressTip;
        private Button _cancelApplyBtn;
        private Button _reloadBtn;
        private bool _abDownloading;

        //预加载进度控制参数
        private float _loadingMinTime = 3f; //加载条小于该进度时生效
        private float _loadingMaxTime = 18f; //加载条大于该进度后生效

        private float _progressWaitMinPoint = 0.7f; //当前加载场景，下载小于该进度完成小于该进度时生效
        private float _progressWaitMaxPoint = 0.9f; //当前加载场景，下载小于该进度未完成时生效

        /// <summary>
        /// Seconds since the current load started; Update simulates progress only while this lies
        /// strictly between the min and max times.
        /// </summary>
        private float _loadingTime = 0;

        /// <summary>
        /// Last value passed to SetProgress. A negative value means hidden, and this is also the
        /// start point of every interpolation step.
        /// </summary>
        private float _curProgress;
        private float _progressWaitPoint;
        /// <summary>
        /// Width of the mask around the slider, used to shift the slider left by the unfilled part.
        /// </summary>
        private float _progressWidth;

        private SceneData _curSceneData;

        /// <summary>
        /// Falls back from an explicitly set scene to the scene being loaded and then to the
        /// current scene, and is null only when all three are null.
        /// </summary>
        public SceneData CurSceneData
        {
            get { return _curSceneData ?? SceneDataManager.Instance.LoadingScene ?? SceneDataManager.Instance.CurrentScene; }
            set { _curSceneData = value; }
        }

        protected override void Awake()
        {
            base.Awake();

            transform.Find("BgMask").gameObject.AddComponent<FullScreenArea>();
            //阻挡点击区域的FullScreenArea必须在第一个位置
            _progressTitle = transform.FindComponent<Text>("Title");
            _percentageTip = transform.FindComponent<Text>("PercentageTip");
            _progressTip = transform.FindComponent<Text>("Tip");
            _cancelApplyBtn = transform.FindComponent<Button>("CancelBtn", OnCancelApplyClickedEvent);
            _reloadBtn = transform.FindComponent<Button>("ReloadBtn", OnReloadClickedEvent);
            _progressSlider = transform.FindComponent<RectTransform>("Progress/Mask/ProgressSlider");

            // Read once here, so later resizing of the mask is not reflected in the slider offset.
            _progressWidth = _progressSlider.parent.GetComponent<RectTransform>().sizeDelta.x;

            // Each subscription here is removed in OnDestroy, so the singletons stop calling into
            // a destroyed bar.
            PPTSceneController.Instance.OnSceneLoadStart += OnSceneLoadStartEvent;
            PPTSceneController.Instance.OnSceneLoadCompleted += OnSceneLoadCompletedEvent;
            SceneDataManager.Instance.OnSceneAbDownloadProgress += OnSceneAbDownloadProgressEvent;
            SceneDataManager.Instance.OnSceneAbDownloadCompeleted += OnSceneAbDownloadCompeletedEvent;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            PPTSceneController.Instance.OnSceneLoadStart -= OnSceneLoadStartEvent;
            PPTSceneController.Instance.OnSceneLoadCompleted -= OnSceneLoadCompletedEvent;
            SceneDataManager.Instance.OnSceneAbDownloadProgress -= OnSceneAbDownloadProgressEvent;
            SceneDataManager.Instance.OnSceneAbDownloadCompeleted -= OnSceneAbDownloadCompeletedEvent;
        }

        private void Update()
        {
            // There is no simulation while a download reports real progress, while the bar is
            // hidden (negative progress) or when no scene is loading.
            if (_abDownloading || _curProgress < 0 || !PPTSceneController.Instance.IsSceneLoading)
            {
                return;
            }

            //模拟加载
            _loadingTime += Time.deltaTime;
            // Because _curProgress is rewritten every frame, each step closes a fraction t of the
            // remaining gap, with t rising from 0 at the min time to 1 at the max time. For
            // example, current 0.5, wait point 0.8 and t 0.5 give 0.65 for that frame.
            if (_loadingTime > _loadingMinTime && _loadingTime < _loadingMaxTime)
            {
                //0 ~ 进度时对应加载的矢量数据最大的进度
                SetProgress(Mathf.Lerp(_curProgress, _progressWaitPoint, (_loadingTime - _loadingMinTime) / (_loadingMaxTime - _loadingMinTime)));
            }
        }

        public void Init()
        {
            // Shows the bar at 0% with a tip if a scene is already loading, and hides it
            // otherwise.
            if (PPTSceneController.Instance.IsSceneLoading)
            {
                StartProgress();
            }
            else
            {
                SetProgress(-1);
            }
        }

        public void StartProgress()
        {
            SetProgress(0.0f);
            RefreshProgressTip();
        }

        private void OnSceneLoadStartEvent(string id)
        {
            // Keeps progress already shown by a download instead of jumping back to 0.
            if (_curProgress <= 0)
            {
                SetProgress(0.0f);
            }

            // Restarts the simulation clock, then picks a new wait point and duration for this
            // load.
            _loadingTime = 0;
            RefreshProgressArgs();
            RefreshProgressTip();

            _abDownloading = false;
        }

        private void OnSceneLoadCompletedEvent(string id, bool success)
        {
            if (success)
            {
                // Moving the clock to the max time ends Update's simulation, so it cannot fight
                // the finishing animation.
                _loadingTime = _loadingMaxTime;
                // Hands the 20-frame finishing coroutine to Task.CreateTask.
                Task.CreateTask(WaitForProgressOver(20));
            }
            else
            {
                // A failed load hides the bar at once and reports false.
                SetProgress(-1);
                OnProgressOverAction?.Invoke(false);
            }
        }

        private IEnumerator WaitForProgressOver(int frame)
        {
            yield return null;
            if (gameObject.activeSelf)
            {
                _cancelApplyBtn.interactable = false;
                // t reaches 1 on the last frame, so the bar ends exactly at 100%; starting at 0.8,
                // the first of 20 frames shows 0.81.
                for (int i = 0; i < frame; i++)
                {
                    SetProgress(Mathf.Lerp(_curProgress, 1, (i + 1) / (float) frame));
                    yield return null;
                }

                SetProgress(-1);
            }

            // If the overlay is inactive, the animation is skipped but true is still reported.
            OnProgressOverAction?.Invoke(true);
        }

        private void OnSceneAbDownloadProgressEvent(string id, float progress)
        {
            // Only values strictly between 0 and 1 count as download progress, and they are scaled
            // into 0 to 0.7, so 0.5 shows 35%.
            if (progress > 0.0f && progress < 1)
            {
                if (!_abDownloading)
                {
                    _abDownloading = true;
                    RefreshProgressTip();
                }

                progress *= _progressWaitMinPoint;
                SetProgress(progress);
            }
            else
            {
                // Any other value sets the clock to the min time, so once simulation resumes it
                // interpolates at once instead of after the initial delay. _abDownloading is left
                // as it is; it is cleared on the next load start or status reset.
                _loadingTime = _loadingMinTime;
            }
        }

        private void OnSceneAbDownloadCompeletedEvent(string id, bool success)
        {
            if (!success)
            {
                // Failure keeps the bar at its last value and switches to the failed look: reload
                // button, no-network sprite and failure texts.
                _reloadBtn.gameObject.SetActive(true);
                ResetProgressSprite(false);
                _progressTitle.text = MultiLanguageDef.Scene_DlgScenePreview_ProgressFailedTitle;
                _progressTip.text = MultiLanguageDef.Scene_DlgScenePreview_ProgressFailedTip;
            }
            else
            {
                RefreshProgressTip();
            }
        }

        private void OnCancelApplyClickedEvent()
        {
            SceneData sceneData = CurSceneData;
            if (sceneData != null)
            {
                // IsUpdate is true only when the scene is already local and a download has been
                // flagged.
                StatisticManager.Instance.StatisticEventMap(
                    StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_CancelApply),
                    new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "SceneName", sceneData.Name },
                        { "Status", sceneData.Local ? "downloaded" : "undownload" },
                        { "IsUpdate", (sceneData.Local && _abDownloading).ToString() },
                    });
                SceneDataManager.Instance.CancelLoadScene(sceneData);
                OnUnloadAction?.Invoke();
            }
            else
            {
                OnProgressOverAction?.Invoke(false);
            }

            // The overlay is hidden in both cases.
            SetProgress(-1);
        }

        private void OnReloadClickedEvent()
        {
            SceneData sceneData = CurSceneData;
            if (sceneData != null)
            {
                StatisticManager.Instance.StatisticEventMap(
                    StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_ApplyReconnect),
                    new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "SceneName", sceneData.Name },
                        { "Status", sceneData.Local ? "downloaded" : "undownload" },
                        { "IsUpdate", (sceneData.Local && _abDownloading).ToString() },
                    });
                // Restarts loading and restores the normal look that a download failure replaced.
                SceneDataManager.Instance.LoadScene(sceneData);
                ResetProgressStatus();
                RefreshProgressTip();
                OnReloadAction?.Invoke();
            }
        }

        private void ResetProgressStatus()
        {
            _abDownloading = false;
            _reloadBtn.gameObject.SetActive(false);
            // Restores the title from its localization key, replacing the failure title set on a
            // download failure.
            _progressTitle.text = MultiLanguageManager.Instance.GetStringByID(_progressTitle.GetComponent<MultiLanguageHelper>().MultiLanguageKey);
            ResetProgressSprite(true);
        }

        private void ResetProgressSprite(bool hasNet)
        {
            string assetName = hasNet ? "scene_progress_normal" : "scene_progress_unnet";
            _progressSlider.GetComponent<Image>().sprite = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(
                System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dlgscenepreview.ab"), assetName);
        }

        private void RefreshProgressTip()
        {
            SceneData sceneData = CurSceneData;
            if (sceneData != null)
            {
                var sceneGuid = sceneData.Guid;
                var sceneName = sceneData.GetSceneName(MultiLanguageDef.CurrentLanguage);

                // Tip precedence: no local file for the scene's resource gives "downloading", a
                // bundle download in progress gives "updating", a set _abDownloading gives
                // "loading before download", and otherwise "loading". The templates get "%%"
                // replaced by the scene name, and a missing template leaves a null tip.
                if (string.IsNullOrEmpty(ResFactory.Instance.GetFilePathByResourceId(sceneGuid, "", "", "")))
                {
                    _progressTip.text = sceneName + MultiLanguageDef.Scene_DlgScenePreview_Downloading;
                }
                else if (SceneResourceManager.Instance.IsAssetBundleDownloading(sceneGuid))
                {
                    _progressTip.text = MultiLanguageDef.Scene_DlgScenePreview_Updateing?.Replace("%%", sceneName);
                }
                else if (_abDownloading)
                {
                    _progressTip.text = MultiLanguageDef.Scene_DlgScenePreview_LoadingBeforeDownload?.Replace("%%", sceneName);
                }
                else
                {
                    _progressTip.text = MultiLanguageDef.Scene_DlgScenePreview_Loading?.Replace("%%", sceneName);
                }
            }
        }

        public void SetProgress(float progress)
        {
            _curProgress = progress;
            if (_progressSlider != null)
            {
                if (progress >= 0f)
                {
                    // Becoming visible again re-enables Cancel, which the finishing animation
                    // disables, and clears any failure state.
                    if (!gameObject.activeSelf)
                    {
                        _cancelApplyBtn.interactable = true;
                        gameObject.SetActive(true);
                        ResetProgressStatus();
                    }

                    // Math.Round rounds halves to even, so 0.125 shows 12 and 0.456 shows 46; the
                    // % sign is sized at 20 times the screen scale ratio.
                    _percentageTip.text = string.Format("{0}<size={1}>%</size>", Math.Round(progress * 100f), 20 * ScreenResolutionHelper.ScaleRatio);
                }
                else
                {
                    if (gameObject.activeSelf)
                        gameObject.SetActive(false);
                }

                // The slider is shifted left by the unfilled fraction of the mask width: 0 puts it
                // one full width left, 0.25 at -0.75 width and 1 at 0. Negative values move it as
                // well, although the overlay is then hidden.
                _progressSlider.anchoredPosition = new UnityEngine.Vector3(_progressWidth * (progress - 1), _progressSlider.localPosition.y,
                    _progressSlider.localPosition.z);
            }
        }

        private void RefreshProgressArgs()
        {
            // The wait point is drawn anew for each load, between 0.7 and 0.9.
            _progressWaitPoint = UnityEngine.Random.Range(_progressWaitMinPoint, _progressWaitMaxPoint);
            int abSize = SceneDataManager.Instance.LoadingScene?.AbSize ?? 0;
            // Adds one second per 3·2^20 units of AbSize to the min time, so 31457280 gives 10 + 3
            // = 13 seconds. With no loading scene the size is 0, max equals min, and Update's
            // window between them is empty, so no progress is simulated.
            _loadingMaxTime = abSize / (Mathf.Pow(2, 20) * 3) + _loadingMinTime;
        }
    }
}
