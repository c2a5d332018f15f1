// The 3D text engine's own generation parameters of one text object (its missing file, written from its callers):
// what FlyingText.ParseToAttribute copies from a TextInfo, and what the layout (TextDataConversionUtility) works out.
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// A value type, passed by ref through the layout. The lists and the rich and paragraph
    /// settings are references shared with the TextInfo it was made from.
    /// </summary>
    public struct Attribute
    {
        public string text;
        public RichInfo richInfo;
        public Color32 backColor;
        public bool hasBackColor;
        public TextDirection textDirection;
        public float textWidth;
        public float textHeight;
        public float maxWidth;
        public int resolution;
        public VerticalAlign verticalAlign;
        public TextAnchor anchor;
        public ZAnchor zAnchor;
        public bool separateEdge;
        public Material material;
        public Material richEffectMaterial;
        public Material edgeMaterial;
        public Padding padding;
        public Padding defaultPadding;
        public Vector3 localPosition;
        public Vector3 localRotation;
        public Vector3 parentLocalPosition;
        public Vector3 parentLocalRotation;
        public Vector3 parentLocalScale;
        public bool splitWord;
        public float tabWidth;
        public float bendAngle;
        public bool fillFull;
        public TextAdaption textAdaption;
        public List<Paragraph> paragraphInfo;
        public ParagraphExtend paragraphExtend;
        public Vector2 minSize;
        public int columnCount;
        public float columnInterval;
        public int effectBackTypeEnum;
        public float particleValue;
        public bool isInfinityLineWidth;
        public bool isInputing;

        // Worked out by the layout.
        public List<LineInfo> lineInfos;
        public List<int> columnLines;
        public float realWidth;
        public float realHeight;
        public float maxWordWidth;
        public float maxWordHeight;
        public float lineLeftExtend;
        public float lineMaxOverflowSpace;
        public Vector3 addPos;
        public bool Font2DChange;

        /// <summary>
        /// The box grows with its words when the text adapts to them.
        /// </summary>
        public bool isAutoAdjustBorder
        {
            get { return textAdaption == TextAdaption.AdaptionByWord || textAdaption == TextAdaption.AdaptionByWordWhenEdit; }
        }

        /// <summary>
        /// The width inside the padding.
        /// </summary>
        public float GetTextBoxWidth()
        {
            return textWidth - (padding == null ? 0 : padding.Horizontal);
        }

        /// <summary>
        /// The height inside the padding.
        /// </summary>
        public float GetTextBoxHeight()
        {
            return textHeight - (padding == null ? 0 : padding.Vertical);
        }
    }
}
