/*
 * An executer exposes its item list, a replacement handler and an undo/redo handler as settable
 * properties beside Execute.
 */
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace EltaTix.ResReplacer
{
    public interface IReplaceResExecuter
    {
        List<BaseInstance> ItemList { get; set; }
        IReplaceResHandler ReplaceResHandler { get; set; }
        IUndoRedoResReplacerHandler UndoRedoHandler { get; set; }
        void Execute();
    }
}
