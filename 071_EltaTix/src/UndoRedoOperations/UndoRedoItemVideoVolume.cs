/*
 * Restores a video item's volume for undo and redo by passing the old or new value to
 * SetMediaVolume. A null video makes both directions do nothing.
 */
using UnityEngine;
using PriviZo.UndoRedo;
using PriviZo.MediaComponent;

namespace EltaTix.UndoRedoOperations
{
    class UndoRedoItemVideoVolume : UndoRedoOperation
    {
        //音量控制
        ItemVideo itemVideo;
        private float oldVolumeValue;
        private float newVolumeValue;

        public UndoRedoItemVideoVolume(ItemVideo video, float oldValue, float newValue)
        {
            itemVideo = video;
            oldVolumeValue = oldValue;
            newVolumeValue = newValue;
        }

        public override void Redo()
        {
            if (itemVideo != null)
            {
                // Both directions pass false as the second argument, so undo and redo call
                // SetMediaVolume the same way and differ only in the value.
                itemVideo.SetMediaVolume(newVolumeValue, false);
            }
        }

        public override void Undo()
        {
            if (itemVideo != null)
            {
                itemVideo.SetMediaVolume(oldVolumeValue, false);
            }
        }

    }
}
