/*
 * Base for embedded resource items, adding a description and a resource path.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
	public class LOSlideCEFData : LOSlideItemData , IDescInfo
	{
        //描述
        public string DescContent { get; set; }
        //目录
        public string ResPath { get; set; }
	}
}
