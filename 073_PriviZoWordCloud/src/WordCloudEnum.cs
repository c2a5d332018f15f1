namespace PriviZo.WordCloud
{
	/// <summary>
	/// 类型
	/// </summary>
	public enum WordCloudType
	{
		/// <summary>
		/// 未知
		/// </summary>
		Unknow = 0,
		/// <summary>
		/// 球体
		/// </summary>
		Sphere
	}

	/// <summary>
	/// 颜色类型
	/// </summary>
	public enum WordCloudColorType
	{
		/// <summary>
		/// 未知
		/// </summary>
		Unknow = -1,
		/// <summary>
		/// 标准色
		/// </summary>
		Standard,
		/// <summary>
		/// 天蓝
		/// </summary>
		SkyBlue,
		/// <summary>
		/// 橙黄色
		/// </summary>
		Orange
	}

	/// <summary>
	/// Play播放方式
	/// </summary>
	public enum WordCloudPlayType
	{
		/// <summary>
		/// 未知
		/// </summary>
		Unknow = -1,
		/// <summary>
		/// 点击
		/// </summary>
		Click,
		/// <summary>
		/// 自动
		/// </summary>
		Auto,
	}

	/// <summary>
	/// 播放事件
	/// </summary>
	public enum PlayEventType
	{
		/// <summary>
		/// 停止
		/// </summary>
		Stop,
		/// <summary>
		/// 播放
		/// </summary>
		Play,
		/// <summary>
		/// 暂停
		/// </summary>
		Pause,
		/// <summary>
		/// 继续
		/// </summary>
		Resume,
	}
}
