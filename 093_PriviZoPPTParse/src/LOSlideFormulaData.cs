/*
 * Formula item whose content travels as a BinaryData string, with a mathSkip flag.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
    public class LOSlideFormulaData : LOSlideItemData, IBinaryInfo
    {
        //父节点的mathskip 来控制这个对象是否进行数学排版
        public bool mathSkip;
        public string BinaryData { get; set; }
    }
}
