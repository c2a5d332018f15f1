using UnityEngine;

namespace PriviZo.WordCloud
{
	/// <summary>
	/// 球体旋转
	/// </summary>
	internal	 class WordCloudSphereRotate : MonoBehaviour {
		/// <summary>
		/// 动画更新
		/// </summary>
		public System.Action onUpdateAnimation;
		/// <summary>
		/// 坐标系
		/// </summary>
		private Space _space;
		/// <summary>
		/// 缓存tran
		/// </summary>
		private Transform _tran = null;
		/// <summary>
		/// 是否播放中
		/// </summary>
		private bool _isPlaying = false;
		/// <summary>
		/// 是否暂停
		/// </summary>
		private bool _isPause = false;
		/// <summary>
		/// 当前旋转轴
		/// </summary>
		private Vector3 _rotateAxis = Vector3.zero;
		/// <summary>
		/// 当前旋转角度
		/// </summary>
		private float _rotateAngle = 1f;
		
		void Update()
		{
			if (_isPlaying && !_isPause)
			{
				OnUpdateAnimation();
			}
		}

		/// <summary>
		/// 播放球体旋转
		/// </summary>
		public void Play(WordCloudSpherePlayData playData)
		{
			// Play always resets first, so a paused sphere is unpaused by a new Play.
			Stop();
			_tran = transform;
			_isPlaying = true;
			
			_rotateAxis = playData.rotateAixs;
			// A time of zero or less is read as one second; the angle is degrees per second for
			// one full turn over the given time.
			_rotateAngle = 360f / (playData.time <= 0 ? 1f : playData.time);
			_space = playData.space;
		}

		/// <summary>
		/// 停止球体旋转
		/// </summary>
		public void Stop()
		{
			_isPlaying = false;
			_isPause = false;
		}

		/// <summary>
		/// 暂停球体旋转
		/// </summary>
		public void Pause()
		{
			// Pause does nothing when stopped, so IsPause stays false unless a spin was running.
			if (_isPlaying)
			{
				_isPause = true;
			}
		}

		/// <summary>
		/// 继续球体旋转
		/// </summary>
		public void GoOn()
		{
			// GoOn also starts a stopped sphere, on its last axis and speed.
			_tran = transform;
			_isPlaying = true;
			_isPause = false;
		}

		/// <summary>
		/// 是否播放中
		/// </summary>
		public bool IsPlaying()
		{
			return _isPlaying && !_isPause;
		}

		/// <summary>
		/// 是否停止
		/// </summary>
		public bool IsStop()
		{
			return !_isPlaying;
		}

		/// <summary>
		/// 是否暂停中
		/// </summary>
		public bool IsPause()
		{
			return _isPlaying && _isPause;
		}

		/// <summary>
		/// 更新转动动画
		/// </summary>
		private void OnUpdateAnimation()
		{
			_tran.Rotate(_rotateAxis, _rotateAngle * Time.deltaTime, _space);
			if (onUpdateAnimation != null)
			{
				onUpdateAnimation();
			}
		}
	}
}
