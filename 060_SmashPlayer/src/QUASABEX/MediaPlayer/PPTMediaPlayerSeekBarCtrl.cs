/*
 * Binds a UI Slider to a PPTMediaPlayer: progress events set the slider value, and pointer input
 * seeks to the slider value × duration. While the pointer is held down, progress events are
 * ignored so the handle follows the user. Seeks fire on press, on release, and during a drag once
 * the summed frame time passes 0.2 s. Start must fetch the Slider and subscribe before any
 * progress event arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace QUASABEX.MediaPlayer {
    public class PPTMediaPlayerSeekBarCtrl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler {

        public PPTMediaPlayer player;

        private Slider sliderBar;
        private bool update = true;
        private float currentSeekValue = 0;

        private void Start() {
            sliderBar = GetComponent<Slider>();
            player.OnProgressChanged.AddListener(OnProgressChanged);
        }

        private void OnProgressChanged(float progress) {
            if (!update)
                return;
            sliderBar.value = progress;
        }

        private void Update() {
        }

        public void OnPointerEnter(PointerEventData eventData) {


        }

        public void OnPointerExit(PointerEventData eventData) {


        }

        float dragTime = 0.2f;
        float deltaTime = 0;

        public void OnPointerDown(PointerEventData eventData) {
            update = false;
            Seek();
            deltaTime = 0;
        }

        public void OnPointerUp(PointerEventData eventData) {
            update = true;
            Seek();
        }

        /// <summary>
        /// Adds one frame time for each drag event; with 0.03 s frames the seventh event reaches
        /// 0.21 &gt; 0.2, which seeks and restarts the count.
        /// </summary>
        public void OnDrag(PointerEventData eventData) {
            deltaTime += Time.deltaTime;
            if (deltaTime > dragTime) {
                deltaTime = 0;
                Seek();
            }
        }

        /// <summary>
        /// The slider value is a 0–1 fraction, so 0.5 with a duration of 6000 sets SeekTimeMs to
        /// 3000; when the player is idle, this can start a reload.
        /// </summary>
        private void Seek() {
            float value = sliderBar.value;
            player.SeekTimeMs = value * player.DurationMs;
            currentSeekValue = value;
        }
    }
}
