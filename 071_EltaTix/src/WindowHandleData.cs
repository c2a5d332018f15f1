using System;
using ND3DPPTCommon;

namespace EltaTix
{
    /// <summary>
    /// 查找窗口的数据结构
    /// </summary>
    public class WindowHandleData
    {
        /// <summary>
        /// 窗口程序名名称
        /// </summary>
        public string ProcessName;
        /// <summary>
        /// 窗口进程ID
        /// </summary>
        public long ProcessID;
        /// <summary>
        /// Unity窗口句柄
        /// </summary>
        public IntPtr ParentHwnd;
        /// <summary>
        /// 查找成功回调
        /// </summary>
        public Action<int, IntPtr> Callback;
    }
}
