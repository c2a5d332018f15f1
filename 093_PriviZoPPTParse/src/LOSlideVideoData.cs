/*
 * Video item: file location and description, playback settings, the shared graphic properties and
 * a BinaryData string.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
	public class LOSlideVideoData : LOSlideItemData, IDescInfo, IGraphicInfo, IBinaryInfo
    {
        //视频描述
        public string DescContent { get; set; }
        //视频目录
        public string ResPath { get; set; }

        /// <summary>
        /// Setting is a struct, so this field holds its own copy; changes to a copy read out of it
        /// need assigning back.
        /// </summary>
        public Setting setting;
		public PriviZo.PPTParseRender.LineInfo LineInfo { get; set; }

        public FillInfo FillInfo { get; set; }

        public PaddingInfo PaddingInfo { get; set; }

        public PriviZo.PPTParseRender.MirrorInfo MirrorInfo { get; set; }

        public ClipInfo ClipInfo { get; set; }

        public ImageEffectInfo ImageEffectInfo { get; set; }
        public string BinaryData { get; set; }
        /// <summary>
        /// Besides the playback flags and volume it keeps a thumbnail path; ToString prints every
        /// setting except that path.
        /// </summary>
        public struct Setting
		{
			// 是否自动播放
			public bool isAutoPlay;
			// 全屏播放
			public bool isFullScreen;
			// 循环播放
			public bool isLoopPlay;
			// 播放完返回
			public bool isPlayedReturn;
			// 播放时是否隐藏
			public bool isHideWithoutPlaying;
			// 视频音量
			public float volume;
			//缩略图
			public string imagePath;

			public override string ToString()
			{
				return string.Format("isAutoPlay:{0} isFullScreen:{1} isLoopPlay:{2} isPlayedReturn:{3} isHideWithoutPlaying:{4} volume:{5}", isAutoPlay, isFullScreen, isLoopPlay, isPlayedReturn, isHideWithoutPlaying, volume);
			}
		}
	}
}
