/*
 * Contract every hyperlink controller follows. The controllers in this namespace raise
 * OnHyperlinkStart, then OnHyperlinkSuccess or OnHyperlinkFail, with IsValidity deciding whether
 * the action is attempted.
 */
using System;
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public interface IHyperlinkController
    {
        IHyperlinkData HyperlinkData { get; set; }
        /// <summary>
        /// 超链接开始执行
        /// </summary>
        Action OnHyperlinkStart { get; set; }
        /// <summary>
        /// 超链接执行失败
        /// </summary>
        Action OnHyperlinkFail { get; set; }
        /// <summary>
        /// 超链接执行成功
        /// </summary>
        Action OnHyperlinkSuccess { get; set; }
        void HyperlinkInvoke();
        bool IsValidity();

    }
}
