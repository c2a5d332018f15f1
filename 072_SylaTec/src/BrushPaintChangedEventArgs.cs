/*
 * Event data for painting mode being switched; IsOn defaults to false and is settable only within
 * this assembly.
 */
using System;

namespace SylaTec
{
    /// <summary>
    /// 画笔画图状态切换事件传递类
    /// </summary>
    public class BrushPaintChangedEventArgs : EventArgs
    {
        private bool isOn = false;

        public bool IsOn
        {
            get { return isOn; } 
            internal set { isOn = value; }
        }
    }
}
