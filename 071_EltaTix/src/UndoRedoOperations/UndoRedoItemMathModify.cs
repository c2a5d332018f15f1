/*
 * Undoes and redoes an edit to a formula item by keeping its old and new resource file, path and
 * formula text. Either direction writes all three values into the item's math data, assigns that
 * data back to both of the item's data fields, and then refreshes the formula display.
 */
using UnityEngine;
using _3DPPT_IMAGE;
using PriviZo.UndoRedo;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoItemMathModify : UndoRedoOperation
    {
        ItemMathComp _itemMath;
        string _oldRes;
        string _newRes;
        string _oldPath;
        string _newPath;
        string _oldFormula;
        string _newFormula;

        /// <summary>
        /// The parameter order differs from the field order: the old resource and path come first,
        /// then the new resource and path, then the old and new formula.
        /// </summary>
        public UndoRedoItemMathModify(ItemMathComp itemMath, string oldRes, string oldPath, string newRes, string newPath, string oldFormula, string newFormula)
        {
            _itemMath = itemMath;
            _oldRes = oldRes;
            _oldPath = oldPath;
            _oldFormula = oldFormula;
            _newRes = newRes;
            _newPath = newPath;
            _newFormula = newFormula;
        }

        public override void Redo()
        {
            RefreshImageRes(_newRes, _newPath, _newFormula);
        }

        public override void Undo()
        {
            RefreshImageRes(_oldRes, _oldPath, _oldFormula);
        }

        private void RefreshImageRes(string res, string path, string formula)
        {
            if (_itemMath != null)
            {
                // The cast result is used directly, so the item's Data is expected to be math data
                // here.
                var data = _itemMath.Data as ItemDataMath;
                data.AbsolutePath = path;
                data.ResFile = res;
                data.Formula = formula;
                _itemMath.Data = data;
                _itemMath.itemDataMath = data;
                _itemMath.ReflushMath();
            }
        }
    }
}
