/*
 * Deletes the selected animation actions of the current page and registers an undo step for them.
 * Create only loads the prefab variant with a child menu and sets its localized name; it sets no
 * shortcut, icon or background. DoClick reads the selection from the DI container. Before removal,
 * it records each action's owning item and its index. It then asks FileManager to remove the
 * actions, clears them from the selection, and wraps the deleted actions in an
 * UndoRedoActionDelete.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Autofac;
using GalroRo;
using PriviZo.ActionComponent;
using PriviZo.UndoRedo;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using PriviZo;
using UnityEngine.SceneManagement;
using EltaTix.UndoRedoOperations;
using PriviZo.Statistic;

namespace EltaTix
{
    class MenuItemDeleteAction : MenuItem
    {
        override public GameObject Create()
        {
            base.Create();
            // This uses the prefab with a child menu and never reads IsActive, so the entry looks
            // the same whether active or not.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Animation_Delete_Animation");
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteAction ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Info);
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemDeleteAction ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Info);
            }
            return obj;
        }
        override protected void DoDown()
        {
            base.DoDown();
        }
        override protected void DoClick()
        {
            base.DoClick();
            List<ActionData> selectedActions = DependencyInjection.Container.Resolve<SylaTec.ActionSelection>().GetSelectActions();
            // When the selection is null or empty, nothing happens, not even the statistic event.
            if (selectedActions != null && selectedActions.Count > 0)
            {
                // Without a current file or page, the removal and undo step are skipped, but the
                // event below is still counted.
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    // Both maps are filled before RemoveAction, so they hold each action's item
                    // and index from before the removal. They are keyed by the action instance, so
                    // a duplicate in the selection only overwrites its own entry.
                    Dictionary<ActionData, PriviZo.DataProvider.BaseData.BaseInstance> actionItemMap = new Dictionary<ActionData, PriviZo.DataProvider.BaseData.BaseInstance>();
                    Dictionary<ActionData, int> actionIndexMap = new Dictionary<ActionData, int>();
                    for (int index = 0; index < selectedActions.Count; index++)
                    {
                        ActionData actionData = selectedActions[index];
                        if (actionData != null)
                        {
                            actionItemMap[actionData] = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData.itemId);
                            actionIndexMap[actionData] = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData);
                        }
                    }
                    // Only the returned list feeds the undo step, so selected actions that
                    // RemoveAction did not delete get no undo info.
                    List<ActionData> deletedActions = FileManager.Instance.RemoveAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, selectedActions);
                    // This deselects the full original selection, including any action that was
                    // not removed.
                    DependencyInjection.Container.Resolve<SylaTec.ActionSelection>().Deselect(selectedActions);


                    #region 添加撤销重做操作                
                    if (deletedActions != null && deletedActions.Count > 0)
                    {
                        List<SylaTec.ActionUndoRedoInfo> deleteActionInfos = new List<SylaTec.ActionUndoRedoInfo>();
                        for (int index = 0; index < deletedActions.Count; index++)
                        {
                            ActionData deletedActionData = deletedActions[index];
                            if (deletedActionData != null)
                            {
                                SylaTec.ActionUndoRedoInfo actionUndoRedoInfo = new SylaTec.ActionUndoRedoInfo();
                                actionUndoRedoInfo.actionData = deletedActionData;
                                // This assumes every returned action was a non-null member of the
                                // selection; otherwise the dictionary lookup throws
                                // KeyNotFoundException.
                                actionUndoRedoInfo.item = actionItemMap[deletedActionData];
                                actionUndoRedoInfo.actionIndex = actionIndexMap[deletedActionData];
                                deleteActionInfos.Add(actionUndoRedoInfo);
                            }
                        }
                        // The undo operation is registered only after the removal, once the list
                        // of deleted actions is known. When nothing was deleted, no undo step is
                        // added.
                        UndoRedoActionDelete undoreActionDelete = new EltaTix.UndoRedoOperations.UndoRedoActionDelete(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, deleteActionInfos);
                        UndoRedoManager.Instance.AddOperation(undoreActionDelete);
                    }
                    #endregion
                }

                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionWindow_Morechoice_DeleteAction]);
            }
        }
    }
}
