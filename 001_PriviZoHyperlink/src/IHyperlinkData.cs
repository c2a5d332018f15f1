/*
 * Common contract for all hyperlink records. Implementations assign a new GUID string as
 * HyperlinkId and compare equal by that id.
 */
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public interface IHyperlinkData
    {
        /// <summary>
        /// Clone in the implementations does not carry this id over.
        /// </summary>
        string HyperlinkId { get; set; }
        /// <summary>
        /// 超链接显示文本
        /// </summary>
        string HyperlinkName { get; set; }
        /// <summary>
        /// 提示文本
        /// </summary>
        string HyperlinkTipText { get; set; }

        /// <summary>
        /// 返回自身副本
        /// </summary>
        IHyperlinkData Clone();
    }
}
