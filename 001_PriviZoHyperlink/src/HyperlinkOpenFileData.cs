/*
 * Hyperlink record that targets a local file or folder path. HyperlinkModule maps it to
 * HyperlinkOpenFileController, which reads FilePath. Each instance gets a new GUID string as its
 * identity at construction.
 */
using System;
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public class HyperlinkOpenFileData : IHyperlinkOpenFileData
    {
        public string HyperlinkId { get; set; }

        /// <summary>
        /// The display name mirrors FilePath. The setter discards the value, so the assignment in
        /// Clone has no effect.
        /// </summary>
        public string HyperlinkName
        {
            get
            {
                return FilePath;
            }
            set
            {

            }
        }

        public string HyperlinkTipText { get; set; }

        public string FilePath { get; set; }

        public HyperlinkOpenFileData()
        {
            HyperlinkId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The clone keeps the path and tip text but gets its own new HyperlinkId, so it does not
        /// equal this instance.
        /// </summary>
        public IHyperlinkData Clone()
        {
            var hyperlinkData = new HyperlinkOpenFileData();
            hyperlinkData.FilePath = FilePath;
            hyperlinkData.HyperlinkName = HyperlinkName;
            hyperlinkData.HyperlinkTipText = HyperlinkTipText;
            return hyperlinkData;
        }

        /// <summary>
        /// Identity is HyperlinkId, with an exact type match required.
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
            var hyperlinkFileData = obj as HyperlinkOpenFileData;
            return HyperlinkId == hyperlinkFileData.HyperlinkId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
