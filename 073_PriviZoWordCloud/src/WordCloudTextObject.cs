using UnityEngine;

namespace PriviZo.WordCloud
{
	/// <summary>
	/// 词云物体
	/// </summary>
	internal class WordCloudTextObject : MonoBehaviour {
		/// <summary>
		/// 索引
		/// </summary>
		[System.NonSerialized]
		public int index;
	}
}
