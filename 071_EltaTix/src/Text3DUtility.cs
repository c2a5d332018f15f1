/*
 * Static helpers for editing 3D rich text. They read and merge the rich-text tags of the current
 * selection, either from the focused input field or from every text collected by the resolved
 * TextSelection. They also convert letter case in place, map laid-out words to their generated
 * child transforms, and filter which menu-bar functions the selected items support. Other helpers
 * build and place new text items. The only shared mutable state is one drag-create session: its
 * events are wired when it is created and unwired on completion or cancel.
 */
using AIAssistant;
using Autofac;
using BasicOperation;
using PriviZo.Form;
using System;
using System.Collections.Generic;
using System.Linq;
using PriviZo.DataProvider.BaseData;
using DG.Tweening;
using PriviZo.DynamicNumber;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using LitJson;
using GalroRo;
using SylaTec;
using UnityEngine;
using Random = UnityEngine.Random;
using Filling = PriviZo.FlyingText3D.Filling;
using CameraManager = SylaTec.CameraManager;
using FillingTexture = PriviZo.FlyingText3D.FillingTexture;
using FillingType = PriviZo.FlyingText3D.FillingType;
using MathfHelper = BasicOperation.MathfHelper;

namespace EltaTix
{
    /// <summary>
    /// Holds no instance state; every member is static, and the drag-create session field is the
    /// only value kept between calls.
    /// </summary>
    class Text3DUtility
    {
        public static Action onShortcutKeyTextChange;
        public static Action onDlgParagraphTextChange;
        public static Action onClearTextStyle;
     
        /// <summary>
        /// 获取编辑文本的填充属性
        /// </summary>
        public static void GetTextFilling(bool isTextFilling, out Filling filling, out bool getFillingType)
        {
            // Both lists start empty so that, when nothing is selected, the tag loop and the
            // first-character fallback below are simply skipped and the default filling is
            // returned.
            List<CharInfo> selectText = new List<CharInfo>();
            List<RichTagInfo> richTagInfos = new List<RichTagInfo>();
            if (Text3DInputUtility.Instance.isFocus)
            {
                FlyingText3DInput input = Text3DInputUtility.Instance.input;
                // In focus mode only the characters between anchor and focus are considered, and
                // the tags come from that selection.
                selectText = ParagraphHelper.GetRangeCharInfos(input.ParagraphInfo, input.selectionAnchorPosition, input.selectionFocusPosition);
                richTagInfos = SelectionRichEffect.GetSelectedTextRichTag(TextInfo.ParseTextInfo(input), input);
            }
            else
            {
                TextSelection textSelection = DependencyInjection.Container.Resolve<TextSelection>();
                Dictionary<BaseInstance, List<ItemText>> editItemTexts = textSelection.CollectEditItemText();
                // Outside focus mode the tags are the intersection across all edited texts, so a
                // tag only survives when every text carries it with the same value.
                richTagInfos = GetMultiItemTextSameRichTag(editItemTexts);
                       for(int i=0;i<editItemTexts.Count;i++)
                {
                    KeyValuePair<BaseInstance, List<ItemText>> item = editItemTexts.ElementAt(i);
                    for(int j=0;j<item.Value.Count;j++)
                    {
                        if(item.Value[j]!=null)
                        {
                            // Every character of each non-null text is gathered, so the fallback
                            // below reads the first character of the first text in dictionary
                            // order.
                            selectText.AddRange(ParagraphHelper.GetRangeCharInfos(item.Value[j].ParagraphInfo, 0, item.Value[j].Text.Length));
                        }
                    }
                }
            }
            // TrueColor is the default fill type. It holds whenever neither a parsable fill-type
            // tag nor a selected character supplies one.
            filling = new Filling();
            filling.fillingType = FillingType.TrueColor;
            // These flags record which parts came from tags, so that only the missing parts are
            // later taken from the first selected character.
            getFillingType = false;
            bool getColor = false;
            bool getGradientColor = false;
            bool getTexture = false;
            for (int i = 0; i < richTagInfos.Count; i++)
            {
                // The flag picks between the body tags (Color, GradientColor, Texture, FillType)
                // and the outline tags (OutlineColor, EdgeGradientColor, EdgeTexture,
                // EdgeFillType). Both groups fill the same Filling fields.
                if (isTextFilling)
                {
                    if (richTagInfos[i].tagType == RichTextTagType.Color)
                    {
                        filling.color = ColorTool.HexToColor(richTagInfos[i].tagValue);
                        getColor = true;
                    }
                    else if (richTagInfos[i].tagType == RichTextTagType.GradientColor)
                    {
                        filling.gradientColor = JsonUtility.FromJson<PriviZo.FlyingText3D.GradientColor>(richTagInfos[i].tagValue);
                        getGradientColor = true;
                    }
                    else if (richTagInfos[i].tagType == RichTextTagType.Texture)
                    {
                        filling.texture = JsonUtility.FromJson<FillingTexture>(richTagInfos[i].tagValue);
                        getTexture = true;
                    }
                    else if (richTagInfos[i].tagType == RichTextTagType.FillType)
                    {
                        int fillingType;
                        // A fill-type value that does not parse as an integer is ignored, so
                        // getFillingType stays false and the type falls back to the character's
                        // value. For example, a tag value of "2" is cast to (FillingType)2.
                        if (int.TryParse(richTagInfos[i].tagValue, out fillingType))
                        {
                            filling.fillingType = (FillingType)fillingType;
                            getFillingType = true;
                        }
                    }
                }
                else
                {
                    if (richTagInfos[i].tagType == RichTextTagType.OutlineColor)
                    {
                        filling.color = ColorTool.HexToColor(richTagInfos[i].tagValue);
                        getColor = true;
                    }
                    else if (richTagInfos[i].tagType == RichTextTagType.EdgeGradientColor)
                    {
                        filling.gradientColor = JsonUtility.FromJson<PriviZo.FlyingText3D.GradientColor>(richTagInfos[i].tagValue);
                        getGradientColor = true;
                    }
                    else if (richTagInfos[i].tagType == RichTextTagType.EdgeTexture)
                    {
                        filling.texture = JsonUtility.FromJson<FillingTexture>(richTagInfos[i].tagValue);
                        getTexture = true;
                    }
                    else if (richTagInfos[i].tagType == RichTextTagType.EdgeFillType)
                    {
                        int fillingType;
                        if (int.TryParse(richTagInfos[i].tagValue, out fillingType))
                        {
                            filling.fillingType = (FillingType)fillingType;
                            getFillingType = true;
                        }
                    }
                }
            }
            // Tag values win over character values. For example, a Color tag but no FillType tag
            // gives the tag's color and the first character's fill type, gradient and texture.
            if (selectText.Count > 0)
            {
                // Only the first selected character is consulted; the rest of the selection does
                // not affect the fallback.
                Filling textFilling = isTextFilling ? selectText[0].richInfo.textFilling : selectText[0].richInfo.outlineFilling;
                if (!getFillingType)
                {
                    filling.fillingType = textFilling.fillingType;
                }
                if (!getColor)
                {
                    filling.color = textFilling.color;
                }
                if (!getGradientColor)
                {
                    filling.gradientColor = textFilling.gradientColor;
                }
                if (!getTexture)
                {
                    filling.texture = textFilling.texture;
                }
            }
        }

        /// <summary>
        /// 获取多个文本共有的富文本标签
        /// </summary>
        internal static List<RichTagInfo> GetMultiItemTextSameRichTag(Dictionary<BaseInstance, List<ItemText>> items)
        {
            // The list stays null until the first non-null ItemText is seen.
            // GetItemTextSameTagInfo uses that null to seed the list rather than intersect it.
            List<RichTagInfo> richTagInfos = null;
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var textItemArr = items.ElementAt(i).Value;
                    for (int j = 0; j < textItemArr.Count; j++)
                    {
                        ItemText itemText = textItemArr[j];
                        if (itemText != null)
                        {
                            GetItemTextSameTagInfo(itemText, ref richTagInfos);
                        }
                    }
                }
            }

            // Null or empty input, or input holding only null texts, yields an empty list rather
            // than null.
            if (richTagInfos == null)
            {
                richTagInfos = new List<RichTagInfo>();
            }
            return richTagInfos;
        }

        /// <summary> 多个text中第一个字符是否有跟tagType一致的富文本 </summary>
        internal static bool MultiItemTextFirstCharHasRichValue(Dictionary<BaseInstance, List<ItemText>> items, RichTextTagType tagType, string tagValue)
        {
            // Returns true as soon as any one text matches; returns false for null input or when
            // no text matches.
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var textItemArr = items.ElementAt(i).Value;
                    for (int j = 0; j < textItemArr.Count; j++)
                    {
                        ItemText itemText = textItemArr[j];
                        if (itemText != null)
                        {
                            List<CharInfo> charInfos;
                            FlyingText3DInput input = itemText.Root?.GetComponent<FlyingText3DInput>();
                            // A text whose own input field is focused is checked on its current
                            // selection; otherwise its whole text range is used.
                            if (input != null && input.IsFocus)
                            {
                                charInfos = ParagraphHelper.GetRangeCharInfos(input.ParagraphInfo, input.selectionAnchorPosition, input.selectionFocusPosition);
                            }
                            else
                            {
                                charInfos = ParagraphHelper.GetRangeCharInfos(itemText.ParagraphInfo, 0, itemText.Text.Length);
                            }
                            // When the range has no characters, such as a collapsed selection or
                            // empty text, the item-level rich info is checked instead of a
                            // character's.
                            if (charInfos == null || charInfos.Count == 0)
                            {
                                List<RichTagInfo> richTagInfo = itemText.RichInfo.ConvertToRichInfo();
                                if (richTagInfo.Count(x => x.tagType == tagType && x.tagValue == tagValue) > 0)
                                {
                                    return true;
                                }
                            }
                            else if(charInfos.Count > 0)
                            {
                                // Only the first character of the range decides the match; both
                                // tag type and tag value must be equal.
                                List<RichTagInfo> richInfos = charInfos[0].richInfo.ConvertToRichInfo();
                                if (richInfos.Count(x => x.tagType == tagType && x.tagValue == tagValue) > 0)
                                {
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
        /// 设置手柄是否可见
        /// </summary>
        internal static void SetEnableGizmos(bool enable)
        {
            // Gizmo visibility and move stepping are switched together with the input's state, so
            // hiding handles also freezes editing feedback.
            EasyGizmoManager.Instance.SetMoveStepActive(enable);
            EasyGizmoManager.Instance.ShowGizmo(enable);

            if (Text3DInputUtility.Instance.isFocus)
            {
                // A disabled state pauses keyboard input and hides the selection highlight and
                // caret of the focused field; nothing changes when no field is focused.
                Text3DInputUtility.Instance.input.isPauseInput = !enable;
                Text3DInputUtility.Instance.input.SetHighlightActive(enable);
                Text3DInputUtility.Instance.input.SetCaretActive(enable);
            }
        }

        internal static ItemText CreateTextByTight(string textStr, List<Paragraph> listParagraphInfo, TextInfo textInfo)
        {
            textInfo.textDirection = TextDirection.Horizontal;
            textInfo.text = textStr;
            // Paragraph numbering is refreshed before the paragraphs are attached to the TextInfo,
            // so the new item is built from renumbered data.
            ParagraphHelper.UpdateTextNumber(listParagraphInfo);
            // An EffectError background forces word adaption and unlimited line width with zero
            // text width. Any other background keeps the incoming adaption and width.
            textInfo.textAdaption = textInfo.effectBackTypeEnum == (int)EffectBackGround.EffectBackTypeEnum.EffectError ? TextAdaption.AdaptionByWord : textInfo.textAdaption;
            // A 680 layout limit is applied while the item is built; it is cleared again once
            // layout has run.
            textInfo.maxWidth = 680;
            textInfo.isInfinityLineWidth = textInfo.effectBackTypeEnum == (int)EffectBackGround.EffectBackTypeEnum.EffectError;
            textInfo.textWidth = textInfo.isInfinityLineWidth ? 0 : textInfo.textWidth;
            textInfo.paragraphInfo = listParagraphInfo;
            ItemText itemText = new ItemText();
            itemText.SetTextInfo(textInfo);

            // The item is added to the current page of the current file and then moved by
            // ItemHelper.AdaptionPosition, which is given the page's item list.
            FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemText);
            ItemHelper.AdaptionPosition(itemText, FileManager.Instance.CurrentFile.CurrentPage.ListItems);
            TextObjectInfo textObjectInfo = itemText.TransModel.GetComponentInChildren<TextObjectInfo>();
            // Unlimited width is kept only for an EffectError item that laid out on fewer than two
            // lines, or that has no TextObjectInfo. For example, an EffectError text wrapped onto
            // 3 lines becomes width-limited, while a normal text is always width-limited.
            if (textObjectInfo != null && textObjectInfo.lineInfos.Count >= 2 ||
                textInfo.effectBackTypeEnum != (int)EffectBackGround.EffectBackTypeEnum.EffectError)
            {
                itemText.IsInfinityLineWidth = false;
            }
            else
            {
                //兼容不包含infinity属性cfg文件.只有单行时不折行
                itemText.IsInfinityLineWidth = true;
            }
            // When the measured width is about zero, the item takes its current MaxWidth as its
            // width. This must run before MaxWidth is cleared on the next step.
            if (textObjectInfo != null && Mathf.Approximately(textObjectInfo.realWidth, 0))
            {
                itemText.Width = itemText.MaxWidth;
            }

            // Clearing MaxWidth after layout removes the temporary limit from the returned item.
            itemText.MaxWidth = 0;


            return itemText;
        }

        /// <summary>
        /// Places the target where the ray through the screen point meets a plane facing the
        /// camera's forward direction. That plane passes through the point distance units ahead of
        /// the viewport centre. The target is then given the camera's rotation.
        /// </summary>
        internal static void LocationBySelectBox( Transform target, Vector2 screenPosition , float distance )
        {
            // A null target is logged at info level and the method returns without moving
            // anything.
            if (target == null)
            {
                LogHelper.Log($"Location target is null.", LogHelper.LogType.Info);
                return;
            }
            Vector3 positon = new Vector3(screenPosition.x, screenPosition.y, 0);
            Vector3 viewPosition = Vector3.zero;
            Ray ray = CameraManager.MainCamera.ScreenPointToRay(positon);
            MathfHelper.CalPlaneLineIntersectPoint(CameraManager.MainCamera.transform.forward, CameraManager.MainCamera.ViewportToWorldPoint( new Vector3( 0.5f, 0.5f, distance ) ), ray.direction, ray.origin, out viewPosition);
            target.position = viewPosition;
            Quaternion quaternion = CameraManager.MainCamera.transform.rotation;
            target.rotation = quaternion;
        }

        /// <summary>
        /// Matches on tag type only, ignoring tag value; a null list gives false.
        /// </summary>
        internal static bool HaveTheTag(List<RichTagInfo> tagInfos, RichTextTagType checkTagType)
        {
            if(tagInfos!=null)
            {
                for (int i = 0; i < tagInfos.Count; i++)
                {
                    if(tagInfos[i].tagType==checkTagType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal static void SetFormTagChange(RichTextTagType tagType, Dictionary<BaseInstance, List<ItemText>> editItemTexts)
        {
            // Only entries keyed by an ItemFormComp are touched; other instances in the dictionary
            // are skipped.
            for (int i = 0; i < editItemTexts.Count; i++)
            {
                KeyValuePair<BaseInstance, List<ItemText>> item = editItemTexts.ElementAt(i);
                if (item.Key != null && item.Key is ItemFormComp)
                {
                    ItemFormComp itemForm = item.Key as ItemFormComp;
                    // Resetting styles (tagType None) while an input field is focused clears only
                    // the bold, italic and color flags of the listed cells. The table's own
                    // selection type is left unchanged.
                    if (tagType == RichTextTagType.None && Text3DInputUtility.Instance.isFocus)
                    {//如果是重置样式.则要判断输入框是否生效此时即使表格有选中则不改变表格选中的类型
                        for (int j = 0; j < item.Value.Count; j++)
                        {
                            // ColID and RowId are one-based: ColID selects the column list and
                            // RowId the cell within it. For example, ColID 2 and RowId 3 read
                            // column index 1, cell index 2.
                            CellData cellData = itemForm.itemDataForm.VerticalContentDataList[item.Value[j].ColID - 1]
                                .FormCellDataList[item.Value[j].RowId - 1];
                            cellData.IsSetTextBoldFormat = false;
                            cellData.IsSetTextItalicFormat = false;
                            cellData.IsSetTextColor = false;
                        }
                    }
                    else
                    {
                        // Every other case, including a reset with no focused field, is delegated
                        // to the form component with the tag type.
                        itemForm.ChangetSelectedFormItemTextProperty(tagType);
                    }
                }
            }
        }

        /// <summary> 收集所有单词对应的GameObject </summary>
        internal static Dictionary<WordInfo, List<Transform>> CollectWordsGameObject(TextObjectInfo textObjectInfo)
        {
            var dic = new Dictionary<WordInfo, List<Transform>>();
            // Only split-word text objects are mapped; otherwise, or when TextRoot is missing, the
            // result is empty.
            if (textObjectInfo.splitWord)
            {
                Transform root = textObjectInfo.transform.Find("TextRoot");
                if (root != null)
                {
                    Transform charRoot = root.Find("CharRoot");
                    Transform nonCharRoot = root.Find("NonCharRoot");
                    Transform effectRoot = root.Find("EffectRoot");
                    //若有下划线字符、删除线或者带超链接,需要显示下划线字符
                    int charChildIndex = 0;
                    int nonCharChildIndex = 0;
                    int effectChildIndex = 0;
                    for (int i = 0; i < textObjectInfo.lineInfos.Count; i++)
                    {
                        LineInfo lineInfo = textObjectInfo.lineInfos[i];
                        //先收集这一行所有有效单词
                        int maxIndex = int.MaxValue;
                        // Scans backwards for the last word that is not a trailing space or
                        // newline. For example, in the line "ab␠␠\n" the search stops at 'b',
                        // giving maxIndex 1, so the two trailing spaces get no effect objects.
                        for (int j = lineInfo.wordInfos.Count - 1; j >= 0; j--)
                        {
                            WordInfo wordInfo = lineInfo.wordInfos[j];
                            // Non-character words count as content, so a line ending with one
                            // keeps effects on all of its spaces.
                            if (wordInfo.charType != CharType.Char || (wordInfo.character != ' ' && wordInfo.character != '\n'))
                            {
                                maxIndex = j;
                                break;
                            }
                        }
                        for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                        {
                            WordInfo wordInfo = lineInfo.wordInfos[j];
                            List<Transform> child = new List<Transform>();
                            if (wordInfo.charType == CharType.Char)
                            {
                                // A character owns a mesh child only when its glyph can be meshed
                                // and has vertices, so spaces and empty glyphs consume no CharRoot
                                // child.
                                if (GenerateText.IsCanCreateMesh(wordInfo.character) && wordInfo.glyphData.verticeCount > 0)
                                {
                                    child.Add(charRoot.GetChild(charChildIndex));
                                    charChildIndex++;
                                }
                                //需要显示占位字符
                                if (j <= maxIndex && wordInfo.character != '\n')
                                {
                                    //非Position类型需要模拟效果(下划线、删除线等)
                                    var effectCount = GetWordEffectCount(wordInfo);
                                    for (int k = 0; k < effectCount; k++)
                                    {
                                        child.Add(effectRoot.GetChild(effectChildIndex));
                                        effectChildIndex++;
                                    }
                                }
                            }
                            else
                            {
                                // Each non-character word consumes exactly one NonCharRoot child.
                                child.Add(nonCharRoot.GetChild(nonCharChildIndex));
                                nonCharChildIndex++;
                            }
                            // Words with no generated object, such as a plain trailing space, are
                            // left out of the dictionary.
                            if (child.Count > 0)
                            {
                                dic[wordInfo] = child;
                            }
                        }
                    }
                }
            }
            return dic;
        }

        /// <summary> 获取会生成对象(字符、效果或非字符)的WordInfo </summary>
        internal static List<WordInfo> GetWordInfoWithoutCanGenerate(TextObjectInfo textObjectInfo)
        {
            List<WordInfo> res = new List<WordInfo>();
            for (int i = 0; i < textObjectInfo.lineInfos.Count; i++)
            {
                LineInfo lineInfo = textObjectInfo.lineInfos[i];
                //先收集这一行所有有效单词
                int maxIndex = int.MaxValue;
                for (int j = lineInfo.wordInfos.Count - 1; j >= 0; j--)
                {
                    WordInfo wordInfo = lineInfo.wordInfos[j];
                    if (wordInfo.charType != CharType.Char || (wordInfo.character != ' ' && wordInfo.character != '\n'))
                    {
                        maxIndex = j;
                        break;
                    }
                }
                for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                {
                    WordInfo wordInfo = lineInfo.wordInfos[j];
                    if (wordInfo.charType == CharType.Char)
                    {
                        if (GenerateText.IsCanCreateMesh(wordInfo.character) && wordInfo.glyphData.verticeCount > 0)
                        {
                            res.Add(wordInfo);
                        }
                        //需要显示占位字符
                        if (j <= maxIndex && wordInfo.character != '\n')
                        {
                            //非Position类型需要模拟效果(下划线、删除线等)
                            var effectCount = GetWordEffectCount(wordInfo);
                            // The IndexOf check stops a word from being added twice when it has
                            // both a mesh and effects.
                            if (effectCount > 0 && res.IndexOf(wordInfo) < 0)
                            {
                                res.Add(wordInfo);
                            }
                        }
                    }
                    else
                    {
                        res.Add(wordInfo);
                    }
                }
            }
            return res;
        }

        /// <summary> 获取选中文本支持的菜单栏功能 </summary>
        internal static List<TextMenuBarSupport> GetMenuBarSupportFunc(Dictionary<BaseInstance, List<ItemText>> items)
        {
            // Null or empty input returns null, not an empty list.
            List<TextMenuBarSupport> supports = null;
            if (items != null && items.Count > 0)
            {
                // The list starts with every enum value, and each item removes what its kind does
                // not support. Removals accumulate, so the result keeps only the functions every
                // selected item allows.
                supports = new List<TextMenuBarSupport>();
                var arr = Enum.GetValues(typeof(TextMenuBarSupport));
                foreach (var item in arr)
                {
                    supports.Add((TextMenuBarSupport)item);
                }
                foreach (var item in items)
                {
                    //特殊node
                    if (item.Key is ItemDynamicNumber)
                    {
                        RemoveType(supports, TextMenuBarSupport.Direction);
                        RemoveType(supports, TextMenuBarSupport.Kerning);
                        RemoveType(supports, TextMenuBarSupport.Case);
                        RemoveType(supports, TextMenuBarSupport.LeftAlign);
                        RemoveType(supports, TextMenuBarSupport.CenterAlign);
                        RemoveType(supports, TextMenuBarSupport.RightAlign);
                        RemoveType(supports, TextMenuBarSupport.BlockAlign);
                        RemoveType(supports, TextMenuBarSupport.StretchAlign);
                        RemoveType(supports, TextMenuBarSupport.ItemMark);
                        RemoveType(supports, TextMenuBarSupport.ItemIdentifier);
                        RemoveType(supports, TextMenuBarSupport.LineSpacing);
                        RemoveType(supports, TextMenuBarSupport.DecreaseIndent);
                        RemoveType(supports, TextMenuBarSupport.IncreaseIndent);
                    }
                    //备注
                    else if (item.Key is NoteModel || item.Key is NoteNarrowModel)
                    {
                        RemoveType(supports, TextMenuBarSupport.Font);
                        RemoveType(supports, TextMenuBarSupport.Direction);
                        RemoveType(supports, TextMenuBarSupport.Shadow);
                        RemoveType(supports, TextMenuBarSupport.Strike);
                        RemoveType(supports, TextMenuBarSupport.Kerning);
                        RemoveType(supports, TextMenuBarSupport.Case);
                        RemoveType(supports, TextMenuBarSupport.Color);
                        RemoveType(supports, TextMenuBarSupport.ClearStyle);
                        RemoveType(supports, TextMenuBarSupport.Underline);

                        RemoveType(supports, TextMenuBarSupport.LeftAlign);
                        RemoveType(supports, TextMenuBarSupport.CenterAlign);
                        RemoveType(supports, TextMenuBarSupport.RightAlign);
                        RemoveType(supports, TextMenuBarSupport.BlockAlign);
                        RemoveType(supports, TextMenuBarSupport.StretchAlign);

                        RemoveType(supports, TextMenuBarSupport.ItemMark);
                        RemoveType(supports, TextMenuBarSupport.ItemIdentifier);
                        RemoveType(supports, TextMenuBarSupport.LineSpacing);
                        RemoveType(supports, TextMenuBarSupport.DecreaseIndent);
                        RemoveType(supports, TextMenuBarSupport.IncreaseIndent);
                    }
                }
            }
            return supports;
        }
        private static void RemoveType(List<TextMenuBarSupport> supports, TextMenuBarSupport type)
        {
            // Removing a value that is absent is harmless, because the list may already have lost
            // it to an earlier item.
            if (supports.Contains(type))
            {
                supports.Remove(type);
            }
        }

        /// <summary>
        /// Counts the EffectRoot children a word owns, from 0 to 3. Underline and hyperlink share
        /// one child, strike adds one, and shadow adds one only for a meshable glyph. For example,
        /// underline plus hyperlink plus strike gives 2.
        /// </summary>
        private static int GetWordEffectCount(WordInfo wordInfo)
        {
            if (wordInfo == null)
            {
                return 0;
            }
            int effectCount = 0;
            if (wordInfo.isUnderline || wordInfo.hasHyperlink)
            {
                effectCount++;
            }
            if (wordInfo.isStrike)
            {
                effectCount++;
            }
            if (wordInfo.isShadow && GenerateText.IsCanCreateMesh(wordInfo.character) && wordInfo.glyphData.verticeCount > 0)
            {
                effectCount++;
            }
            return effectCount;
        }

        /// <summary> 修改大小写格式 </summary>
        internal static void SetCaseValue(RichTextChangeCaseType value, Dictionary<BaseInstance, List<ItemText>> editItemTexts)
        {
            // A focused input field changes only its selected range; otherwise the whole text of
            // each non-null edited item is converted.
            if (Text3DInputUtility.Instance.isFocus)
            {
                ChangeCaseValueInInputMode(value);
            }
            else
            {
                for (int index = 0; index < editItemTexts.Count; index++)
                {
                    var itemKv = editItemTexts.ElementAt(index);

                    foreach (var itemText in itemKv.Value)
                    {
                        if (itemText == null) { continue; }
                        ChangeCaseValueInNormalMode(value, itemText);
                    }
                }
            }
        }
        private static void ChangeCaseValueInInputMode(RichTextChangeCaseType value)
        {

            FlyingText3DInput input = Text3DInputUtility.Instance.input;
            //获取选中文字str
            string text = input.text;
            int selectionPoint = input.selectionAnchorPosition;
            int currentPoint = input.selectionFocusPosition;
            // Anchor and focus are ordered first, so a backwards selection such as anchor 7 and
            // focus 3 becomes range 3 to 7.
            if (selectionPoint > currentPoint)
            {
                int temp = selectionPoint;
                selectionPoint = currentPoint;
                currentPoint = temp;
            }
            //处理
            string selectText = ChangeCase(value, text.Substring(selectionPoint, currentPoint - selectionPoint));

            //将处理后的结果拷贝到text
            selectText = CopyTextByRange(selectText, text, selectionPoint, currentPoint);


            int index = 0;
            // Characters are written back paragraph by paragraph, assuming the paragraphs hold the
            // text's characters in order. Writing stops with an info log once the text runs out.
            for (int i = 0; i < input.ParagraphInfo.Count; i++)
            {
                var paragraph = input.ParagraphInfo[i];
                for (int j = 0; j < paragraph.charCount; j++)
                {
                    if (selectText.Length <= index)
                    {
                        LogHelper.Log($"Update text can't match.", LogHelper.LogType.Info);
                        break;
                    }
                    paragraph.charInfos[j].charStr = selectText[index++];
                }
            }
        }
        private static void ChangeCaseValueInNormalMode(RichTextChangeCaseType value, ItemText itemText)
        {
            // Converts the item's whole text, then copies it character by character into the
            // paragraphs before setting the Text property.
            string text = ChangeCase(value, itemText.Text);

            int index = 0;
            foreach (var paragraph in itemText.ParagraphInfo)
            {
                // The paragraphs' total charCount must not exceed the converted text's length, or
                // the indexing throws.
                for (int j = 0; j < paragraph.charCount; j++)
                {
                    paragraph.charInfos[j].charStr = text[index++];
                }
            }
            itemText.Text = text;
        }

        /// <summary>
        /// Returns an empty string for null or empty input; a case value not handled below also
        /// gives an empty string.
        /// </summary>
        private static string ChangeCase(RichTextChangeCaseType value, string text)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(text))
            {
                switch (value)
                {
                    // Sentences end at '.', '?', '!' or a newline, and each terminator is appended
                    // after its sentence. For example, "hi THERE. ok" becomes "Hi there. Ok".
                    case RichTextChangeCaseType.SentenceInitialUpper:
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            int sentenceStartIndex = 0;
                            for (int i = 0; i < text.Length; i++)
                            {
                                if (text[i] == '.' || text[i] == '?' || text[i] == '!' || text[i] == '\n')
                                {
                                    DoSentenceInitialUpper(text, sb, sentenceStartIndex, i);
                                    sentenceStartIndex = i + 1;
                                    sb.Append(text[i]);
                                }
                            }
                            // Text after the last terminator is converted as a final sentence;
                            // nothing is added when the text ends on a terminator.
                            if (sentenceStartIndex < text.Length)
                            {
                                DoSentenceInitialUpper(text, sb, sentenceStartIndex, text.Length);
                            }
                            result = sb.ToString();
                        }
                        break;
                    case RichTextChangeCaseType.SentenceLower:
                        result = text.ToLower();
                        break;
                    case RichTextChangeCaseType.SentenceUpper:
                        result = text.ToUpper();
                        break;
                    case RichTextChangeCaseType.WordInitialUpper:
                        // Lowercases first so that ToTitleCase, which uses the current culture,
                        // also lowers existing capitals. The loop then capitalises the letter
                        // after an apostrophe or hyphen, so "rock-n-roll" ends as "Rock-N-Roll".
                        char[] charArray = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower()).ToCharArray();
                        for (int k = 0; k + 1 < charArray.Length; k++)
                        {
                            if (charArray[k].Equals('\'') || charArray[k].Equals('-'))
                            {
                                charArray[k + 1] = char.ToUpper(charArray[k + 1]);
                            }
                        }
                        result = new string(charArray);
                        break;
                    // Swaps the case of each letter and copies other characters as they are. For
                    // example, "aB1" becomes "Ab1".
                    case RichTextChangeCaseType.CaseSwitch:
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            var charArray1 = text.ToCharArray();
                            foreach (var item in charArray1)
                            {
                                if (char.IsLower(item))
                                    sb.Append(char.ToUpper(item));
                                else if (char.IsUpper(item))
                                    sb.Append(char.ToLower(item));
                                else
                                    sb.Append(item);
                            }
                            result = sb.ToString();
                        }
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Appends text[start..i) with its first non-space character upper-cased and the rest
        /// lower-cased; leading spaces are kept. A range of only spaces is appended unchanged.
        /// </summary>
        private static void DoSentenceInitialUpper(string text, System.Text.StringBuilder sb, int sentenceStartIndex, int i)
        {
            bool suceed = false;
            for (int j = sentenceStartIndex; j < i; j++)
            {
                if (text[j] != ' ')
                {
                    if (j > sentenceStartIndex)
                    {
                        sb.Append(text.Substring(sentenceStartIndex, j - sentenceStartIndex).ToLower());
                    }
                    sb.Append(char.ToUpper(text[j]));
                    if (j + 1 < i)
                    {
                        sb.Append(text.Substring(j + 1, i - j - 1).ToLower());
                    }
                    suceed = true;
                    break;
                }
            }
            if (!suceed && sentenceStartIndex != i)
            {
                sb.Append(text.Substring(sentenceStartIndex, i - sentenceStartIndex));
            }
        }
        /// <summary>
        /// Replaces copyToText[start..end) with copyText. For example, "XY" into "abcdef" over 2 to
        /// 4 gives "abXYef". An empty or reversed range returns copyToText unchanged.
        /// </summary>
        private static string CopyTextByRange(string copyText, string copyToText, int rangeStartIndex, int rangeEndIndex)
        {
            if (rangeStartIndex >= rangeEndIndex)
            {
                return copyToText;
            }
            // An out-of-range index throws inside Substring; the error is logged and the original
            // text is returned.
            try
            {
                string rangeBeforeText = rangeStartIndex == 0 ? string.Empty : copyToText.Substring(0, rangeStartIndex);
                string rangeBehindText = rangeEndIndex >= copyToText.Length ? string.Empty : copyToText.Substring(rangeEndIndex, copyToText.Length - rangeEndIndex);
                return string.Format("{0}{1}{2}", rangeBeforeText, copyText, rangeBehindText);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
                return copyToText;
            }
        }

        /// <summary>
        /// Intersects richTagInfos with this text's tags by type and value. The first call adopts
        /// this text's list as the running result.
        /// </summary>
        private static void GetItemTextSameTagInfo(ItemText itemText, ref List<RichTagInfo> richTagInfos)
        {
            List<RichTagInfo> originalRichTagInfos;
            var input = itemText.Root?.GetComponent<FlyingText3DInput>();
            if (input != null && input.IsFocus)
            {
                // A focused input contributes the tags of its selection; an unfocused text
                // contributes the tags of the whole text.
                originalRichTagInfos = SelectionRichEffect.GetSelectedTextRichTag(TextInfo.ParseTextInfo(input), input);
            }
            else
            {
                originalRichTagInfos = SelectionRichEffect.GetSelectedTextRichTag(TextInfo.ParseTextInfo(itemText), null);
            }
            if (richTagInfos == null)
            {
                richTagInfos = originalRichTagInfos;
            }
            else
            {
                // A tag survives only if this text has the same type with the same value. For
                // example, running [Color #F00, Bold] against [Color #0F0, Bold] leaves [Bold].
                for (int i = 0; i < richTagInfos.Count; i++)
                {
                    bool hasSameTag = false;
                    for (int j = 0; j < originalRichTagInfos.Count; j++)
                    {
                        if (originalRichTagInfos[j].tagType == richTagInfos[i].tagType)
                        {
                            hasSameTag = true;
                            if (originalRichTagInfos[j].tagValue != richTagInfos[i].tagValue)
                            { //有相同的tagType,但是值不一样
                                richTagInfos.RemoveAt(i);
                                // The index steps back after each removal so the element shifted
                                // into slot i is still checked.
                                i--;
                            }
                            break;
                        }
                    }
                    if (!hasSameTag)
                    {
                        richTagInfos.RemoveAt(i);
                        i--;
                    }
                    // The loop stops once nothing is left to intersect.
                    if (richTagInfos.Count == 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 文本大小
        /// </summary>
        public static Vector3 GetTextSize(TextObjectInfo textInfo, Transform textItemTransfrom)
        {
            // The size comes from the item's BoxCollider rather than from the TextObjectInfo
            // argument.
            BoxCollider boxCollider = textItemTransfrom.GetComponent<BoxCollider>();
            if (boxCollider != null)
            {
                var size = boxCollider.size;
                //需乘物体缩放系数
                size.x *= textItemTransfrom.lossyScale.x;
                size.y *= textItemTransfrom.lossyScale.y;
                return size;
            }
            // With no BoxCollider the result is the zero vector.
            return Vector2.zero;
        }

        public static bool IsCanAutoAdjustBorder(ItemText itemText)
        {
            // The border can adjust automatically only when some adaption mode is on and the text
            // is top-aligned.
            return itemText.TextAdaption != TextAdaption.NoAdaption && itemText.VerticalAlign == VerticalAlign.Upper;
        }

        #region drag create text

        /// <summary>
        /// The one active drag-create session, or null when none is running; at most one session
        /// exists at a time.
        /// </summary>
        private static DragCreateText _dragCreateText = null;

        /// <summary>
        /// Acts as a toggle. Asking again for the running direction cancels the session, while
        /// another direction replaces it with a new session.
        /// </summary>
        public static void CreateTextByDirection(TextDirection direction)
        {
            if (_dragCreateText != null)
            {
                if (_dragCreateText.TextDirection == direction)
                {
                    OnCancelDragCreateText();
                }
                else
                {
                    OnCancelDragCreateText();
                    CreateDragText(direction);
                }
            }
            else
            {
                CreateDragText(direction);
            }
        }

        /// <summary>
        /// Unsubscribes both handlers before Release so the released session cannot call back here.
        /// Clearing the field lets CreateTextByDirection start fresh.
        /// </summary>
        public static void OnCancelDragCreateText()
        {
            if (_dragCreateText != null)
            {
                _dragCreateText.onCreateText -= OnCreatedText;
                _dragCreateText.onCancel -= OnCancelDragCreateText;
                _dragCreateText.Release();
                _dragCreateText = null;
            }
        }

        private static void CreateDragText(TextDirection direction)
        {
            // The session starts from the default TextInfo with only the direction changed.
            var textInfo = TextInfo.DefaultTextInfo();
            textInfo.textDirection = direction;
            _dragCreateText = new DragCreateText();
            _dragCreateText.Init(textInfo);
            // Both events are routed back into this class, so the session clears itself whether a
            // text is created or creation is cancelled.
            _dragCreateText.onCreateText += OnCreatedText;
            _dragCreateText.onCancel += OnCancelDragCreateText;
        }

        private static void OnCreatedText(ItemText itemText)
        {
            // The session is detached when a text is created; Release is called only on the cancel
            // path.
            if (_dragCreateText != null)
            {
                _dragCreateText.onCreateText -= OnCreatedText;
                _dragCreateText.onCancel -= OnCancelDragCreateText;
                _dragCreateText = null;
            }

            // After creation the main dialog, if open, switches to the format menu bar and shows
            // its text-format child bar.
            DlgMain dlg = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlg != null)
            {
                FormatMenuBar formatMenuBar = dlg.OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar;
                formatMenuBar.ShowChildMenuBar<TextFormatMenuBar>();
            }
        }

        #endregion
    }
}
