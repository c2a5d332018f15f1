/*
 * Keeps a slider in step with playback and seeks on user input. While the slider is not held,
 * Update sets it to play time over duration, clamped to 0–1 and smoothed. Pointer down pauses
 * those updates and seeks. Dragging seeks about every 0.2 s of accumulated frame time, and pointer
 * up seeks once more and resumes updates.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace SmashPlayer.Src.UnityComponent {
	public class SmashPlayerProgressBar : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler {

		public SmashMediaPlayer player;
		public Slider ctrlBar;
		bool updateCtrlBarValue = true;

		float seekValue = 0.0f;
		float seekSmoothTime = 0.8f; 

		void Start() {
			if(ctrlBar == null) ctrlBar = this.GetComponent<Slider>();
			if(ctrlBar == null) {
				Debug.LogWarning("Slider can not found.");
				enabled = false;
			}
		}

		// Update is called once per frame
		void Update() {

			if(!player.Initialized) return;

			if(!updateCtrlBarValue) return;

			float value = 0.0f;
			// A zero or unknown duration leaves the target at 0.
			if(player.player.mediaInfo.durationS > 0.0f) {
				value = player.player.playTimeS / player.player.mediaInfo.durationS;
				value = Mathf.Clamp01(value);
			}

			// Moves 80% of the way each frame, e.g. from 0.2 toward 0.7 gives 0.6.
			seekValue = Mathf.Lerp(seekValue, value, seekSmoothTime);
			ctrlBar.value = seekValue;
		}

		#region Seek
		public void OnPointerEnter(PointerEventData eventData) {}

		public void OnPointerExit(PointerEventData eventData) {}

		public void OnPointerDown(PointerEventData eventData){
			updateCtrlBarValue = false;
			Seek();
			deltaTime = 0.0f;
		}
		public void OnPointerUp(PointerEventData eventData) {
			updateCtrlBarValue = true;
			Seek();
		}

		float dragTime = 0.2f;
		float deltaTime = 0.0f;
		public void OnDrag(PointerEventData eventData) {
			// OnDrag fires only when the pointer moves, so time builds up only on frames with
			// motion.
			deltaTime += Time.deltaTime;
			if(deltaTime > dragTime){
				deltaTime = 0.0f;
				Seek();
			}
		}

		void Seek() {
			float value = ctrlBar.value;
			// Restarting the smoothing from the chosen point keeps the bar from sliding back from
			// the old position.
			seekValue = value;
			float timeS = value * player.player.mediaInfo.durationS;
			// Converts the fraction to milliseconds, e.g. 0.5 of 120 s is 60 s, sent as 60000.
			player.Seek(timeS * 1000);
		}
		#endregion
	}
}
