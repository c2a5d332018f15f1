/*
 * Model resource item with a description, a resource path and an image path.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
	public class LOSlideModelData : LOSlideItemData, IDescInfo
	{
        //模型描述
        public string DescContent { get; set; }
        //模型目录
        public string ResPath { get; set; }
		// 模型图片路径
		public string imagePath;
	}
}
