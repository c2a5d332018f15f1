/*
 * Holds two public PageInstance list fields, both null until the raiser assigns them.
 */
using System;
using System.Collections.Generic;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    /// <summary>
    /// 页面显示与隐藏
    /// </summary>
    public sealed class PageShowEventArgs : EventArgs
    {
        public List<PageInstance> pages;
        public List<PageInstance> changePages;
    }
}
