/*
 * Describes one laid-out character. It wraps a CharInfo and exposes most of its rich-text settings
 * as properties that read and write charInfo.richInfo directly, next to the word's own layout data
 * such as size, position, mesh offsets and the generated glyph mesh. Because those properties
 * forward to the CharInfo reference, a write through one WordInfo is seen by every holder of the
 * same CharInfo. Clone gives the copy its own cloned CharInfo and its own vertex-count dictionary.
 * Most accessors dereference charInfo, so a WordInfo without one throws on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    public class WordInfo : ICloneable
    {
        public int index;
        public CharInfo charInfo;

        /// <summary>
        /// Mesh data for this character's glyph; UIText rescales it to generateSize before copying
        /// its vertices.
        /// </summary>
        public SharpFontMeshInfo glyphData;

        /// <summary>
        /// 生成字体的直接名称(缩放后修改)
        /// </summary>
        public string generateFontName { get; internal set; }

        /// <summary>
        /// These read through charInfo on every call, so character, charType, extendStr and size
        /// always reflect the current CharInfo.
        /// </summary>
        public char character
        {
            get
            {
                return charInfo.charStr;
            }
        }

        /// <summary>
        /// Can be set only within this assembly and is stored separately from character.
        /// </summary>
        public char generateCharacter { get; internal set; }

        public CharType charType
        {
            get
            {
                return charInfo.charType;
            }
        }

        public string extendStr
        {
            get
            {
                return charInfo.extendStr;
            }
        }

        public float size
        {
            get
            {
                return charInfo.size;
            }
        }

        /// <summary>
        /// 当前段富文本设置大小
        /// </summary>
        public float generateSize { get; internal set; }



        public float characterSpacing
        {
            get
            {
                return charInfo.richInfo.characterSpacing;
            }
        }


        /// <summary>
        /// Reads and writes richInfo.color, which is a separate member from textFilling.color, the
        /// value UIText draws with.
        /// </summary>
        [Obsolete("Please use textFilling.color replace.")]
        public Color32 color
        {
            get
            {
                return charInfo.richInfo.color;
            }

            set
            {
                charInfo.richInfo.color = value;
            }
        }

        /// <summary>
        /// 字体填充
        /// </summary>
        public Filling textFilling
        {
            get
            {
                return charInfo.richInfo.textFilling;
            }
            set
            {
                charInfo.richInfo.textFilling = value;
            }
        }

        public Filling outlineFilling
        {
            get
            {
                return charInfo.richInfo.outlineFilling;
            }
            set
            {
                charInfo.richInfo.outlineFilling = value;
            }
        }

        public Color32 backgroundColor
        {
            get
            {
                return charInfo.richInfo.backgroundColor;
            }
            set
            {
                charInfo.richInfo.backgroundColor = value;
            }
        }

        public string fontFamilyName
        {
            get
            {
                return charInfo.richInfo.fontFamilyName;
            }
            set
            {
                charInfo.richInfo.fontFamilyName = value;
            }
        }

        public float depth
        {
            get
            {
                return charInfo.richInfo.depth;
            }
            set
            {
                charInfo.richInfo.depth = value;
            }
        }

        [Obsolete("Please use outlineFilling.color replace.")]
        public Color32 outlineColor
        {
            get
            {
                return outlineFilling.color;
            }
        }

        [Obsolete("Please use outlineFilling.expand replace.")]
        public float outlineWidth
        {
            get
            {
                // The outline width is taken from outlineFilling.expand.
                return charInfo.richInfo.outlineFilling.expand;
            }
        }

        [Obsolete("Don't use this.")]
        public bool hasOutline
        {
            // Always true, whatever the rich-text settings are.
            get { return true; }
        }

        public WordArtType wordArtType
        {
            get
            {
                return charInfo.richInfo.wordArtType;
            }
            set
            {
                charInfo.richInfo.wordArtType = value;
            }
        }

        public WordArtGlyphType wordArtGlyphType
        {
            get
            {
                return charInfo.richInfo.wordArtGlyphType;
            }
            set
            {
                charInfo.richInfo.wordArtGlyphType = value;
            }
        }

        public bool isUnderline
        {
            get
            {
                return charInfo.richInfo.isUnderline;
            }
        }

        public Color32 underLineColor
        {
            get
            {
                return charInfo.richInfo.underLineColor;
            }
            set
            {
                charInfo.richInfo.underLineColor = value;
            }
        }

        public bool isStrike
        {
            get
            {
                return charInfo.richInfo.isStrike;
            }
        }

        public bool isBold
        {
            get
            {
                return charInfo.richInfo.isBold;
            }
        }

        public bool isItalic
        {
            get
            {
                return charInfo.richInfo.isItalic;
            }
        }

        public bool isShadow
        {
            get
            {
                return charInfo.richInfo.isShadow;
            }
        }

        [Obsolete("Please use supSubOffsetPercent replace.")]
        public bool isSup
        {
            get
            {
                return charInfo.richInfo.isSup;
            }
        }

        [Obsolete("Please use supSubOffsetPercent replace.")]
        public float supOffsetPercent
        {
            get
            {
                return charInfo.richInfo.supOffsetPercent;
            }
        }

        [Obsolete("Please use supSubOffsetPercent replace.")]
        public bool isSub
        {
            get
            {
                return charInfo.richInfo.isSub;
            }
        }

        [Obsolete("Please use supSubOffsetPercent replace.")]
        public float subOffsetPercent
        {
            get
            {
                return charInfo.richInfo.subOffsetPercent;
            }
        }

        public float supSubOffsetPercent
        {
            get
            {
                return charInfo.richInfo.supSubOffsetPercent;
            }
        }

        internal bool hasSupSub
        {
            get
            {
                // Any nonzero offset percent, positive or negative, counts as superscript or
                // subscript.
                return supSubOffsetPercent != 0;
            }
        }

        /// <summary>
        /// Plain fields owned by this WordInfo rather than forwarded to charInfo, so they stay per
        /// word even when several words share a CharInfo.
        /// </summary>
        public float width;
        public float height;

        public Rect rectFont;

        public float padding;
        public float wordLineHeight;

        /// <summary>
        /// UIText adds positionX and positionY, together with meshOffset and the italic and
        /// vertical offsets, to each glyph vertex to place it in the text's local space.
        /// </summary>
        public float positionX;
        public float positionY;

        public Vector2 meshOffset;
        internal float textMeshOffsetX;//Italic用
        public float verticalTextMeshOffsetY;//viertical用

        public CharHyperlinkInfo hyperlinkInfo
        {
            get
            {
                return charInfo.hyperlinkInfo;
            }
            set
            {
                charInfo.hyperlinkInfo = value;
            }
        }

        public bool hasHyperlink
        {
            get
            {
                // Follows the CharInfo's hyperlink data, since hyperlinkInfo forwards to charInfo.
                return hyperlinkInfo.hasHyperlink;
            }
        }

        public float scaleFactor;

        [Obsolete("Please don't use this.")]
        public Transform transform;

        /// <summary>
        /// 调试使用
        /// </summary>
        public Dictionary<RichTextTagType, int> richEffectVerticeCount = new Dictionary<RichTextTagType, int>();

        public float baseScale;
        [Obsolete("Please don't use this.")]
        public float spaceAdd;
        [Obsolete("Please don't use this.")]
        public float spacePercent;

        internal bool isClockwise90 { get; set; }

        public object Clone()
        {
            // The CharInfo is cloned before the property assignments below, so backgroundColor and
            // fontFamilyName are written into the copy's own CharInfo, not the original's.
            WordInfo info = new WordInfo();
            if (charInfo != null)
            {
                info.charInfo = charInfo.Clone() as CharInfo;
            }
            info.backgroundColor = backgroundColor;
            info.color = info.color;
            info.fontFamilyName = fontFamilyName;
            info.index = index;
            info.meshOffset = meshOffset;
            info.padding = padding;
            info.positionX = positionX;
            info.positionY = positionY;
            info.rectFont = rectFont;
            // Entries are copied one by one, so the clone gets its own dictionary instead of
            // sharing this one.
            if (richEffectVerticeCount.Count > 0)
            {
                foreach (var item in richEffectVerticeCount.Keys)
                {
                    info.richEffectVerticeCount.Add(item, richEffectVerticeCount[item]);
                }
            }

            info.scaleFactor = scaleFactor;
            info.spaceAdd = spaceAdd;
            info.spacePercent = spacePercent;
            info.verticalTextMeshOffsetY = verticalTextMeshOffsetY;
            info.width = width;
            info.wordLineHeight = wordLineHeight;

            info.generateSize = generateSize;
            info.generateCharacter = generateCharacter;

            // height, baseScale, textMeshOffsetX, glyphData, generateFontName, isClockwise90 and
            // transform are not copied, so they keep their defaults in the clone.
            return info;
        }
    }
}
