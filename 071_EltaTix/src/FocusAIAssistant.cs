/*
 * Connects the AI assistant to the focus and keyboard system. The delete, undo and redo shortcuts
 * go to their handlers. Delete opens a removal confirmation dialog only while an AI is selected.
 * Copy and cut do nothing, and the item count is always zero. On destruction the item removes
 * itself from keyboard responders and gives up focus.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using AIAssistantComponent;
using static PriviZo.InputEvent.KeyboardManager;

namespace EltaTix
{
    public class FocusAIAssistant : FocusItem
    {
        void Awake()
        {
        }

        protected override void OnKeyboardEventListener(ResonseInfo eventinfo)
        {
            // The event and its key set must both be present. The shortcuts are checked in order,
            // so at most one action runs for each event.
            if (eventinfo != null && eventinfo.keys != null)
            {
                if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Delete, eventinfo))
                {
                    OnDelete();
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Undo, eventinfo))
                {
                    OnUndo();
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Redo, eventinfo))
                {
                    OnRedo();
                }
            }
        }

        /// <summary>
        /// Nothing is deleted directly here. It only opens DlgRemoveAIAlert, and only when
        /// AIManager reports a selection.
        /// </summary>
        protected override void OnDelete()
        {
            if (AIManager.Instance.IsSelected)
            {
                UIManager.Instance.Open<DlgRemoveAIAlert>();
            }
        }

        public override void OnCopy()
        {
        }

        public override void OnCut()
        {
        }

        public override int GetCount()
        {
            return 0;
        }

        /// <summary>
        /// Unregistering here keeps the keyboard and focus controllers from holding or calling a
        /// destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            KeyboardGeneralControl.Instance.RemoveResponser(this);
            FocusControl.Instance.LostFocus(this);
        }

    }
}
