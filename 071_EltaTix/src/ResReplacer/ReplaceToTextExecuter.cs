/*
 * Opens the text replacement dialog. A model built from the replace and undo handlers is joined
 * with the opened dialog through the presenter, and the search box is prefilled from the selected
 * items. Nothing happens when no presenter is set.
 */
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;

namespace EltaTix.ResReplacer
{
    public class ReplaceToTextExecuter : IReplaceResExecuter
    {
        public List<BaseInstance> ItemList { get; set; }

        public IReplaceResHandler ReplaceResHandler { get; set; }
        public IUndoRedoResReplacerHandler UndoRedoHandler { get; set; }
        public ITextReplacerPresenter TextReplacerPresenter { get; set; }
        public void Execute()
        {
            if (TextReplacerPresenter != null)
            {
                // 启动presenter
                ITextReplacerModel model = new TextReplacerModel(ReplaceResHandler, UndoRedoHandler);
                ITextReplacerView view = UIManager.Instance.Open<DlgTextReplacer>();
                TextReplacerPresenter.Initialize(view, model);
                if (ItemList != null)
                {
	                // Only the first text item counts. Its selected text is used if its input is
	                // focused and has a selection; otherwise the search is cleared. With no text
	                // item, the search content is left as the model set it.
	                for (int i = 0; i < ItemList.Count; i++)
	                {
		                var instance = ItemList[i];
		                if (instance is ItemText item)
		                {
			                var flyingText3DInput = instance.Root?.GetComponent<FlyingText3DInput>();
			                if (flyingText3DInput != null && flyingText3DInput.IsFocus && flyingText3DInput.hasSelection)
			                {
				                model.SearchContent = flyingText3DInput.selectText;
			                }
			                else
			                {
				                model.SearchContent = string.Empty;
			                }

			                break;
		                }
	                }
                }

            }
        }
    }
}
