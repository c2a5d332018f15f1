using System;
using UnityEngine;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 文本替换器的显示类
    /// </summary>
    public interface ITextReplacerView
    {
        /// <summary>
        /// 替换所有按钮点击时发生的事件
        /// </summary>
        event Action OnReplaceAllButtonClickEvent;

        /// <summary>
        /// 替换按钮点击时发生的事件
        /// </summary>
        event Action OnReplaceButtonClickEvent;

        /// <summary>
        /// 关闭按钮按下时发生的事件
        /// </summary>
        event Action OnCloseButtonClickEvent;

        /// <summary>
        /// 搜索按钮点击时发生的事件
        /// </summary>
        event Action OnSearchButtonClickEvent;

        /// <summary>
        /// 当搜索输入框的值改变时发生的事件
        /// </summary>
        event Action<string> OnSearchValueChangedEvent;

        /// <summary>
        /// UILabel: 搜索框输入的字符
        /// </summary>
        string SearchContent { get; set; }

        /// <summary>
        /// UILabel: 替换框输入的内容
        /// </summary>
        string ReplaceContent { get; set; }

        /// <summary>
        /// 搜索按钮的显示状态：true 可用；false 不可用
        /// </summary>
        bool SearchButtonEnabled { get; set; }

        /// <summary>
        /// 替换所有按钮的显示状态：true 可用；false 不可用
        /// </summary>
        bool ReplaceAllButtonEnabled { get; set; }

        /// <summary>
        /// 替换按钮的显示状态：true 可用；false 不可用
        /// </summary>
        bool ReplaceButtonEnabled { get; set; }

        /// <summary>
        /// 关闭
        /// </summary>
        void Close();
    }
}
