/*
 * Fills in the page id of a hyperlink that switches to a title page, using the hyperlink's page
 * index to look up the page in the file whose id was given at construction. All other hyperlink
 * data is left unchanged.
 */
using PriviZo.Hyperlink;
using GalroRo;
using UnityEngine;

namespace SylaTec.LO
{
public class HyperlinkParseRehandler : IHyperlinkParseRehandler
{
    private string _fileId;

    public HyperlinkParseRehandler(string fileId)
    {
        _fileId = fileId;
    }
    
    /// <summary>
    /// 对数据进行重新处理
    /// </summary>
    public void Handle(IHyperlinkData hyperlinkData)
    {
        if (hyperlinkData is HyperlinkSwitchPageData)
        {
            var swData = hyperlinkData as HyperlinkSwitchPageData;
            if (swData.SwitchPageType == HyperlinkSwitchPageType.SwitchTitlePage)
            {
                swData.PageId = FileManager.Instance.GetPage(FileManager.Instance.GetFileById(_fileId), swData.PageIndex).PageID;
            }
        }
    }
}
}
