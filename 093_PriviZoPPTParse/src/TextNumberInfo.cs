/*
 * List numbering settings for a paragraph; defaults are colour "#ffffff", size "100%", level 1,
 * start value 1 and a label width of 17.
 */
namespace PriviZo.PPTParse
{
    public class TextNumberInfo
    {
        // 编号类型
        public string numberType;
        // 文本样式
        public string fontFamily;
        // 文本前景色
        public string color = "#ffffff";
        // 文本大小
        public string fontSize = "100%";
        // 列表级数
        public int listLevel = 1;
        // 开始数值
        public int startValue = 1;
        // 文本右对齐时的对齐宽度
        public float nLeftMargin = 0;
        // 图片型编号路径
        public string textListImagePath;
        // 图片编号占位宽度
        public float minLabelWidth = 17;
    }
}
