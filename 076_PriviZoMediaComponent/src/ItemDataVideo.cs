/*
 * Stored data for one video item. Public fields hold the playback settings, and explicit
 * IItemVideoData properties read and write those same fields, so code using the interface and code
 * using the class share one store. Transform, size and path are not new fields; they pass through
 * to BaseData storage.
 */
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace PriviZo.MediaComponent {

	public class ItemDataVideo : BaseData, IItemVideoData {
		public PLAYING_SETTING StartSetting = PLAYING_SETTING.CLICK_TO_PLAY;    // 播放设置(启动模式)
		public MEDIA_MODE MediaMode = MEDIA_MODE.STOP_FIRSTFRAME;				// 模式
		public int FullScreenMode = 1;											// 窗口模式
		public bool bLoop = false;                                              // 是否循环
		public bool IsSwitchEffect = true;										// 切换效果
		public bool bCtrlsHide = false;											// 隐藏操作条

		public bool bRewindAfterEnding = true;									// 是否重新播放
		public float volumn = 0.5f;												// 播放音量
		public int videoStyleID = 0;											// 样式
		public bool bHideWithoutPlaying = false;								// 自动播放相关
		public bool bCutMedia = false;											// 是否在播放时进行剪切
		public float startLocation = 0;											// 当前剪切文件的开始位置
		public float endLocation = 0;											// 当前剪切的文件的结束位置
		public string coverImagePath = string.Empty;							// 封面

		/// <summary>
		/// A new item starts at local position zero with no rotation and unit scale, which
		/// SetRootParent in ItemVideo applies when the root is created.
		/// </summary>
		public ItemDataVideo() {
			LocalPosition = Vector3.zero;
			LocalRotation = Vector3.zero;
			LocalScale = Vector3.one;
		}

		/// <summary>
		/// Another name for BaseData.AbsolutePath; ItemVideo.RefreshRes reloads the video from that
		/// same path.
		/// </summary>
		public string VideoPath {
			get { return AbsolutePath; }
			set { AbsolutePath = value; }
		}
		/// <summary>
		/// Hides the base property but forwards to it, so a BaseData reference and this class read
		/// and write the same value.
		/// </summary>
		public new Vector3 LocalPosition {
			set { base.LocalPosition = value; }
			get { return base.LocalPosition; }
		}

		public new Vector3 LocalRotation {
			set { base.LocalRotation = value; }
			get { return base.LocalRotation; }
		}

		public new Vector3 LocalScale {
			set { base.LocalScale = value; }
			get { return base.LocalScale; }
		}

		PLAYING_SETTING IItemVideoData.StartSetting {
			get { return StartSetting; }
			set { StartSetting = value; }
		}

		MEDIA_MODE IItemVideoData.MediaMode {
			get { return MediaMode; }
			set { MediaMode = value; }
		}

		int IItemVideoData.FullScreenMode {
			get { return FullScreenMode; }
			set { FullScreenMode = value; }
		}

		bool IItemVideoData.BLoop {
			get { return bLoop; }
			set { bLoop = value; }
		}

		int IItemVideoData.VideoStyleID {
			get { return videoStyleID; }
			set { videoStyleID = value; }
		}

		bool IItemVideoData.IsSwitchEffect {
			get { return IsSwitchEffect; }
			set { IsSwitchEffect = value; }
		}

		bool IItemVideoData.BCtrlsHide {
			get { return bCtrlsHide; }
			set { bCtrlsHide = value; }
		}

		bool IItemVideoData.BRewindAfterEnding {
			get { return bRewindAfterEnding; }
			set { bRewindAfterEnding = value; }
		}

		/// <summary>
		/// Maps the interface's Volumn to the volumn field that ItemVideo.SetMediaVolume writes and
		/// GetMediaVolume reads.
		/// </summary>
		float IItemVideoData.Volumn {
			get { return volumn; }
			set { volumn = value; }
		}

		/// <summary>
		/// Width and height are stored in BaseData; ItemVideo.SyncData fills them from the root's
		/// scale.
		/// </summary>
		float IItemVideoData.Width {
			get { return base.Width; }
			set { base.Width = value; }
		}

		float IItemVideoData.Height {
			get { return base.Height; }
			set { base.Height = value; }
		}

		public override void ForwardAdapt() {
			base.ForwardAdapt();
		}
		
		public override void BackwardAdapt() {
			base.BackwardAdapt();
		}
	}
}
