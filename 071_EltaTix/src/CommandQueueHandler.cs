/*
 * Dispatches incoming CommandBody messages by their Type. Toast commands show a short message,
 * dialog commands open a UI panel found by class name, and custom commands switch editor input
 * handling on or off. Only OnReceiveCommandEvent is public, and each private handler does nothing
 * when its input is null or empty.
 */
using System;
using BasicOperation;
using SylaTec;

namespace EltaTix
{
    public static class CommandQueueHandler
    {
        public static void OnReceiveCommandEvent(CommandBody command)
        {
            switch (command.Type)
            {
                case CommandType.ShowToast:
                {
                    DoShowToast(command.Param?.ToString());
                    break;
                }
                case CommandType.ShowDlg:
                {
                    DoShowDlg(command.Param?.ToString());
                    break;
                }
                case CommandType.Custom:
                {
                    DoCustom(command.CustomType);
                    break;
                }
                default:
                {
                    // Any CommandType other than the three handled ones is thrown back to the
                    // sender as an error.
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        private static void DoShowToast(string toast)
        {
            if (!string.IsNullOrEmpty(toast))
            {
                DlgToast.ShowToast(toast);
            }
        }

        private static void DoShowDlg(string dlgName)
        {
            if (!string.IsNullOrEmpty(dlgName))
            {
                // The namespace of this class is used as the prefix, so a dialog name such as
                // "DlgX" resolves to "EltaTix.DlgX".
                var project = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Namespace;

                if (!string.IsNullOrEmpty(project))
                {
                    // Type.GetType with a name that is not assembly-qualified looks only in the
                    // calling assembly and the core library. A name it cannot resolve gives null
                    // and is skipped.
                    var type = Type.GetType(project + "." + dlgName);
                    if (type != null)
                    {
                        UIManager.Instance.Open(type);
                    }
                }
            }
        }

        private static void DoCustom(string customType)
        {
            // The two branches mirror each other over the same six subsystems, so a change to one
            // must be matched in the other. Any other string is ignored.
            if (customType == "UnRegisterShortcutOperation")
            {
                DragFile.Release();
                ShortcutKeysManager.Instance.Release();
                SelectionManager.Instance.ISDrawBoxLineEnabled = false;
                OperationManager.Instance.DragEnabled = false;
                EasyGizmoManager.Instance.InteractableAllGizmo2D(false);
                EditorObjectSelection.Instance.SetEnabled(false);
            }
            else if (customType == "RegisterShortcutOperation")
            {
                DragFile.Register();
                ShortcutKeysManager.Instance.Init();
                SelectionManager.Instance.ISDrawBoxLineEnabled = true;
                OperationManager.Instance.DragEnabled = true;
                EasyGizmoManager.Instance.InteractableAllGizmo2D(true);
                EditorObjectSelection.Instance.SetEnabled(true);
            }
        }
    }
}
