/*
 * Hyperlink record carrying a web address; a missing scheme is completed as http.
 */
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public interface IHyperlinkOpenURLData :IHyperlinkData
    {
        string Url { get; set; }
    }
}
