using System;
using PriviZo.Hyperlink;

namespace HyperlinkPlugin
{
    /// <summary>
    /// A hyperlink to a document on the slides (a PDF item), named by the id of its media instance.
    /// </summary>
    public class HyperlinkNavigateToDocPageData : IHyperlinkData
    {
        public string HyperlinkId { get; set; }

        public string HyperlinkName { get; set; }

        public string HyperlinkTipText { get; set; }

        public string MediaInstanceId { get; set; }

        public HyperlinkNavigateToDocPageData()
        {
            HyperlinkId = Guid.NewGuid().ToString();
        }

        public IHyperlinkData Clone()
        {
            var hyperlinkData = new HyperlinkNavigateToDocPageData();
            hyperlinkData.HyperlinkName = HyperlinkName;
            hyperlinkData.HyperlinkTipText = HyperlinkTipText;
            hyperlinkData.MediaInstanceId = MediaInstanceId;
            return hyperlinkData;
        }
    }
}
