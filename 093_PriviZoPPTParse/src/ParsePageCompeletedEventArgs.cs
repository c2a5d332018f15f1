/*
 * Reports one finished page: its source file, single-page flag, page index and parsed page data.
 */
using System;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// 单页解析完成的事件参数：文件路径，是否单页解析，页序号，页数据
    /// </summary>
    public class ParsePageCompeletedEventArgs : EventArgs
    {
        public string FilePath { get; set; }

        public bool IsParseSinglePage { get; set; }

        public int PageIndex { get; set; }

        public SlidePageData SlidePageData { get; set; }
    }
}
