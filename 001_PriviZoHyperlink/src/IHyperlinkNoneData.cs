/*
 * Hyperlink record for the no-action case; in HyperlinkNoneData, NoneStr supplies the display
 * name.
 */
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public interface IHyperlinkNoneData :IHyperlinkData
    {
        string NoneStr { get; set; }
    }
}
