/*
 * Audio item: file location and description, an optional icon image, playback settings and the
 * graphic properties shared with other drawable items.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
    public class LOSlideAudioData : LOSlideItemData, IDescInfo, IGraphicInfo
    {
        //音频描述
        public string DescContent { get; set; }
        //音频目录
        public string ResPath { get; set; }

        //资源描述
        public string title;

        /// <summary>
        /// 小展板图片
        /// 没有的话display视情况导出display
        /// </summary>
        public string iconImagePath;
		/// <summary>
		/// Setting is a struct, so this field holds its own copy; edits to a copy read out of it do
		/// not reach the item until assigned back.
		/// </summary>
		public Setting setting;

		public PriviZo.PPTParseRender.LineInfo LineInfo { get; set; }

        public FillInfo FillInfo { get; set; }

        public PaddingInfo PaddingInfo { get; set; }

        public PriviZo.PPTParseRender.MirrorInfo MirrorInfo { get; set; }

        public ClipInfo ClipInfo { get; set; }

        public ImageEffectInfo ImageEffectInfo { get; set; }

		public struct Setting
		{
			// 是否支持后台播放
			public bool isBackgroundPlay;
			// 播放完后隐藏
			public bool isOverPage;
			// 是否自动播放
			public bool isAutoPlay;
			// 循环播放
			public bool isLoop;
			// 播放完返回
			public bool isReturnStart;
			// 播放时是否隐藏
			public bool isHideWhilePlay;
			// 音量
			public float volume;

			/// <summary>
			/// Prints only four of the seven settings; isReturnStart, isHideWhilePlay and volume
			/// are left out.
			/// </summary>
			public override string ToString()
			{
				return string.Format("isBackgroundPlay:{0} isOverPage:{1} isAutoPlay:{2} isLoop:{3}", isBackgroundPlay, isOverPage, isAutoPlay, isLoop);
			}
		}
	}
}
