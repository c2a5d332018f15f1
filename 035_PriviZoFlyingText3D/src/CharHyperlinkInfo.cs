/*
 * Holds per-character hyperlink state: the linked data, whether it was clicked, and its two
 * colours. hasHyperlink is derived from hyperlinkData, and Regardless marks it apart from the
 * stored fields.
 */
using PriviZo.DataProvider.DataConvert;
using PriviZo.Hyperlink;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    [DataStruct]
    public struct CharHyperlinkInfo
    {
        /// <summary>
        /// These are mutable statics, so assigning one changes the default for every reader.
        /// </summary>
        public static Color32 NormalColor = new Color32(7, 34, 174, 255);
        public static Color32 ClickedColor = new Color32(128, 0, 128, 255);

        public bool isClicked;
        public IHyperlinkData hyperlinkData;
        public Color32 normalColor;
        public Color32 clickColor;

        [Regardless]
        public bool hasHyperlink { get { return hyperlinkData != null; } }

        /// <summary>
        /// A shallow copy: the new value shares the same hyperlinkData reference.
        /// </summary>
        public object Clone()
        {
            return new CharHyperlinkInfo
            {
                isClicked = this.isClicked,
                hyperlinkData = this.hyperlinkData,
                normalColor = this.normalColor,
                clickColor = this.clickColor
            };
        }
    }
}
