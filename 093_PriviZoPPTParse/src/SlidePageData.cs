/*
 * One page's width and height, serialized as XML attributes, plus its item and animation lists,
 * which start empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
    public class SlidePageData
    {
        // 页面宽度
        [XmlAttribute]
        public float Width;
        // 页面高度
        [XmlAttribute]
        public float Height;
        // 页面内容项集合
        public List<SlideItemData> pageItemList = new List<SlideItemData>();
        // 页面动画数据
        public List<AnimData> animDataList = new List<AnimData>();
    }
}
