/*
 * Captures, for a set of actions, each action's start type at construction and the single start
 * type being applied. It then writes one map or the other through
 * FileManager.Instance.SetActionStartType. Both maps are filled with the same keys in the same
 * loop, so Undo and Redo touch the same actions. Errors are logged, not rethrown.
 */
using GalroRo;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using System;
using System.Collections.Generic;

namespace EltaTix.UndoRedoOperations
{
    class UndoRedoActionStartTypeModify : PriviZo.UndoRedo.UndoRedoOperation
    {
        private Dictionary<ActionData, ActionStartType> dicOriginalActionStartTypes;
        private Dictionary<ActionData, ActionStartType> dicSetActionStartTypes;

        private FileInstance file = null;
        private PageInstance page = null;

        public UndoRedoActionStartTypeModify(FileInstance file, PageInstance page, List<ActionData> listActions, ActionStartType startType)
        {
            this.file = file;
            this.page = page;

            // With a null or empty list both dictionaries stay null, and the checks in Redo and
            // Undo then skip the call.
            if (listActions != null && listActions.Count > 0)
            {
                dicOriginalActionStartTypes = new Dictionary<ActionData, ActionStartType>();
                dicSetActionStartTypes = new Dictionary<ActionData, ActionStartType>();

                for (int i = 0; i < listActions.Count; i++)
                {
                    ActionData action = listActions[i];

                    // Null entries are skipped. An action listed twice collapses into one key that
                    // holds the same pair of values.
                    if(action != null)
                    {
                        // The current start type is read at this point, so the operation has to be
                        // built before the new type is applied to the actions.
                        dicOriginalActionStartTypes[action] = action.startType;
                        dicSetActionStartTypes[action] = startType;
                    }
                }
            }
        }

        public override void Redo()
        {
            if(file != null && page != null && dicSetActionStartTypes != null && dicSetActionStartTypes.Count > 0)
            {
                try
                {
                    FileManager.Instance.SetActionStartType(file, page, dicSetActionStartTypes);
                }
                catch(Exception e)
                {
                    LogHelper.LogError(e, "");
                }
            }
        }

        public override void Undo()
        {
            if (file != null && page != null && dicOriginalActionStartTypes != null && dicOriginalActionStartTypes.Count > 0)
            {
                try
                {
                    FileManager.Instance.SetActionStartType(file, page, dicOriginalActionStartTypes);
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e, "");
                }
            }
        }
    }
}
