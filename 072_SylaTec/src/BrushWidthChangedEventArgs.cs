/*
 * Event data carrying one brush line width choice; BrushWidthType starts at None and any caller
 * can set it.
 */
using System;

namespace SylaTec
{
    /// <summary>
    /// 画笔线条宽度切换事件传递
    /// </summary>
    public class BrushWidthChangedEventArgs : EventArgs
    {
        private BrushWidthType brushWidthType = BrushWidthType.None;

        public BrushWidthType BrushWidthType
        {
            get {return brushWidthType; }
            set {brushWidthType=value; }
        }
    }
}
