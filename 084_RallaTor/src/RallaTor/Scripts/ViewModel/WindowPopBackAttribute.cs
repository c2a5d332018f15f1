/*
 * Parameterless marker attribute, allowed once per class, that carries no data and only tags
 * classes.
 */
using System;

namespace RallaTor.Scripts.ViewModel
{
    /// <summary>
    /// 窗口弹出回退的特性标签类 标记该类数据隶属于需要播放弹窗动画的窗体
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,AllowMultiple =false)]
    public sealed class WindowPopBackAttribute:Attribute
    {
        public WindowPopBackAttribute()
        {
        }
    }
}
