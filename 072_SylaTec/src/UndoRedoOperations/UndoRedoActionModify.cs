/*
 * Reverts or reapplies a change to one action's settings: template, start type, speed type, and
 * sound type, id and path. Both sets of values are captured in the constructor. Undo or Redo
 * writes one set straight onto the shared ActionData object without sending any change
 * notification, and file and page serve only as null checks.
 */
using PriviZo.ActionComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using GalroRo;
using SylaTec;
using UnityEngine;

namespace SylaTec.UndoRedoOperations
{
    public class UndoRedoActionModify : UndoRedoOperation
    {
        private FileInstance fileInstance;
        private PageInstance pageInstance;
        private ActionData actionData;

        private string oldActionTemplateId;
        private string newActionTemplateId;
        /// <summary>
        /// Start and speed types are kept as ints and cast back to ActionStartType and
        /// ActionSpeedType when applied.
        /// </summary>
        private int oldActionStartType;
        private int newActionStartType;
        private int oldActionSpeedType;
        private int newActionSpeedType;
        private string oldSoundId;
        private string newSoundId;
        private string oldSoundPath;
        private string newSoundPath;
        /// <summary>
        /// The constructor always overwrites these None defaults.
        /// </summary>
        private ActionSoundType oldSoundType = ActionSoundType.None;
        private ActionSoundType newSoundType = ActionSoundType.None;

        /// <summary>
        /// Parameters come in two groups, old then new, each ordered as template, start, speed,
        /// sound type, sound id and sound path.
        /// </summary>
        public UndoRedoActionModify(FileInstance file, PageInstance page, ActionData action,
            string oldActionTemplateId, int oldActionStartType, int oldActionSpeedType,ActionSoundType oldSoundType, string oldSoundId, string oldSoundPath,
            string newActionTemplateId, int newActionStartType, int newActionSpeedType,ActionSoundType newSoundType, string newSoundId, string newSoundPath)
        {
            this.fileInstance = file;
            this.pageInstance = page;
            this.actionData = action;

            this.oldActionTemplateId = oldActionTemplateId;
            this.oldActionStartType = oldActionStartType;
            this.oldActionSpeedType = oldActionSpeedType;
            this.oldSoundType = oldSoundType;
            this.oldSoundId = oldSoundId;
            this.oldSoundPath = oldSoundPath;

            this.newActionTemplateId = newActionTemplateId;
            this.newActionStartType = newActionStartType;
            this.newActionSpeedType = newActionSpeedType;
            this.newSoundType = newSoundType;
            this.newSoundId = newSoundId;
            this.newSoundPath = newSoundPath;
        }

        public override void Undo()
        {
            // If the file, page or action is null, nothing is restored.
            if (fileInstance != null && pageInstance != null && actionData != null)
            {
                actionData.actionTemplateId = oldActionTemplateId;
                // SyncTemplateData runs right after the template id changes and before the sound,
                // speed and start fields are written, so those recorded values are what remain
                // whatever the sync sets.
                actionData.SyncTemplateData();
                actionData.soundType = oldSoundType;
                actionData.soundId = oldSoundId;
                actionData.soundPath = oldSoundPath;
                actionData.speedType = (ActionSpeedType)oldActionSpeedType;
                actionData.startType = (ActionStartType)oldActionStartType;
            }
        }

        public override void Redo()
        {
            // Redo follows the same order as Undo, using the new values.
            if (fileInstance != null && pageInstance != null && actionData != null)
            {
                actionData.actionTemplateId = newActionTemplateId;
                actionData.SyncTemplateData();
                actionData.soundType = newSoundType;
                actionData.soundId = newSoundId;
                actionData.soundPath = newSoundPath;
                actionData.speedType = (ActionSpeedType)newActionSpeedType;
                actionData.startType = (ActionStartType)newActionStartType;
            }
        }
    }
}
