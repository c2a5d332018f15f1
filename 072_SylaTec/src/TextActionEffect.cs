/*
 * Connects the action module to 3D text items. Init registers a callback that reports a text's
 * current bold, italic, font family or size value, plus listeners that apply a bold, italic or
 * font-family effect, undo it, and set font size. Each handler looks up the ItemText for the
 * GameObject through FileManager, edits rich-text info over the whole text range and refreshes it
 * with UpdateText. Release removes these registrations.
 */
using PriviZo.ActionComponent;
using PriviZo.FlyingText3D;
using UnityEngine;
using PriviZo.FlyingText3D.ItemText;
using System.Collections.Generic;
using UnityEngine.UI;
namespace SylaTec
{
    // 动作组件，对文本特效的支持
    internal class TextActionEffect
    {
        internal static void Init()
        {
            // The isInit guard keeps repeated Init calls from adding each listener more than once;
            // Release clears it so Init can register again.
            if (!isInit)
            {
                // Assignment rather than +=, so this replaces any callback already set on
                // ActionModule.Instance.
                ActionModule.Instance.OnGetBeforeEffectValue = OnGetBeforeEffectValue;
                ActionModuleEvent.OnSetFontEffectEvent.AddListener(OnSetFontEffectEvent);
                ActionModuleEvent.OnStopFontEffectEvent.AddListener(OnStopFontEffectEvent);
                ActionModuleEvent.OnSetTextFontSizeEvent.AddListener(OnSetTextFontSizeEvent);
                isInit = true;
            }
        }

        internal static void Release()
        {
            // Clears the callback outright, even if another handler set it after Init.
            ActionModule.Instance.OnGetBeforeEffectValue = null;
            ActionModuleEvent.OnSetFontEffectEvent.RemoveListener(OnSetFontEffectEvent);
            ActionModuleEvent.OnStopFontEffectEvent.RemoveListener(OnStopFontEffectEvent);
            ActionModuleEvent.OnSetTextFontSizeEvent.RemoveListener(OnSetTextFontSizeEvent);

            isInit = false;
        }

        /// <summary>
        /// Reads the item-level RichInfo: a bool for bold or italic, the font family name for font
        /// style, and the size for every other style. A null or non-text object gives null.
        /// </summary>
        private static object OnGetBeforeEffectValue(GameObject textObj, TextEffectStyle textEffectStyle)
        {
            object tempInfo = null;
            if (textObj != null)
            {
                ItemText text = GalroRo.FileManager.Instance.GetItem(textObj) as ItemText;
                if (text != null)
                {
                    if (textEffectStyle == TextEffectStyle.TextFontBold || textEffectStyle == TextEffectStyle.TextFontItalic)
                    {
                        if (textEffectStyle == TextEffectStyle.TextFontBold)
                            tempInfo = text.itemDataText.RichInfo.isBold;
                        else
                            tempInfo = text.itemDataText.RichInfo.isItalic;
                    }
                    else if (textEffectStyle == TextEffectStyle.TextFontStyle)
                    {
                        tempInfo = text.itemDataText.RichInfo.fontFamilyName;
                    }
                    else
                    {
                        tempInfo = text.itemDataText.RichInfo.size;
                    }
                }
            }
            return tempInfo;
        }

        private static void OnSetFontEffectEvent(GameObject textObj, TextEffectStyle textEffectStyle, object value, int _paragraphInfoIndex)
        {
            if (textObj != null)
            {
                ItemText text = GalroRo.FileManager.Instance.GetItem(textObj) as ItemText;
                if (text != null)
                {
                    var objs = new List<Paragraph>();
                    // -1 targets every paragraph; any other value must be a valid ParagraphInfo
                    // index or the indexer throws.
                    if (_paragraphInfoIndex == -1)
                        objs.AddRange(text.ParagraphInfo);
                    else
                        objs.Add(text.ParagraphInfo[_paragraphInfoIndex]);

                    // Each style covers characters 0 through the text length; styles other than
                    // these three change nothing, though the text is still refreshed.
                    switch (textEffectStyle)
                    {
                        case TextEffectStyle.TextFontBold: SelectionRichEffect.SetSelectionRichEffect(objs, RichTextTagType.Bold, value.ToString(), 0, text.Text.Length); break;
                        case TextEffectStyle.TextFontItalic: SelectionRichEffect.SetSelectionRichEffect(objs, RichTextTagType.Italic, value.ToString(), 0, text.Text.Length); break;
                        case TextEffectStyle.TextFontStyle: SelectionRichEffect.SetSelectionRichEffect(objs, RichTextTagType.FontType, value.ToString(), 0, text.Text.Length); break;
                    }
                    text.UpdateText(false, true);
                }
            }
        }

        private static void OnStopFontEffectEvent(GameObject textObj, TextEffectStyle _curRunEffectStyle, object beforeEffectValue, int _paragraphInfoIndex)
        {
            if (textObj != null)
            {
                ItemText text = GalroRo.FileManager.Instance.GetItem(textObj) as ItemText;
                if (text != null)
                {
                    var objs = new List<Paragraph>();
                    if (_paragraphInfoIndex == -1)
                        objs.AddRange(text.ParagraphInfo);
                    else
                        objs.Add(text.ParagraphInfo[_paragraphInfoIndex]);


                    switch (_curRunEffectStyle)
                    {
                        case TextEffectStyle.TextFontBold:
                            // The cast expects beforeEffectValue to be a bool, as
                            // OnGetBeforeEffectValue returns for bold and italic; any other type
                            // throws here.
                            if ((bool)beforeEffectValue == true)
                                SelectionRichEffect.SetSelectionRichEffect(objs, RichTextTagType.Bold, "true", 0, text.Text.Length);
                            else
                            {
                                // A false previous value is restored by clearing isBold on each
                                // character in range directly instead of applying a tag.
                                var charInfos = ParagraphHelper.GetRangeCharInfos(objs, 0, text.Text.Length);
                                for (int i = 0; i < charInfos.Count; i++)
                                {
                                    charInfos[i].richInfo.isBold = false;
                                }
                            }
                            break;
                        case TextEffectStyle.TextFontItalic:
                            if ((bool)beforeEffectValue == true)
                                SelectionRichEffect.SetSelectionRichEffect(objs, RichTextTagType.Italic, "true", 0, text.Text.Length);
                            else
                            {

                                // Same restore as for bold, applied to isItalic.
                                var charInfos = ParagraphHelper.GetRangeCharInfos(objs, 0, text.Text.Length);
                                for (int i = 0; i < charInfos.Count; i++)
                                {
                                    charInfos[i].richInfo.isItalic = false;
                                }
                            }
                            break;
                        case TextEffectStyle.TextFontStyle:
                            // Reapplies the previous font family name; beforeEffectValue must be
                            // non-null here, since ToString is called on it.
                            SelectionRichEffect.SetSelectionRichEffect(objs, RichTextTagType.FontType, beforeEffectValue.ToString(), 0, text.Text.Length);
                            break;
                    }
                    text.UpdateText(false, true);
                }
            }
        }

        private static void OnSetTextFontSizeEvent(GameObject textObj, float textFontSize)
        {
            if (textObj != null)
            {
                ItemText text = GalroRo.FileManager.Instance.GetItem(textObj) as ItemText;
                if (text != null)
                {
                    // Size is applied to every paragraph by passing ParagraphInfo directly, with
                    // the float's ToString text as the tag value.
                    SelectionRichEffect.SetSelectionRichEffect(text.ParagraphInfo, RichTextTagType.Size, textFontSize.ToString(), 0, text.Text.Length);
                    text.UpdateText(false, true);
                }
            }
        }

        /// <summary>
        /// Tracks whether Init's registrations are in place.
        /// </summary>
        private static bool isInit = false;
    }

}
