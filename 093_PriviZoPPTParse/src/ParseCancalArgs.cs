/*
 * Carries whether a cancelled parse was a single-page parse, and its page number.
 */
using System;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// 解析取消的事件参数：是否单页解析，页数
    /// </summary>
    public class ParseCancalArgs : EventArgs
    {
        public bool IsParseSinglePage { get; set; }

        public int PageNum { get; set; }
    }
}
