/*
 * Records a text replacement through a text-modify operation that is started and ended around the
 * edit. SetOldItems starts recording, SetNewItems ends it without reading its argument, and Record
 * adds the operation to the undo history. The calls must come in that order, and Record does
 * nothing if SetOldItems never ran.
 */
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.UndoRedo;
using SylaTec;
using EltaTix.UndoRedoOperations;

namespace EltaTix.ResReplacer
{
    public class UndoRedoReplaceToTextHandler : IUndoRedoResReplacerHandler
    {
        private EltaTix.UndoRedoOperations.UndoRedoItemTextModify _undoRedoItemTextModify;
        public void Record()
        {
            if (null != _undoRedoItemTextModify)
            {
                UndoRedoManager.Instance.AddOperation(_undoRedoItemTextModify);
            }
        }

        public void SetNewItems(List<BaseInstance> newItems)
        {
            if (null != _undoRedoItemTextModify)
            {
                _undoRedoItemTextModify.EndRecord();
            }
        }

        public void SetOldItems(List<BaseInstance> oldItems)
        {
            if (null != oldItems)
            {
                _undoRedoItemTextModify = new UndoRedoItemTextModify();
                Dictionary<BaseInstance, List<ItemText>> itemTextDic = new Dictionary<BaseInstance, List<ItemText>>();
                for(int i = 0; i < oldItems.Count; i++)
                {
                    BaseInstance item = oldItems[i];
                    if(item is ItemText)
                    {
                        // Each text item maps to a list holding only itself; non-text items are
                        // skipped, and a repeated item is stored once.
                        itemTextDic[item] = new List<ItemText>() { item as ItemText };
                    }
                }
                _undoRedoItemTextModify.StartRecord(itemTextDic);
            }
        }
    }
}
