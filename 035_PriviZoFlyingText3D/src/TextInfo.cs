/*
 * Describes one 3D text block as a serializable struct and converts it to and from the other text
 * holders. The conversions run both ways with TextObjectInfo, and one way from FlyingText3DInput,
 * ItemText and ItemDataText. The struct's richInfo, padding, paragraph list and extend members are
 * references, so plain assignment and the Parse and Convert methods share those objects, while
 * Clone makes independent copies. DefaultTextInfo builds a fully populated instance from
 * Text3DSetting, whereas new TextInfo() leaves the reference members null, and the richInfo
 * shortcut properties cannot be used on it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PriviZo.DataProvider;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    [DataStruct]
    [Serializable]
    public struct TextInfo
    {
        public string text;
        public RichInfo richInfo;
        public Color32 backColor;
        /// <summary>
        /// Obsolete and not serialized, yet still copied by the Parse, Convert and Clone methods
        /// and compared by Equal.
        /// </summary>
        [NonSerialized]
        [Obsolete("Please use backColor.a replace.")]
        public bool hasBackColor;
        public float textWidth;
        public float textHeight;
        public TextDirection textDirection;
        public Padding padding;
        public Padding defaultPadding;
        /// <summary>
        /// Reference list: copies of the struct share it unless made through Clone, which rebuilds
        /// it with ParagraphHelper.CloneListParagraph.
        /// </summary>
        public List<Paragraph> paragraphInfo;
        public ParagraphExtend paragraphExtend;
        public VerticalAlign verticalAlign;
        public float maxWidth;
        public TextAdaption textAdaption;
        public Vector2 minSize;
        /// <summary>
        /// A bare new TextInfo() leaves this at 0, while DefaultTextInfo sets 1.
        /// </summary>
        public int columnCount;
        public float columnInterval;
        public int effectBackTypeEnum;
        public float particleValue;
        public bool isInfinityLineWidth;
        /// <summary>
        /// Filled from a transform or a stored value when parsing; ConvertTextInfo does not write
        /// it back to a TextObjectInfo.
        /// </summary>
        public Vector3 localPosition;
        /// <summary>
        /// Euler angles, not serialized. Although internal, it is still compared by Equal, because
        /// that field lookup includes non-public members.
        /// </summary>
        [NonSerialized]
        [Regardless]
        internal Vector3 localRotation;
        /// <summary>
        /// Set only by the FlyingText3DInput overload, from IsFocus; the other Parse overloads
        /// leave it false.
        /// </summary>
        public bool isInputing;

        /// <summary>
        /// No Parse overload here sets these three, and ConvertTextInfo does not write them out.
        /// </summary>
        public Vector3 parentLocalPosition;
        public Vector3 parentLocalRotation;
        public Vector3 parentLocalScale;
        public bool splitWord;
        public bool separateEdge;
        public float tabWidth;
        public float bendAngle;
        public bool fillFull;
        /// <summary>
        /// Shortcuts into richInfo that dereference it, so they throw NullReferenceException when
        /// richInfo is null; color also needs richInfo.textFilling. Because richInfo is a
        /// reference, setting one through a copy of the struct changes the original too.
        /// </summary>
        [Regardless]
        public Color32 color
        {
            get { return richInfo.textFilling.color; }
            set { richInfo.textFilling.color = value; }
        }
        [Regardless]
        public float size
        {
            get { return richInfo.size; }
            set { richInfo.size = value; }
        }
        [Regardless]
        public float characterSpacing
        {
            get { return richInfo.characterSpacing; }
            set { richInfo.characterSpacing = value; }
        }
        [Regardless]
        public string fontFamilyName
        {
            get { return richInfo.fontFamilyName; }
            set { richInfo.fontFamilyName = value; }
        }
        [Regardless]
        public float depth
        {
            get { return richInfo.depth; }
            set { richInfo.depth = value; }
        }

        /// <summary>
        /// 比较textinfo是否相等
        /// </summary>
        public bool Equal(TextInfo textInfo)
        {
            // Compares field by field via reflection, boxing both values; computed properties have
            // no fields and are skipped. Reference members use their own Equals. Two separately
            // built paragraph lists with identical content therefore compare unequal, since
            // List<T> uses reference equality.
            Type type = ((object)textInfo).GetType();
            FieldInfo[] fs = type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (FieldInfo fieldInfo in fs)
            {
                if (!object.Equals(fieldInfo.GetValue(this), fieldInfo.GetValue(textInfo)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Copies references as they are, so the result shares richInfo, padding and paragraph
        /// objects with info. A null info only logs and returns the all-default struct with null
        /// references.
        /// </summary>
        public static TextInfo ParseTextInfo(TextObjectInfo info)
        {
            TextInfo textInfo = new TextInfo();
            if (info == null)
            {
                Log.LogError("TextObjectInfo is null.");
            }
            else
            {
                textInfo.text = info.text;
                textInfo.richInfo = info.richInfo;
                textInfo.backColor = info.backColor;
                textInfo.hasBackColor = info.hasBackColor;
                textInfo.textWidth = info.width;
                textInfo.textHeight = info.height;
                textInfo.textDirection = info.textDirection;
                textInfo.padding = info.padding;
                textInfo.defaultPadding = info.defaultPadding;
                textInfo.paragraphInfo = info.paragraphInfo;
                textInfo.paragraphExtend = info.paragraphExtend;
                textInfo.verticalAlign = info.verticalAlign;
                textInfo.maxWidth = info.maxWidth;
                textInfo.textAdaption = info.textAdaption;
                textInfo.minSize = info.minSize;
                textInfo.columnCount = info.columnCount;
                textInfo.columnInterval = info.columnInterval;
                textInfo.effectBackTypeEnum = info.effectBackTypeEnum;
                textInfo.particleValue = info.particleValue;
                textInfo.isInfinityLineWidth = info.isInfinityLineWidth;
                textInfo.splitWord = info.splitWord;
                // A null transform gives zero position and rotation.
                textInfo.localPosition = info.transform == null ? Vector3.zero : info.transform.localPosition;
                textInfo.localRotation = info.transform == null ? Vector3.zero : info.transform.localEulerAngles;
                textInfo.separateEdge = info.separateEdge;
                textInfo.tabWidth = info.tabWidth;
                textInfo.bendAngle = info.bendAngle;
                textInfo.fillFull = info.fillFull;

            }
            return textInfo;
        }

        /// <summary>
        /// Delegates to another overload for input.textInfo, then adds the focus state on top of
        /// its result.
        /// </summary>
        public static TextInfo ParseTextInfo(FlyingText3DInput input)
        {
            TextInfo textInfo = new TextInfo();
            if (input == null)
            {
                Log.LogError("FlyingText3DInput is null.");
            }
            else
            {
                textInfo = ParseTextInfo(input.textInfo);
                textInfo.isInputing = input.IsFocus;
            }
            return textInfo;
        }

        /// <summary>
        /// Same field mapping as for TextObjectInfo, except that separateEdge comes from the global
        /// Text3DSetting instead of the item, and position and rotation come from TransModel.
        /// </summary>
        public static TextInfo ParseTextInfo(ItemText.ItemText itemText)
        {
            TextInfo textInfo = new TextInfo();
            if (itemText == null)
            {
                Log.LogError("ItemText is null.");
            }
            else
            {
                textInfo.text = itemText.Text;
                textInfo.richInfo = itemText.RichInfo;
                textInfo.backColor = itemText.BackColor;
                textInfo.hasBackColor = itemText.HasBackColor;
                textInfo.textWidth = itemText.Width;
                textInfo.textHeight = itemText.Height;
                textInfo.textDirection = itemText.TextDirection;
                textInfo.padding = itemText.Padding;
                textInfo.defaultPadding = itemText.DefaultPadding;
                textInfo.paragraphInfo = itemText.ParagraphInfo;
                textInfo.paragraphExtend = itemText.ParagraphExtend;
                textInfo.verticalAlign = itemText.VerticalAlign;
                textInfo.maxWidth = itemText.MaxWidth;
                textInfo.textAdaption = itemText.TextAdaption;
                textInfo.minSize = itemText.MinSize;
                textInfo.columnCount = itemText.ColumnCount;
                textInfo.columnInterval = itemText.ColumnInterval;
                textInfo.effectBackTypeEnum = itemText.effectBackTypeEnum;
                textInfo.particleValue = itemText.particleValue;
                textInfo.isInfinityLineWidth = itemText.IsInfinityLineWidth;
                textInfo.splitWord = itemText.SplitWord;
                textInfo.localPosition = itemText.TransModel == null ? Vector3.zero : itemText.TransModel.localPosition;
                textInfo.localRotation = itemText.TransModel == null ? Vector3.zero : itemText.TransModel.localEulerAngles;
                textInfo.separateEdge = Text3DSetting.SeparateEdge;
                textInfo.tabWidth = itemText.TabWidth;
                textInfo.bendAngle = itemText.BendAngle;
                textInfo.fillFull = itemText.FillFull;
            }
            return textInfo;
        }

        /// <summary>
        /// Like the ItemText overload, but position and rotation are taken straight from the stored
        /// LocalPosition and LocalRotation rather than from a transform.
        /// </summary>
        public static TextInfo ParseTextInfo(ItemText.ItemDataText data)
        {
            TextInfo textInfo = new TextInfo();
            if (data == null)
            {
                Log.LogError("ItemDataText is null.");
            }
            else
            {
                textInfo.text = data.Text;
                textInfo.richInfo = data.RichInfo;
                textInfo.backColor = data.BackColor;
                textInfo.hasBackColor = data.HasBackColor;
                textInfo.textWidth = data.Width;
                textInfo.textHeight = data.Height;
                textInfo.textDirection = data.TextDirection;
                textInfo.padding = data.Padding;
                textInfo.defaultPadding = data.defaultPadding;
                textInfo.paragraphInfo = data.ParagraphInfo;
                textInfo.paragraphExtend = data.ParagraphExtend;
                textInfo.verticalAlign = data.VerticalAlign;
                textInfo.maxWidth = data.MaxWidth;
                textInfo.textAdaption = data.TextAdaption;
                textInfo.minSize = data.MinSize;
                textInfo.columnCount = data.ColumnCount;
                textInfo.columnInterval = data.ColumnInterval;
                textInfo.effectBackTypeEnum = data.effectBackTypeEnum;
                textInfo.particleValue = data.particleValue;
                textInfo.isInfinityLineWidth = data.IsInfinityLineWidth;
                textInfo.splitWord = data.SplitWord;
                textInfo.localPosition = data.LocalPosition;
                textInfo.localRotation = data.LocalRotation;
                textInfo.separateEdge = Text3DSetting.SeparateEdge;
                textInfo.tabWidth = data.TabWidth;
                textInfo.bendAngle = data.BendAngle;
                textInfo.fillFull = data.FillFull;
            }
            return textInfo;
        }

        /// <summary>
        /// Reverse of the TextObjectInfo parse: writes into the existing object the caller passes.
        /// textInfo arrives as a copy, but its reference members are handed over as they are, so
        /// both sides then share them. Position, rotation and the parent transform fields are not
        /// written; isInputing is, although the matching parse leaves it false.
        /// </summary>
        public static void ConvertTextInfo(TextInfo textInfo, TextObjectInfo textObjectInfo)
        {
            if (textObjectInfo == null)
            {
                Log.LogError("TextObjectInfo is null.");
            }
            else
            {
                textObjectInfo.text = textInfo.text;
                textObjectInfo.richInfo = textInfo.richInfo;
                textObjectInfo.backColor = textInfo.backColor;
                textObjectInfo.hasBackColor = textInfo.hasBackColor;
                textObjectInfo.width = textInfo.textWidth;
                textObjectInfo.height = textInfo.textHeight;
                textObjectInfo.textDirection = textInfo.textDirection;
                textObjectInfo.padding = textInfo.padding;
                textObjectInfo.defaultPadding = textInfo.defaultPadding;
                textObjectInfo.paragraphInfo = textInfo.paragraphInfo;
                textObjectInfo.paragraphExtend = textInfo.paragraphExtend;
                textObjectInfo.verticalAlign = textInfo.verticalAlign;
                textObjectInfo.maxWidth = textInfo.maxWidth;
                textObjectInfo.textAdaption = textInfo.textAdaption;
                textObjectInfo.minSize = textInfo.minSize;
                textObjectInfo.columnCount = textInfo.columnCount;
                textObjectInfo.columnInterval = textInfo.columnInterval;
                textObjectInfo.effectBackTypeEnum = textInfo.effectBackTypeEnum;
                textObjectInfo.particleValue = textInfo.particleValue;
                textObjectInfo.isInfinityLineWidth = textInfo.isInfinityLineWidth;
                textObjectInfo.isInputing = textInfo.isInputing;
                textObjectInfo.splitWord = textInfo.splitWord;
                textObjectInfo.separateEdge = textInfo.separateEdge;
                textObjectInfo.tabWidth = textInfo.tabWidth;
                textObjectInfo.bendAngle = textInfo.bendAngle;
                textObjectInfo.fillFull = textInfo.fillFull;
            }
        }

        /// <summary>
        /// Each call creates its own RichInfo, two Paddings, an empty paragraph list and a
        /// ParagraphExtend, so separate default instances never share objects. Layout values come
        /// from Text3DSetting; maxWidth 0, one column, particleValue 0.5 and bendAngle 0 are fixed
        /// here.
        /// </summary>
        public static TextInfo DefaultTextInfo()
        {
            TextInfo info = new TextInfo();
            info.text = string.Empty;
            info.richInfo = new RichInfo();
            info.richInfo.SetDefautValue();
            info.backColor = Text3DSetting.BackColor;
            info.hasBackColor = Text3DSetting.HasBackColor;
            info.textWidth = Text3DSetting.TextWidth;
            info.textHeight = Text3DSetting.TextHeight;
            // Two separate Padding objects, so later changes to padding leave defaultPadding
            // untouched.
            Padding padding = new Padding();
            padding.Init();
            info.padding = padding;
            Padding defaultPadding = new Padding();
            defaultPadding.Init();
            info.defaultPadding = defaultPadding;
            info.paragraphInfo = new List<Paragraph>();
            info.paragraphExtend = new ParagraphExtend();
            info.verticalAlign = Text3DSetting.VerticalAlign;
            info.maxWidth = 0;
            info.textAdaption = Text3DSetting.TextAdaption;
            info.minSize = Vector2.zero;
            info.columnCount = 1;
            info.columnInterval = 0f;
            info.effectBackTypeEnum = 0;
            info.particleValue = 0.5f;
            info.isInfinityLineWidth = false;
            info.splitWord = Text3DSetting.SplitWord;
            info.separateEdge = Text3DSetting.SeparateEdge;
            info.tabWidth = Text3DSetting.TabWidth;
            info.bendAngle = 0f;
            info.fillFull = false;
            return info;
        }

        /// <summary>
        /// Kept only as an alias; it returns exactly what DefaultTextInfo builds.
        /// </summary>
        [Obsolete("Please use DefaultTextInfo replace.")]
        public static TextInfo DefaultITextInfo()
        {
            return DefaultTextInfo();
        }
        /// <summary>
        /// Deep-copies the reference members. parentLocalPosition, parentLocalRotation and
        /// parentLocalScale are not copied and come back as defaults.
        /// </summary>
        public object Clone()
        {
            // Value fields and the immutable text string are copied directly. The result is
            // returned as object, so callers cast it back to TextInfo. A member whose Clone
            // returns another type becomes null through the as cast.
            TextInfo textInfo = new TextInfo
            {
                text = text,
                richInfo = richInfo == null ? null : (richInfo.Clone() as RichInfo),
                backColor = backColor,
                hasBackColor = hasBackColor,
                textWidth = textWidth,
                textHeight = textHeight,
                textDirection = textDirection,
                padding = padding == null ? null : padding.Clone() as Padding,
                defaultPadding = defaultPadding == null ? null : defaultPadding.Clone() as Padding,
                paragraphInfo = ParagraphHelper.CloneListParagraph(paragraphInfo),
                paragraphExtend = paragraphExtend == null ? null : paragraphExtend.Clone() as ParagraphExtend,
                verticalAlign = verticalAlign,
                maxWidth = maxWidth,
                textAdaption = textAdaption,
                minSize = minSize,
                columnCount = columnCount,
                columnInterval = columnInterval,
                effectBackTypeEnum = effectBackTypeEnum,
                particleValue = particleValue,
                isInfinityLineWidth = isInfinityLineWidth,
                localPosition = localPosition,
                localRotation = localRotation,
                isInputing = isInputing,
                splitWord = splitWord,
                separateEdge = separateEdge,
                tabWidth = tabWidth,
                bendAngle = bendAngle,
                fillFull = fillFull
            };

            return textInfo;
        }
    }
}
