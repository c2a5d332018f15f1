/*
 * One slide animation entry, as collected in SlidePageData.animDataList. Most properties carry an
 * XmlAttributeNode tag naming the smil:, presentation: or anim: attribute they map to, while
 * SpeedType, AnimOrderIndex and AnimAudioFilePath have none. AnimType is held as an enum rather
 * than the raw preset-class text.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
	public class AnimData
	{
        [XmlAttributeNode(XmlAttributeName = "smil:targetElement")]
        public string AnimTargetId { get; set; }

        public ActionSpeedType SpeedType { get; set; }

        public int AnimOrderIndex { get; set; }

        [XmlAttributeNode(XmlAttributeName = "smil:repeatCount")]
        public int AnimRepeatCount { get; set; }

        [XmlAttributeNode(XmlAttributeName = "presentation:node-type")]
        public string AnimStartType { get; set; }

        [XmlAttributeNode(XmlAttributeName = "presentation:preset-class")]
        public AnimType AnimType { get; set; }

        [XmlAttributeNode(XmlAttributeName = "presentation:preset-id")]
        public string AnimPresetId { get; set; }

        [XmlAttributeNode(XmlAttributeName = "presentation:preset-sub-type")]
        public string AnimPresetSubType { get; set; }

        [XmlAttributeNode(XmlAttributeName = "smil:accelerate")]
        public float AnimAccelerate { get; set; }

        [XmlAttributeNode(XmlAttributeName = "smil:decelerate")]
        public float AnimDecelerate { get; set; }

        public string AnimAudioFilePath { get; set; }

        [XmlAttributeNode(XmlAttributeName = "smil:to")]
        public string AnimTo { get; set; }

        [XmlAttributeNode(XmlAttributeName = "anim:id")]
        public string AnimId { get; set; }

        /// <summary>
        /// A public field rather than a property, and untagged, unlike most members here.
        /// </summary>
        public bool isPlayOverHide;
    }

}
