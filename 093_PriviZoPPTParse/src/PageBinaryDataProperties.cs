/*
 * Holds two attribute values taken from a page's binary-data node, kept as plain strings, each
 * tagged with the qualified attribute name it corresponds to; nothing here parses or checks them.
 */
using UnityEngine;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// page页的binarydata节点包含图片或其他页面内容的数据
    /// 只在页节点下出现，可忽略
    /// </summary>
	public class PageBinaryDataProperties
	{
        /// <summary>
        /// 设置图形样式名称
        /// 图形样式名称与图形对象的name相同
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:style-name")]
        public string drawStyleName
        {
            get;
            set;
        }

        /// <summary>
        /// 设置母版名称
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:master-page-name")]
        public string masterPageName
        {
            get;
            set;
        }

    }
}
