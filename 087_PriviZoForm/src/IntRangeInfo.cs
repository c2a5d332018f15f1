/*
 * Holds a start and end index pair; the constructor keeps both as given without checking their
 * order.
 */
using UnityEngine;

namespace PriviZo.Form
{
	/// <summary>
	/// 根据开始位置与结束位置获取物品对象 区间结构(左开右闭)
	/// </summary>
	internal struct IntRangeInfo
	{
		//开始位置
		public int startIndex;
		//结束位置
		public int endIndex;

		public IntRangeInfo(int startIndex, int endIndex)
		{
			this.startIndex = startIndex;
			this.endIndex = endIndex;
		}
	}

}
