/*
 * Lets the mouse steer a spinning word sphere and enlarge the word under the cursor. A mouse event
 * component added in Awake calls OnMouseOver and OnMouseExit. While the sphere plays, each mouse
 * delta becomes a world-space rotation axis and speed that are passed to base.Play. CheckOverText
 * raycasts for the nearest word, pauses the spin while one is hovered, and fires the enter and
 * exit callbacks. Scale coroutines are stored per word in _tempAnimation so a newer animation can
 * stop an older one before it starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace PriviZo.WordCloud
{
	/// <summary>
	/// 环绕球体词云(鼠标)
	/// </summary>
	public class WordCloudSphereMouse : WordCloudSphere
	{
		/// <summary>
		/// 目标缩放
		/// </summary>
		private static Vector3 TARGET_SCALE = new Vector3(1.5f, 1.5f, 1.5f);
		/// <summary>
		/// 原始的大小
		/// </summary>
		private static Vector3 ORIGIN_SCALE = Vector3.one;
		/// <summary>
		/// 上次鼠标移动的量
		/// </summary>
		private Vector3 _prevMove = Vector3.zero;
		/// <summary>
		/// 上次鼠标移动得到的旋转轴
		/// </summary>
		private Vector3 _prevAxis = Vector3.zero;
		/// <summary>
		/// 字体缩放动画
		/// </summary>
		private Dictionary<Transform, Coroutine> _tempAnimation = new Dictionary<Transform, Coroutine>();
		/// <summary>
		/// 播放时间
		/// </summary>
		private float _playTime = 10f;
		/// <summary>
		/// 上次鼠标停留的物体
		/// </summary>
		private Transform _prevMouseOver = null;
		/// <summary>
		/// 当前鼠标是否停留在物体上
		/// </summary>
		private bool _isMouseEnterText = false;

		/// <summary>
		/// 鼠标是否停留在文字上
		/// </summary>
		public bool isMouseEnterText
		{
			get { return _isMouseEnterText; }
		}
		/// <summary>
		/// 鼠标停留的回调
		/// </summary>
		public System.Action<Transform> onMouseEnterText;
		/// <summary>
		/// 鼠标离开的回调
		/// </summary>
		public System.Action<Transform> onMouseExitText;

		/// <summary>
		/// 初始化
		/// </summary>
		private void Awake()
		{
			// Both hover handlers run only through this component's events, so removing these
			// subscriptions turns off all mouse interaction.
			WordCloudMouseEvent dragable = gameObject.AddComponent<WordCloudMouseEvent>();
			dragable.onMouseOver.AddListener(OnMouseOver);
			dragable.onMouseExit.AddListener(OnMouseExit);
		}

		public override void ShowWordCloud(WordCloud wordCloud)
		{
			base.ShowWordCloud(wordCloud);
		}

		public override void Play(WordCloudPlayData playData)
		{
			base.Play(playData);
			// Stored after base.Play as the base period; mouse-driven replays divide it by drag
			// speed, and a resume after a drag or exit reuses it unchanged.
			_playTime = playData.time;
		}

		public override void Stop()
		{
			base.Stop();
			// Shrinks every word and raises the exit callback, so no word stays enlarged or marked
			// as hovered after a stop.
			if (isMouseEnterText)
			{
				SetTextScale(null);
				OnMouseExitText();
			}
		}

		public override void DestroyWordCloud()
		{
			base.DestroyWordCloud();
			
			foreach (var at in _tempAnimation)
			{
				StopCoroutine(at.Value);
			}
			// Clearing the dictionary here drops the stopped animations so the component can be reused.
			_tempAnimation.Clear();
		}

		/// <summary>
		/// 停留并移动
		/// </summary>
		private void OnMouseOver()
		{
			if (IsPlaying())
			{
				if (!IsHoverUI())
				{
					float mouseX = Input.GetAxis("Mouse X");
					float mouseY = Input.GetAxis("Mouse Y");
					
					// With no mouse motion this frame, the spin restarts at the base period around
					// the last drag axis, but only once a nonzero drag has been recorded.
					if (Mathf.Approximately(0f, mouseX) && Mathf.Approximately(0f, mouseY))
					{
						if (!Mathf.Approximately(0f, _prevMove.x) || !Mathf.Approximately(0f, _prevMove.y))
						{
							var playData = new WordCloudSpherePlayData();
							playData.time = _playTime;
							playData.rotateAixs = _prevAxis;
							playData.space = Space.World;
							base.Play(playData);
						}
					}
					else
					{
						_prevMove = new Vector3(mouseX, mouseY, 0);
						// Converts the screen-space mouse delta into a world direction seen from
						// the camera.
						Vector3 moveVector = Tools.GetCamera().transform.TransformDirection(_prevMove);
						// Turning the drag direction 90 degrees about the view axis gives an axis
						// perpendicular to the drag within the camera's view plane.
						_prevAxis = Quaternion.AngleAxis(90, -Tools.GetCamera().transform.forward) * moveVector;
						base.Stop();
						var playData = new WordCloudSpherePlayData();
						// A faster drag gives a shorter period. With _playTime 10, a delta of
						// (0.3, 0.4) has magnitude 0.5 and gives 20, while magnitude 2 gives 5.
						// The magnitude is nonzero because this branch runs only when some axis
						// moved.
						playData.time = (1f / _prevMove.magnitude) * _playTime;
						playData.rotateAixs = _prevAxis;
						playData.space = Space.World;
						base.Play(playData);
					}

				CheckOverText();
				}
			}
			else if (IsPause())
			{
				if (!IsHoverUI())
				{
					CheckOverText();
				}
			}
		}

		/// <summary>
		/// 鼠标离开
		/// </summary>
		private void OnMouseExit()
		{
			// Leaving the sphere while it spins drops any drag speed back to the base period and
			// shrinks all words.
			if (IsPlaying())
			{
				var playData = new WordCloudSpherePlayData();
				playData.time = _playTime;
				playData.rotateAixs = _prevAxis;
				playData.space = Space.World;
				base.Play(playData);
				
				SetTextScale(null);
			}
			else if (IsPause())
			{
				if (IsPause())
				{
					// Leaving while paused on a word resumes the spin and clears the hover, so the
					// exit callback still fires.
					GoOn();
					SetTextScale(null);
					if (_prevMouseOver != null)
					{
						OnMouseExitText();
					}
				}
			}
		}

		/// <summary>
		/// 检查鼠标是否停留在某个物体上
		/// </summary>
		private void CheckOverText()
		{
			Transform overTran = null;
			Ray ray = Tools.GetCamera().ScreenPointToRay(Input.mousePosition);
			RaycastHit[] raycastHits = Physics.RaycastAll(ray);
			
			// Sorted nearest first, so overTran becomes the closest word hit.
			System.Array.Sort(raycastHits, (x, y) => x.distance.CompareTo(y.distance));
			for (int i = 0; i < raycastHits.Length; i++)
			{
				if (raycastHits[i].transform == transform) continue;
				
				// Only direct children of the rotating node count as words; the sphere's own
				// collider and other objects are skipped.
				if (raycastHits[i].transform.parent != wordCloudSphereRotateNode)
				{
					continue;
				}
				
				if (overTran == null)
				{
					overTran = raycastHits[i].transform;
				}
				
				// If the word already hovered is anywhere along the ray, the hover stays on it
				// even when another word is nearer, so the hover does not switch between
				// overlapping words.
				if (_prevMouseOver != null && _prevMouseOver == raycastHits[i].transform)
				{
					return;
				}
			}
			
			if (overTran == null)
			{
				if (IsPause())
				{
					GoOn();
					SetTextScale(null);
					OnMouseExitText();
				}
			}
			else
			{
				// The spin is paused while any word is under the cursor. The previous word is
				// released before the new one is enlarged, so its exit callback fires before the
				// enter callback.
				Pause();
				if (_prevMouseOver != null && _prevMouseOver != overTran)
				{
					SetTextScale(null);
					OnMouseExitText();
				}
				
				SetTextScale(overTran);
				OnMouseEnterText(overTran);
			}
		}

		/// <summary>
		/// 鼠标进入
		/// </summary>
		private void OnMouseEnterText(Transform overTran)
		{
			_isMouseEnterText = true;
			_prevMouseOver = overTran;
			if (onMouseEnterText != null)
			{
				onMouseEnterText(_prevMouseOver);
			}
		}

		/// <summary>
		/// 鼠标离开
		/// </summary>
		private void OnMouseExitText()
		{
			_isMouseEnterText = false;
			if (onMouseExitText != null)
			{
				// The callback receives the word being left, so it must run before _prevMouseOver
				// is cleared.
				onMouseExitText(_prevMouseOver);
			}
			
			_prevMouseOver = null;
		}

		/// <summary>
		/// 设置字体大小
		/// </summary>
		private void SetTextScale(Transform overTran)
		{
			// Passing null returns every word to its original scale; any non-null word grows to
			// 1.5 while all others shrink.
			Vector3 destScale;
			for (int i = 0; i < _textTrans.Length; i++)
			{
				if (_textTrans[i] == null) continue;
				if (_textTrans[i] == overTran)
				{
					destScale = TARGET_SCALE;
				}
				else
				{
					destScale = ORIGIN_SCALE;
				}
				
				if (!EqualVector3(_textTrans[i].localScale, destScale))
				{
					// A running animation on the same word is stopped first, so two coroutines
					// never drive one transform.
					if (_tempAnimation.ContainsKey(_textTrans[i]))
					{
						StopCoroutine(_tempAnimation[_textTrans[i]]);
					}
					
					// Coroutines can only start on an active object; when it is inactive, the
					// scale is left as it is.
					if (gameObject.activeInHierarchy)
					{
						_tempAnimation[_textTrans[i]] = StartCoroutine(DoScaleAnimation(_textTrans[i], destScale, 10f));
					}
				}
			}
		}

		/// <summary>
		/// 进行字体大小动画
		/// </summary>
		private IEnumerator DoScaleAnimation(Transform tran, Vector3 targetScale, float speed)
		{
			if (tran != null)
			{
				Vector3 originScale = tran.localScale;
				if (speed > 0 && !EqualVector3(originScale, targetScale))
				{
					// Duration is distance divided by speed. From (1,1,1) to (1.5,1.5,1.5) the
					// distance is about 0.866, so at speed 10 the animation lasts about 0.087 s,
					// roughly five steps at a 0.02 s fixed step.
					float totalTime = Vector3.Distance(originScale, targetScale) / speed;
					float time = 0f;
					while (time < totalTime)
					{
						yield return new WaitForFixedUpdate();
						
						time += Time.fixedDeltaTime;
						
						// Clamping makes the final Lerp land exactly on the target scale.
						if (time > totalTime)
						{
							time = totalTime;
						}
						
						if (tran == null) break;
						
						tran.localScale = Vector3.Lerp(originScale, targetScale, time / totalTime);
					}
				}
				
				// The finished animation removes its own entry so SetTextScale does not later stop
				// a coroutine that has already ended.
				if (_tempAnimation.ContainsKey(tran))
				{
					_tempAnimation.Remove(tran);
				}
			}
		}

		/// <summary>
		/// 两个向量是否相等
		/// </summary>
		private bool EqualVector3(Vector3 a, Vector3 b)
		{
			return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
		}

		#region UI
		/// <summary>
		/// 鼠标是否停留在UI上
		/// </summary>
		public bool IsHoverUI()
		{
			var result = GetPointerOverUIObject();
			bool onUI = false;
			for (int i = 0; i < result.Count; i++)
			{
				// Only hits on the layer named "UI" count, so other raycast results from the
				// EventSystem do not block the sphere.
				if (result[i].gameObject.layer == LayerUI)
				{
					onUI = true;
					break;
				}
			}
			return onUI;
		}

		/// <summary>
		/// UI层
		/// </summary>
		private int LayerUI { get { return LayerMask.NameToLayer("UI"); } }

		/// <summary>
		/// 获得停留在UI物体上的列表
		/// </summary>
		private List<RaycastResult> GetPointerOverUIObject()
		{
			var eventDataCurrentPosition = new PointerEventData(EventSystem.current);
			eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			var results = new List<RaycastResult>();
			// Collects every raycaster hit at the current mouse position through the active
			// EventSystem.
			EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
			return results;
		}
		#endregion
	}
}
