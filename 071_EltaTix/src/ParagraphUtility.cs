/*
 * Gathers the paragraphs of a selection of text items and reduces them to one summary paragraph.
 * The three Get methods walk a list of rows of ItemText objects. For an item whose
 * FlyingText3DInput has focus they read its effective paragraph list, otherwise the stored
 * ParagraphInfo, and return one flat list, one list per item, or a map keyed by item.
 * CompareParagraphItemListParam folds each per-item list into a summary with CompareParagraphParam
 * and, for several items, folds those summaries again. In a summary a property whose values differ
 * is marked -1 (or the enum cast from -1), and numbers count as equal within about 4% of the
 * reference value.
 */
using System;
using System.Collections.Generic;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine;

namespace EltaTix
{
    class ParagraphUtility
    {
        /// <summary>
        /// Returns every paragraph of every item, rows in order, in one list; a null argument gives
        /// an empty list.
        /// </summary>
        public static List<Paragraph> GetSelectParagraph(List<List<ItemText>> itemTexts)
        {
            List<Paragraph> paragraphs = new List<Paragraph>();

            if (itemTexts != null)
            {
                for (int i = 0; i < itemTexts.Count; i++)
                {
                    List<ItemText> itemTextList = itemTexts[i];
                    for (int j = 0; j < itemTextList.Count; j++)
                    {
                        ItemText itemText = itemTextList[j];
                        FlyingText3DInput input = itemText.Root?.GetComponent<FlyingText3DInput>();
                        if (input != null && input.IsFocus)
                        {
                            // An item being edited keeps its current text in the input, so the
                            // input's effective paragraphs are read instead of ParagraphInfo.
                            paragraphs.AddRange(input.GetEffectiveParagraphList());
                        }
                        else
                        {
                            paragraphs.AddRange(itemText.ParagraphInfo);
                        }
                    }
                }
            }
            return paragraphs;
        }

        /// <summary>
        /// Same walk as GetSelectParagraph, but each ItemText gets its own list in visiting order,
        /// so the row grouping is lost: rows of 2 and 1 items give 3 lists.
        /// </summary>
        public static List<List<Paragraph>> GetSelectParagraphByItem(List<List<ItemText>> itemTexts)
        {
            List<List<Paragraph>> paragraphList = new List<List<Paragraph>>();

            if (itemTexts != null)
            {
                for (int i = 0; i < itemTexts.Count; i++)
                {
                    List<ItemText> itemTextList = itemTexts[i];
                    for (int j = 0; j < itemTextList.Count; j++)
                    {
                        List<Paragraph> paragraphs = new List<Paragraph>();
                        ItemText itemText = itemTextList[j];
                        FlyingText3DInput input = itemText.Root?.GetComponent<FlyingText3DInput>();
                        if (input != null && input.IsFocus)
                        {
                            paragraphs.AddRange(input.GetEffectiveParagraphList());
                        }
                        else
                        {
                            paragraphs.AddRange(itemText.ParagraphInfo);
                        }
                        paragraphList.Add(paragraphs);
                    }
                }
            }
            return paragraphList;
        }

        /// <summary>
        /// Keys each ItemText to its paragraph list; an ItemText that appears twice keeps only the
        /// list from its last visit.
        /// </summary>
        public static Dictionary<ItemText, List<Paragraph>> GetSelectParagraphByItem2(List<List<ItemText>> itemTexts)
        {
            Dictionary <ItemText, List<Paragraph>> paragraphDic = new Dictionary<ItemText, List<Paragraph>>();

            if (itemTexts != null)
            {
                for (int i = 0; i < itemTexts.Count; i++)
                {
                    List<ItemText> itemTextList = itemTexts[i];
                    for (int j = 0; j < itemTextList.Count; j++)
                    {
                        List<Paragraph> paragraphs = new List<Paragraph>();
                        ItemText itemText = itemTextList[j];
                        FlyingText3DInput input = itemText.Root.GetComponent<FlyingText3DInput>();
                        if (input != null && input.IsFocus)
                        {
                            paragraphs.AddRange(input.GetEffectiveParagraphList());
                        }
                        else
                        {
                            paragraphs.AddRange(itemText.ParagraphInfo);
                        }
                        paragraphDic[itemTextList[j]] = paragraphs;
                    }
                }
            }
            return paragraphDic;
        }

        /// <summary>
        /// 比较 ItemText 对应的 Paragraph 集合
        /// </summary>
        /// <param name="listParagraphfoArray">ItemText对应的Paragraph</param>
        /// <returns></returns>
        public static Paragraph CompareParagraphItemListParam(List<List<Paragraph>> listParagraphfoArray)
        {
            // Null gives null, and a single item is summarized directly with no second pass.
            if (listParagraphfoArray == null)
            {
                return null;
            }
            //如果只有一个 Item
            else if (listParagraphfoArray.Count == 1)
            {
                return CompareParagraphParam(listParagraphfoArray[0]);
            }
            // Each item's list becomes one summary, and the summaries are then compared as if they
            // were one item's paragraphs, so a property that differs between items comes out as
            // the -1 marker.
            List<Paragraph> paragraphList = new List<Paragraph>(listParagraphfoArray.Count);
            for (int i = 0; i < listParagraphfoArray.Count; i++)
            {
                Paragraph newParagraph = CompareParagraphParam(listParagraphfoArray[i]);
                paragraphList.Add(newParagraph);
            }
            Paragraph mergedParagraph = CompareParagraphParam(paragraphList);
            // The per-text paragraphs hold no characters, so take the largest size they carry.
            float maxFontSize = 0;
            // Example: items whose largest characters are 24 and 32 give 32. An item with no
            // paragraphs adds Text3DSetting.FontSize, because its summary keeps the default size.
            for (int i = 0; i < paragraphList.Count; i++)
            {
                if (paragraphList[i].paragraphExtend != null)
                {
                    maxFontSize = Mathf.Max(maxFontSize, paragraphList[i].paragraphExtend.maxFontSize);
                }
            }
            if (maxFontSize != 0)
            {
                mergedParagraph.paragraphExtend.maxFontSize = maxFontSize;
            }
            return mergedParagraph;
        }

        /// <summary>
        /// 比较段属性
        /// </summary>
        /// <param name="listParagraphfo"></param>
        /// <returns></returns>
        private static Paragraph CompareParagraphParam(List<Paragraph> listParagraphfo)
        {
            // A null list returns this new Paragraph with none of the fields below written. A
            // non-null list gets every compared field written.
            Paragraph resultParagraph = new Paragraph();
            TextNumberType textNumberType = TextNumberType.None;
            Justify justify = Justify.Left;
            float fontSize = Text3DSetting.FontSize;
            float paddingLeft = 0.0f;
            float lineSpace = 0.0f;
            float beforeParagraphLineSpacing = 0.0f;
            float afterParagraphLineSpacing = 0.0f;
            int listLevel = 0;
            float measurementsValue = 0;
            SpecialFormat specialFormat = SpecialFormat.None;
            LineSpacingFormat lineSpacingFormat = LineSpacingFormat.None;

            if (listParagraphfo != null)
            {
                // An empty list skips the comparison and reports the defaults, with fontSize still
                // Text3DSetting.FontSize.
                if (listParagraphfo.Count != 0)
                {
                    //第1个段数据基础属性赋值
                    textNumberType = listParagraphfo[0].textNumberInfo.NumberType;
                    justify = listParagraphfo[0].paragraphExtend.justify;
                    paddingLeft = listParagraphfo[0].paragraphExtend.paddingLeft;
                    lineSpace = listParagraphfo[0].paragraphExtend.lineSpacing;
                    beforeParagraphLineSpacing = listParagraphfo[0].paragraphExtend.beforeParagraphLineSpacing;
                    afterParagraphLineSpacing = listParagraphfo[0].paragraphExtend.afterParagraphLineSpacing;

                    //需要取到字体大小的最大值
                    int[] listLevels = new int[listParagraphfo.Count];
                    int listLevelIndex = 0;
                    // listLevels gets one entry per paragraph, starting with the first, and its
                    // minimum becomes the summary level.
                    listLevels[listLevelIndex++] = listParagraphfo[0].textNumberInfo.ListLevel;
                    listLevel = listParagraphfo[0].textNumberInfo.ListLevel;
                    int totalLen = 0;

                    // lines holds the size of every character across all paragraphs, so its
                    // maximum is the largest size used anywhere. Example: sizes 18 and 24 in one
                    // paragraph and 20 in another give totalLen 3 and fontSize 24.
                    for (int i = 0; i < listParagraphfo.Count; i++)
                        totalLen += listParagraphfo[i].charCount;

                    float[] lines = new float[totalLen];

                    for (int j = 0; j < listParagraphfo[0].charCount; ++j)
                        lines[j] = listParagraphfo[0].charInfos[j].richInfo.size;

                    int lineIndex = listParagraphfo[0].charCount;

                    // The result starts from a clone of the first paragraph's extended settings.
                    // Fields compared below are written over it, and the rest keep the first
                    // paragraph's values.
                    resultParagraph.paragraphExtend = (ParagraphExtend)listParagraphfo[0].paragraphExtend.Clone();
                    specialFormat = listParagraphfo[0].paragraphExtend.specialFormatType;
                    lineSpacingFormat = listParagraphfo[0].paragraphExtend.lineSpacingFormat;
                    measurementsValue = listParagraphfo[0].paragraphExtend.measurementsValue;
                    //从第2个段数据开始比较，OfficePPT 中字符也会有格式不一致的情况
                    for (int i = 1; i < listParagraphfo.Count; i++)
                    {
                        // Each property keeps the first paragraph's value while later ones agree
                        // and takes the mixed marker at the first mismatch. The numbering type
                        // falls back to None instead of -1.
                        if (textNumberType != listParagraphfo[i].textNumberInfo.NumberType)
                        {
                            textNumberType = TextNumberType.None;
                        }

                        // Once a value is -1 it stays -1: a mismatch sets -1 again, and a match
                        // leaves it unchanged.
                        if (!IsParagraphParamsEqual(paddingLeft, listParagraphfo[i].paragraphExtend.paddingLeft))
                        {
                            paddingLeft = -1.0f;
                        }
                        else if (IsParagraphParamsEqual(listParagraphfo[i].paragraphExtend.paddingLeft, 0.0f))
                        {
                            paddingLeft = 0;
                        }

                        if (!IsParagraphParamsEqual(beforeParagraphLineSpacing, listParagraphfo[i].paragraphExtend.beforeParagraphLineSpacing))
                        {
                            beforeParagraphLineSpacing = -1.0f;
                        }
                        if (!IsParagraphParamsEqual(afterParagraphLineSpacing, listParagraphfo[i].paragraphExtend.afterParagraphLineSpacing))
                        {
                            afterParagraphLineSpacing = -1.0f;
                        }
                        if (specialFormat != listParagraphfo[i].paragraphExtend.specialFormatType)
                        {
                            specialFormat = (SpecialFormat)(-1);
                        }
                        if (!IsParagraphParamsEqual(measurementsValue, listParagraphfo[i].paragraphExtend.measurementsValue))
                        {
                            measurementsValue = -1.0f;
                        }
                        if (lineSpacingFormat != listParagraphfo[i].paragraphExtend.lineSpacingFormat)
                        {
                            lineSpacingFormat = (LineSpacingFormat)(-1);
                        }

                        if (!IsParagraphParamsEqual(lineSpace, listParagraphfo[i].paragraphExtend.lineSpacing))
                        {
                            lineSpace = -1.0f;
                        }

                        if (justify != listParagraphfo[i].paragraphExtend.justify)
                        {
                            justify = (Justify)(-1);
                        }

                        listLevels[listLevelIndex++] = listParagraphfo[i].textNumberInfo.ListLevel;

                        int charLen = listParagraphfo[i].charCount;

                        for (int j = 0; j < charLen; j++)
                            lines[lineIndex++] = listParagraphfo[i].charInfos[j].richInfo.size;
                    }
                    // The smallest level number is kept; for example, levels 2, 1 and 3 give 1.
                    listLevel = Mathf.Min(listLevels);   //最高的层级

                    // Mathf.Max of an empty array returns 0, so paragraphs without characters
                    // leave fontSize at 0 and maxFontSize is not set below.
                    fontSize = Mathf.Max(lines);
                }

                // The numbering type is written both to textNumberInfo and to paragraphExtend.
                resultParagraph.textNumberInfo.NumberType = textNumberType;
                resultParagraph.paragraphExtend.numberType = textNumberType;
                resultParagraph.textNumberInfo.ListLevel = listLevel;
                resultParagraph.paragraphExtend.justify = justify;
                resultParagraph.paragraphExtend.paddingLeft = paddingLeft;
                resultParagraph.paragraphExtend.specialFormatType = specialFormat;
                resultParagraph.paragraphExtend.measurementsValue = measurementsValue;
                resultParagraph.paragraphExtend.lineSpacingFormat = lineSpacingFormat;
                resultParagraph.paragraphExtend.lineSpacing = lineSpace;
                resultParagraph.paragraphExtend.afterParagraphLineSpacing = afterParagraphLineSpacing;
                resultParagraph.paragraphExtend.beforeParagraphLineSpacing = beforeParagraphLineSpacing;

                //字号最大的值
                if (fontSize != 0)
                {
                    resultParagraph.paragraphExtend.maxFontSize = fontSize;
                }
            }

            return resultParagraph;
        }

        /// <summary>
        /// 判断输入的数值是否相近
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        private static bool IsParagraphParamsEqual(float value1, float value2)
        {
            // The tolerance is 4% of value1, rounded to five decimals, so the test is not
            // symmetric. Example: 10 against 10.41 gives tolerance 0.4 and a difference of 0.41,
            // so they are not equal. 10.41 against 10 gives tolerance 0.4164, so they are equal.
            // With value1 at 0, only an exact 0 matches.
            float round_percent = Math.Abs(value1 * 0.04f);
            float temp_round = (float)Math.Round(round_percent, 5);
            float temp_sub = Math.Abs(value1 - value2);
            if (temp_sub <= temp_round)
                return true;
            return false;
        }
    }
}
