/*
 * Switches an image item between its old and new resource by writing the chosen value into the
 * item's data path and refreshing the image. With a null item, both undo and redo do nothing.
 */
using UnityEngine;
using _3DPPT_IMAGE;
using PriviZo.UndoRedo;
using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoItemImageRes : UndoRedoOperation
    {
        ItemImageComp _itemImage;
        string _oldRes;
        string _newRes;

        public UndoRedoItemImageRes(ItemImageComp itemImage, string oldRes, string newRes)
        {
            _itemImage = itemImage;
            _oldRes = oldRes;
            _newRes = newRes;
        }

        public override void Redo()
        {
            RefreshImageRes(_newRes);
        }

        public override void Undo()
        {
            RefreshImageRes(_oldRes);
        }

        private void RefreshImageRes(string res)
        {
            if (_itemImage != null)
            {
                // The path is set before ReflushImage so that the refresh runs with the chosen
                // value.
                _itemImage.Data.AbsolutePath = res;
                _itemImage.ReflushImage();
            }
        }
    }
}
