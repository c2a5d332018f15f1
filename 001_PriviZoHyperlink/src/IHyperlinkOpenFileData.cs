/*
 * Hyperlink record carrying a local file or folder path to open.
 */
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public interface IHyperlinkOpenFileData :IHyperlinkData
    {
        string FilePath { get; set; }
    }
}
