/*
 * Hyperlink record that targets a web address. HyperlinkModule maps it to
 * HyperlinkOpenURLController, which reads Url and adds a scheme when one is missing. Construction
 * assigns a fresh GUID string as HyperlinkId.
 */
using System;
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public class HyperlinkOpenURLData : IHyperlinkOpenURLData
    {
        public string HyperlinkId { get; set; }

        /// <summary>
        /// The display name is the raw Url, and the setter ignores assignments.
        /// </summary>
        public string HyperlinkName
        {
            get
            {
                return Url;
            }
            set
            {

            }
        }

        public string HyperlinkTipText { get; set; }

        public string Url { get; set; }

        public HyperlinkOpenURLData()
        {
            HyperlinkId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The copy receives a new HyperlinkId, so it counts as a distinct hyperlink under Equals.
        /// </summary>
        public IHyperlinkData Clone()
        {
            var hyperlinkData = new HyperlinkOpenURLData();
            hyperlinkData.HyperlinkName = HyperlinkName;
            hyperlinkData.HyperlinkTipText = HyperlinkTipText;
            hyperlinkData.Url = Url;
            return hyperlinkData;
        }

        /// <summary>
        /// Only instances of the same type with the same HyperlinkId are equal.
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
            var hyperlinkFileData = obj as HyperlinkOpenURLData;
            return HyperlinkId == hyperlinkFileData.HyperlinkId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
