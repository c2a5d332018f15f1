/*
 * Plain event data: three public settable properties with no checks, filled by whoever raises the
 * event.
 */
using System;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// 获取到页数的事件参数：页数，是否单页解析，场景id
    /// </summary>
    public class GetPageNumArgs : EventArgs
    {
        public int PageNum { get; set; }

        public bool IsParseSinglePage { get; set; }

        public string sceneId { get; set; }
    }
}
