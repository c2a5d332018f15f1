/*
 * Shows what the AI is saying in a chat bubble and scrolls the text in step with its audio.
 * OnEnable subscribes to AIManager's speak-start and speak-end events. OnDisable unsubscribes them
 * and stops any pending scroll tasks. Speak start sizes the bubble by row count and schedules one
 * delayed scroll tween for each row past the second, timed by audio seconds per character. Speak
 * end hides the background, content and bottom parts.
 */
using DG.Tweening;
using SylaTec;
using ND3DPPTCommon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
	public class ChatBubbleScroller : MonoBehaviour
	{
		private Text _contentText;
		private GameObject _bg;
		private GameObject _bottom;
		private ScrollRect _contentScrollRect;
		private RectTransform _mainCanvasRect;
		private Tweener _scrollTweener;
		/// <summary>
		/// Layout multiplier. It stays 1 unless ScreenResolutionHelper has a directory extension,
		/// and then it takes ScaleRatio.
		/// </summary>
		private int _scale = 1;
		private float _unitAudioLength;
		private List<Task> listTasks = new List<Task>();
        
		private void Awake()
		{
			_bg = transform.Find("Bg").gameObject;
			_bottom = transform.Find("Bottom").gameObject;
			_contentText = transform.FindComponent<Text>("Content/Viewport/Text");
			_contentScrollRect = transform.FindComponent<ScrollRect>("Content");
			_mainCanvasRect = GameObject.Find("Canvas").transform as RectTransform;
			if (!string.IsNullOrEmpty(ScreenResolutionHelper.AddDirExtension))
			{
				_scale = ScreenResolutionHelper.ScaleRatio;
			}
		}
		private void OnEnable()
		{
			AIManager.Instance.OnAISpeakStart += OnSpeakStart;
			AIManager.Instance.OnAISpeakEnd += OnSpeakEnd;
		}

		
		private void OnDisable()
		{
			KillTasks();
			AIManager.Instance.OnAISpeakStart -= OnSpeakStart;
			AIManager.Instance.OnAISpeakEnd -= OnSpeakEnd;
		}

		private void KillTasks()
		{
			for (int i = 0; i < listTasks.Count; i++)
			{
				if (listTasks[i] != null)
				{
					listTasks[i].Stop();
				}
			}
			listTasks.Clear();
		}

		public void ShowContent(string content, float audioLength)
		{
			
			_contentText.text = content.Replace("\n", " ");
			if (content.Length > 0)
			{
				// Audio seconds per character: 4 s over 40 characters gives 0.1 s. Swapping
				// newlines for spaces leaves the length unchanged.
				_unitAudioLength = audioLength / content.Length;
			}
			else
			{
				_unitAudioLength = 0;
			}
			UpdateSize();
		}

		public void UpdateSize()
		{
			// Stops scrolls scheduled for earlier text before the position is reset, so they
			// cannot move the new content.
			KillTasks();
			_contentScrollRect.content.anchoredPosition = new Vector2(0, -_contentScrollRect.content.sizeDelta.y * 0.5f);
			float textLength = _contentText.text.Length;
			// Eight characters per row are assumed. 12 characters gives 2 rows and a height of 86
			// (times _scale). 20 characters gives 3 rows, a fixed height of 116 and one scroll
			// step.
			int rows = Mathf.CeilToInt(textLength / 8f);
			
			RectTransform r = transform as RectTransform;
			if (rows < 3)
			{
				r.sizeDelta = new Vector2(r.sizeDelta.x, (66 * _scale + 20 * _scale * (rows-1)));
			}
			else
			{
				r.sizeDelta = new Vector2(r.sizeDelta.x, 116 * _scale);
				//做滚动动画
				ScrollContent(rows-2);
			}
		}

		private void ScrollContent(int rows)
		{
			float time = 0;
			float time1 = 16 * _unitAudioLength;
			float time2 = 8 * _unitAudioLength;

			for (int i = 0; i < rows; i++)
			{
				// The first step waits for 16 characters of audio, the two visible rows, and each
				// later step waits 8 more. At 0.1 s per character, steps start at 1.6 s, 2.4 s and
				// so on.
				time = time1 + time2 * i;

				Task task = Task.CreateTask(DoScrollTweener(time), true);
				listTasks.Add(task);
			}
		}

		IEnumerator DoScrollTweener(float time)
		{
			yield return new WaitForSeconds(time);
			// The target is read after the delay, so each step adds 26 units to wherever the
			// content then sits.
			Vector2 newPosition = _contentScrollRect.content.anchoredPosition + new Vector2(0, 26 * _scale);
			_scrollTweener = DOTween.To(() => { return _contentScrollRect.content.anchoredPosition; }, x => _contentScrollRect.content.anchoredPosition = x, newPosition, 0.5f)
			.SetEase(Ease.InOutQuart)
			.SetUpdate(true)
			.OnComplete(() =>
			{
				_scrollTweener = null;
			});
		}

		public void SetBubbleActive(bool isActive)
		{
			_bg.SetActive(isActive);
			_contentScrollRect.gameObject.SetActive(isActive);
			_bottom.SetActive(isActive);
		}

		private void OnSpeakStart(string content, float audioLength)
		{
			ShowContent(content, audioLength);
		}

		private void OnSpeakEnd(bool isComplete)
		{
			SetBubbleActive(false);
		}
	}
}
