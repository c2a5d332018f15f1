/*
 * Group item whose child items, which may themselves be groups, sit in slideItemList.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
	public class LOSlideComboData : LOSlideItemData
	{
        /// <summary>
        /// 组合中的项数据列表
        /// </summary>
        public List<LOSlideItemData> slideItemList = new List<LOSlideItemData>();
	}
}
