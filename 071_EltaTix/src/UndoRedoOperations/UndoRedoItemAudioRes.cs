/*
 * Switches an audio item between two file paths and titles. Redo applies the new pair and Undo the
 * old pair, each writing both fields and then calling Refresh on the item.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.UndoRedo;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoItemAudioRes : PriviZo.UndoRedo.UndoRedoOperation
    {
        private ItemAudio _itemAudio;

        private string _oldRes;
        private string _newRes;

        private string _oldTitle;
        private string _newTitle;

        public UndoRedoItemAudioRes(ItemAudio itemAudio, string oldTitle, string newTitle, string oldRes, string newRes)
        {
            _itemAudio = itemAudio;

            _oldRes = oldRes;
            _newRes = newRes;

            _oldTitle = oldTitle;
            _newTitle = newTitle;
        }

        public override void Redo()
        {
            RefreshAudioRes(_newTitle, _newRes);
        }

        public override void Undo()
        {
            RefreshAudioRes(_oldTitle, _oldRes);
        }

        private void RefreshAudioRes(string title, string res)
        {
            // A null audio item makes both directions do nothing. The path is written before the
            // title, and Refresh runs only after both are set.
            if (_itemAudio != null)
            {
                _itemAudio.Data.AbsolutePath = res;
                _itemAudio.ItemDataAudio.FileTitle = title;
                _itemAudio.Refresh();
            }
        }

    }
}
