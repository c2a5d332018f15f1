/*
 * Applies or resets one rich-text property on a set of 3D text boxes, grouped as lists per
 * instance in a dictionary, and is marked for registration as a singleton. When Text3DInputUtility
 * reports focus, each call is passed to the focused box's FlyingText3DInput so that only its
 * selection changes. Otherwise every non-null ItemText is changed as a whole: first its box-level
 * defaults through SetItemTextRichTag, then the character data in the range 0 to Text.Length of
 * its paragraphs. Two private helpers convert point sizes to FontSizeEnum levels and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SylaTec;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;

namespace EltaTix
{
    // 封装对富文本操作的调用（部分操作属于需要关联富文本框架的请再单独封装）
    [Autofac.Register(Singleton = true)]
    class RichText
    {
        /// <summary>
        /// 富文本赋予效果
        /// </summary>
        /// <param name="editItemTexts"></param>
        /// <param name="tagType"></param>
        /// <param name="tagValue"></param>
        public void RichEffect(Dictionary<PriviZo.DataProvider.BaseData.BaseInstance, List<ItemText>> editItemTexts,
            RichTextTagType tagType, string tagValue)
        {
            // 获得焦点的情况
            if (Text3DInputUtility.Instance.isFocus)
            {
                // 文字框获得焦点，该文字框就是当前选文字框，对当前文字框操作可以像普通TMP框那样操作
                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    // The dictionary is walked by position through ElementAt; only the value lists
                    // are used and the keys are ignored.
                    var itemTexts = editItemTexts.ElementAt(i).Value;
                    for (int j = 0; j < itemTexts.Count; j++)
                    {
                        var itemText = itemTexts[j];
                        if (itemText == null)
                            continue;

                        // A null Root makes the null-conditional give null, so that box is skipped
                        // the same way as a box without a FlyingText3DInput.
                        var text3DInput = itemText.Root?.GetComponent<FlyingText3DInput>();
                        // The global flag only says that some box has focus, so each box is
                        // checked and only the focused one receives the selection effect.
                        if (text3DInput != null && text3DInput.IsFocus)
                            text3DInput.SetSelectionRichEffect(tagType, tagValue, false);
                    }
                }
            }
            // 没有获得焦点的情况，当作整个框设置，没有选中的景况下
            else
            {
                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    var itemTexts = editItemTexts.ElementAt(i).Value;
                    for (int j = 0; j < itemTexts.Count; j++)
                    {
                        var itemText = itemTexts[j];
                        if (itemText == null)
                            continue;

                        // The box-level defaults in RichInfo, ParagraphExtend or WordArtType are
                        // written first, and then the same tag is applied to every character from
                        // 0 to Text.Length. For an empty text that range is 0 to 0.
                        SetItemTextRichTag(tagType, tagValue, itemText);

                        // 对所有字符起作用
                        SelectionRichEffect.SetSelectionRichEffect(itemText.ParagraphInfo, tagType, tagValue, 0, itemText.Text.Length);
                    }
                }
            }
        }

        /// <summary>
        /// 复原富文本效果
        /// </summary>
        /// <param name="editItemTexts"></param>
        /// <param name="tagType"></param>
        public void ResetRichEffect(Dictionary<PriviZo.DataProvider.BaseData.BaseInstance, List<ItemText>> editItemTexts,
            RichTextTagType tagType)
        {
            // 获得焦点的情况
            if (Text3DInputUtility.Instance.isFocus)
            {
                // 文字框获得焦点，该文字框就是当前选文字框，对当前文字框操作可以像普通TMP框那样操作
                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    var itemTexts = editItemTexts.ElementAt(i).Value;
                    for (int j = 0; j < itemTexts.Count; j++)
                    {
                        var itemText = itemTexts[j];
                        if (itemText == null)
                            continue;

                        var text3DInput = itemText.Root?.GetComponent<FlyingText3DInput>();
                        // Only the focused box is reset, and only within its selection.
                        if (text3DInput != null && text3DInput.IsFocus)
                            text3DInput.ResetSelectonRichEffect(tagType, false);
                    }
                }
            }
            // 没有获得焦点的情况，当作整个框设置，没有选中的景况下
            else
            {
                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    var itemTexts = editItemTexts.ElementAt(i).Value;
                    for (int j = 0; j < itemTexts.Count; j++)
                    {
                        var itemText = itemTexts[j];
                        if (itemText == null)
                            continue;

                        // 重置富文本和段落中该富文本属性的值
                        SelectionRichEffect.ResetRichTag(itemText.RichInfo, tagType);
                        // After the box defaults in RichInfo are reset, the same tag is reset in
                        // the character infos from 0 to Text.Length, so the box and each of its
                        // characters lose the value together.
                        SelectionRichEffect.ResetRichTag(ParagraphHelper.GetRangeCharInfos(itemText.ParagraphInfo, 0, itemText.Text.Length), tagType);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one property into the box-level defaults. A value that fails to parse leaves the
        /// property unchanged, except for Align, where Enum.Parse throws on an unknown name, and
        /// FONT, Color and OutlineColor, whose strings are applied as given.
        /// </summary>
        private static void SetItemTextRichTag(RichTextTagType tagType, string tagValue, ItemText itemText)
        {
            // Tag types with no case here fall through the switch and change nothing.
            switch (tagType)
            {
                case RichTextTagType.Color:
                    itemText.RichInfo.textFilling.color = ColorTool.HexToColor(tagValue);
                    break;
                case RichTextTagType.Size:
                    float fontSize;
                    // A numeric string sets an absolute size, so "18" sets 18. Otherwise "true" or
                    // "false" (matched without regard to case by bool.TryParse) steps the current
                    // size up or down through FlyingText.AddOrReduceSize. Any other string leaves
                    // the size as it is.
                    if (float.TryParse(tagValue, out fontSize))
                    {
                        itemText.RichInfo.size = fontSize;
                    }
                    else
                    {
                        // 扩大缩小设置文字大小的方式
                        bool isAdd = false;
                        if (bool.TryParse(tagValue, out isAdd))
                        {
                            itemText.RichInfo.size = FlyingText.AddOrReduceSize(itemText.RichInfo.size, isAdd);
                        }
                    }
                    break;
                // Bold, Italic, Underline, Strike and Shadow all take "true" or "false" in any
                // letter case; any other string is ignored.
                case RichTextTagType.Bold:
                    bool isBold;
                    if (bool.TryParse(tagValue, out isBold))
                    {
                        itemText.RichInfo.isBold = isBold;
                    }
                    break;
                case RichTextTagType.Italic:
                    bool isItalic;
                    if (bool.TryParse(tagValue, out isItalic))
                    {
                        itemText.RichInfo.isItalic = isItalic;
                    }
                    break;
                case RichTextTagType.Underline:
                    bool isUnderline;
                    if (bool.TryParse(tagValue, out isUnderline))
                    {
                        itemText.RichInfo.isUnderline = isUnderline;
                    }
                    break;
                case RichTextTagType.Strike:
                    bool isStrike;
                    if (bool.TryParse(tagValue, out isStrike))
                    {
                        itemText.RichInfo.isStrike = isStrike;
                    }
                    break;
                case RichTextTagType.Align:
                    // Enum.Parse is case-sensitive here and also accepts a numeric string, so "1"
                    // becomes the Justify value 1. Alignment is stored in ParagraphExtend and not
                    // in RichInfo.
                    Justify justify = (Justify)Enum.Parse(typeof(Justify), tagValue);
                    itemText.ParagraphExtend.justify = justify;
                    break;
                case RichTextTagType.Kerning:
                    float cSpace;
                    if (float.TryParse(tagValue, out cSpace))
                    {
                        // Character spacing is stored on RichInfo, while line spacing below goes
                        // to ParagraphExtend.
                        itemText.RichInfo.characterSpacing = cSpace;
                    }
                    break;
                case RichTextTagType.Shadow:
                    bool isShadow;
                    if (bool.TryParse(tagValue, out isShadow))
                    {
                        itemText.RichInfo.isShadow = isShadow;
                    }
                    break;
                case RichTextTagType.FontType:
                    // The font family name is stored exactly as given, with no lookup or check.
                    itemText.RichInfo.fontFamilyName = tagValue;
                    break;
                case RichTextTagType.LineSpacing:
                    float lSpacing;
                    if (float.TryParse(tagValue, out lSpacing))
                    {
                        itemText.ParagraphExtend.lineSpacing = lSpacing;
                    }
                    break;
                case RichTextTagType.Depth:
                    float depth;
                    if (float.TryParse(tagValue, out depth))
                    {
                        itemText.RichInfo.depth = depth;
                    }
                    break;
                case RichTextTagType.OutlineWidth:
                    float outlineValue;
                    if (float.TryParse(tagValue, out outlineValue))
                    {
                        // Outline width is stored as the expand amount of outlineFilling;
                        // OutlineColor and EdgeFillType write the other fields of that same
                        // filling.
                        itemText.RichInfo.outlineFilling.expand = outlineValue;
                    }
                    break;
                case RichTextTagType.WordArtType:
                    int wordArtType;
                     if (int.TryParse(tagValue, out wordArtType))
                    {
                        // The integer is cast straight to the enum without a range check, so
                        // numbers outside its named members are stored as they are. The same holds
                        // for the glyph and filling types below.
                        itemText.WordArtType = (PriviZo.FlyingText3D.WordArtType)wordArtType;
                    }
                    break;
                case RichTextTagType.WordArtGlyphType:
                    int wordArtGlyphType;
                    if(int.TryParse(tagValue, out wordArtGlyphType))
                    {
                        WordArtGlyphType wType = (WordArtGlyphType)wordArtGlyphType;
                        itemText.RichInfo.wordArtGlyphType = wType;
                    }
                    break;
                case RichTextTagType.OutlineColor:
                    itemText.RichInfo.outlineFilling.color = ColorTool.HexToColor(tagValue);
                    break;
                case RichTextTagType.FillType:
                    int textFilingType;
                    if (int.TryParse(tagValue, out textFilingType))
                    {
                        FillingType fillingType = (FillingType)textFilingType;
                        // FillType sets the text filling, while EdgeFillType below sets the
                        // outline filling with the same integer-to-FillingType cast.
                        itemText.RichInfo.textFilling.fillingType = fillingType;
                    }
                    break;
                case RichTextTagType.EdgeFillType:
                    int outlineFilingType;
                    if (int.TryParse(tagValue, out outlineFilingType))
                    {
                        FillingType fillingType = (FillingType)outlineFilingType;
                        itemText.RichInfo.outlineFilling.fillingType = fillingType;
                    }
                    break;
            }
        }
        /// <summary>
        /// 根据PPT大小转换对应到软件的字体级别
        /// FontSizeEnum有一定数量的枚举值，有一定的转换误差
        /// </summary>
        /// <param name="fontSize"></param>
        /// <returns></returns>
        private static FontSizeEnum GetFontSize(float fontSize)
        {
            // This starting value is always overwritten, because the chain below ends in an
            // unconditional else.
            FontSizeEnum value = FontSizeEnum.二十四;
            // Thresholds are checked from largest to smallest, and the first one that fontSize
            // reaches wins. The result is the largest level whose point value is not above the
            // input, so 30 gives 一号 (28) and 100 gives 九十六. Anything below 5.25, including NaN
            // because every comparison is false, gives 八号.
            if (fontSize >= 96)
                value = FontSizeEnum.九十六;
            else if (fontSize >= 88)
                value = FontSizeEnum.八十八;
            else if (fontSize >= 80)
                value = FontSizeEnum.八十;
            else if (fontSize >= 72)
                value = FontSizeEnum.七十二;
            else if (fontSize >= 66)
                value = FontSizeEnum.六十六;
            else if (fontSize >= 63)
                value = FontSizeEnum.大特号;
            else if (fontSize >= 60)
                value = FontSizeEnum.六十;
            else if (fontSize >= 54)
                value = FontSizeEnum.特号;
            else if (fontSize >= 48)
                value = FontSizeEnum.四十八;
            else if (fontSize >= 44)
                value = FontSizeEnum.四十四;
            else if (fontSize >= 42)
                value = FontSizeEnum.初号;
            else if (fontSize >= 40)
                value = FontSizeEnum.四十;
            else if (fontSize >= 36)
                value = FontSizeEnum.小初号;
            else if (fontSize >= 32)
                value = FontSizeEnum.三十二;
            else if (fontSize >= 31.5)
                value = FontSizeEnum.大一号;
            else if (fontSize >= 28)
                value = FontSizeEnum.一号;
            else if (fontSize >= 24)
                value = FontSizeEnum.二十四;
            else if (fontSize >= 21)
                value = FontSizeEnum.二号;
            else if (fontSize >= 20)
                value = FontSizeEnum.二十;
            else if (fontSize >= 18)
                value = FontSizeEnum.小二号;
            else if (fontSize >= 16)
                value = FontSizeEnum.三号;
            else if (fontSize >= 14)
                value = FontSizeEnum.四号;
            else if (fontSize >= 12)
                value = FontSizeEnum.小四号;
            else if (fontSize >= 11)
                value = FontSizeEnum.十一;
            else if (fontSize >= 10.5)
                value = FontSizeEnum.五号;
            else if (fontSize >= 9)
                value = FontSizeEnum.小五号;
            else if (fontSize >= 8)
                value = FontSizeEnum.六号;
            else if(fontSize >= 6.875)
                value = FontSizeEnum.小六号;
            else if (fontSize >= 5.25)
                value = FontSizeEnum.七号;
            else
                value = FontSizeEnum.八号;

            return value;
        }
        /// <summary>
        /// 根据软件的字体级别查询对应的字体磅数
        /// 如果用pt和factor表达，磅数的min min都是4.5
        /// </summary>
        /// <param name="fontSize"></param>
        /// <returns></returns>
        private static float ConvertSizeToPT(FontSizeEnum fontSize)
        {
            // 24 is kept for any enum value that has no case below.
            float value = 24;
            // Each point value equals the threshold GetFontSize uses for that level, so converting
            // a level to points and back gives the same level, while converting points to a level
            // and back rounds down, for example 30 to 一号 to 28. 八号 returns 4.5 even though
            // GetFontSize sends everything below 5.25 to it.
            switch (fontSize)
            {
                case FontSizeEnum.八号: value = 4.5f; break;
                case FontSizeEnum.七号: value = 5.25f; break;
                case FontSizeEnum.小六号: value = 6.875f; break;
                case FontSizeEnum.六号: value = 8; break;
                case FontSizeEnum.小五号: value = 9; break;
                case FontSizeEnum.五号: value = 10.5f; break;
                case FontSizeEnum.十一: value = 11; break;
                case FontSizeEnum.小四号: value = 12; break;
                case FontSizeEnum.四号: value = 14; break;
                case FontSizeEnum.三号: value = 16; break;
                case FontSizeEnum.小二号: value = 18; break;
                case FontSizeEnum.二十: value = 20; break;
                case FontSizeEnum.二号: value = 21; break;
                case FontSizeEnum.二十四: value = 24; break;
                case FontSizeEnum.一号: value = 28; break;
                case FontSizeEnum.大一号: value = 31.5f; break;
                case FontSizeEnum.三十二: value = 32; break;
                case FontSizeEnum.小初号: value = 36; break;
                case FontSizeEnum.四十: value = 40; break;
                case FontSizeEnum.初号: value = 42; break;
                case FontSizeEnum.四十四: value = 44; break;
                case FontSizeEnum.四十八: value = 48; break;
                case FontSizeEnum.特号: value = 54; break;
                case FontSizeEnum.六十: value = 60; break;
                case FontSizeEnum.大特号: value = 63; break;
                case FontSizeEnum.六十六: value = 66; break;
                case FontSizeEnum.七十二: value = 72; break;
                case FontSizeEnum.八十: value = 80; break;
                case FontSizeEnum.八十八: value = 88; break;
                case FontSizeEnum.九十六: value = 96; break;
            }

            return value;
        }
    }
}
