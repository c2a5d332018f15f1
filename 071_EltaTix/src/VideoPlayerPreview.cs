/*
 * Plays a video inside a preview panel with play, pause, stop, seek and volume controls. Awake
 * binds the fields through UiBind.AutoSetField and wires the controls, and Init resets the slider
 * and subscribes to the player's ready, end and progress events. LoadVideo starts loading, and
 * when the movie is ready a coroutine sets the total time, flips and sizes the image and starts
 * playback. The update and initSound flags mark slider changes made by code so they are not
 * written back to the player, and dragingProgress keeps player progress from moving the slider
 * while the user drags it.
 */
using QUASABEX.MediaPlayer;
using ND3DPPTCommon.Extension;
using EltaTix.ResourcesCenterData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace EltaTix
{
    public class VideoPlayerPreview : MonoBehaviour
    {
        private PPTMediaPlayer mediaPlayer;

        [TransformBind("PasueMask")]
        Transform pasueMask;
        [TransformBind("VideoImage")]
        RawImage videoImage;
        [TransformBind("PasueMask/PlayBtn")]
        Button playBtnCenter;

        [TransformBind("VideoControllPanel")]
        Transform videoControllPanel;

        [TransformBind("VideoControllPanel/BtnPlay")]
        Button playBtn;
        [TransformBind("VideoControllPanel/BtnPause")]
        Button pauseBtn;
        [TransformBind("VideoControllPanel/BtnStop")]
        Button stopBtn;
        [TransformBind("VideoControllPanel/BtnSoundOff")]
        Button soundBtnOff;
        [TransformBind("VideoControllPanel/BtnSoundMid")]
        Button soundBtnMid;
        [TransformBind("VideoControllPanel/BtnSoundMax")]
        Button soundBtnMax;

        [TransformBind("VideoControllPanel/ProgressSlider")]
        Slider progressSlider;
        [TransformBind("VideoControllPanel/Time")]
        Text timeText;
        [TransformBind("VideoControllPanel/SoundPanel")]
        Transform soundPanel;
        [TransformBind("VideoControllPanel/SoundPanel/SoundSlider")]
        Slider soundSlider;

        private Camera eventCamera;

        /// <summary>
        /// Box that both the cover image and the video are fitted into through
        /// RCUtil.ContentSizeContain.
        /// </summary>
        private static Vector2 contentSize = new Vector2(804, 388);
        /// <summary>
        /// Suffix after the current time in the time text; it stays at zero until the movie is
        /// ready.
        /// </summary>
        private string totlaTimeStr = "/00:00:00";
        private bool update = false;
        private bool dragingProgress = false;
        /// <summary>
        /// Set once the movie is ready; after that SetTex ignores further cover textures.
        /// </summary>
        private bool isVideoLoad = false;


        private bool initSound = false;

        void Awake()
        {
            UiBind.AutoSetField(this, transform);

            playBtnCenter.onClick.AddListener(OnPlayBtn);
            playBtn.onClick.AddListener(OnPlayBtn);
            pauseBtn.onClick.AddListener(OnPauseBtn);
            stopBtn.onClick.AddListener(OnStopBtn);
            soundBtnOff.onClick.AddListener(OnSoundBtn);
            soundBtnMid.onClick.AddListener(OnSoundBtn);
            soundBtnMax.onClick.AddListener(OnSoundBtn);


            progressSlider.onValueChanged.AddListener(OnDrageProgress);
            UIEventListen.Get(progressSlider.gameObject).onDown = OnProgressChangeStart;
            UIEventListen.Get(progressSlider.gameObject).onUp = OnProgressChangeEnd;

            soundSlider.onValueChanged.AddListener(OnDrageSound);

            mediaPlayer = gameObject.GetComponent<PPTMediaPlayer>();
        }


        /// <summary>
        /// 初始化进度条
        /// </summary>
        public void Init()
        {
            // Setting the slider with update true keeps OnDrageProgress from seeking the player.
            update = true;
            progressSlider.value = 0f;
            update = false;

            // Before a movie is ready, the play and stop buttons and the progress slider are
            // disabled.
            UpdateState(MediaPlayStates.Unkown);
            if (mediaPlayer)
            {
                gameObject.GetComponent<SmashVideoPlayer>()?.renderTargets.Add(gameObject);
                gameObject.GetComponent<SmashVideoPlayer>()?.renderUGUIs.Add(videoImage);
                videoImage.raycastTarget = false;
                mediaPlayer.OnMovieReady.AddListener(OnMovieInfoReady);
                mediaPlayer.OnMovieEnd.AddListener(OnMovieEnd);
                mediaPlayer.OnProgressChanged.AddListener(OnProgressChanged);

                //默认声音状态  
                initSound = true;
                // With initSound set, OnDrageSound only switches the volume icon and does not
                // write the value back to the player.
                soundSlider.value = mediaPlayer.Volume;
                initSound = false;
            }
        }



        public void SetTex(Texture tex)
        {
            if (isVideoLoad) return;
            // Shows the whole texture upright, unlike the flipped rect used for video frames.
            videoImage.uvRect = new Rect(0f, 0f, 1f, 1f);
            videoImage.texture = tex;
            videoImage.rectTransform.sizeDelta = RCUtil.ContentSizeContain(new Vector2(tex.width, tex.height), contentSize);
        }

        public void LoadVideo(string path)
        {
            if (mediaPlayer)
            {
                mediaPlayer.Load(path);
            }
        }

        //视频准备好了才开始更新ui,否则背景是黑的。
        void OnMovieInfoReady()
        {
            StartCoroutine(WaitForRefreshBtn());
        }

        void OnMovieEnd()
        {
            if (mediaPlayer)
            {
                // At the end the player is stopped and the controls return to the stopped state
                // with the mask shown.
                mediaPlayer.Stop();
                UpdateState(MediaPlayStates.mpsNone);
            }
        }

        void OnPlayBtn()
        {
            if (mediaPlayer)
            {
                mediaPlayer.Play();
                UpdateState(MediaPlayStates.mpsPlay);
            }
        }

        void OnPauseBtn()
        {
            if (mediaPlayer)
            {
                mediaPlayer.Pause();
                UpdateState(MediaPlayStates.mpsPause);
            }
        }

        public void OnStopBtn()
        {
            if (mediaPlayer)
            {
                mediaPlayer.Stop();
                UpdateState(MediaPlayStates.mpsNone);
            }
        }

        void Update()
        {
            // E.g. SeekTimeMs 75000 gives 00:01:15, followed by the total in white.
            if (mediaPlayer)
                timeText.text = "<color=#557D46FF>" + ParseVideoTime((int)mediaPlayer.SeekTimeMs) + "</color>" + "<color=#FFFFFFFF>" + totlaTimeStr + "</color>";
            if (soundPanel.gameObject.activeSelf)
            {
                // While the sound panel is open, a mouse press or a single touch outside it closes
                // it, and two or more touches close it at once.
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
                {
                    OnPointerDown(Input.mousePosition);
                }
                if (Input.touches.Length == 1)
                {
                    OnPointerDown(Input.touches[0].position);
                }
                else if (Input.touches.Length >= 1)
                {
                    soundPanel.gameObject.SetActive(false);
                }
            }
        }

        void OnDrageProgress(float val)
        {
            //当值是程序设定时不更改
            if (!update && mediaPlayer)
            {
                // The slider value is taken as a fraction of the duration: 0.25 of 200000 ms seeks
                // to 50000 ms.
                mediaPlayer.SeekTimeMs = mediaPlayer.DurationMs * val;
            }
        }

        void OnDrageSound(float val)
        {
            if (!initSound && mediaPlayer)
            {
                mediaPlayer.Volume = soundSlider.value;
            }
            // Icon choice: below 0.01 shows the muted button, above 0.99 the full one, and
            // anything between shows the middle one.
            if (val < 0.01f)
            {
                soundBtnOff.gameObject.SetActive(true);
                soundBtnMid.gameObject.SetActive(false);
                soundBtnMax.gameObject.SetActive(false);
            }
            else if (val > 0.99f)
            {
                soundBtnOff.gameObject.SetActive(false);
                soundBtnMid.gameObject.SetActive(false);
                soundBtnMax.gameObject.SetActive(true);
            }
            else
            {
                soundBtnOff.gameObject.SetActive(false);
                soundBtnMid.gameObject.SetActive(true);
                soundBtnMax.gameObject.SetActive(false);
            }
        }

        void OnSoundBtn()
        {
            soundPanel.gameObject.SetActive(!soundPanel.gameObject.activeSelf);
        }

        void OnProgressChanged(float val)
        {
            //正在拖动视频条
            if (!dragingProgress && mediaPlayer)
            {
                // Progress is ignored while the user drags or while the duration is not positive.
                if (mediaPlayer.DurationMs > 0f)
                {
                    update = true;
                    progressSlider.value = val;
                    update = false;
                }
            }
        }

        void OnProgressChangeStart(PointerEventData eventData)
        {
            dragingProgress = true;
        }

        void OnProgressChangeEnd(PointerEventData eventData)
        {
            if (mediaPlayer == null)
                return;
            //恢复视频播放状态
            if (mediaPlayer.CurrentStates == MediaPlayStates.mpsPause)
            {
                OnPlayBtn();
            }
            // When stopped, the slider goes back to 0, and because update is false this also seeks
            // the player to 0 through OnDrageProgress.
            if (mediaPlayer.CurrentStates == MediaPlayStates.mpsNone)
            {
                //有可能视频放完了
                progressSlider.value = 0;
            }

            // Cleared last, so player progress updates reach the slider again only after the
            // checks above.
            dragingProgress = false;
        }

        public string ParseVideoTime(int time)
        {
            // Milliseconds to hh:mm:ss: 3725000 gives 3725 s, which is 05 seconds, 02 minutes and
            // 01 hour, so "01:02:05". Hours do not wrap, and 100 or more print with three digits.
            time /= 1000;
            string tmpSecend = (time % 60).ToString("00");
            string tmpMinute = (time / 60 % 60).ToString("00");
            string tmpHour = (time / 3600).ToString("00");
            return tmpHour + ":" + tmpMinute + ":" + tmpSecend;
        }

        /// <summary>
        /// Sets which controls are shown and usable for each state. Unkown disables everything but
        /// shows play, and mpsPlay shows pause. mpsPause and mpsNone show the mask with its centre
        /// play button, and mpsNone also disables stop and seeking. Other states leave the controls
        /// as they are.
        /// </summary>
        void UpdateState(MediaPlayStates state)
        {
            switch (state)
            {
                case MediaPlayStates.Unkown:
                    playBtn.gameObject.SetActive(true);
                    pauseBtn.gameObject.SetActive(false);
                    pasueMask.gameObject.SetActive(false);
                    playBtn.interactable = false;
                    stopBtn.interactable = false;
                    progressSlider.interactable = false;
                    break;
                case MediaPlayStates.mpsPlay:
                    playBtn.gameObject.SetActive(false);
                    pauseBtn.gameObject.SetActive(true);
                    pasueMask.gameObject.SetActive(false);
                    playBtn.interactable = true;
                    stopBtn.interactable = true;
                    progressSlider.interactable = true;
                    break;
                case MediaPlayStates.mpsPause:
                    playBtn.gameObject.SetActive(true);
                    pauseBtn.gameObject.SetActive(false);
                    pasueMask.gameObject.SetActive(true);
                    playBtn.interactable = true;
                    stopBtn.interactable = true;
                    progressSlider.interactable = true;
                    break;
                case MediaPlayStates.mpsNone:
                    playBtn.gameObject.SetActive(true);
                    pauseBtn.gameObject.SetActive(false);
                    pasueMask.gameObject.SetActive(true);
                    playBtn.interactable = true;
                    stopBtn.interactable = false;
                    progressSlider.interactable = false;
                    break;
            }
        }

        System.Collections.IEnumerator WaitForRefreshBtn()
        {
            // Waits one frame before reading the player's duration and size.
            yield return 0;
            if (mediaPlayer)
            {
                totlaTimeStr = "/" + ParseVideoTime((int)mediaPlayer.DurationMs);
                // A height of -1 starting at y 1 draws the video frames flipped vertically.
                videoImage.uvRect = new Rect(0, 1f, 1f, -1f);
                mediaPlayer.Play();   //强制播放状态。配合暂停   
                // Sized from the movie's own width and height instead of the cover's.
                videoImage.rectTransform.sizeDelta = RCUtil.ContentSizeContain(new Vector2(mediaPlayer.Width, mediaPlayer.Height), contentSize);
                UpdateState(MediaPlayStates.mpsPlay);

                isVideoLoad = true;
            }
        }

        public void OnPointerDown(Vector2 position)
        {
            // The canvas camera is looked up until found and then cached; while it is null, this
            // check never closes the panel.
            if (eventCamera == null)
            {
                eventCamera = transform.GetComponentInParent<Canvas>().worldCamera;
            }
            if (eventCamera != null)
            {
                // The panel closes only when the point is outside both the panel and soundBtnMax.
                if (!RectTransformUtility.RectangleContainsScreenPoint(soundPanel.GetComponent<RectTransform>(), position, eventCamera)
                    && !RectTransformUtility.RectangleContainsScreenPoint(soundBtnMax.GetComponent<RectTransform>(), position, eventCamera))
                {
                    soundPanel.gameObject.SetActive(false);
                }
            }
        }
    }
}
