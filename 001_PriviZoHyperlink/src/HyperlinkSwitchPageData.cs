/*
 * Describes a jump to another page, either relative (first, last, next, previous) or to a specific
 * page given by PageIndex and PageId. When no name has been set, HyperlinkName builds a Chinese
 * display label from the switch type. HyperlinkSwitchPageController turns this record into a page
 * index through its caller-supplied delegate.
 */
using System;
using UnityEngine;

namespace PriviZo.Hyperlink
{
    /// <summary>
    /// None produces no default name, so HyperlinkName stays empty for it.
    /// </summary>
    public enum HyperlinkSwitchPageType
    {
        None,
        SwitchFirstPage,
        SwitchLastPage,
        SwitchNextPage,
        SwitchPreviousPage,
        SwitchTitlePage
    }

    public class HyperlinkSwitchPageData : IHyperlinkSwitchPageData
    {
        public string HyperlinkId { get; set; }

        /// <summary>
        /// The generated label is stored in the name field, so it is computed only once. Later
        /// changes to SwitchPageType or PageIndex do not update it until the name is set back to
        /// null or empty.
        /// </summary>
        public string HyperlinkName
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                {
                    switch (SwitchPageType)
                    {
                        case HyperlinkSwitchPageType.SwitchFirstPage:
                            name = "第一张幻灯片";
                            break;
                        case HyperlinkSwitchPageType.SwitchLastPage:
                            name = "最后一张幻灯片";
                            break; 
                        case HyperlinkSwitchPageType.SwitchNextPage:
                            name = "下一张幻灯片";
                            break;
                        case HyperlinkSwitchPageType.SwitchPreviousPage:
                            name = "上一张幻灯片";
                            break;
                        case HyperlinkSwitchPageType.SwitchTitlePage:
                            // PageIndex is shown plus one, so index 0 is labeled as slide 1.
                            name = string.Format("幻灯片{0}", PageIndex + 1);
                            break;
                        default:
                            break;
                    }
                }
                return name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Starts empty so that the first read of HyperlinkName generates a label.
        /// </summary>
        private string name = string.Empty;

        public string HyperlinkTipText { get; set; }

        public HyperlinkSwitchPageType SwitchPageType { get; set; }

        public string PageId { get; set; }

        public int PageIndex { get; set; }

        public HyperlinkSwitchPageData()
        {
            HyperlinkId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Reading HyperlinkName here fixes the generated label in both this instance and the copy.
        /// The copy gets its own new HyperlinkId.
        /// </summary>
        public IHyperlinkData Clone()
        {
            var hyperlinkData = new HyperlinkSwitchPageData();
            hyperlinkData.HyperlinkName = HyperlinkName;
            hyperlinkData.HyperlinkTipText = HyperlinkTipText;
            hyperlinkData.PageId = PageId;
            hyperlinkData.PageIndex = PageIndex;
            hyperlinkData.SwitchPageType = SwitchPageType;
            return hyperlinkData;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            var hyperlinkFileData = obj as HyperlinkSwitchPageData;
            return HyperlinkId == hyperlinkFileData.HyperlinkId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
