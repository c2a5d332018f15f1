/*
 * One paragraph of a text block: its index, character range, spacing and alignment, optional
 * numbering, tab stops and the CharAttrSet runs that format parts of it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// numberingInfo has no initialiser and is null until set, while both lists start empty; the
    /// other defaults are line height 1, "normal" line breaking and "center" alignment.
    /// </summary>
    public class TextParagraphInfo
    {
        // 段落序号
        public int paragraphIndex;
        // 开始索引
        public int startIndex;
        // 结束索引
        public int endIndex;
        // 行距
        public float lineHeight = 1f;
        // 断句类型
        public string lineBreakStyle = "normal";
        // 对齐
        public string adjust = "center";
        // 可以控制每一个小字层的样式信息
        public List<CharAttrSet> charAttrSetList = new List<CharAttrSet>();
        // 左缩进
        public float marginLeft;
        // 右缩进
        public float marginRight;
        // 上间距
        public float marginTop;
        // 下间距
        public float marginBottom;
        // 行距设置是否为固定
        public bool lineHeightIsFixedValue;
        // 首行缩进
        public float textIndent;
        // 项目编号类型
        public TextNumberInfo numberingInfo;
        //制表符列表集合
        public List<float> tabStopsList = new List<float>();
        //字符串tags，主要记录英文加粗属性
        public string xmlId;
        //是否是段落索引的首尾
        public bool isCtrlCHSHeadAndTail;
    }
}
