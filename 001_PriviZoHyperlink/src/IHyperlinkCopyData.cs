/*
 * Pairs a hyperlink record with a content string; HyperlinkCopyData implements it.
 */
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public interface IHyperlinkCopyData
    {
        string Content { get; set; }

        IHyperlinkData HyperlinkData { get; set; }
       
    }
}
