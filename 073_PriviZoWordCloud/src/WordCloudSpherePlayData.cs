using UnityEngine;

namespace PriviZo.WordCloud
{
	/// <summary>
	/// 词云球播放数据
	/// </summary>
	public class WordCloudSpherePlayData : WordCloudPlayData
	{
		/// <summary>
		/// 旋转轴
		/// </summary>
		public Vector3 rotateAixs;
		/// <summary>
		/// 坐标系
		/// </summary>
		public Space space;
	}
}
