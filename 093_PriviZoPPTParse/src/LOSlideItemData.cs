/*
 * Common base for parsed slide items, adding document naming and style strings to the position
 * data inherited from SlideItemData.
 */
using System.Xml.Serialization;
using PriviZo.PPTParseRender;
using System.Xml.Schema;
using System;

namespace PriviZo.PPTParse
{
    public class LOSlideItemData : SlideItemData
    {
        // 排版文档定义信息
        public string NdE3dStr;
        // 安卓解析前置所需
        internal bool display = true;
        // 作品对象名称
        public string drawName = System.String.Empty;
        // 软件样式名称
        public string styleName = System.String.Empty;
        // 演示文稿的样式名称
        public string presentationStyleName = System.String.Empty;
        // 文本的样式名称
        public string textStyleName = System.String.Empty;
        // 演示文稿中的占位符名称
        public string drawId = System.String.Empty;
        // 演示文稿类型
        public string presentationClass = System.String.Empty;
        // 图形组合在画布的层中名称
        public string drawLayer = System.String.Empty;
        // XML Id，为了记录XML中的对应的entity
        public string xmlId = System.String.Empty;
    }
}
