/*
 * Switches a video item between its old and new source path for undo and redo. The path is written
 * into both the video data and the item's base data before the item is refreshed.
 */
using UnityEngine;
using PriviZo.MediaComponent;
using PriviZo.UndoRedo;
using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoItemVideoRes : UndoRedoOperation
    {
        ItemVideo _itemVideo;
        string _oldRes;
        string _newRes;

        public UndoRedoItemVideoRes(ItemVideo itemVideo, string oldRes, string newRes)
        {
            _itemVideo = itemVideo;
            _oldRes = oldRes;
            _newRes = newRes;
        }

        public override void Redo()
        {
            RefreshVideoRes(_newRes);
        }

        public override void Undo()
        {
            RefreshVideoRes(_oldRes);
        }

        private void RefreshVideoRes(string res)
        {
            if (_itemVideo != null)
            {
                _itemVideo.ItemVideoData.VideoPath = res;
                _itemVideo.Data.AbsolutePath = res;
                _itemVideo.RefreshRes();
                // Stop is called after the refresh on every undo and redo, so a source change is
                // never left playing by this operation.
                _itemVideo.Stop();
            }
        }
    }
}
