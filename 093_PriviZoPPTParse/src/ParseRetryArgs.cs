/*
 * Names a file and the page index to parse again.
 */
using System;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// 重新解析的事件参数：文件路径，解析的页序号
    /// </summary>
    public class ParseRetryArgs : EventArgs
    {
        public string FilePath { get; set; }

        public int ParsePageIndex { get; set; }
    }
}
