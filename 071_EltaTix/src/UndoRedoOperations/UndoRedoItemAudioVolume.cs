/*
 * Stores an audio item's volume before and after a change and applies one or the other through
 * SetMediaVolume: Redo uses the new value and Undo the old. The values are not clamped or checked
 * here, and a null item makes both directions do nothing.
 */
using PriviZo.MediaComponent;
using PriviZo.UndoRedo;

namespace EltaTix.UndoRedoOperations
{
    class UndoRedoItemAudioVolume : UndoRedoOperation
    {
        private ItemAudio itemAudio;

        private float oldVolumeValue;
        private float newVolumeValue;

        public UndoRedoItemAudioVolume(ItemAudio audio,
                                        float oldValue,
                                        float newValue)
        {
            itemAudio = audio;
            oldVolumeValue = oldValue;
            newVolumeValue = newValue;
        }
        public override void Redo()
        {
            if (itemAudio != null)
            {
                itemAudio.SetMediaVolume(newVolumeValue);
            }
        }

        public override void Undo()
        {
            if (itemAudio != null)
            {
                itemAudio.SetMediaVolume(oldVolumeValue);
            }
        }
    }
}
