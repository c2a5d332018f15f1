/*
 * Side panel that lists a page's videos, audio clips and actions with per-item and per-section
 * durations, and slides in or out with a DOTween move. Awake caches child references and the
 * panel's starting anchored position and size, then subscribes to UIFitterGroupManager so the
 * width follows the horizontal fit scale. SetPageIndex fills the three sections through
 * RefreshItemList, which reuses row objects from GetContentItem and formats seconds with
 * ChangeTimeType. The panel hides itself when the page has none of the three kinds of item. Any
 * running tween is completed before a new slide, a refit or disabling, so positions are computed
 * from a settled transform.
 */
using DG.Tweening;
using GalroRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PriviZo;
using PriviZo.UIFitter;
using System;
using SylaTec;
using PriviZo.DataProvider.BaseData;

namespace EltaTix
{
    public class ExportMovieItemList : UnityEngine.EventSystems.UIBehaviour
    {
        private Button _callOut;
        private Button _callIn;
        private Transform _movieContent;
        private Transform _movieItem;
        private Text _movieAllTime;
        private Transform _audioContent;
        private Transform _audioItem;
        private Text _audioAllTime;
        private Transform _actionContent;
        private Transform _actionItem;
        private Text _actionAllTime;
        /// <summary>
        /// Anchored position captured in Awake; it is the shown position and the base for the
        /// hidden offset in FitterHorizontal.
        /// </summary>
        private Vector2 _recordAnchorPos;
        private RectTransform _rectTransform;
        private RectTransform _bgRectTransform;
        /// <summary>
        /// Size at Awake, before any fitting; widths are always derived from it rather than from
        /// the current size.
        /// </summary>
        private Vector2 _originSize;
        /// <summary>
        /// Slide duration in seconds.
        /// </summary>
        private float _during = 1f;
        /// <summary>
        /// The running slide tween, or null once it has completed.
        /// </summary>
        private DG.Tweening.Tween _tween;

        private void Awake()
        {
            _rectTransform = this.transform.GetComponent<RectTransform>();
            _recordAnchorPos = _rectTransform.anchoredPosition;
            _originSize = _rectTransform.rect.size;
            _bgRectTransform = TransformHelper.FindComponent<RectTransform>(this.transform, "BG");

            _callOut = TransformHelper.FindComponent<Button>(this.transform, "CallOut", OnShowList);
            // The panel starts in the shown state: CallIn visible, CallOut hidden.
            _callOut.gameObject.SetActive(false);
            _callIn = TransformHelper.FindComponent<Button>(this.transform, "CallIn", OnHideList);
            _callIn.gameObject.SetActive(true);

            var contentRoot = this.transform.Find("BG/Scroll View/Viewport/Content");
            _movieContent = contentRoot.Find("MovieContent");
            _movieItem = _movieContent.Find("MovieItem");
            _movieAllTime = TransformHelper.FindComponent<Text>(_movieContent, "Tips/BG/Times");

            _audioContent = contentRoot.Find("AudioContent");
            _audioItem = _audioContent.Find("AudioItem");
            _audioAllTime = TransformHelper.FindComponent<Text>(_audioContent, "Tips/BG/Times");

            _actionContent = contentRoot.Find("ActionContent");
            _actionItem = _actionContent.Find("ActionItem");
            _actionAllTime = TransformHelper.FindComponent<Text>(_actionContent, "Tips/BG/Times");

            // Fits once now and again on every fitter change; the handler is removed in OnDestroy.
            UIFitterGroupManager.Instance.OnFitter += Instance_OnFitter;
            FitterHorizontal();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            UIFitterGroupManager.Instance.OnFitter -= Instance_OnFitter;
        }

        private void Instance_OnFitter(float arg1, float arg2)
        {
            FitterHorizontal();
        }

        private void FitterHorizontal()
        {
            // Scale is capped at 1 so the panel never grows past its original width, and the width
            // is also capped at half the screen width left beside it. E.g. width 400 at scale 0.8
            // gives 320; on a 1280-wide screen the cap is 440, so 320 stays.
            var scale = UIFitterGroupManager.Instance.CurHorizontalValue;
            if (scale > 1)
            {
                scale = 1;
            }
            var width = _originSize.x * scale;
            var maxWidth = (Screen.width - _originSize.x) / 2;
            if (width > maxWidth)
            {
                width = maxWidth;
            }
            // The width is truncated to whole units.
            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (int)width);
            // A half-finished slide is completed first so the tween does not overwrite the
            // position set below.
            CompleteTween();
            if (!_callIn.gameObject.activeSelf)
            {
                // While CallIn is hidden, the panel is offset by the background width on x.
                _rectTransform.anchoredPosition = new Vector3(_recordAnchorPos.x + _bgRectTransform.rect.width, _recordAnchorPos.y);
            }
            else
            {
                _rectTransform.anchoredPosition = _recordAnchorPos;
            }
        }

        private void OnHideList()
        {
            ShowList(false);
        }

        private void OnShowList()
        {
            ShowList(true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Re-enabling snaps the panel back to the position recorded in Awake.
            _rectTransform.anchoredPosition = _recordAnchorPos;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Completes the slide so the panel isn't left mid-move.
            CompleteTween();
        }

        private void ShowList(bool show)
        {
            // The target x is computed from the current local position, so an unfinished tween is
            // completed first. Showing moves left by the background width and hiding moves right
            // by it.
            CompleteTween();
            _callOut.gameObject.SetActive(!show);
            _callIn.gameObject.SetActive(show);
            float targetX = 0;
            if (show)
            {
                targetX = this.transform.localPosition.x - _bgRectTransform.rect.width;
                StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_NormalVideo_ShowItemPanel);
            }
            else
            {
                targetX = this.transform.localPosition.x + _bgRectTransform.rect.width;
                StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_NormalVideo_HideItemPanel);
            }
            _tween = this.transform.DOLocalMoveX(targetX, _during);
            // Clears the reference when the slide finishes so CompleteTween finds no tween.
            _tween.OnComplete(() => { _tween = null; });
        }

        private void CompleteTween()
        {
            if (_tween != null)
            {
                if (_tween.IsPlaying())
                {
                    // Complete jumps to the end position, so the panel lands where the slide was
                    // aiming.
                    _tween.Complete();
                }
                _tween = null;
            }
        }

        public void SetPageIndex(int index)
        {
            RefreshItemList(index);
        }

        private void RefreshItemList(int index)
        {
            // Fills the three lists for the given page of the current file.
            VideoRecorderHelper.GetItemByPageIndex(FileManager.Instance.CurrentFile, index,
                out List<PriviZo.MediaComponent.ItemVideo> videoList,
                out List<PriviZo.MediaComponent.ItemAudio> audioList,
                out List<PriviZo.ActionComponent.ActionData> actionList);
            // With no items of any kind, the whole panel is hidden.
            if (videoList.Count == 0 && audioList.Count == 0 && actionList.Count == 0)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);
                //影片
                if (videoList.Count > 0)
                {
                    _movieContent.gameObject.SetActive(true);
                    float movieAllTime = 0;
                    var contentItemList = GetContentItem(_movieContent, _movieItem, videoList.Count);
                    for (int i = 0; i < contentItemList.Count; i++)
                    {
                        var item = contentItemList[i];
                        var video = videoList[i];
                        // Duration in ms, truncated to whole seconds; the section total sums these
                        // truncated values, e.g. 61500 ms shows as 0:01:01.
                        int time = (int)(video.GetMediaPlrVideoDuration() / 1000f);
                        movieAllTime += time;
                        item.Find("Time").GetComponent<Text>().text = ChangeTimeType(time);
                        item.Find("Number").GetComponent<Text>().text = (i + 1).ToString();
                        var icon = TransformHelper.FindComponent<RawImage>(item, "Icon");
                        // The thumbnail shares the texture of the video player's background image;
                        // the uvRect with height -1 flips it vertically.
                        icon.texture = ((RawImage)video.VideoPlayer.MpCtrl.MediaPlayerView.PlayerScreenProxy.transform.parent.Find("MediaPlayerBg_new").GetComponent<PriviZo.MediaComponent.EasyMovieUGUI>()).texture;
                        icon.uvRect = new Rect(0, 1, 1, -1);
                    }
                    _movieAllTime.text = ChangeTimeType(movieAllTime);
                }
                else
                {
                    _movieContent.gameObject.SetActive(false);
                }
                //音频
                if (audioList.Count > 0)
                {
                    _audioContent.gameObject.SetActive(true);
                    float audioAllTime = 0;
                    var contentItemList = GetContentItem(_audioContent, _audioItem, audioList.Count);
                    for (int i = 0; i < contentItemList.Count; i++)
                    {
                        var item = contentItemList[i];
                        var audio = audioList[i];
                        // Cut audio uses its stored cut length, otherwise the media's full
                        // duration; both are in milliseconds.
                        float timeMs = audio.ItemDataAudio.bCutAudio ? audio.ItemDataAudio.audioDuration : audio.AudioPlayer.mediaInfo.duration;
                        int time = (int)(timeMs / 1000);
                        audioAllTime += time;
                        item.Find("Time").GetComponent<Text>().text = ChangeTimeType(time);
                        item.Find("Number").GetComponent<Text>().text = (i + 1).ToString();
                        item.Find("Text").GetComponent<Text>().text = audio.ItemDataAudio.FileTitle;
                    }
                    _audioAllTime.text = ChangeTimeType(audioAllTime);
                }
                else
                {
                    _audioContent.gameObject.SetActive(false);
                }
                //动画
                if (actionList.Count > 0)
                {
                    _actionContent.gameObject.SetActive(true);
                    float actionAllTime = 0;
                    var contentItemList = GetContentItem(_actionContent, _actionItem, actionList.Count);
                    for (int i = 0; i < contentItemList.Count; i++)
                    {
                        var item = contentItemList[i];
                        var action = actionList[i];
                        // Action times are not truncated here. ChangeTimeType floors them when
                        // shown, while the section total sums the unrounded values.
                        var actionTime = ActionHelper.GetActionSpeedValue(action);
                        actionAllTime += actionTime;
                        item.Find("Time").GetComponent<Text>().text = ChangeTimeType(actionTime);
                        item.Find("Number").GetComponent<Text>().text = (i + 1).ToString();
                        var actionName = ActionHelper.GetActionNameKey(action.actionTemplateId);
                        item.Find("Text").GetComponent<Text>().text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID(actionName);
                        var actionImageName = ActionHelper.GetActionImageName(action.actionTemplateId);
                        // The icon is replaced only when the action has an image name; multi-type
                        // actions pick a variant depending on whether the acted-on item is an
                        // ItemModel.
                        if (!string.IsNullOrEmpty(actionImageName))
                        {
                            if (ExtendActionHelper.IsMultiType(action.actionTemplateId))
                            {
                                var resource = FileManager.Instance.CurrentFile.CurrentPage.GetItemByAction(action);
                                actionImageName = ExtendActionHelper.CheckImageName(resource is PriviZo.Model.ItemModel ? true : false, actionImageName);
                            }
                            ActionHelper.ReplaceActionIcon(TransformHelper.FindComponent<Image>(item, "Image"), actionImageName);
                        }
                    }
                    _actionAllTime.text = ChangeTimeType(actionAllTime);
                }
                else
                {
                    _actionContent.gameObject.SetActive(false);
                }
            }
            // Rebuilds the layout of the shared content root at once, so shown or hidden sections
            // and new rows are placed in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_actionContent.parent.GetComponent<RectTransform>());
        }

        /// <summary>
        /// Returns count active rows from content, cloning item as needed. Child 0 is never
        /// returned: rows are children 1..count, and any children past those are deactivated rather
        /// than destroyed.
        /// </summary>
        private List<Transform> GetContentItem(Transform content, Transform item, int count)
        {
            List<Transform> result = new List<Transform>();
            if (content != null && item != null)
            {
                // E.g. count 3 with 2 children gives 3 - 1 = 2 clones and rows at 1..3; count 1
                // with 4 children gives -2, so children 2 and 3 are hidden.
                int addChildCount = count - (content.childCount - 1);
                if (addChildCount > 0)
                {
                    for (int i = 0; i < addChildCount; i++)
                    {
                        Transform child = UnityEngine.Object.Instantiate(item);
                        child.SetParent(content, false);
                    }
                }
                else if (addChildCount < 0)
                {
                    for (int i = 1 + count; i < content.childCount; i++)
                    {
                        Transform child = content.GetChild(i);
                        child.gameObject.SetActive(false);
                    }
                }
                for (int i = 1; i < count + 1; i++)
                {
                    Transform child = content.GetChild(i);
                    child.gameObject.SetActive(true);
                    result.Add(child);
                }
            }
            return result;
        }

        /// <summary>
        /// Formats seconds as h:mm:ss with fractions dropped and hours unpadded; e.g. 3725.8 gives
        /// 1 hour, 2 minutes and 5 seconds, "1:02:05".
        /// </summary>
        private string ChangeTimeType(float timer)
        {
            string time = string.Empty;
            int hour = Mathf.FloorToInt(timer / 3600);
            timer -= hour * 3600;
            int minute = Mathf.FloorToInt(timer / 60);
            timer -= minute * 60;
            int sec = Mathf.FloorToInt(timer);
            time = string.Format("{0}:{1:D2}:{2:D2}", hour, minute, sec);
            return time;
        }
    }
}
