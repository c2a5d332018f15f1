/*
 * Exposes the items an undo or a redo edits, as two separate BaseInstance lists.
 */
using PriviZo.DataProvider.BaseData;
using System.Collections.Generic;

namespace SylaTec.UndoRedoOperations
{
    public interface IUndoRedoItemOperation
    {
        List<BaseInstance> UndoEditItems
        {
            get;
        }
        List<BaseInstance> RedoEditItems
        {
            get;
        }
    }
}
