/*
 * Wraps a range of characters in an ItemText's paragraph info and performs hyperlink operations on
 * it. It can read the range's string and hyperlink data, assign one hyperlink to every character,
 * grow the range to the whole run sharing a link, and replace the text with undo support.
 * ReplaceText wraps the paragraph edit between OnStartChangeTextProperty and
 * OnEndChangeTextProperty, so the undo operation records state before and after the change. The
 * cached _hyperlinkData is set only by GetHyperlinkData. GetCopyHyperlinkData reuses that cache,
 * so it carries null until GetHyperlinkData has run.
 */
namespace EltaTix {
    using PriviZo.Hyperlink;
    using UnityEngine;
    using System.Collections.Generic;
    using PriviZo.FlyingText3D.ItemText; 
    using PriviZo.FlyingText3D;
    using System.Text;
    using PriviZo.UndoRedo;
    using Autofac;
    using PriviZo.DataProvider;
    using PriviZo.DataProvider.BaseData; 
    using EltaTix.UndoRedoOperations; 

    /// <summary>
    /// 控件内部超链接实例化辅助类
    /// </summary>
    internal class CharInfoHyperlinkHelper : IHyperlinkInstance
    {
        	/// <summary>
	    ///  开始位置
	    /// </summary>
	    private int _startIndex = 0;

        	/// <summary>
	    ///  结束位置
	    /// </summary>
	    private int _endIndex = 0;

      	/// <summary>
        /// 超链接数据
        /// </summary>
        private IHyperlinkData _hyperlinkData = null;

        /// <summary>
        /// Its ParagraphInfo holds the CharInfo sequence that the start and end indices address.
        /// </summary>
        private ItemText _itemText = null;

        /// <summary>
        /// The indices may come in either order; GetCharInfoWithSameData anchors on the smaller
        /// one, and ReplaceText keeps the caller's order in the range it returns.
        /// </summary>
        public CharInfoHyperlinkHelper(ItemText itemText, int startIndex, int endIndex)
        {
            _itemText = itemText; 
            _startIndex = startIndex;
            _endIndex = endIndex;
        }

        public bool CanSetHyperlink
        {
            get
            {
                return true;
            }

        }

        public void DeleteHyperlink()
        {

        }

        /// <summary>
        /// Returns the cached link data, not a fresh read, together with the characters before the
        /// first one that has no hyperlink data. For linked "ab" followed by unlinked "c", the text
        /// is "ab".
        /// </summary>
        public IHyperlinkCopyData GetCopyHyperlinkData()
        {
            List<CharInfo> charInfos = GetCharInfos();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < charInfos.Count; i++)
            {
                if (charInfos[i].hyperlinkInfo.hyperlinkData == null) break;
                else
                {
                    sb.Append(charInfos[i].charStr);
                }
            }
            return new HyperlinkCopyData(_hyperlinkData, sb.ToString());
        }

        /// <summary>
        /// Grows outward from the lower index while each neighbour's hyperlinkData Equals the
        /// current edge's data. If characters 2..5 share link L and the anchor is 3, the loops stop
        /// with a=2 and b=5.
        /// </summary>
        public CharInfoHyperlinkHelper GetCharInfoWithSameData()
        {
            int a = 0;
            if (_startIndex > _endIndex) a = _endIndex;
            else a = _startIndex;

            int b = a;
       
            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(_itemText.ParagraphInfo, 0, _itemText.Text.Length); //这里使用 ParagraphHelper.GetRangeCharInfos(_itemText.ParagraphInfo, 0, _itemText.Text.Length) 而不是 GetCharInfos()，是因为防止受到富文本标签的影响，导致找到的右侧字符串结束位置不正确。比如 “超链接hello<color=red>world<color=green>test”， 选中范围是"超链接hello",如果使用GetCharInfos()来获取，那么其字符串将会是“超链接helloworld”， 结束位置会变成“hello”后过了10个字符，而不是实际情况下的5个字符。因此这里使用ParagraphHelper.GetRangeCharInfos()来获取原始字符区间来处理。
            for (int i = a - 1; i >= 0; i--)
            {
                if (charInfos[i].hyperlinkInfo.hyperlinkData != null && charInfos[i].hyperlinkInfo.hyperlinkData.Equals(charInfos[a].hyperlinkInfo.hyperlinkData)) a = i;
                else break;
            }
            for (int i = b + 1; i < charInfos.Count; i++)
            {
                if (charInfos[i].hyperlinkInfo.hyperlinkData != null && charInfos[i].hyperlinkInfo.hyperlinkData.Equals(charInfos[b].hyperlinkInfo.hyperlinkData)) b = i;
                else break;
            }
            // Makes the end exclusive, so the example above returns the range (2, 6).
            b++;
            
            return new CharInfoHyperlinkHelper(_itemText, a, b);
        }

        private List<CharInfo> GetCharInfos()
        {
            return ParagraphHelper.GetRangeCharInfos(_itemText.ParagraphInfo, _startIndex, _endIndex);
        }

        /// <summary>
        /// Returns null when no CharInfo list comes back; otherwise it joins each charStr in order.
        /// </summary>
        public string GetString()
        {
            List<CharInfo> charInfos = GetCharInfos();
            string result = null;
            if (charInfos != null)
            {
                char[] chars = new char[charInfos.Count];
                for (int i = 0; i < charInfos.Count; i++)
                {
                    chars[i] = charInfos[i].charStr;
                }
                result = new string(chars);
            }
            return result;
        }

        /// <summary>
        /// The cache is refreshed from the first character only when the range is non-empty; an
        /// empty range returns whatever value was cached before.
        /// </summary>
        public IHyperlinkData GetHyperlinkData()
        {
            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(_itemText.ParagraphInfo, _startIndex, _endIndex);
            if (charInfos != null && charInfos.Count > 0)
            {
                _hyperlinkData = charInfos[0].hyperlinkInfo.hyperlinkData;
            }
            return _hyperlinkData;
        }

        /// <summary>
        /// StartRecord must run before the paragraph is edited, so the undo entry holds the text
        /// from before the change.
        /// </summary>
        private UndoRedoItemTextModify OnStartChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts)
        {
            UndoRedoItemTextModify editOpr = null;
            editOpr = new UndoRedoItemTextModify();
            editOpr.StartRecord(editItemTexts); //undo start

            return editOpr;
        }

        /// <summary>
        /// Containers and borders are re-laid out first. The undo operation is then closed and
        /// added to the manager only if IsVaild reports a real change.
        /// </summary>
        private void OnEndChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts, UndoRedoItemTextModify undoRedo)
        {
            var textSelection = Autofac.DependencyInjection.Container.Resolve<TextSelection>();
            textSelection.UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);

            if (undoRedo != null)
            {
                undoRedo.EndRecord();
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }


        /// <summary>
        /// Every character in the range gets the same data object, or null. UpdateText(false) then
        /// refreshes the rendered text.
        /// </summary>
        public void SetHyperlinkData(IHyperlinkData hyperlinkData)
        {
            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(_itemText.ParagraphInfo, _startIndex, _endIndex);
            for (int i = 0; i < charInfos.Count; i++)
            {
                charInfos[i].hyperlinkInfo.hyperlinkData = hyperlinkData;
            }
            _itemText.UpdateText(false);
        }

        public CharInfoHyperlinkHelper ReplaceText(CharInfoHyperlinkHelper charinfo, string text)
        {



            // The edited item texts are collected before the change, so the undo snapshot covers
            // them.
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = Autofac.DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            UndoRedoItemTextModify undoRedo = OnStartChangeTextProperty(editItemTexts);  //undo start


            ParagraphHelper.ReplaceText(text, charinfo._itemText.ParagraphInfo, charinfo._startIndex, charinfo._endIndex);

             
            // Finds the input component on the text's root object; it is used below to append text
            // and move the caret.
            FlyingText3DInput inp = charinfo._itemText.Root?.GetComponent<FlyingText3DInput>();
            //超链接文本为单独一段时，上述ReplaceText无法更新Text，导致后续 0 < FlyingText3DInput.Text.Length 。故增加此判断
            if (_itemText.ParagraphInfo.Count == 0)
            {
                inp.Append(text);
            }
            
            OnEndChangeTextProperty(editItemTexts, undoRedo);

            inp.RefreshTextString(); //在 InputField(FlyingText3DInput) 中设置了从 FlyingText3dInput 到 WordTextContainer 的 bind 要确保其生效进度
            // Collapses the caret to just after the inserted text. With anchor 7, focus 3 and text
            // "abc", both become 6.
            int startPosition = Mathf.Min(inp.selectionAnchorPosition, inp.selectionFocusPosition);
            // Null or empty text moves the caret by zero.
            int displaceCount = string.IsNullOrEmpty(text)?0:text.Length;
            inp.selectionFocusPosition = startPosition + displaceCount;
            inp.selectionAnchorPosition = startPosition + displaceCount;
            // Raises the value-changed notification and refreshes the label once the caret has
            // been moved.
            inp.SendOnValueChangedAndUpdateLabel();

            //返回替换后的空超链接
            return charinfo._startIndex < charinfo._endIndex ? new CharInfoHyperlinkHelper(charinfo._itemText, charinfo._startIndex, charinfo._startIndex + text.Length) : new CharInfoHyperlinkHelper(charinfo._itemText, charinfo._endIndex + text.Length, charinfo._endIndex);
        }

    }
}
