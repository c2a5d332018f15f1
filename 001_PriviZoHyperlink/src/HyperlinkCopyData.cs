/*
 * Holds the data types for copied hyperlinks and for the "none" hyperlink action.
 * HyperlinkCopyData pairs a hyperlink record with a content string. HyperlinkModule maps
 * HyperlinkNoneData to HyperlinkNoneController, which always reports success.
 */
using System;
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public class HyperlinkCopyData : IHyperlinkCopyData
    {
        public string Content { get; set; }
        public IHyperlinkData HyperlinkData { get; set; }

        public HyperlinkCopyData(IHyperlinkData data,string content)
        {
            HyperlinkData = data;
            Content = content;
        }
    }

    /// <summary>
    /// Its display name always comes from NoneStr, and assigning HyperlinkName is ignored.
    /// </summary>
    public class HyperlinkNoneData : IHyperlinkNoneData
    {
        public string HyperlinkId { get; set; }

        public string HyperlinkName
        {
            get
            {
                return NoneStr;
            }
            set
            {

            }
        }

        public string HyperlinkTipText { get; set; }

        public string NoneStr { get; set; }

        public HyperlinkNoneData()
        {
            HyperlinkId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The copy gets a fresh HyperlinkId from its constructor, so it never compares equal to
        /// its source.
        /// </summary>
        public IHyperlinkData Clone()
        {
            var hyperlinkData = new HyperlinkNoneData();
            hyperlinkData.HyperlinkName = HyperlinkName;
            hyperlinkData.HyperlinkTipText = HyperlinkTipText;
            hyperlinkData.NoneStr = NoneStr;
            return hyperlinkData;
        }

        /// <summary>
        /// Equality is by HyperlinkId only and needs the exact same runtime type, so an instance of
        /// a subclass never matches.
        /// </summary>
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
            var hyperlinkFileData = obj as HyperlinkNoneData;
            return HyperlinkId == hyperlinkFileData.HyperlinkId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
