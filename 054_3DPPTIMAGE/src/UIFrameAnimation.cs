/*
 * Cycles a sprite list at fps frames per second, passing each newly reached frame to OnDrawFrame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace _3DPPT_IMAGE
{
	public class UIFrameAnimation : MonoBehaviour
	{
		[SerializeField]
		float fps = 10;
		public float FPS
		{
			get{ return fps; }
			set{ fps = value; }
		}
		public OnVoidHandler<Sprite> OnDrawFrame;

		[HideInInspector]
		public List<Sprite> frames;

		float time = 0;
		int currentIndex = 0;
		void Update() {
			if (frames == null || frames.Count == 0) return;
			time += Time.deltaTime;
			//进入下一帧
			if (time >= 1 / fps) {
				time = 0;
				++currentIndex;
				currentIndex %= frames.Count;
				//绘制当前的这一帧
				if (OnDrawFrame != null)
					OnDrawFrame (frames [currentIndex]);
			}
		}

		public void Flush() {
			// Sets time past one frame interval so the Update call below advances and draws a
			// frame at once; with fps 10 that is 0.2 seconds.
			time = 1 / fps + 0.1f;
			Update ();
		}
	}
}
