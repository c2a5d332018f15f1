using UnityEngine;

namespace PriviZo.WordCloud
{
	/// <summary>
	/// 词云工具
	/// </summary>
	public class WordCloudUtility
	{
		/// <summary>
		/// 设置摄像机
		/// </summary>
		public static void SetCamera(Camera camera)
		{
			// The set camera is the one later used for mouse rays and drag direction.
			Tools.SetCamera(camera);
		}
	}
}
