/*
 * Builds and runs a modal dialog for browsing, filtering, sorting, previewing and applying scenes.
 * OnEnter wires up child widgets, layout fitters and event subscriptions, then InitStatus selects
 * the video preview mode and fills the list. Selecting a scene updates the description and calls
 * ShowPreview, which either requests a video URL or fills a thumbnail list. Those requests answer
 * later through SceneResourceManager events, and each answer is used only if it still matches the
 * selected scene. Search, category, tag and downloaded-only filters all feed RefreshSceneList, and
 * Apply starts a load whose end shows a fading toast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MultiLanguage;
using ND3DPPTCommon;
using SylaTec;
using PriviZo.NetMonitor;
using PriviZo.Statistic;
using PriviZo.UIFitter;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgscenepreview.ab")]
    public class DlgScenePreview : DlgModelBase, IModal
    {
        /// <summary>
        /// Scene mode shows the looping video and cover image for the selection; Detail mode shows
        /// its thumbnail list instead (see ShowPreview).
        /// </summary>
        enum PreviewStatus
        {
            Scene,
            Detail
        }
        
        /// <summary>
        /// Starts in Scene mode; InitStatus reapplies this value to build the first preview.
        /// </summary>
        private PreviewStatus _status = PreviewStatus.Scene;
        
        private ScenePreviewTagBar _tagBar;
        
        private string _searchKey;
        
        private string _filterTag;
        
        private string _filterCategory;
        
        /// <summary>
        /// Static, so the downloaded-only choice outlives a single dialog instance and is copied
        /// into the toggle each time OnEnter runs.
        /// </summary>
        private static bool _onlyLocal;
        
        /// <summary>
        /// The sort dropdown's option index is cast straight to this enum, so option order must
        /// match the enum's values.
        /// </summary>
        private SceneDataSortType _sortType = SceneDataSortType.UpdateTime;
        
        private InputField _searchInputField;
        
        private Button _clear;
        
        private Toggle _previewToggle;
        
        private Toggle _imageToggle;
        
        private Button _applyBtn;
        
        private Text _sceneDescription;

        private GameObject _noResGO;

        private SceneProgressBar _progressBar;
        
        private Text _toast;
        
        private UIRatioFix _imageBgFix;
        
        private MediaPlayer _mediaPlayer;

        private GameObject _videoLoadingBg;
        
        private SceneThumbnailList _sceneThumbnailList;

        private GameObject _noSearch;
        
        private Text _noSearchText;
        
        private GameObject _noTag;
        
        private Text _noTagText;
        
        private GameObject _noDownload;
        
        private GameObject _noAllData;
        
        private ScenePreviewLayout _scenePreviewLayout;

        private Dropdown _sortDropdown;

        private Toggle _showDownloaded;
        
        private RectTransform _containerRt;

        private UIFitterGroup _fitterGroup;
        
        /// <summary>
        /// The URL and the preview id are captured together when playback starts and handed to
        /// SaveIECache when the player closes.
        /// </summary>
        private string _lastVideoUrl;
        
        private string _lastVideoId;

        /// <summary>
        /// The running toast fade coroutine. It is stopped before a new toast starts and on exit,
        /// and DoFadeOut clears it when it finishes.
        /// </summary>
        private Task _toastDoFadeOutTask;

        protected override void OnEnter()
        {
            base.OnEnter();
            // The container gets the bounce, canvas group, centring adapter and the fitter group
            // that all later fitters register with.
            _containerRt = TransformHelper.FindComponent<RectTransform>(transform, "Container");
            _containerRt.AddComponent<FormBounce>();
            _containerRt.AddComponent<CanvasGroup>();
            _containerRt.AddComponent<UIMiddleCenterAdapter>();
            _fitterGroup = _containerRt.AddComponent<UIFitterGroup>();

            // The root also gets its own FormBounce, separate from the one on the container.
            transform.AddComponent<FormBounce>();
            
            var bg = transform.Find("Container/Bg2");
            
            var verticalFitter = bg.AddComponent<UIVerticalFitter>();
            // The fitters share one group; Layer and Order values set how the group arranges them,
            // so keep the values consistent when adding new fitters.
            verticalFitter.Layer = 1;
            _fitterGroup.AddVerticalFitter(verticalFitter);

            TransformHelper.FindComponent<Button>(bg, "Top/Close", OnClose);
            
            //搜索、筛选
            var tagBar = bg.Find("Top/TagBar");
            _tagBar = tagBar.AddComponent<ScenePreviewTagBar>();
            _tagBar.OnSelectedTag += OnSelectedTagEvent;
            var tagBarFitter = tagBar.AddComponent<UIHorizontalFitter>();
            tagBarFitter.Layer = 1;
            tagBarFitter.Order = 10;
            // The tag bar relays out its tags whenever its horizontal fitter finishes resizing.
            tagBarFitter.OnFitted += _tagBar.OnWindowSizeChangedEvent;
            _fitterGroup.AddHorizontalFitter(tagBarFitter);
            
            //搜索
            var search = bg.Find("Top/TagBar/Search");
            var searchFitter = search.AddComponent<UIHorizontalFitter>();
            searchFitter.Layer = 1;
            searchFitter.Order = 1;
            // The search box fitter is given a floor of 80 so the tag bar fitter cannot squeeze it
            // away.
            searchFitter.MinValue = 80;
            _fitterGroup.AddHorizontalFitter(searchFitter);
            
            _searchInputField = TransformHelper.FindComponent<InputField>(search, "InputField");
            _searchInputField.onEndEdit.AddListener(OnEndEdit);
            _searchInputField.onValueChanged.AddListener(OnInputValueChangeEvent);
            var limit = _searchInputField.transform.AddComponent<LimitInputFieldLength>();
            limit.input = _searchInputField;
            // Input is capped at 50 characters, counted using the UTF8 split type.
            limit.m_SplitType = LimitInputFieldLength.SplitType.UTF8;
            limit.CharacterLimit = 50;
            // This runs on every edit, alongside OnInputValueChangeEvent, so the limit is enforced
            // while typing and not only on submit.
            _searchInputField.onValueChanged.AddListener((arg0) => limit.Check());
            TransformHelper.FindComponent<Button>(search, "Button", OnSearch);
            _clear = TransformHelper.FindComponent<Button>(search, "BtnClear", OnSearchClear);
            // The clear button stays hidden until the field has text; OnInputValueChangeEvent
            // toggles it after that.
            _clear.gameObject.SetActive(false);
            
            //场景预览开关
            _previewToggle = TransformHelper.FindComponent<Toggle>(bg, "Bottom/PreviewBtn", OnPreviewClickedEvent);
            _imageToggle = TransformHelper.FindComponent<Toggle>(bg, "Bottom/ImageBtn", OnImageClickedEvent);
            _applyBtn = TransformHelper.FindComponent<Button>(bg, "Bottom/ApplyBtn", OnApplyClickedEvent);
            _sceneDescription = TransformHelper.FindComponent<Text>(bg, "Bottom/SceneDescription");
            // Stays empty until a scene is selected (UpdateSceneDescrpition).
            _sceneDescription.text = string.Empty;
            
            _noSearch = bg.Find("SceneList/NoSearch").gameObject;
            _noSearchText = TransformHelper.FindComponent<Text>(_noSearch.transform, "Tip");
            _noTag = bg.Find("SceneList/NoTag").gameObject;
            _noTagText = TransformHelper.FindComponent<Text>(_noTag.transform, "Image/Text");
            _noDownload = bg.Find("SceneList/NoDownload").gameObject;
            _noAllData = bg.Find("SceneList/NoData").gameObject;
            
            //滚动列表
            _scenePreviewLayout = bg.Find("SceneList/SceneLayout").AddComponent<ScenePreviewLayout>();
            var sceneList = bg.Find("SceneList");
            var fitter = sceneList.AddComponent<UIVerticalFitter>();
            fitter.Layer = 2;
            fitter.Order = 10;
            _fitterGroup.AddVerticalFitter(fitter);
            // The scene list relays out its pages when its vertical fitter finishes.
            fitter.OnFitted += _scenePreviewLayout.OnWindowSizeChangedEvent;
            
            //排序
            _sortDropdown = TransformHelper.FindComponent<Dropdown>(bg, "SceneList/Dropdown", OnDropDownValueChangedEvent);
            _sortDropdown.AddEventTrigger(EventTriggerType.PointerClick, OnDropDownClickedEvent);
            // The dropdown is hidden, but its options are still localised and its handler still
            // drives _sortType.
            _sortDropdown.gameObject.SetActive(false);
            
            //筛选已下载
            _showDownloaded = TransformHelper.FindComponent<Toggle>(bg, "SceneList/Downloaded/DownloadedToggle");
            // Restores the static downloaded-only state before the listener is attached, so this
            // assignment does not trigger a refresh or a statistic.
            _showDownloaded.isOn = _onlyLocal;
            _showDownloaded.onValueChanged.AddListener(OnShowDownloadedToggleEvent);
            
            //进度条
            _progressBar = bg.Find("ProgressBar").AddComponent<SceneProgressBar>();
            // The progress bar object is activated here; Init runs later in InitStatus.
            _progressBar.gameObject.SetActive(true);
            
            //替换提示
            _toast = TransformHelper.FindComponent<Text>(bg, "Preview/Toast/ToastTip");
            // The toast's parent stays hidden until DoFadeOut shows it.
            _toast.transform.parent.gameObject.SetActive(false);
            
            //场景详情
            _sceneThumbnailList = bg.Find("Preview/ThumbnailList").AddComponent<SceneThumbnailList>();
            _imageBgFix = bg.Find("Preview/ImageBg").AddComponent<UIRatioFix>();
            // The cover image keeps its aspect ratio inside its parent rect, using ratios set in
            // OnLoadOnlineTextureCompleteEvent.
            _imageBgFix.SetFixType(UIRatioFixType.Min);
            _imageBgFix.changedRectTrans = _imageBgFix.transform.parent.GetComponent<RectTransform>();
            
            //场景简介
            _mediaPlayer = bg.Find("Preview/Video").AddComponent<MediaPlayer>();
            // The UGUI display shows a black texture while no video frame is available.
            var displayUGUI = _mediaPlayer.gameObject.AddComponent<DisplayUGUI>();
            displayUGUI._mediaPlayer = _mediaPlayer;
            displayUGUI._noDefaultDisplay = false;
            displayUGUI._defaultTexture = Texture2D.blackTexture;
            // All player state changes go through OnMediaPlayerEvent.
            _mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
            var mediaPlayerFix = _mediaPlayer.transform.AddComponent<UIRatioFix>();
            mediaPlayerFix.SetFixType(UIRatioFixType.Min);
            mediaPlayerFix.changedRectTrans = _mediaPlayer.transform.parent.GetComponent<RectTransform>();
            _videoLoadingBg = bg.Find("Preview/Video/LoadingBg").gameObject;
            // LoadingRunner animates the overlay that is shown while a video loads or stalls.
            _videoLoadingBg.AddComponent<LoadingRunner>();
            _noResGO = bg.Find("Preview/NoRes").gameObject;

            // Whenever either container fitter resizes, the thumbnail list reapplies its
            // materials.
            _fitterGroup.GetComponent<UIHorizontalFitter>().OnFitted += FitterOnFittedEvent;
            _fitterGroup.GetComponent<UIVerticalFitter>().OnFitted += FitterOnFittedEvent;
            UIFitterGroupManager.Instance.AddGroup(_fitterGroup);
            
            // Listeners are attached before InitStatus, so completion events raised by the first
            // refresh and online request already reach the handlers.
            AddListener();
            InitStatus();
            SetLanguage();
            
        }

        private void InitStatus()
        {
            // Because _status is already Scene, the toggle handler this may fire does nothing;
            // SwitchStatus then builds the preview.
            _previewToggle.isOn = true;
            // With no selection yet, ShowPreview hides both views and the button states come from
            // SwitchButton.
            SwitchStatus(_status);
            RefreshSceneList();
            
            // Online scene results arrive through OnLoadOnlineSceneCompeleted, which refreshes the
            // list again.
            SceneDataManager.Instance.ShowRequestOnlineSceneStatus();
            _progressBar.Init();
        }

        private void AddListener()
        {
            // Shortcut keys are blocked while the dialog is open; OnExit releases them with the
            // matching End call.
            ShortcutKeysManager.Instance.StartShieldShortcutKeys(this);

            if (_scenePreviewLayout != null)
            {
                _scenePreviewLayout.OnSelectedChangedAction += OnSelectedChangedEvent;
            }

            if (_progressBar != null)
            {
                _progressBar.OnProgressOverAction += OnProgressOverEvent;
            }
            
            PPTSceneController.Instance.OnSceneLoadStart += OnSceneLoadStartEvent;
            SceneDataManager.Instance.OnLoadOnlineSceneCompeleted += OnLoadOnlineSceneCompeleted;
            SceneDataManager.Instance.OnSceneAssetSizeSearchCompleted += OnSceneAssetSizeSearchCompleted;
            SceneResourceManager.Instance.OnSearchVideoUrlCompleted += OnSearchVideoUrlCompleteEvent;
            SceneResourceManager.Instance.OnLoadOnlineTextureCompleted += OnLoadOnlineTextureCompleteEvent;
            NetMonitorSingleton.Instance.OnNetChanged += OnNetChangedEvent;
            // OnExit undoes every subscription made here, including the modal registration.
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();
            if (_scenePreviewLayout != null)
            {
                _scenePreviewLayout.OnSelectedChangedAction -= OnSelectedChangedEvent;
            }

            if (_progressBar != null)
            {
                _progressBar.OnProgressOverAction -= OnProgressOverEvent;
            }
            
            PPTSceneController.Instance.OnSceneLoadStart -= OnSceneLoadStartEvent;
            SceneDataManager.Instance.OnLoadOnlineSceneCompeleted -= OnLoadOnlineSceneCompeleted;
            SceneDataManager.Instance.OnSceneAssetSizeSearchCompleted -= OnSceneAssetSizeSearchCompleted;
            SceneResourceManager.Instance.OnSearchVideoUrlCompleted -= OnSearchVideoUrlCompleteEvent;
            SceneResourceManager.Instance.OnLoadOnlineTextureCompleted -= OnLoadOnlineTextureCompleteEvent;
            UnregisterModal();
            NetMonitorSingleton.Instance.OnNetChanged -= OnNetChangedEvent;
            UIFitterGroupManager.Instance.RemoveGroup(_fitterGroup);
            
            ShortcutKeysManager.Instance.EndShieldShortcutKeys(this);
            // Closes any open video and stops a running toast fade when the dialog exits.
            _mediaPlayer?.CloseVideo();
            _toastDoFadeOutTask?.Stop();
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // Each option takes its text from the key that carries its index, so option 0 reads
            // DlgScenePreview_SortDropdown_0.
            var options = _sortDropdown.options;
            for (int i = 0; i < options.Count; i++)
            {
                options[i].text = MultiLanguageManager.Instance.GetStringByID($"DlgScenePreview_SortDropdown_{i}");
            }

            // Refreshes the dropdown caption, which does not update when option texts change.
            _sortDropdown.RefreshShownValue();
        }

        private void OnProgressOverEvent(bool success)
        {
            // The toast names the scene that is now current; SwitchButton re-enables Apply now
            // that loading has ended.
            ShowToast(success);
            SwitchButton();
        }

        private void OnSelectedChangedEvent(SceneData data)
        {
            // Asks for the PC bundle size. The answer returns through
            // OnSceneAssetSizeSearchCompleted, which rewrites the description with the new size.
            SceneDataManager.Instance.SearchAssetBundleInfo(data, "pc");
            
            UpdateSceneDescrpition(data);
            ShowPreview(data);
        }

        private void FitterOnFittedEvent(RectTransform.Axis arg1, float arg2, float arg3)
        {
            // The fitter's axis and sizes are ignored; any resize triggers the material reapply.
            _sceneThumbnailList.AsyncSetMasterial();
        }

        private void OnNetChangedEvent(bool has)
        {
            // When the network comes back and the video view is showing, the preview for the
            // current selection is requested again.
            if (has && _mediaPlayer.gameObject.activeSelf)
            {
                ShowPreview(_scenePreviewLayout.SelectSceneData);
            }
        }

        private void OnSceneLoadStartEvent(string id)
        {
            // SwitchButton disables Apply while IsSceneLoading is true, and the layout refresh
            // updates item states.
            SwitchButton();
            _scenePreviewLayout.RefreshData();
        }

        private void OnLoadOnlineSceneCompeleted()
        {
            RefreshSceneList();
        }

        private void OnSceneAssetSizeSearchCompleted(SceneData data)
        {
            // Compares by reference, so size results for a scene that is no longer selected are
            // dropped.
            if (data != null && _scenePreviewLayout.SelectSceneData == data)
            {
                UpdateSceneDescrpition(data);
            }
        }

        public void OnEndEdit(string text)
        {
            // An empty field clears the key but does not refresh the list; the full list returns
            // only after a search, a clear or another filter change.
            if (string.IsNullOrEmpty(text))
            {
                _searchKey = string.Empty;
            }
            // A search runs only if Enter was pressed this frame; when focus is lost any other
            // way, the typed text is left unsubmitted.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnSearch();
            }
        }
        private void OnInputValueChangeEvent(string value)
        {
            // Shows the clear button whenever the field holds text.
            _clear.gameObject.SetActive(!string.IsNullOrEmpty(value));
        }
        
        private void OnSearchClear()
        {
            // Setting the text fires onValueChanged, which also hides the clear button.
            _searchInputField.text = string.Empty;
            _searchKey = string.Empty;
            RefreshSceneList();
            
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Search_Clean));
        }

        private void OnSearch()
        {
            // Blank text is ignored. Text of spaces alone passes the check, trims to an empty key
            // and so only turns off downloaded-only.
            string key = _searchInputField.text;
            if (!string.IsNullOrEmpty(key))
            {
                // Trimming happens only after the emptiness check.
                _searchKey = key.Trim();
                _onlyLocal = false;
                // A search always turns off downloaded-only. _onlyLocal is cleared first, so the
                // toggle handler this fires logs its statistic but skips a second refresh.
                _showDownloaded.isOn = false;
                RefreshSceneList();
                
                Dictionary<string,string> dic = new Dictionary<string, string>();
                dic.Add("SearchKey",_searchKey);
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_Themescene_Search],dic);
            }
        }
        
        private void OnClose()
        {
            UIManager.Instance.Close(this);
            
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_Themescene_Exit]);
        }

        private void OnPreviewClickedEvent(bool isOn)
        {
            // Acts only when the toggle turns on and the mode actually changes, so repeated or
            // initial settings do nothing.
            if (isOn && _status != PreviewStatus.Scene)
            {
                SwitchStatus(PreviewStatus.Scene);
                
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_Themescene_Preview]);
            }
        }
        
        private void OnImageClickedEvent(bool isOn)
        {
            if (isOn && _status != PreviewStatus.Detail)
            {
                SwitchStatus(PreviewStatus.Detail);
                
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_Themescene_Detail]);
            }
        }
        
        private void OnApplyClickedEvent()
        {
            // With no selection, Apply only shows a toast asking the user to pick a scene.
            SceneData data = _scenePreviewLayout.SelectSceneData;
            if (data == null)
            {
                CommandQueueManager.Instance.CreateShowToastWork(MultiLanguageDef.Scene_DlgScenePreview_SelectScene);
                return;
            }

            // Default scenes are never loaded here; this branch only closes the dialog.
            if (!data.Default)
            {
                // The dialog stays open while loading; the progress bar reports the end through
                // OnProgressOverEvent.
                var result = SceneDataManager.Instance.LoadScene(data);
                if (result)
                {
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_Themescene_Apply],
                        new Dictionary<string,string>(){
                            {
                                "SceneName", data.Name
                            },
                            {
                                "Status", data.Local?"downloaded":"undownload"
                            }
                        });
                    // Usage is counted only when LoadScene reports success.
                    SceneDataManager.Instance.AddSceneUsedTimes(data.Id);
                    _progressBar.CurSceneData = data;
                    _progressBar.StartProgress();
                }
                return;
            }
            
            UIManager.Instance.Close(this);
        }

        private void SwitchStatus(PreviewStatus status)
        {
            // The mode is stored before ShowPreview runs, because ShowPreview reads _status to
            // pick the view.
            _status = status;
            ShowPreview(_scenePreviewLayout.SelectSceneData);
        }

        private void UpdateSceneDescrpition(SceneData data)
        {
            if (data != null)
            {
                // Size is bytes divided by 1024², rounded to one decimal. For example, 5,400,000
                // bytes gives 5.149… and shows 5.1MB. The size tag scales 12 by ScaleRatio, so a
                // ratio of 1.5 gives 18.
                _sceneDescription.text = $"{data.GetSceneName(MultiLanguageDef.CurrentLanguage)}  <color=#919191><size={12 * ScreenResolutionHelper.ScaleRatio}>{Math.Round(data.AbSize / (1024.0f * 1024.0f), 1)}MB</size></color>";
            }
            else
            {
                _sceneDescription.text = string.Empty;
            }
        }

        private void SwitchButton()
        {
            var data = _scenePreviewLayout.SelectSceneData;
            // Both mode toggles need a selection. Short-circuiting keeps data.Default from being
            // read when data is null.
            var isActive = data != null;
            _previewToggle.interactable = isActive;
            _imageToggle.interactable = isActive;
            // Apply also needs a non-default scene and no scene load already running.
            _applyBtn.interactable = isActive && !data.Default && !PPTSceneController.Instance.IsSceneLoading;
        }
        
        #region 视频

        private void OnMediaPlayerEvent(MediaPlayer mediaPlayer, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            // Any non-None error code shows the loading overlay, whatever the event type.
            if (errorCode == ErrorCode.None)
            {
                switch (eventType)
                {
                    // Once the video size is known, it becomes the ratio source so the video keeps
                    // its aspect ratio; looping is turned on at the same time.
                    case MediaPlayerEvent.EventType.MetaDataReady:
                        mediaPlayer.Control.SetLooping(true);
                        var fix = mediaPlayer.GetComponent<UIRatioFix>();
                        if (fix != null)
                        {
                            fix.ratioWidth = mediaPlayer.Info.GetVideoWidth();
                            fix.ratioHeight = mediaPlayer.Info.GetVideoHeight();
                            fix.DoFix();
                        }
                        break;
                    // The cover image stays up until the first frame is drawn, then it is hidden.
                    case MediaPlayerEvent.EventType.FirstFrameReady:
                        ShowImageBg(false);
                        break;
                    // Errors and stalls bring back the loading overlay; Unstalled or Started hide
                    // it again.
                    case MediaPlayerEvent.EventType.Error:
                    case MediaPlayerEvent.EventType.Stalled:
                        _videoLoadingBg.SetActive(true);
                        break;
                    case MediaPlayerEvent.EventType.Unstalled:
                        _videoLoadingBg.SetActive(false);
                        break;
                    // Records the playing URL with the selection's preview id, so Closing can
                    // cache the pair.
                    case MediaPlayerEvent.EventType.Started:
                        _videoLoadingBg.SetActive(false);
                        _lastVideoUrl = mediaPlayer.m_VideoPath;
                        _lastVideoId = _scenePreviewLayout.SelectSceneData?.Preview;
                        break;
                    // Saves the URL captured at Started against its preview id.
                    case MediaPlayerEvent.EventType.Closing:
                        SceneResourceManager.Instance.SaveIECache(_lastVideoId, _lastVideoUrl);
                        break;
                }
            }
            else
            {
                _videoLoadingBg.SetActive(true);
            }
        }
        #endregion

        #region 提示
        
        private void ShowToast(bool success)
        {
            // Stops any earlier fade so two coroutines don't both change the same alpha.
            _toastDoFadeOutTask?.Stop();
            
            // Uses the currently loaded scene, not the selected one; if there is none, the name is
            // left blank.
            var sceneName = SceneDataManager.Instance.CurrentScene?.GetSceneName(MultiLanguageDef.CurrentLanguage);
            string tipInfo;
            if (success)
            {
                tipInfo = MultiLanguageDef.Scene_DlgScenePreview_Apply;
            }
            else
            {
                tipInfo = MultiLanguageDef.Scene_DlgScenePreview_Apply_Failed;
            }
            
            // The scene name is coloured, followed by the success or failure text.
            _toast.text = $"<color=#ffdc73>{sceneName}</color> {tipInfo}";
            _toastDoFadeOutTask = Task.CreateTask(DoFadeOut());
        }

        private IEnumerator DoFadeOut()
        {
            var bg = _toast.transform.parent.GetComponent<Image>();
            bg.gameObject.SetActive(true);
            // Rebuilds the layout now so the background fits the new text before it appears.
            LayoutRebuilder.ForceRebuildLayoutImmediate(bg.rectTransform);
            // The toast stays fully shown for 1.5 s before fading starts.
            yield return new WaitForSeconds(1.5f);
            var alpha = 1f;
            var step = 0.1f;
            // Alpha drops by 0.1 every 0.1 s, about a second of fading. Each value is applied
            // after its wait, so the last one may sit slightly below zero.
            while (alpha >= 0)
            {
                alpha -= step;
                yield return new WaitForSeconds(0.1f);
                bg.color = new Color(bg.color.r,bg.color.g,bg.color.b, alpha);
            }

            // Hides the toast and restores full alpha so the next toast starts opaque.
            bg.gameObject.SetActive(false);
            bg.color = new Color(bg.color.r,bg.color.g,bg.color.b, 1);
            _toastDoFadeOutTask = null;
        }
        #endregion

        private void ShowPreview(SceneData data)
        {
            var enable = data != null;
            
            // Button states are refreshed on every preview change, including when the selection is
            // cleared.
            SwitchButton();
            // At most one of the video view and the thumbnail list is visible, and neither shows
            // without a selection.
            var showMedia = enable && _status == PreviewStatus.Scene;
            var showList = enable && _status == PreviewStatus.Detail;
            _mediaPlayer.gameObject.SetActive(showMedia);
            _sceneThumbnailList.gameObject.SetActive(showList);
            // With no selection, ShowImageBg shows the no-resource placeholder. With a selection
            // it hides the cover here; Scene mode may show it again once the URL arrives.
            ShowImageBg(!enable);
            if (enable)
            {
                switch (_status)
                {
                    case PreviewStatus.Scene:
                        // The loading overlay covers the player until the Started or Unstalled
                        // events hide it.
                        _videoLoadingBg.SetActive(true);
                        // Closing the previous video first raises Closing, which caches the old
                        // URL before the new request.
                        _mediaPlayer.CloseVideo();
                        // The URL comes back asynchronously through OnSearchVideoUrlCompleteEvent.
                        SceneResourceManager.Instance.SearchOnlineVideo(data.Preview);
                        break;
                    case PreviewStatus.Detail:
                        // Detail mode needs only the scene's icon list and makes no network
                        // request here.
                        _sceneThumbnailList.SetSceneData(data.Icons);
                        break;
                }
            }
        }

        private void OnSearchVideoUrlCompleteEvent(string id, string url)
        {
            // Answers for a preview id other than the current selection's are ignored.
            if (id == _scenePreviewLayout.SelectSceneData?.Preview)
            {
                // The video opens only if the player is still visible, so switching to Detail mode
                // before the answer arrives leaves it closed.
                if (_mediaPlayer.gameObject.activeInHierarchy && !String.IsNullOrEmpty(url))
                {
                    _mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, url);
                }
                // The cover is shown for an empty URL or an http one. For an http stream it stays
                // until FirstFrameReady hides it; any other URL hides it at once.
                ShowImageBg(string.IsNullOrEmpty(url) || url.StartsWith("http"));
            }
        }

        private void ShowImageBg(bool active)
        {
            // Each call resets the cover to black and hides the placeholder, so an old cover never
            // stays on screen while a new one loads.
            _imageBgFix.gameObject.SetActive(active);
            _noResGO.SetActive(false);
            _imageBgFix.GetComponent<RawImage>().texture = Texture2D.blackTexture;
            
            // When showing the cover with no selection, the placeholder appears instead of a
            // texture request.
            if (active)
            {
                var data = _scenePreviewLayout.SelectSceneData;
                if (data == null)
                {
                    _noResGO.SetActive(true);
                    return;
                }
                // The texture is applied later in OnLoadOnlineTextureCompleteEvent.
                SceneResourceManager.Instance.LoadOnlineTexture(data.Cover);
            }
        }

        private void OnLoadOnlineTextureCompleteEvent(string identifier, Texture texture)
        {
            // Only a non-null texture for the current cover is applied; its size sets the ratio
            // before the texture is assigned.
            if (texture != null && _scenePreviewLayout.SelectSceneData?.Cover == identifier)
            {
                _imageBgFix.ratioHeight = texture.height;
                _imageBgFix.ratioWidth = texture.width;
                _imageBgFix.DoFix();
                _imageBgFix.GetComponent<RawImage>().texture = texture;
            }
        }
        
        private void OnDropDownClickedEvent(BaseEventData obj)
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Sort_ClickDropDown));
        }
        
        private void OnDropDownValueChangedEvent(int value)
        {
            // Each sort type logs its own statistic; any other value skips logging but still
            // re-sorts.
            _sortType = (SceneDataSortType) value;
            switch (_sortType)
            {
                case SceneDataSortType.Comprehensive:
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Sort_Comprehensive));
                    break;
                case SceneDataSortType.Hot:
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Sort_Hot));
                    break;
                case SceneDataSortType.UpdateTime:
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Sort_UpdateTime));
                    break;
            }

            RefreshSceneList();
        }
        
        private void OnShowDownloadedToggleEvent(bool isOn)
        {
	        StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Filter_Downloaded), new Dictionary<string, string>(){
		        {
			        "Status", isOn?"selected":"unselect"
		        }
	        });
	        
            // The statistic is logged on every toggle change, but the list is refreshed only when
            // the stored state actually differs.
            if (_onlyLocal != isOn)
            {
                _onlyLocal = isOn;
                RefreshSceneList();
            }
        }
        
        private void OnSelectedTagEvent(string category, string tagName)
        {
            // Both values empty means the "all" tag. Otherwise one statistic is logged for a
            // changed category, or else for a changed tag; the category is checked first.
            if (string.IsNullOrEmpty(category) && string.IsNullOrEmpty(tagName))
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Tag_All));
            }
            else if (!string.IsNullOrEmpty(category) && _filterCategory != category)
            {
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Tag_Category), new Dictionary<string, string>(){
                    {
                        "Category", category
                    }
                });
            }
            else if (!string.IsNullOrEmpty(tagName) && _filterTag != tagName)
            {
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Tag_Other), new Dictionary<string, string>(){
	                {
		                "TagName", tagName
	                }
                });
            }
            
            // Both filters are stored even when no statistic was logged, then the list is rebuilt.
            _filterCategory = category;
            _filterTag = tagName;
            RefreshSceneList();
        }

        /// <summary>
        /// Re-entry guard: a call made while a refresh is already running returns at once.
        /// </summary>
        private bool _refreshSceneListFlag;
        private void RefreshSceneList()
        {
            if (_scenePreviewLayout == null || _refreshSceneListFlag) return;
            _refreshSceneListFlag = true;
            // The filter values are copied to locals so the FindAll lambda reads a fixed snapshot;
            // the search key is lowercased once.
            var dataList = SceneDataManager.Instance.DataList;

            string sceneCategory = _filterCategory, sceneTag = _filterTag,
                searchKey = _searchKey?.ToLower();
            bool local = _onlyLocal;
            var list = dataList;
            // Filtering runs only when a criterion is set. Matching is a case-insensitive
            // substring test on the name in the current language, for example "Sea" matches "Deep
            // Sea Blue"; category must match exactly and the tag must be in Tags.
            if (local || !string.IsNullOrEmpty(searchKey) || !string.IsNullOrEmpty(sceneCategory) || !string.IsNullOrEmpty(sceneTag))
            {
                list = dataList?.FindAll((item) =>
                    ((local && item.Local) || !local) && 
                    (string.IsNullOrEmpty(searchKey) || item.GetSceneName(MultiLanguageDef.CurrentLanguage)?.ToLower().Contains(searchKey) == true) &&
                        (string.IsNullOrEmpty(sceneCategory) || item.Category == sceneCategory) &&
                        (string.IsNullOrEmpty(sceneTag) || item.Tags.Contains(sceneTag)));
            }

            // An empty or missing result counts as no data. The tip offset is worked out before
            // any fallback, so the tip reflects the filtered result.
            var noSceneData = list == null || list.Count == 0;
            // This also picks which no-data tip is shown.
            var topPaddingOffset = GetNoSceneTipOffset(noSceneData);
            //搜索、筛选、已下载没数据时回退一层
            if (noSceneData && ((!string.IsNullOrEmpty(searchKey) || !string.IsNullOrEmpty(sceneCategory)) || !string.IsNullOrEmpty(sceneTag) || local))
            {
                // When the filters match nothing, the full list is shown under the tip, pushed
                // down by the tip's height.
                list = dataList;
            }
            // The offset is 0 when there is data or when no tip with a height is chosen.
            _scenePreviewLayout.SetTopPadding((int)topPaddingOffset);
            _scenePreviewLayout.SetDataList(SceneDataSortHelper.Sort(list, _sortType));
            // The paging bar is hidden whenever the filtered result was empty, even though the
            // fallback list is shown.
            _scenePreviewLayout.SetPageControlBarActive(!noSceneData);

            _refreshSceneListFlag = false;
        }
        
        /// <summary>
        /// 获取顶部偏移量，使暂无场景提示与分页栏居中
        /// </summary>
        private float GetNoSceneTipOffset(bool noSceneData)
        {
            // Despite the name, this holds the chosen tip's rect height.
            var width = 0f;
            // Priority is search, then category or tag, then downloaded-only, then none. Exactly
            // one of the four flags is true.
            var hasSearch = !string.IsNullOrEmpty(_searchKey);
            var hasTag = !hasSearch && (!string.IsNullOrEmpty(_filterCategory) || !string.IsNullOrEmpty(_filterTag));
            var hasFilter = !hasSearch && !hasTag && _onlyLocal;
            var hasAll = !hasSearch && !hasTag && !hasFilter;
            // A tip is shown only when there is no data, and only the one whose flag won.
            _noSearch.SetActive(noSceneData & hasSearch);
            _noTag.SetActive(noSceneData & hasTag);
            _noDownload.SetActive(noSceneData & hasFilter);
            _noAllData.SetActive(noSceneData & hasAll);
            if (noSceneData)
            {
                if (hasSearch)
                {
                    width = _noSearch.GetComponent<RectTransform>().rect.height;
                    // With downloaded-only on, the downloaded variant is used. Every "%%" is
                    // replaced by the raw search key, for example "abc".
                    var tip = _onlyLocal ? MultiLanguageDef.Scene_DlgScenePreview_NoSearchTipAndDownloaded: MultiLanguageManager.Instance.GetStringByID(_noSearchText.GetComponent<MultiLanguageHelper>().MultiLanguageKey);
                    _noSearchText.text = tip?.Replace("%%", _searchKey);
                }
                else if (hasTag)
                {
                    width = _noTag.GetComponent<RectTransform>().rect.height;
                    // The tag tip depends on the network: offline gets the no-network text, and
                    // online with downloaded-only gets the downloaded variant.
                    _noTagText.text = NetMonitorSingleton.Instance.HasNetwork
                        ? (_onlyLocal ? MultiLanguageDef.Scene_DlgScenePreview_NoTagTipAndDownloaded : MultiLanguageManager.Instance.GetStringByID(_noTagText.GetComponent<MultiLanguageHelper>().MultiLanguageKey))
                        : MultiLanguageDef.Scene_DlgScenePreview_NoTagTipAndNoNet;
                }
                else if (hasFilter)
                {
                    width = _noDownload.GetComponent<RectTransform>().rect.height;
                }
            }

            return width;
        }
        
        #region ModalCtrl

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        #endregion
    }
}
