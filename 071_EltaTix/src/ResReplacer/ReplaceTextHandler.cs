/*
 * Performs find and replace inside the text item set in ItemInstance. ConvertAllText replaces
 * every non-overlapping occurrence of a string in the item's paragraphs. ConvertText replaces only
 * the current selection of a focused input. Search locates the next occurrence and shows it as a
 * highlighted selection. Each call acts only when ItemInstance is a text item, so callers set
 * ItemInstance before each call.
 */
using PriviZo.PPTSceneModule;
using GalroRo;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using SylaTec;
using System;
using System.Collections.Generic;
using UnityEngine;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 替换为文本的处理逻辑
    /// </summary>
    public class ReplaceTextHandler : IReplaceResHandler, ITextConverter, ITextSearcher
    {
        public BaseInstance ItemInstance { get; set; }

        /// <summary>
        /// Always invokes the callback with the number of matches found, which is zero when the
        /// item is not text or the parameters are null. This lets callers count completions across
        /// many items.
        /// </summary>
        public void ConvertAllText(ConvertTextParam param, Action<int, BaseInstance> callback = null)
        {
            int count = 0;
            if (param.originContent != null && param.replaceContent != null)
            {
                if (ItemInstance is ItemText)
                {
                    ItemText itemText = ItemInstance as ItemText;
                    List<int> indexList = GetIndexOfList(itemText.Text, param.originContent);
                    count = indexList.Count;
                    //替换内容
                    int originLength = param.originContent.Length;
                    int replaceLength = param.replaceContent.Length;
                    int lengthDif = replaceLength - originLength;
                    if (indexList != null)
                    {
                        for (int i = 0; i < indexList.Count; i++)
                        {
                            // Match positions come from the unchanged text, so each is shifted by
                            // the length change of all earlier replacements. For example,
                            // replacing "ab" with "xyz" (difference 1) at matches 0 and 5 edits
                            // 0..2 first, then 6..8.
                            var index = indexList[i] + lengthDif * i;
                            ParagraphHelper.ReplaceText(param.replaceContent, itemText.ParagraphInfo, index, index + originLength);
                        }
                    }
                    FlyingText3DInput input = itemText.Root?.GetComponent<FlyingText3DInput>();
                    // A focused input is refreshed from the paragraphs and its caret moved to the
                    // end; otherwise the plain Text is rebuilt from the paragraphs and the 3D text
                    // redrawn.
                    if (input != null && input.IsFocus)
                    {
                        input.RefreshTextString();
                        input.MoveTextEnd(false);
                        input.SendOnValueChangedAndUpdateLabel();
                    }
                    else
                    {
                        itemText.Text = ParagraphHelper.GetText(itemText.ParagraphInfo);
                        itemText.UpdateText(false, itemText.VerticalAlign == VerticalAlign.Upper);
                    }
                }
            }
            else
            {
                Debug.LogError("## Uni Error ## Cls:ReplaceTextHandler Func:ConvertAllText Info:Param error");
            }
            if (callback != null)
            {
                callback(count, ItemInstance);
            }
        }

        /// <summary>
        /// Replaces the active selection of a focused input with replaceContent. originContent is
        /// only checked for null, and an unfocused item is left unchanged, though the callback
        /// still runs.
        /// </summary>
        public void ConvertText(ConvertTextParam param, Action<BaseInstance> callback = null)
        {
            if (param.originContent != null && param.replaceContent != null)
            {
                if (ItemInstance is ItemText)
                {
                    ItemText itemText = ItemInstance as ItemText;
                    FlyingText3DInput input = itemText.Root?.GetComponent<FlyingText3DInput>();
                    if (input != null && input.IsFocus)
                    {
                        input.ReplaceSelectText(param.replaceContent);
                    }
                }
            }
            else
            {
                Debug.LogError("## Uni Error ## Cls:ReplaceTextHandler Func:ConvertText Info:Param error");
            }

            if (callback != null)
            {
                callback(ItemInstance);
            }
        }

        public bool Search(string searchContent, int startIndex)
        {
            bool isFind = false;
            try
            {
                if (searchContent != null && ItemInstance is ItemText)
                {
                    ItemText itemText = ItemInstance as ItemText;
                    FlyingText3DInput input = itemText.Root?.GetComponent<FlyingText3DInput>();
                    // String.IndexOf throws when startIndex exceeds the text length; the catch
                    // logs that and the method returns false.
                    int index = itemText.Text.IndexOf(searchContent, startIndex);
                    if (index >= 0)
                    {
                        if (input == null)
                        {
                            input = Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>(itemText);
                        }

                        // The selection spans the match: for "hello world" and "world", the anchor
                        // is 6 and the focus 11. An input is opened first when the item has none.
                        input.selectionFocusPosition = index + searchContent.Length;
                        input.selectionAnchorPosition = index;
                        input.SetCaretActive(false);
                        input.GenerateHightlight();

                        isFind = true;
                    }
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("## Uni Error ## Cls:ReplaceTextHandler Func:Search Info:{0}", e);
            }
            return isFind;
        }

        private List<int> GetIndexOfList(string text, string key)
        {
            List<int> indexList = new List<int>();
            // An empty key returns an empty list, since IndexOf would otherwise keep finding it at
            // startPos and never advance. Advancing by the key length keeps matches
            // non-overlapping: "aaaa" with "aa" gives 0 and 2.
            if (text != null && !string.IsNullOrEmpty(key))
            {
                int startPos = 0; //开始索引
                int keyLength = key.Length;
                int result = 0;
                do
                {
                    result = text.IndexOf(key, startPos); //返回一个特殊字符在另一个字符串中第一次出现的位置。
                    if (result >= 0)
                    {
                        indexList.Add(result);
                        startPos = result + keyLength;
                    }
                } while (result >= 0);
            }
            return indexList;
        }
    }
}
