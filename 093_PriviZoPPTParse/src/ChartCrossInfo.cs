using System.Collections.Generic;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// Every value is kept as a string, in column order, with the name first.
    /// </summary>
    public class ChartCrossInfo
    {
        // 指标列表 eg:[name] [category] [value1] [value2] [value3]
        public List<string> barInfoList = new List<string>();
    }
}
