/*
 * A dialog that steps through the scenes in LocalUpdateSceneDatas one page at a time, with a
 * title, a counter and a looping preview video. OnEnter builds its components and closes at once
 * when that list is null or empty; otherwise RefreshUI shows the page at _curIndex. A page with a
 * preview id asks SceneResourceManager for the video URL, and OnSearchVideoUrlCompleteEvent opens
 * it only if the id still matches the current page. Media player events then fit the frame, hide
 * the loading background and cache the id with its path. On the last page the next button becomes
 * a confirm button that closes the dialog.
 */
using System.Collections.Generic;
using SylaTec;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgsceneupdate.ab")]
    public class DlgSceneUpdate : DlgFocusable
    {
        private Button _skipBtn;
        private Button _previousBtn;
        private Button _nextBtn;
        private Text _sceneTitle;
        private Text _sceneCount;
        private MediaPlayer _mediaPlayer;
        private GameObject _videoLoadingBg;
        
        /// <summary>
        /// Zero-based page index. The previous button is hidden at 0, and next closes the dialog at
        /// the last index, so the index stays in range.
        /// </summary>
        private int _curIndex;
        private List<SceneData> _sceneDatas;

        /// <summary>
        /// _videoId is the preview requested for the page shown now, _openedVideoId the one
        /// actually opened, and _lastVideoUrl the path reported when opening began.
        /// </summary>
        private string _videoId;
        private string _openedVideoId;
        private string _lastVideoUrl;

        protected override void OnEnter()
        {
            base.OnEnter();
            var container = transform.Find("Container");
            container.AddComponent<FormBounce>();
            container.AddComponent<CanvasGroup>();
            container.AddComponent<UIMiddleCenterAdapter>();
            transform.AddComponent<FormBounce>();
            var bg2 = transform.Find("Container/Bg2");
            // Every control reference is looked up here, and the click handlers rely on OnEnter
            // having run.
            _skipBtn = bg2.FindComponent<Button>("SkipBtn", OnSkipClickedEvent);
            _previousBtn = bg2.FindComponent<Button>("Bottom/PreviousBtn", OnPreviousBtnClickedEvent);
            _nextBtn = bg2.FindComponent<Button>("Bottom/NextBtn", OnNextBtnClickedEvent);
            _sceneTitle = bg2.FindComponent<Text>("SceneTitle");
            _sceneCount = bg2.FindComponent<Text>("Bottom/SceneCount");
            
            // The uGUI display shows a black texture until frames arrive, and UIRatioFix is fitted
            // to the video size once metadata is ready.
            _mediaPlayer = bg2.Find("VideoFrame/Video").AddComponent<MediaPlayer>();
            var defaultDisplayGo = _mediaPlayer.gameObject.AddComponent<DisplayUGUI>();
            defaultDisplayGo._mediaPlayer = _mediaPlayer;
            defaultDisplayGo._noDefaultDisplay = false;
            defaultDisplayGo._defaultTexture = Texture2D.blackTexture;
            _mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
            var ratioFix = _mediaPlayer.transform.AddComponent<UIRatioFix>();
            ratioFix.SetFixType(UIRatioFixType.Min);
            ratioFix.changedRectTrans = _mediaPlayer.transform.parent.GetComponent<RectTransform>();
            _videoLoadingBg = bg2.Find("VideoFrame/Video/LoadingBg").gameObject;
            _videoLoadingBg.AddComponent<LoadingRunner>();
            
            // Subscribed before RefreshUI, which may start a URL search; removed in OnExit.
            SceneResourceManager.Instance.OnSearchVideoUrlCompleted += OnSearchVideoUrlCompleteEvent;
            _sceneDatas = SceneDataManager.Instance.LocalUpdateSceneDatas;
            if (_sceneDatas == null || _sceneDatas.Count == 0)
            {
                CloseSelf();
            }
            else
            {
                RefreshUI();
            }
        }

        protected override void OnExit()
        {
            base.OnExit();
            if (_mediaPlayer != null)
            {
                _mediaPlayer.CloseVideo();
                _mediaPlayer = null;
            }
            SceneResourceManager.Instance.OnSearchVideoUrlCompleted -= OnSearchVideoUrlCompleteEvent;
        }

        private void OnSkipClickedEvent()
        {
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgSceneUpdate_Skip));

            CloseSelf();
        }

        private void OnPreviousBtnClickedEvent()
        {
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgSceneUpdate_Previous));

            _curIndex--;
            RefreshUI();
        }

        private void OnNextBtnClickedEvent()
        {
            // On the last page this button acts as confirm: it logs the confirm statistic and
            // closes instead of advancing.
            if (_curIndex == _sceneDatas.Count - 1)
            {
                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgSceneUpdate_Comfirm));

                CloseSelf();
            }
            else
            {
                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgSceneUpdate_Next));
                _curIndex++;
                RefreshUI();
            }
        }

        /// <summary>
        /// Recomputes every control from _curIndex. With 3 scenes at index 2, previous shows, skip
        /// hides, next reads as confirm and the counter shows 3/3.
        /// </summary>
        private void RefreshUI()
        {
            _previousBtn.gameObject.SetActive(_curIndex != 0);
            var isLastPage = _curIndex == _sceneDatas.Count - 1;
            _skipBtn.gameObject.SetActive(!isLastPage);

            if (isLastPage)
            {
                /// 最后一个页面变成确定按钮。
                _nextBtn.GetComponentInChildren<Text>().text = MultiLanguageDef.Common_Confirm;
            }
            else
            {
                /// 中间页面恢复原样。
                var key = _nextBtn.GetComponentInChildren<MultiLanguageHelper>().MultiLanguageKey;
                // The label is rebuilt from the helper's language key, because visiting the last
                // page wrote the text directly.
                _nextBtn.GetComponentInChildren<Text>().text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID(key);
            }

            _sceneCount.text = string.Format("{0}/{1}", _curIndex + 1, _sceneDatas.Count);

            var scene = _sceneDatas[_curIndex];

            var titleKey = _sceneTitle.GetComponent<MultiLanguageHelper>().MultiLanguageKey;
            // The localized title template has %% replaced by the scene name in the current
            // language.
            _sceneTitle.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID(titleKey).Replace("%%", scene.GetSceneName(MultiLanguageDef.CurrentLanguage));

            if (!string.IsNullOrEmpty(scene.Preview))
            {
                _videoLoadingBg.SetActive(true);
                // Recording the id before the search lets OnSearchVideoUrlCompleteEvent drop
                // replies for pages already left.
                _videoId = scene.Preview;
                SceneResourceManager.Instance.SearchOnlineVideo(scene.Preview);
            }
        }

        private void OnSearchVideoUrlCompleteEvent(string id, string url)
        {
            // Replies for other ids are ignored; the final true asks the player to start playback
            // once loaded.
            if (id != _videoId)  return;
            _openedVideoId = id;
            _mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, url, true);
        }

        private void OnMediaPlayerEvent(MediaPlayer mediaPlayer, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            //播放错误时停止播放。
            if (errorCode != ErrorCode.None)
            {
                // Handling returns after an error, so an error before Started leaves the loading
                // background showing.
                _mediaPlayer.Stop();
                return;
            }
            //播放正常的情况 
            switch (eventType)
            {
                case MediaPlayerEvent.EventType.MetaDataReady:
                    // The frame ratio is refitted from the video's own width and height.
                    mediaPlayer.Control.SetLooping(true);
                    var ratioFix = mediaPlayer.GetComponent<UIRatioFix>();
                    if (ratioFix != null)
                    {
                        ratioFix.ratioWidth = mediaPlayer.Info.GetVideoWidth();
                        ratioFix.ratioHeight = mediaPlayer.Info.GetVideoHeight();
                        ratioFix.DoFix();
                    }
                    break;
                case MediaPlayerEvent.EventType.Started:
                    _videoLoadingBg.SetActive(false);
                    break;
                case MediaPlayerEvent.EventType.OpenPreCacheState:
                    // Captured when opening begins, so FirstFrameReady can cache it under the
                    // opened id.
                    _lastVideoUrl = mediaPlayer.m_VideoPath;
                    break;
                case MediaPlayerEvent.EventType.FirstFrameReady:
                    // Pairs the opened video's id with the last opened path.
                    SceneResourceManager.Instance.SaveIECache(_openedVideoId, _lastVideoUrl);
                    break;
            }
        }
    }
}
