/*
 * Turns finger input into short sequence-frame effects drawn on a top-most overlay canvas. Start
 * attaches a TouchListener and routes its new-finger, release and per-frame update events to
 * handlers that keep one TouchInfo per finger. LoadConfig fills _fxConfig with the tap and slide
 * frame sets. Each finger moves between the Tap, TapSlider and Slider phases, and the timer in
 * nextFXTime and the distance from lastFXPositon decide when PlayFX spawns another RawImage.
 * Spawned effects stay in showingFX until their animation ends or a presentation state transition
 * clears them all.
 */
using SylaTec;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace GestureFX
{
    public class GestureInteractive : MonoBehaviour
    {
        private const float TapIntervalTime = 0.35f;
        private const float TapSlideIntervalTime = 0.1f;
        private const float SlideIntervalTime = 0.06f;
        private const float TapFXPositionInterval = 75f;
        private const float SliderFXPositionInterval = 60f;
        /// <summary>
        /// Overlay canvas that every effect is parented to. CreateCanvas builds it on the first
        /// finger, and OnDisable destroys it, so the next finger builds a new one.
        /// </summary>
        private Transform _canvasTran = null;
        /// <summary>
        /// Counter shared by every SequenceFrameAnimation through GetUniqueId; it keys their
        /// references in the resources pool.
        /// </summary>
        private static int uniqueId = 0;
        private FXConfig _fxConfig = null;
        /// <summary>
        /// One entry per finger that is down, added by OnNewFinger and removed by OnFingerRelease.
        /// TouchInfo is a class, so a handler that changes a local TouchInfo also changes the entry
        /// in this list.
        /// </summary>
        private List<GestureInteractive.TouchInfo> touching = new List<GestureInteractive.TouchInfo>();
        /// <summary>
        /// Effect objects that have not ended yet, so CelarAllFX can remove them at once.
        /// </summary>
        private List<GameObject> showingFX = new List<GameObject>();
        internal static bool IsWindows = true;
        /// <summary>
        /// The counter is reset before the increment, so int.MaxValue is never returned and never
        /// overflows. For example, a counter at MaxValue-1 returns MaxValue-1, and the next call
        /// resets it and returns 0.
        /// </summary>
        public static int GetUniqueId()
        {
            if (GestureInteractive.uniqueId >= 2147483647)
            {
                GestureInteractive.uniqueId = 0;
            }
            return GestureInteractive.uniqueId++;
        }
        /// <summary>
        /// The null check uses Unity's overloaded equality, so effects already destroyed by OnFXEnd
        /// or a scene change are skipped.
        /// </summary>
        public void CelarAllFX()
        {
            this.showingFX.ForEach(delegate (GameObject x)
            {
                if (x != null)
                {
                    UnityEngine.Object.Destroy(x);
                }
            });
            this.showingFX.Clear();
        }
        private void Start()
        {
            GestureInteractive.IsWindows = (Application.platform == RuntimePlatform.WindowsPlayer);
            LogHelper.Log("Is Support Touch: " + Input.touchSupported.ToString() + "; IsWindows: " + GestureInteractive.IsWindows.ToString(), LogHelper.LogType.Info);
            TouchListener touchListener = base.gameObject.AddComponent<TouchListener>();
            touchListener.onTouchNewFinger.AddListener(new UnityEngine.Events.UnityAction<Touch>(this.OnNewFinger));
            touchListener.onTouchFingerRelease.AddListener(new UnityEngine.Events.UnityAction<Touch>(this.OnFingerRelease));
            touchListener.onTouchUpdate.AddListener(new UnityEngine.Events.UnityAction<List<Touch>>(this.OnTouchUdpate));
            base.StartCoroutine(this.LoadConfig());
        }
        /// <summary>
        /// Any presentation state transition wipes the effects on screen; OnDisable drops this
        /// subscription again.
        /// </summary>
        private void OnEnable()
        {
            PPTStateManager.Instance.OnStateTransitionChanged += this.OnStateTransition;
        }
        private void OnDisable()
        {
            if (this._canvasTran != null)
            {
                UnityEngine.Object.Destroy(this._canvasTran.gameObject);
                this._canvasTran = null;
            }
            PPTStateManager.Instance.OnStateTransitionChanged -= this.OnStateTransition;
        }
        /// <summary>
        /// _fxConfig stays null until this finishes. On Windows the file is read synchronously;
        /// elsewhere it goes through a WWW request, because some streaming-assets locations cannot
        /// be read with System.IO.
        /// </summary>
        private IEnumerator LoadConfig()
        {
            string configPath = System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/GestureInteractive/EffectConfig.json");
            if (GestureInteractive.IsWindows)
            {
                try
                {
                    string json = System.IO.File.ReadAllText(configPath);
                    this._fxConfig = JsonUtility.FromJson<FXConfig>(json);
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogException(ex);
                }
            }
            else
            {
                if (!configPath.Contains("://"))
                {
                    configPath = "file://" + configPath;
                }
                WWW request = new WWW(configPath);
                yield return request;
                if (string.IsNullOrEmpty(request.error))
                {
                    this._fxConfig = JsonUtility.FromJson<FXConfig>(request.text);
                }
                else
                {
                    UnityEngine.Debug.LogError("WWW Error: " + request.error);
                }
            }
        }
        /// <summary>
        /// The first effect is due 0.05 s after touch-down. A finger lifted sooner has played
        /// nothing, and OnFingerRelease then plays a single tap at the lift point.
        /// </summary>
        private void OnNewFinger(Touch touch)
        {
            this.CreateCanvas();
            this.touching.Add(new GestureInteractive.TouchInfo
            {
                fingerId = touch.fingerId,
                nextFXTime = Time.realtimeSinceStartup + 0.05f,
                playFXCount = 0,
                phase = GestureInteractive.Phase.Tap,
                lastFXPositon = touch.position
            });
            LogHelper.Log("New Touch. Touch TotalCount = " + this.touching.Count, LogHelper.LogType.Info);
        }
        private void OnFingerRelease(Touch touch)
        {
            // Walks backwards so RemoveAt does not skip the entry after a removed one.
            for (int i = this.touching.Count - 1; i >= 0; i--)
            {
                if (this.touching[i].fingerId == touch.fingerId)
                {
                    // A touch that already showed an effect (quick tap, long tap or slide) gets
                    // nothing extra on release. Otherwise it plays its chosen frame set, or a
                    // random tap set if none was chosen yet.
                    if (this.touching[i].playFXCount == 0)
                    {
                        this.touching[i].playFXCount++;
                        this.PlayFX((this.touching[i].sequenceFrameInfo == null) ? this._fxConfig.tapGif[UnityEngine.Random.Range(0, this._fxConfig.tapGif.Length)] : this.touching[i].sequenceFrameInfo, touch.position);
                    }
                    this.touching.RemoveAt(i);
                }
            }
            LogHelper.Log("Release Touch. Touch TotalCount = " + this.touching.Count, LogHelper.LogType.Info);
        }
        /// <summary>
        /// Runs once per update with the touches reported by the listener. For each tracked finger
        /// it first updates the phase, then the due quick tap, then the handler of the current
        /// phase. Fingers missing from touchList are left untouched.
        /// </summary>
        private void OnTouchUdpate(List<Touch> touchList)
        {
            for (int i = 0; i < this.touching.Count; i++)
            {
                GestureInteractive.TouchInfo touchInfo = this.touching[i];
                IEnumerable<Touch> source = from x in touchList
                                            where x.fingerId == touchInfo.fingerId
                                            select x;
                if (source.Count<Touch>() > 0)
                {
                    Touch touch = source.ElementAt(0);
                    if (touchInfo.phase == GestureInteractive.Phase.Tap && touch.phase == TouchPhase.Moved)
                    {
                        // Movement counts only beyond the CheckIsMove threshold, so small jitter
                        // keeps the finger in Tap.
                        if (this.CheckIsMove(touch))
                        {
                            // A finger that slides before any effect plays becomes a slide and
                            // keeps one random slide set for its whole stroke. A finger that
                            // already tapped becomes TapSlider and picks a new tap set for each
                            // effect.
                            if (touchInfo.playFXCount == 0)
                            {
                                touchInfo.phase = GestureInteractive.Phase.Slider;
                                // Setting the due time to now lets the handler called next play an
                                // effect in this same frame.
                                touchInfo.nextFXTime = Time.realtimeSinceStartup;
                                touchInfo.sequenceFrameInfo = this._fxConfig.slideGif[UnityEngine.Random.Range(0, this._fxConfig.slideGif.Length)];
                                this.OnSlide(touchInfo, touch);
                            }
                            else
                            {
                                touchInfo.phase = GestureInteractive.Phase.TapSlider;
                                touchInfo.nextFXTime = Time.realtimeSinceStartup;
                                this.OnTapSlider(touchInfo, touch);
                            }
                        }
                    }
                    else if (touchInfo.phase == GestureInteractive.Phase.TapSlider && touch.phase == TouchPhase.Stationary)
                    {
                        touchInfo.phase = GestureInteractive.Phase.Tap;
                    }
                    if (Time.realtimeSinceStartup >= touchInfo.nextFXTime)
                    {
                        // This fires at most once per finger, since OnQuickTap raises playFXCount.
                        // Later effects in Tap come from OnLongTap.
                        if (touchInfo.playFXCount == 0 && touchInfo.phase == GestureInteractive.Phase.Tap)
                        {
                            touchInfo.sequenceFrameInfo = this._fxConfig.tapGif[UnityEngine.Random.Range(0, this._fxConfig.tapGif.Length)];
                            this.OnQuickTap(touchInfo, touch);
                        }
                    }
                    if (touchInfo.phase == GestureInteractive.Phase.Tap)
                    {
                        if (touchInfo.playFXCount > 0)
                        {
                            this.OnLongTap(touchInfo, touch);
                        }
                    }
                    else if (touchInfo.phase == GestureInteractive.Phase.TapSlider)
                    {
                        this.OnTapSlider(touchInfo, touch);
                    }
                    else if (touchInfo.phase == GestureInteractive.Phase.Slider)
                    {
                        this.OnSlide(touchInfo, touch);
                    }
                }
            }
        }
        /// <summary>
        /// Sort order 10001 keeps the effects above overlay canvases with a lower order.
        /// </summary>
        private void CreateCanvas()
        {
            if (this._canvasTran == null)
            {
                GameObject canvasObject = new GameObject("GestureCanvas", new Type[]
                {
                    typeof(Canvas)
                });
                this._canvasTran = canvasObject.transform;
                Canvas canvas = canvasObject.GetComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                canvas.sortingOrder = 10001;
            }
        }
        private void OnQuickTap(GestureInteractive.TouchInfo touchInfo, Touch touch)
        {
            LogHelper.Log("QuickTap, fingerid: " + touch.fingerId, LogHelper.LogType.Info);
            this.PlayFX(touchInfo.sequenceFrameInfo, touch.position);
            touchInfo.playFXCount++;
            // Advancing from the scheduled time, not from now, keeps a steady grid. A touch at
            // 10.00 s plays at 10.05 s, and the long taps follow from 10.40 s and 10.75 s, even if
            // frames arrive late.
            touchInfo.nextFXTime += 0.35f;
            touchInfo.lastFXPositon = touch.position;
        }
        private void OnLongTap(GestureInteractive.TouchInfo touchInfo, Touch touch)
        {
            if (Time.realtimeSinceStartup >= touchInfo.nextFXTime)
            {
                LogHelper.Log("LongTap, fingerid: " + touch.fingerId, LogHelper.LogType.Info);
                // The touch size gives the offset of the effect from the finger. Platforms that
                // report a radius of 0 fall back to 25 px, so a finger at (100,100) can spawn at
                // (125,125), for example.
                float halfWidth = touch.radius + touch.radiusVariance;
                if (halfWidth <= 0f)
                {
                    halfWidth = 25f;
                }
                Vector2[] aroundPoint = this.GetAroundPoint(touch.position, halfWidth);
                touchInfo.sequenceFrameInfo = this._fxConfig.tapGif[UnityEngine.Random.Range(0, this._fxConfig.tapGif.Length)];
                this.PlayFX(touchInfo.sequenceFrameInfo, aroundPoint[UnityEngine.Random.Range(0, aroundPoint.Length)]);
                touchInfo.playFXCount++;
                touchInfo.nextFXTime += 0.35f;
                touchInfo.lastFXPositon = touch.position;
            }
        }
        /// <summary>
        /// An effect is due when the 0.1 s timer elapses or the finger moves 75 px past the last
        /// effect. The distance branch restarts the timer from now, so a fast drag does not add a
        /// timed effect right after it.
        /// </summary>
        private void OnTapSlider(GestureInteractive.TouchInfo touchInfo, Touch touch)
        {
            if (Time.realtimeSinceStartup >= touchInfo.nextFXTime)
            {
                LogHelper.Log("TapSlider_Time, fingerid: " + touch.fingerId, LogHelper.LogType.Info);
                this.PlayTapSliderFX(touchInfo, touch);
                touchInfo.playFXCount++;
                touchInfo.nextFXTime += 0.1f;
                return;
            }
            if (Vector2.Distance(touchInfo.lastFXPositon, touch.position) >= 75f)
            {
                LogHelper.Log("TapSlider_Position, fingerid: " + touch.fingerId, LogHelper.LogType.Info);
                this.PlayTapSliderFX(touchInfo, touch);
                touchInfo.playFXCount++;
                touchInfo.nextFXTime = Time.realtimeSinceStartup + 0.1f;
            }
        }
        /// <summary>
        /// Same scheme as OnTapSlider, with a 0.06 s timer and a 60 px distance, so slides leave a
        /// denser trail.
        /// </summary>
        private void OnSlide(GestureInteractive.TouchInfo touchInfo, Touch touch)
        {
            if (Time.realtimeSinceStartup >= touchInfo.nextFXTime)
            {
                LogHelper.Log("Slider_Time, fingerid: " + touch.fingerId, LogHelper.LogType.Info);
                this.PlaySliderFX(touchInfo, touch);
                touchInfo.playFXCount++;
                touchInfo.nextFXTime += 0.06f;
                return;
            }
            if (Vector2.Distance(touchInfo.lastFXPositon, touch.position) >= 60f)
            {
                LogHelper.Log("Slider_Position, fingerid: " + touch.fingerId, LogHelper.LogType.Info);
                this.PlaySliderFX(touchInfo, touch);
                touchInfo.playFXCount++;
                touchInfo.nextFXTime = Time.realtimeSinceStartup + 0.06f;
            }
        }
        /// <summary>
        /// Fills the gap to the finger with effects at most 75 px apart, stopping once less than 60
        /// px remains. From (0,0) to (200,0) it places effects at x=75 and x=150 and leaves 50 px.
        /// The do-while always places at least one; at zero distance the direction is the zero
        /// vector, so that one lands on lastFXPositon.
        /// </summary>
        private void PlaySliderFX(GestureInteractive.TouchInfo touchInfo, Touch touch)
        {
            float distance = Vector2.Distance(touchInfo.lastFXPositon, touch.position);
            do
            {
                distance = Mathf.Min(distance, 75f);
                Vector2 fxPosition = touchInfo.lastFXPositon + (touch.position - touchInfo.lastFXPositon).normalized * distance;
                this.PlayFX(touchInfo.sequenceFrameInfo, fxPosition);
                touchInfo.lastFXPositon = fxPosition;
                distance = Vector2.Distance(touchInfo.lastFXPositon, touch.position);
            }
            while (distance >= 60f);
        }
        /// <summary>
        /// Like PlaySliderFX, but it keeps stepping while 75 px or more remain and draws a fresh
        /// random tap set for each effect. From (0,0) to (200,0) it also places effects at 75 and
        /// 150.
        /// </summary>
        private void PlayTapSliderFX(GestureInteractive.TouchInfo touchInfo, Touch touch)
        {
            float distance = Vector2.Distance(touchInfo.lastFXPositon, touch.position);
            do
            {
                distance = Mathf.Min(distance, 75f);
                Vector2 fxPosition = touchInfo.lastFXPositon + (touch.position - touchInfo.lastFXPositon).normalized * distance;
                touchInfo.sequenceFrameInfo = this._fxConfig.tapGif[UnityEngine.Random.Range(0, this._fxConfig.tapGif.Length)];
                this.PlayFX(touchInfo.sequenceFrameInfo, fxPosition);
                touchInfo.lastFXPositon = fxPosition;
                distance = Vector2.Distance(touchInfo.lastFXPositon, touch.position);
            }
            while (distance >= 75f);
        }
        /// <summary>
        /// Builds a RawImage under the overlay canvas and attaches a SequenceFrameAnimation with
        /// the full frame paths. Each frame path is
        /// StreamingAssets/ThirdPlugins/GestureInteractive/folderName/iconPath[i]. The animation's
        /// default Loop of false makes onSequenceEnd fire once at the last frame, and OnFXEnd then
        /// destroys the object.
        /// </summary>
        private void PlayFX(SequenceFrameInfo sequenceFrameInfo, Vector2 showPosition)
        {
            GameObject fxObject = DefaultControls.CreateRawImage(default(DefaultControls.Resources));
            fxObject.transform.SetParent(this._canvasTran, false);
            RectTransform rectTransform = fxObject.transform as RectTransform;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.zero;
            // On a screen-space overlay canvas, world position equals screen pixels, so the touch
            // position can be used directly.
            rectTransform.position = showPosition;
            string[] framePaths = new string[sequenceFrameInfo.iconPath.Length];
            string frameFolder = Path.Combine(Application.streamingAssetsPath, string.Format("{0}/{1}", "ThirdPlugins/GestureInteractive", sequenceFrameInfo.folderName));
            for (int i = 0; i < sequenceFrameInfo.iconPath.Length; i++)
            {
                framePaths[i] = Path.Combine(frameFolder, sequenceFrameInfo.iconPath[i]);
            }
            SequenceFrameAnimation sequenceFrameAnimation = fxObject.AddComponent<SequenceFrameAnimation>();
            sequenceFrameAnimation.Init(framePaths);
            // Clearing first leaves OnFXEnd as the only end handler.
            sequenceFrameAnimation.onSequenceEnd.RemoveAllListeners();
            sequenceFrameAnimation.onSequenceEnd.AddListener(new UnityEngine.Events.UnityAction<SequenceFrameAnimation>(this.OnFXEnd));
            this.showingFX.Add(fxObject);
        }
        private void OnFXEnd(SequenceFrameAnimation animation)
        {
            GameObject fxObject = animation.gameObject;
            if (this.showingFX.Contains(fxObject))
            {
                this.showingFX.Remove(fxObject);
            }
            UnityEngine.Object.Destroy(fxObject);
        }
        /// <summary>
        /// Eight points around the centre on a square of half-size halfWidth, clockwise from
        /// straight above: four edge midpoints and four corners.
        /// </summary>
        private Vector2[] GetAroundPoint(Vector2 center, float halfWidth)
        {
            return new Vector2[]
            {
                center + new Vector2(0f, halfWidth),
                center + new Vector2(halfWidth, halfWidth),
                center + new Vector2(halfWidth, 0f),
                center + new Vector2(halfWidth, -halfWidth),
                center + new Vector2(0f, -halfWidth),
                center + new Vector2(-halfWidth, -halfWidth),
                center + new Vector2(-halfWidth, 0f),
                center + new Vector2(-halfWidth, halfWidth)
            };
        }
        private bool CheckIsMove(Touch touch)
        {
            // rawPosition is where the touch began, so this measures total drift from touch-down:
            // 20 px on touch hardware, 5 px otherwise.
            return Vector2.Distance(touch.rawPosition, touch.position) >= (Input.touchSupported ? 20 : 5);
        }
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            this.CelarAllFX();
        }
        /// <summary>
        /// Per-finger state. nextFXTime is on the realtimeSinceStartup clock; lastFXPositon is the
        /// screen point of the last effect that the distance checks and trail steps start from.
        /// </summary>
        private class TouchInfo
        {
            public int fingerId;
            public float nextFXTime;
            public int playFXCount;
            public GestureInteractive.Phase phase = GestureInteractive.Phase.Tap;
            public SequenceFrameInfo sequenceFrameInfo;
            public Vector2 lastFXPositon;
        }
        private enum Phase
        {
            Tap,
            TapSlider,
            Slider
        }
    }
}
