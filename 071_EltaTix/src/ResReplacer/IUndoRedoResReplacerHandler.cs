/*
 * Takes the item lists from before and after a replacement through two setters, and Record is then
 * called to record the change.
 */
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace EltaTix.ResReplacer
{
    public interface IUndoRedoResReplacerHandler
    {
        void SetOldItems(System.Collections.Generic.List<BaseInstance> oldItems);
        void SetNewItems(System.Collections.Generic.List<BaseInstance> newItems);
        void Record();
    }
}
