/*
 * Builds the other-unsupported-items part of a parse report for the file named by FileId.
 * GetUnsupportedScrollItem first walks every text box on every page and emits one row for each
 * distinct unsupported underline or strikethrough style in a box. It then adds rows for the
 * elements stored by SetData, keeping only the first head row and the first foot row, and sorts
 * the result by item type, page and property text. HasUnsupportedItem answers the same question
 * without building rows: it checks text styles first, then whether any stored element sits on a
 * page of this file. Row labels come from MultiLanguageManager, and element rows appear only if
 * SetData was called before the report methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriviZo.DataProvider.BaseData;
using GalroRo;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTParse;
using PriviZo.FlyingText3D;
using SylaTec.LO;

namespace EltaTix
{
    /// <summary>
    /// 解析报告 - 不支持的其他图形类
    /// </summary>
    internal class ParseReportOtherItemMgr : ParseReportItemMgrBase<ParseReportOtherItemMgr>
    {
        /// <summary>
        /// Each element pairs a list of instances with one slide item description, and every
        /// instance in the list is reported with that item's type. When null, only the text style
        /// rows are produced.
        /// </summary>
        private List<OtherUnsupportedElement> _otherDataList;
        /// <summary>
        /// Placeholder property text for rows that have no effect details.
        /// </summary>
        private readonly string emptySign = "————";

        public void SetData(List<OtherUnsupportedElement> data)
        {
            // Stores the caller's list reference, so later changes the caller makes to that list
            // show up in the next report.
            _otherDataList = data;
        }

        /// <summary>
        /// 获取不支持的其他图形列表
        /// </summary>
        public List<ParseResultOtherItemData> GetUnsupportedScrollItem()
        {
            // Returns null, not an empty list, when the file cannot be found.
            FileInstance fi = FileManager.Instance.GetFileById(FileId);
            if (fi == null) return null;

            List<ParseResultOtherItemData> output = new List<ParseResultOtherItemData>();
            //判断文本下划线
            for (int index = 0; index < fi.PageCount; index++)
            {
                PageInstance pi = fi.GetPage(index);
                if (pi == null) continue;
                List<BaseInstance> iList = pi.ListItems;
                if (iList == null) continue;

                for (int i = 0; i < iList.Count; i++)
                {
                    BaseInstance instance = iList[i];
                    if (instance == null || !(instance is ItemText)) continue;
                    ItemText itemText = instance as ItemText;
                    // The page number comes from looking up the item's own page within this file,
                    // not from the loop index. Items whose page cannot be found in this file give
                    // a negative index and are skipped.
                    int page = FileManager.Instance.GetPageIndex(fi, FileManager.Instance.GetPage(itemText));
                    if (page < 0) continue;

                    List<CharInfo> charInfo = itemText.GetAllCharInfo();
                    if (charInfo == null) continue;

                    // These lists record the styles already reported for this one text box and are
                    // rebuilt for each box, so each distinct style yields at most one row per box.
                    // Bold and non-bold underlines are tracked apart: ten characters with a dashed
                    // underline give one row, and one bold dashed character adds a second row.
                    List<UnderLineType> multiUnderLines = new List<UnderLineType>();
                    List<UnderLineType> singleUnderLines = new List<UnderLineType>();
                    List<StrikeLineType> strikeLines = new List<StrikeLineType>();

                    for (int j = 0; j < charInfo.Count; j++)
                    {
                        CharInfo info = charInfo[j];
                        if (info == null) continue;

                        if (info.isUnderline)
                        {
                            // An underline type is marked seen before the switch below runs.
                            if (info.isUnderLineBold)
                            {
                                // A type is marked seen before the switch, so even a type the
                                // switch skips (None, plain single line) is not looked at again in
                                // this box. A skipped underline still leaves the character's
                                // strikethrough to be checked.
                                if (multiUnderLines.Contains(info.underLineType))
                                    goto CheckStrike;
                                multiUnderLines.Add(info.underLineType);
                            }
                            else
                            {
                                if (singleUnderLines.Contains(info.underLineType))
                                    goto CheckStrike;
                                singleUnderLines.Add(info.underLineType);
                            }
                            // Each label is the localized underline title, a dash, and then the
                            // style name appended in the switch.
                            string icontent = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_UNDERLINE") + "-";
                            switch (info.underLineType)
                            {
                                // A None underline is not reported, but the same character's
                                // strikethrough is still checked.
                                case UnderLineType.None:
                                    goto CheckStrike;
                                // A plain single solid underline is supported and gets no row.
                                // Only the bold solid underline is reported, as a heavy line.
                                case UnderLineType.Solid:
                                    if (info.isUnderLineBold)
                                    {
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_HeavyLine");
                                    }
                                    else
                                        goto CheckStrike;
                                    break;
                                // Double solid and double wave lines use one label whether or not
                                // they are bold.
                                case UnderLineType.DoubleSolid:
                                    icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_DoubleLine");
                                    break;
                                case UnderLineType.Dash:
                                    if (info.isUnderLineBold)
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_DashHeavyLine");
                                    else
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_DashLine");
                                    break;
                                case UnderLineType.DotDash:
                                    if (info.isUnderLineBold)
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_DotDashHeavyLine");
                                    else
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_DotDashLine");
                                    break;
                                case UnderLineType.DotDotDash:
                                    if (info.isUnderLineBold)
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("UnderLine_DotDotDashHeavyLine");
                                    else
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_DotDotDashLine");
                                    break;
                                case UnderLineType.Dotted:
                                    if (info.isUnderLineBold)
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_DottedHeavyLine");
                                    else
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_DottedLine");
                                    break;
                                case UnderLineType.LongDash:
                                    if (info.isUnderLineBold)
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_DashLongHeavyLine");
                                    else
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_DashLoneLine");
                                    break;
                                case UnderLineType.Wave:
                                    if (info.isUnderLineBold)
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_WavyHeavyLine");
                                    else
                                        icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_WavyLine");
                                    break;
                                case UnderLineType.DoubleWave:
                                    icontent += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Underline_WavyDoubleLine");
                                    break;
                            }
                            // Each underline row holds the text box, a 1-based page number, and an
                            // alternative saying the line will be shown as a single line.
                            ParseResultOtherItemData data = new ParseResultOtherItemData();
                            output.Add(data);
                            data.itemInstance = itemText;
                            data.page = 1 + page;
                            data.property = icontent;
                            data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_ShowAsSingleLine");
                            data.itemType = UnsupportedItemType.Text;
                        }
                        // Reached after an underline row is built and through goto whenever the
                        // underline is skipped, so every character's strikethrough is checked.
                        CheckStrike:
                        if (info.isStrike)
                        {
                            // Once a strike type has been seen in this box, continue moves
                            // straight on to the next character.
                            if (strikeLines.Contains(info.strikeLineType))
                                continue;
                            // The type is recorded before the switch, so None and Single, which
                            // are supported and skipped, are also looked at only once per box.
                            // Only Double produces a row.
                            strikeLines.Add(info.strikeLineType);
                            string sContent = null;
                            switch (info.strikeLineType)
                            {
                                case StrikeLineType.None:
                                case StrikeLineType.Single:
                                    continue;
                                case StrikeLineType.Double:
                                    {
                                        string splitStr = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_STRIKELINE");
                                        sContent = splitStr + "-" + MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Strikethrough_Double");
                                    }
                                    break;
                            }
                            ParseResultOtherItemData data = new ParseResultOtherItemData();
                            output.Add(data);
                            data.itemInstance = itemText;
                            data.page = 1 + page;
                            // Strikethrough rows offer no substitution, unlike underline rows.
                            data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_NoSubstitution");
                            data.property = sContent;
                            data.itemType = UnsupportedItemType.Text;
                        }
                    }
                }
            }

            if (_otherDataList != null)
            {
                // Both flags cover all elements together, so across the whole report only the
                // first head row and the first foot row are kept.
                bool hasAddHead = false;
                bool hasAddFoot = false;
                for (int i = 0; i < _otherDataList.Count; i++)
                {
                    OtherUnsupportedElement element = _otherDataList[i];
                    if (element == null || element.instance == null) continue;
                    for (int j = 0; j < element.instance.Count; j++)
                    {
                        ParseResultOtherItemData data;
                        // TryGetParseResultData returns false only when the instance is not on a
                        // page of this file; those instances add nothing.
                        if (TryGetParseResultData(element.instance[j], element.lOSlideItemData, out data))
                        {
                            if (data.itemType == UnsupportedItemType.Head)
                            {
                                if (hasAddHead)
                                    continue;
                                hasAddHead = true;
                            }
                            else if (data.itemType == UnsupportedItemType.Foot)
                            {
                                if (hasAddFoot)
                                    continue;
                                hasAddFoot = true;
                            }
                            output.Add(data);
                        }
                    }
                }
            }
            // Resort orders rows by type rank, then page, then property. RemoveAll keeps the
            // remaining rows in that order.
            output = Resort(output);
            output.RemoveAll(x => x.page < 1);

            return output;
        }

        /// <summary>
        /// 判断是否有不支持的其他图形
        /// </summary>
        public bool HasUnsupportedItem()
        {
            // An unsupported text style is enough to answer true, before any stored element is
            // looked at.
            if (HasUnsupportedUnderLine())
                return true;
            if (_otherDataList != null)
            {
                for (int i = 0; i < _otherDataList.Count; i++)
                {
                    if (_otherDataList[i] == null) continue;
                    List<BaseInstance> iList = _otherDataList[i].instance;
                    if (iList == null) continue;

                    for (int j = 0; j < iList.Count; j++)
                    {
                        BaseInstance instance = iList[j];
                        if (instance == null) continue;
                        // Any stored element found on a page of this file counts as unsupported,
                        // whatever kind of slide item it describes.
                        int page = FileManager.Instance.GetPageIndex(FileManager.Instance.GetFileById(FileId), FileManager.Instance.GetPage(instance));
                        if (page >= 0)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks every paragraph of every text box and stops at the first character whose underline
        /// or strikethrough style is unsupported.
        /// </summary>
        private bool HasUnsupportedUnderLine()
        {
            if (string.IsNullOrEmpty(FileId))
                return false;

            FileInstance fi = FileManager.Instance.GetFileById(FileId);
            if (fi == null)
                return false;

            for (int i = 0; i < fi.PageCount; i++)
            {
                List<BaseInstance> iList = fi.GetPage(i).ListItems;
                if (iList != null)
                {
                    for (int j = 0; j < iList.Count; j++)
                    {
                        BaseInstance instance = iList[j];
                        if (instance != null && instance is ItemText)
                        {
                            ItemText itemText = instance as ItemText;
                            // Unlike the font manager's check, this loop does not allow for a null
                            // paragraph inside the list.
                            List<Paragraph> pList = itemText?.ParagraphInfo;
                            if (pList != null)
                            {
                                for (int k = 0; k < pList.Count; k++)
                                {
                                    if (HasUnsupportedFont(pList[k].charInfos))
                                        return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Despite its name, this checks underline and strikethrough styles and does not check
        /// fonts.
        /// </summary>
        private bool HasUnsupportedFont(List<CharInfo> charList)
        {
            if (charList != null)
            {
                for (int i = 0; i < charList.Count; i++)
                {
                    // Stops at the first character with an unsupported style; a null list counts
                    // as none.
                    if (HasUnsupportedUnderline(charList[i]))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides with this table: an underline of any type except None or a non-bold Solid is
        /// unsupported. Otherwise a strikethrough of any type except None or Single is unsupported.
        /// For example, a bold solid underline gives true, a plain solid underline with a double
        /// strike gives true, and a plain solid underline with a single strike gives false. These
        /// styles are read from richInfo.
        /// </summary>
        private bool HasUnsupportedUnderline(CharInfo charInfo)
        {
            bool underLine = false;
            if (charInfo.isUnderline)
            {
                switch (charInfo.richInfo.underLineType)
                {
                    case UnderLineType.None:
                        underLine = false;
                        break;
                    case UnderLineType.Solid:
                        if (charInfo.isUnderLineBold)
                        {
                            underLine = true;
                        }
                        else
                            underLine = false;
                        break;
                    default:
                        underLine = true;
                        break;
                }
            }

            // The strikethrough only matters when the underline has not already made the result
            // true.
            if (!underLine)
            {
                if (charInfo.isStrike)
                {
                    switch (charInfo.richInfo.strikeLineType)
                    {
                        case StrikeLineType.None:
                        case StrikeLineType.Single:
                            break;
                        default:
                            underLine = true;
                            break;
                    }
                }
            }
            return underLine;
        }

        /// <summary>
        /// 尝试获取不支持的其他图形解析结果
        /// </summary>
        private bool TryGetParseResultData(BaseInstance instance, LOSlideItemData slideItem, out ParseResultOtherItemData data)
        {
            int page = FileManager.Instance.GetPageIndex(FileManager.Instance.GetFileById(FileId), FileManager.Instance.GetPage(instance));
            if (page < 0)
            {
                data = null;
                return false;
            }

            // Any instance with a valid page yields true from here on. If the slide item matches
            // none of the tested types, the row keeps its default type and null text.
            data = new ParseResultOtherItemData();
            data.itemInstance = instance;
            data.page = 1 + page;
            // Text is tested before shape on purpose: the assignment further down shows that text
            // data converts to shape data. If the shape test came first, text items would be
            // classified as shapes.
            if (slideItem is LOSlideTextData)
            {
                // Text items that are headers or footers are typed as Foot, show the placeholder
                // and are offered as plain text.
                if (LOItemInstanceFactory.IsHeadFoot(slideItem))
                {
                    data.itemType = UnsupportedItemType.Foot;
                    data.property = emptySign;
                    data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_ShowAsText");
                }
                else
                {
                    data.itemType = UnsupportedItemType.Text;
                    LOSlideShapeData tData = slideItem as LOSlideTextData;
                    // When effects are present, the property reads as the localized effect label,
                    // a dash, and a comma-joined list of the effects.
                    if (tData.ImageEffectInfo.hasImageEffect())
                    {
                        string textEffectStr = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TextEffects");
                        data.property = textEffectStr + "-" + GetEffectProperty(tData.ImageEffectInfo);
                    }
                    else
                        data.property = emptySign;
                    data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_NoSubstitution");
                }
            }
            else if (slideItem is LOSlideImageData)
            {
                LOSlideImageData iData = slideItem as LOSlideImageData;
                data.itemType = UnsupportedItemType.Image;
                // Images keep their original appearance, shapes are shown as images, and videos
                // and audio offer no substitution.
                if (iData.ImageEffectInfo.hasImageEffect())
                {
                    string pictureEffectStr = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("PictureEffects");
                    data.property = pictureEffectStr + "-" + GetEffectProperty(iData.ImageEffectInfo);
                }
                else
                    data.property = emptySign;
                data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_ShowAsOriImage");
            }
            else if (slideItem is LOSlideShapeData)
            {
                data.itemType = UnsupportedItemType.Shape;
                LOSlideShapeData shapeData = slideItem as LOSlideShapeData;
                if (shapeData.ImageEffectInfo.hasImageEffect())
                {
                    string shapeEffectStr = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ShapeEffects");
                    data.property = shapeEffectStr + "-" + GetEffectProperty(shapeData.ImageEffectInfo);
                }
                else
                    data.property = emptySign;
                data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_ShowAsImage");
            }
            else if (slideItem is LOSlideVideoData)
            {
                data.itemType = UnsupportedItemType.Video;
                LOSlideVideoData videoData = slideItem as LOSlideVideoData;
                if (videoData.ImageEffectInfo.hasImageEffect())
                {
                    string videoEffectStr = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("VideoEffects");
                    data.property = videoEffectStr + "-" + GetEffectProperty(videoData.ImageEffectInfo);
                }
                else
                    data.property = emptySign;
                data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_NoSubstitution");
            }
            else if (slideItem is LOSlideAudioData)
            {
                data.itemType = UnsupportedItemType.Audio;
                LOSlideAudioData audioData = slideItem as LOSlideAudioData;
                if (audioData.ImageEffectInfo.hasImageEffect())
                {
                    string audioEffectStr = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("PictureEffects");
                    data.property = audioEffectStr + "-" + GetEffectProperty(audioData.ImageEffectInfo);
                }
                else
                    data.property = emptySign;
                data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_NoSubstitution");

            }
            else if (slideItem is LOSlideOLEObjData)
            {
                data.itemType = UnsupportedItemType.OLE;
                data.property = emptySign;
                data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_ShowAsImage");
                LOSlideOLEObjData oleData = slideItem as LOSlideOLEObjData;
                // For OLE objects, the row also records whether the object is shown as an icon.
                data.oleShowIcon = oleData.ShowIcon;
            }
            else if (slideItem is LOSlideChartData)
            {
                // Charts, tables and formulas share the placeholder property and are shown as
                // images.
                data.itemType = UnsupportedItemType.Chart;
                data.property = emptySign;
                data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_ShowAsImage");
            }
            else if (slideItem is LOSlideTableData)
            {
                data.itemType = UnsupportedItemType.Table;
                data.property = emptySign;
                data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_ShowAsImage");
            }
            else if (slideItem is LOSlideFormulaData)
            {
                data.itemType = UnsupportedItemType.Formula;
                data.property = emptySign;
                data.alternative = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_ShowAsImage");
            }

            return true;
        }

        /// <summary>
        /// Joins the localized names of the enabled effects, comma-separated, in a fixed order:
        /// shadow, reflection, glow, soft edges, bevel, 3D rotation. result starts as null and +=
        /// treats null as empty, so shadow plus glow gives "Shadow,Glow". With no flags set, the
        /// result stays null and the caller's label ends in a bare dash.
        /// </summary>
        private string GetEffectProperty(ImageEffectInfo effectInfo)
        {
            string result = null;
            if (effectInfo.hasShadow)
            {
                result += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ShapeEffect_Shadow");
            }
            if (effectInfo.hasReflectionSwitch)
            {
                // A comma is added only when an earlier effect name is already in the text.
                if (!string.IsNullOrEmpty(result))
                    result += ",";
                result += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ShapeEffect_Reflection");
            }
            if (effectInfo.hasGlow)
            {
                if (!string.IsNullOrEmpty(result))
                    result += ",";
                result += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ShapeEffect_Glow");
            }
            if (effectInfo.hasSoftedge)
            {
                if (!string.IsNullOrEmpty(result))
                    result += ",";
                result += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ShapeEffect_SoftEdges");
            }
            if (effectInfo.hasPrism)
            {
                if (!string.IsNullOrEmpty(result))
                    result += ",";
                result += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ShapeEffect_Bevel");
            }
            if (effectInfo.hasShape3dRotation)
            {
                if (!string.IsNullOrEmpty(result))
                    result += ",";
                result += MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ShapeEffect_3DRotation");
            }

            return result;
        }

        /// <summary>
        /// 按照规定进行重排序
        /// </summary>
        private List<ParseResultOtherItemData> Resort(List<ParseResultOtherItemData> sourceList)
        {
            // OrderBy is stable and ranks types from Image (1) to Smartart (12), with any other
            // type last (13). Ties are broken by page, then by property using the default string
            // order, which puts null first. For example, a Text row on page 3 comes after an Image
            // row on page 5.
            if (sourceList == null) return null;
            return sourceList.OrderBy(x =>
            {
                switch (x.itemType)
                {
                    case UnsupportedItemType.Image: return 1;
                    case UnsupportedItemType.Text: return 2;
                    case UnsupportedItemType.Head: return 3;
                    case UnsupportedItemType.Foot: return 4;
                    case UnsupportedItemType.Shape: return 5;
                    case UnsupportedItemType.Video: return 6;
                    case UnsupportedItemType.Audio: return 7;
                    case UnsupportedItemType.Chart: return 8;
                    case UnsupportedItemType.Table: return 9;
                    case UnsupportedItemType.Formula: return 10;
                    case UnsupportedItemType.OLE: return 11;
                    case UnsupportedItemType.Smartart: return 12;
                    default: return 13;
                }
            }).ThenBy(x => x.page).ThenBy(x => x.property).ToList();
        }
    }
}
