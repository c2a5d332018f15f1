/*
 * Hyperlink record for page navigation, by relative type or by explicit page index and page id.
 */
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public interface IHyperlinkSwitchPageData:IHyperlinkData
    {
        HyperlinkSwitchPageType SwitchPageType { get; set; }
        string PageId { get; set; }
        int PageIndex { get; set; }
    }
}
