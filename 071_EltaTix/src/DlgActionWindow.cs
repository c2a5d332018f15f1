/*
 * Shows the actions of the current file's current page as a reorderable list and keeps that list
 * in step with the file data and with the shared ActionSelection. OnEnter builds the list from
 * FileManager and subscribes to file, page, item and action events, and OnExit removes the same
 * subscriptions. When the user selects, drags or deletes in the list, the change goes to
 * ActionSelection or FileManager first, and undoable changes are recorded in UndoRedoManager.
 * Events coming back from those services then update the rows, the numbering and the Play button.
 * OnEnable and OnDisable attach the window to the main dialog's right container and follow that
 * dialog's edit-panel resizing.
 */
using Common;
using GalroRo;
using Localization;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using static PriviZo.InputEvent.KeyboardManager;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BasicOperation;
using Autofac;

namespace EltaTix
{
    /// <summary>
    /// 动作窗体,dlgactionwindow.ab
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgactionwindow.ab")]
    class DlgActionWindow : DlgModelBase
    {
        /// <summary>
        /// Static, so every instance shares it. It is true only for the duration of OnEnter and
        /// around the MultiSelect call in Instance_OnActionAdded. While it is true, RefreshActions
        /// keeps the shared ActionSelection instead of clearing it.
        /// </summary>
        public  static  bool    firstStart;
        Button btnPlay;
        Button btnCloseForm;
        Button btnClearAction;
        /// <summary>
        /// Found on "Container/Scroll View" or added there in OnEnter. Every handler below reads
        /// and edits rows through it, so OnEnter must run before any of them.
        /// </summary>
        private ActionWindowTree actionTree = null;


        protected override void OnEnter()
        {
            // Raised before RefreshActions runs below, so the first build of the list keeps
            // whatever ActionSelection already holds and shows it as selected.
            firstStart  =   true;
            base.OnEnter();
            this.btnPlay = this.transform.Find("Container/BtnPlay").GetComponent<Button>();
            this.btnPlay.onClick.AddListener(OnBtnPlayClick);
            // Called before the list is built; it reads the action count straight from
            // FileManager, so it does not depend on the tree.
            this.SetPlayButtonInitState();
            this.btnCloseForm = this.transform.Find("Container/Title/BtnCloseForm").GetComponent<Button>();
            this.btnCloseForm.onClick.AddListener(OnBtnCloseFormClick);
            Transform scrollView = this.transform.Find("Container/Scroll View");
            this.actionTree = scrollView.GetComponent<ActionWindowTree>();
            // Reuses a tree component that is already on the prefab and adds one only when none is
            // there, so re-entering never stacks a second component.
            if (this.actionTree == null)
            {
                this.actionTree = scrollView.AddComponent<ActionWindowTree>();
            }
            btnClearAction = scrollView.Find("Viewport/BtnClearAction").GetComponent<Button>();
            btnClearAction.onClick.AddListener(OnBtnClearAction);
            
            // The "Item" child is the row template. It gets the row component, is registered with
            // the tree as the template and is then hidden, so only copies made by AddItem are
            // visible.
            Transform tItem = scrollView.Find("Viewport/Content/Item");
            ActionWindowTreeItem actionWindowTreeItem = tItem.AddComponent<ActionWindowTreeItem>();
            this.actionTree.AddItemTemplate<ActionWindowTreeItem>(tItem.gameObject);
            tItem.gameObject.SetActive(false);
            // These five tree listeners carry user actions (drag, select, select all, deselect)
            // out to FileManager and ActionSelection. OnExit removes the same five.
            this.actionTree.onBeginDrag.AddListener(this.OnDragBegin);
            this.actionTree.onEndDrag.AddListener(this.OnDragEnd);
            this.actionTree.onSelect.AddListener(OnSelectItem);
            this.actionTree.onSelectAll.AddListener(OnSelectAllItem);
            this.actionTree.onDeselect.AddListener(OnDeselectItem);
            this.RefreshActions();
            // Twelve FileManager events and three ActionSelection events are subscribed here, and
            // OnExit unsubscribes the identical set. A handler added here without the matching
            // removal would keep calling into a closed window.
            FileManager.Instance.OnFileSwitchCompeleted += this.Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileCloseStart += this.Instance_OnFileCloseStart;
            FileManager.Instance.OnPageRemoved += this.Instance_OnPageRemoved;
            FileManager.Instance.OnSwitchPage += this.Instance_OnSwitchPage;
            FileManager.Instance.OnItemRemoveStart += this.Instance_OnItemRemoveStart;
            FileManager.Instance.OnItemRemoved += this.Instance_OnItemRemove;
            FileManager.Instance.OnActionAdded += this.Instance_OnActionAdded;
            FileManager.Instance.OnActionRemoved += this.Instance_OnActionRemoved;
            FileManager.Instance.OnActionMoved += this.Instance_OnActionMoved;
            FileManager.Instance.OnActionStartTypeChanged += this.Instance_OnActionStartTypeChanged;
            FileManager.Instance.OnActionSpeedTypeChanged += this.Instance_OnActionSpeedTypeChanged;
            FileManager.Instance.OnActionSoundTypeChanged += this.Instance_OnActionSoundTypeChanged;
            // The container is resolved on every call. The matching removal in OnExit works only
            // if Resolve returns the same ActionSelection instance both times.
            DependencyInjection.Container.Resolve<ActionSelection>().OnActionSelect += this.OnActionSelect;
            DependencyInjection.Container.Resolve<ActionSelection>().OnActionDeselect += this.OnActionDeselect;
            DependencyInjection.Container.Resolve<ActionSelection>().OnActionClear += this.OnActionClear;
            // Lowered once setup is finished, so later refreshes (file or page switches) clear the
            // shared selection again.
            firstStart = false;

        }

        /// <summary>
        /// Undoes every subscription made in OnEnter. The tree's listener removal needs actionTree
        /// to be set, so OnExit assumes OnEnter has completed.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            this.actionTree.onBeginDrag.RemoveListener(this.OnDragBegin);
            this.actionTree.onEndDrag.RemoveListener(this.OnDragEnd);
            this.actionTree.onSelect.RemoveListener(this.OnSelectItem);
            this.actionTree.onSelectAll.RemoveListener(this.OnSelectAllItem);
            this.actionTree.onDeselect.RemoveListener(this.OnDeselectItem);
            FileManager.Instance.OnFileSwitchCompeleted -= this.Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileCloseStart -= this.Instance_OnFileCloseStart;
            FileManager.Instance.OnPageRemoved -= this.Instance_OnPageRemoved;
            FileManager.Instance.OnSwitchPage -= this.Instance_OnSwitchPage;
            FileManager.Instance.OnItemRemoveStart -= this.Instance_OnItemRemoveStart;
            FileManager.Instance.OnActionAdded -= this.Instance_OnActionAdded;
            FileManager.Instance.OnActionRemoved -= this.Instance_OnActionRemoved;
            FileManager.Instance.OnActionMoved -= this.Instance_OnActionMoved;
            FileManager.Instance.OnItemRemoved -= this.Instance_OnItemRemove;
            FileManager.Instance.OnActionStartTypeChanged -= this.Instance_OnActionStartTypeChanged;
            FileManager.Instance.OnActionSpeedTypeChanged -= this.Instance_OnActionSpeedTypeChanged;
            FileManager.Instance.OnActionSoundTypeChanged -= this.Instance_OnActionSoundTypeChanged;

            DependencyInjection.Container.Resolve<ActionSelection>().OnActionSelect -= this.OnActionSelect;
            DependencyInjection.Container.Resolve<ActionSelection>().OnActionDeselect -= this.OnActionDeselect;
            DependencyInjection.Container.Resolve<ActionSelection>().OnActionClear -= this.OnActionClear;
        }
        /// <summary>
        /// Docks this window in DlgMain's right container and follows its edit-panel resizing. It
        /// does nothing with DlgMain when no DlgMain exists yet. The ActionHelper subscription is
        /// made unconditionally and keeps row numbers current while the window is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            DlgMain dlg =   UIManager.Instance.GetExistDlg<DlgMain>();
            
            if (dlg != null && dlg is DlgMain)
            {
                dlg.EditPanelEvt += OnEditPanelChanged;
                ((IRightContainer)dlg).ShowInRightContainer(this);
            }
            ActionHelper.OnActionDataChanged += OnActionDataChangedEvent;
            
        }
        
        /// <summary>
        /// Mirrors OnEnable: it detaches from DlgMain's resize event and right container, and drops
        /// the ActionHelper subscription.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            DlgMain dlg = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlg != null && dlg is DlgMain)
            {
                // The unsubscribe is skipped when the event has no handlers at all.
                if (dlg.EditPanelEvt != null)
                {
                    dlg.EditPanelEvt -= OnEditPanelChanged;
                }
                ((IRightContainer)dlg).RemoveFromRightContainer(this);
            }
            ActionHelper.OnActionDataChanged -= OnActionDataChangedEvent;
        }
        
        /// <summary>
        /// While the window has focus, KeyboardInputControl sends key events for this GameObject to
        /// OnKeyboardEventListener, where select all, delete, undo and redo are handled.
        /// </summary>
        public override void GotFocus()
        {
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(this.gameObject,this.OnKeyboardEventListener);
        }
        public override void LostFocus()
        {
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(this.gameObject);
            // Losing focus stops keyboard routing. It also asks EditActionControl to roll back its
            // actions, so any preview or edit state it holds is reverted when focus moves
            // elsewhere.
            EditActionControl.Instance.RollbackActions();
            
        }

        /// <summary>
        /// Handles the first matching shortcut only, checked in the order select all, delete, undo,
        /// redo. Select all adds every action on the current page to ActionSelection. The tree then
        /// follows through OnActionSelect.
        /// </summary>
        private void OnKeyboardEventListener(ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SelectAll, eventinfo))
                {
                    // Reads CurrentFile.CurrentPage without a null check, so this branch expects a
                    // file with a current page to be open.
                    List<ActionData> listActions = GalroRo.FileManager.Instance.GetActions(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                    DependencyInjection.Container.Resolve<ActionSelection>().Select(listActions);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Delete,eventinfo))
                {
                    // Copies the selection into a new list before anything is removed.
                    // FileManager.RemoveAction and Deselect then work on a snapshot that is not
                    // the list the selection itself changes.
                    List<ActionData> listSelectActions = new List<ActionData>(DependencyInjection.Container.Resolve<ActionSelection>().GetSelectActions());
                    if (listSelectActions != null && listSelectActions.Count > 0)
                    {
                        if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
                        {
                            //删除记录，用于undo，redo，保存删除前的item
                            Dictionary<ActionData, BaseInstance> savePreItem = new Dictionary<ActionData, BaseInstance>();
                            //删除记录，用于undo，redo，保存删除前的action序号
                            Dictionary<ActionData, int> savePreActionIndex = new Dictionary<ActionData, int>();
                            // Item and index are captured before removal because they can no
                            // longer be looked up once the action is gone. Undo needs both to
                            // restore the action to its item at the same position. For example, an
                            // action at index 3 is stored with 3 and reinserted there.
                            for (int i = 0; i < listSelectActions.Count; i++)
                            {
                                ActionData actionData = listSelectActions[i];
                                if (actionData != null)
                                {
                                    //记录删除前item，用于undo，redo
                                    BaseInstance preitem = GalroRo.FileManager.Instance.GetItem(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, actionData.itemId);
                                    savePreItem[actionData] = preitem;
                                    //记录删除，用于undo，redo
                                    int preActionIndex = GalroRo.FileManager.Instance.GetActionIndex(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, actionData);
                                    savePreActionIndex[actionData] = preActionIndex;
                                }
                            }
                            //删除
                            List<ActionData> listDeleteActions = GalroRo.FileManager.Instance.RemoveAction(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, listSelectActions);
                            //删除选中列表
                            DependencyInjection.Container.Resolve<ActionSelection>().Deselect(listDeleteActions);
                            
                            
                            //添加undo，redo 管理器
                            if (listDeleteActions != null && listDeleteActions.Count > 0)
                            {
                                // One undo entry is built for every action FileManager reports as
                                // removed. Each action in listDeleteActions must also be one of
                                // the selected actions, because the dictionary indexers below
                                // throw for a key they never stored.
                                SylaTec.ActionUndoRedoInfo actionUndoRedoInfo;
                                List<SylaTec.ActionUndoRedoInfo> actionUndoRedoInfos = new List<SylaTec.ActionUndoRedoInfo>();
                                for (int i = 0; i < listDeleteActions.Count; i++)
                                {
                                    ActionData actionData = listDeleteActions[i];
                                    if (actionData != null)
                                    {
                                        actionUndoRedoInfo = new ActionUndoRedoInfo();
                                        actionUndoRedoInfo.actionData = actionData;
                                        actionUndoRedoInfo.item = savePreItem[actionData];
                                        actionUndoRedoInfo.actionIndex = savePreActionIndex[actionData];
                                        actionUndoRedoInfos.Add(actionUndoRedoInfo);
                                    }
                                }
                                // A single operation is added for the whole batch, so one undo
                                // restores every action deleted by this key press.
                                UndoRedoActionDelete undoRedoActionDelete = new UndoRedoActionDelete(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, actionUndoRedoInfos);
                                UndoRedoManager.Instance.AddOperation(undoRedoActionDelete);
                            }
                        }
                        
                    }

                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Undo,eventinfo))
                {
                    UndoRedoManager.Instance.Undo();
                }else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Redo,eventinfo))
                {
                    UndoRedoManager.Instance.Redo();
                }
            }
        }


        /// <summary>
        /// Plays every action through EditActionControl and then reports the click to the
        /// statistics service.
        /// </summary>
        private void OnBtnPlayClick()
        {
            EditActionControl.Instance.PreviewAllActions();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionWindow_Play]);
        }
        /// <summary>
        /// Only renumbers the rows. A null or empty change list is ignored, and the rows themselves
        /// are not rebuilt.
        /// </summary>
        private void OnActionDataChangedEvent(List<ActionData> list)
        {
            if (list != null && list.Count > 0)
            {
                this.actionTree?.RefreshNumber();
            }
        }


        /// <summary>
        /// Rebuilds every row from the current page. The shared selection is cleared first, except
        /// while firstStart is true. The tree is emptied even when no file or page is open, which
        /// leaves an empty list in that case.
        /// </summary>
        private void RefreshActions()
        {
            if (!firstStart)    DependencyInjection.Container.Resolve<ActionSelection>().Clear();
            this.actionTree.ClearItems();
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                List<ActionData> actions = GalroRo.FileManager.Instance.GetActions(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                if (actions != null)
                {
                    // Rows are added in FileManager's order, so row position matches action index.
                    // The drag handlers and RefreshNumber rely on that match.
                    for (int i = 0; i < actions.Count; i++)
                    {
                        this.actionTree.AddItem<ActionWindowTreeItem>(null, actions[i]);
                    }
                    this.actionTree.RefreshNumber();
                }
                // Whatever selection survived (all of it on first start, none after a clear) is
                // shown as selected rows.
                List<ActionData> listSelectActions = DependencyInjection.Container.Resolve<ActionSelection>().GetSelectActions();
                this.actionTree.MultiSelect(listSelectActions);
            }
        }

        #region file manager event
        /// <summary>
        /// A different file is now current, so both the rows and the Play button state are rebuilt.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, GalroRo.FileSwitchEventArgs e)
        {
            this.RefreshActions();
            this.SetPlayButtonInitState();
        }
        /// <summary>
        /// Refreshes only when the file being closed is the current one. The Play button is left as
        /// it is here.
        /// </summary>
        private void Instance_OnFileCloseStart(object sender, GalroRo.FileCloseEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                this.RefreshActions();
            }
        }



        /// <summary>
        /// Page switches in files other than the current one are ignored.
        /// </summary>
        private void Instance_OnSwitchPage(object sender, GalroRo.PageSwitchEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                this.RefreshActions();
                this.SetPlayButtonInitState();
            }
        }
        /// <summary>
        /// Refreshes after a page of the current file is removed, since the current page may have
        /// changed.
        /// </summary>
        private void Instance_OnPageRemoved(object sender, GalroRo.PageRemoveEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                this.RefreshActions();
                this.SetPlayButtonInitState();
            }
        }
        //已经有item删除准备，处理删除item操作
        private void Instance_OnItemRemoveStart(object sender, GalroRo.ItemRemoveEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                if (GalroRo.FileManager.Instance.CurrentFile != null)
                {
                    if (e.Page == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
                    {
                        List<ActionData> listActions = GalroRo.FileManager.Instance.GetActions(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, e.Items);
                        RemoveActionTreeItems(listActions);
                    }
                }

            }
        }
        /// <summary>
        /// Runs after removal. The rows are already gone by this point, so the only remaining task
        /// is to disable Play when the page has no actions left.
        /// </summary>
        private void Instance_OnItemRemove(object sender, GalroRo.ItemRemoveEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                if (GalroRo.FileManager.Instance.CurrentFile != null)
                {
                    if (e.Page == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
                    {
                        List<ActionData> listActions = GalroRo.FileManager.Instance.GetActions(e.File, e.Page);
                        // Dereferences the list without a null check, so GetActions is expected to
                        // return an empty list rather than null for a page with no actions.
                        if (listActions.Count == 0)
                        {
                            this.btnPlay.interactable = false;
                        }
                    }
                }

            }
        }

        //动作删除
        private void Instance_OnActionRemoved(object sender, GalroRo.ActionRemovedEventArgs e)
        {
            // This check dereferences CurrentFile without a null test. It is only safe to evaluate
            // when a file is open.
            if (e.File == GalroRo.FileManager.Instance.CurrentFile && e.Page == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
            {
                List<ActionData> listDeleteActions = e.Actions;
                RemoveActionTreeItems(listDeleteActions);
                List<ActionData> listActions = GalroRo.FileManager.Instance.GetActions(e.File, e.Page);
                if (listActions.Count == 0)
                {
                    this.btnPlay.interactable = false;
                }
            }
        }
        //动作移动
        private void Instance_OnActionMoved(object sender, GalroRo.ActionMoveEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile && e.Page == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
            {
                if (e.ActionMoveInfos != null && e.ActionMoveInfos.Count > 0)
                {
                    if (this.actionTree != null)
                    {
                        int preIndex = 0;
                        int targetIndex = 0;
                        List<UTreeData> dataList = new List<UTreeData>();
                        List<int> preIndexs = new List<int>();
                        List<int> endIndexs = new List<int>();
                        for (int i = 0; i < e.ActionMoveInfos.Count; i++)
                        {
                            GalroRo.ActionMoveInfo actionMoveInfo = e.ActionMoveInfos[i];
                            ActionData actionData = actionMoveInfo.ActionData;
                            preIndex = actionMoveInfo.PreIndex;
                            targetIndex = actionMoveInfo.TargetIndex;

                            UTreeData treeData = this.actionTree.GetTreeData(actionData);
                            if (treeData != null)
                            {
                                dataList.Add(treeData);
                                preIndexs.Add(preIndex);
                                endIndexs.Add(targetIndex);
                            }
                        }
                        // The before and after indices are passed together, so the tree can replay
                        // all moves at once instead of one by one.
                        actionTree.ChangeItemOrder(dataList, preIndexs, endIndexs);
                        this.actionTree.RefreshNumber();

                    }
                }

            }
        }
        /// <summary>
        /// Deselects the actions first so the shared selection never holds removed actions. It then
        /// finds each action's row by reference equality against the root rows. A row that matches
        /// is removed, and an action with no row is skipped. With n actions and m rows the search
        /// costs n×m comparisons. Renumbering happens only when at least one row was removed.
        /// </summary>
        private void RemoveActionTreeItems(List<ActionData> listDeleteActions)
        {
            if (listDeleteActions != null && listDeleteActions.Count > 0)
            {
                DependencyInjection.Container.Resolve<ActionSelection>().Deselect(listDeleteActions);
                List<UTreeData> treeDataList = new List<UTreeData>();
                for (int i = 0; i < listDeleteActions.Count; i++)
                {
                    ActionData actionData = listDeleteActions[i];
                    for (int i1 = 0; i1 < this.actionTree.TreeRootList.Count; i1++)
                    {
                        UTreeData rootTreeData = this.actionTree.TreeRootList[i1];
                        if (rootTreeData != null)
                        {
                            if ((rootTreeData.data as ActionData) == actionData)
                            {
                                treeDataList.Add(rootTreeData);
                            }
                        }
                    }

                }

                if (treeDataList.Count > 0)
                {
                    for (int i = 0; i < treeDataList.Count; i++)
                    {
                        this.actionTree.RemoveItem(treeDataList[i]);
                    }
                    this.actionTree.RefreshNumber();
                }

            }
        }

        //动作添加
        private void Instance_OnActionAdded(object sender, GalroRo.ActionAddEventArgs e)
        {
            if (GalroRo.FileManager.Instance.CurrentFile != null && e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                if (GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage == e.Page)
                {
                    List<ActionData> actions = e.Actions;
                    if (actions != null && actions.Count > 0)
                    {
                        this.btnPlay.interactable = true;
                        List<UTreeData> selectedTreeData = this.actionTree.GetSelectItemData();
                        if (selectedTreeData != null && selectedTreeData.Count > 0)
                        {
                            // Earlier row selection is cleared on the tree only. ActionSelection
                            // is not told, and the MultiSelect call below shows only the new
                            // actions as selected.
                            for (int i = 0; i < selectedTreeData.Count; i++)
                            {
                                this.actionTree.DeselectItem(selectedTreeData[i]);
                            }
                        }
                        for (int i = 0; i < actions.Count; i++)
                        {
                            ActionData actionData = actions[i];
                            if (actionData != null)
                            {
                                // AddItem appends at the end, so a row is moved only when its
                                // target index lies before the last position. For example, with 5
                                // rows already present, adding one gives 6. Index 2 is less than
                                // 5, so the row moves to position 2. Index 5 is not, so the row
                                // stays at the end.
                                UTreeItem utreeItem = this.actionTree.AddItem<ActionWindowTreeItem>(null, actionData);

                                // e.ActionIndexs is indexed in step with e.Actions, so it must
                                // have at least as many entries.
                                if (utreeItem != null && e.ActionIndexs[i] < this.actionTree.TreeRootList.Count - 1)
                                {
                                    this.actionTree.TreeRootList.Remove(utreeItem.treeData);
                                    this.actionTree.TreeRootList.Insert(e.ActionIndexs[i], utreeItem.treeData);
                                    // After TreeRootList is edited directly, ChangeData lets the
                                    // tree pick up the new order.
                                    this.actionTree.ChangeData();
                                }
                            }
                        }
                        this.actionTree.RefreshNumber();
                        // firstStart is raised while MultiSelect runs and lowered right after, so
                        // any code reading the static flag during that call sees true.
                        firstStart  =   true;
                        this.actionTree.MultiSelect(actions);
                        firstStart  =   false;
                    }
                }
            }
        }
        /// <summary>
        /// The sound-type, speed-type and start-type handlers work the same way. When the changed
        /// actions are on the current page, the row selection is cleared and every changed action
        /// that has a row is selected again, so the rows match the actions just edited.
        /// </summary>
        private void Instance_OnActionSoundTypeChanged(object sender, GalroRo.ActionSoundTypeChangeEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                if (e.Page == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
                {
                    if (e.Actions != null && e.Actions.Count > 0)
                    {

                        this.actionTree.DeselectMultiSelectItem();
                        for (int i = 0; i < e.Actions.Count; ++i)
                        {
                            UTreeData data = this.actionTree.GetItemData(e.Actions[i]);
                            if (data != null)
                            {
                                this.actionTree.SelectItem(data, true, false);
                            }
                        }
                    }
                }
            }
        }
         /// <summary>
         /// Same steps as the sound-type handler, for a change in speed type.
         /// </summary>
         private void Instance_OnActionSpeedTypeChanged(object sender, GalroRo.ActionSpeedTypeChangeEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                if (e.Page == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
                {
                    if (e.Actions != null && e.Actions.Count > 0)
                    {

                        this.actionTree.DeselectMultiSelectItem();
                        for (int i = 0; i < e.Actions.Count; ++i)
                        {
                            UTreeData data = this.actionTree.GetItemData(e.Actions[i]);
                            if (data != null)
                            {
                                this.actionTree.SelectItem(data, true, false);
                            }
                        }
                    }
                }
            }
        }
       /// <summary>
       /// Same steps as the sound-type handler, for a change in start type.
       /// </summary>
       private void Instance_OnActionStartTypeChanged(object sender, GalroRo.ActionStartTypeChangeEventArgs e)
        {
            if (e.File == GalroRo.FileManager.Instance.CurrentFile)
            {
                if (e.Page == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
                {
                    if (e.Actions != null && e.Actions.Count > 0)
                    {

                        this.actionTree.DeselectMultiSelectItem();
                        for (int i = 0; i < e.Actions.Count; ++i)
                        {
                            UTreeData data = this.actionTree.GetItemData(e.Actions[i]);
                            if (data != null)
                            {
                                this.actionTree.SelectItem(data, true, false);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region actionTree event
        /// <summary>
        /// When ActionSelection is cleared from anywhere, the selected rows are cleared too.
        /// </summary>
        private void OnActionClear(object sender, ActionSelectionEventArgs e)
        {
            if (this.actionTree != null)
                this.actionTree.DeselectMultiSelectItem();
        }

        /// <summary>
        /// Does not apply the event's contents. It redraws the rows from the full current
        /// selection, or clears them when that selection is empty. OnActionSelect below does the
        /// same.
        /// </summary>
        private void OnActionDeselect(object sender, ActionSelectionEventArgs e)
        {
            List<ActionData> listSelectActions = DependencyInjection.Container.Resolve<ActionSelection>().GetSelectActions();
            if (listSelectActions != null && listSelectActions.Count > 0)
            {
                this.actionTree.MultiSelect(listSelectActions);
            }
            else
            {
                this.actionTree.DeselectMultiSelectItem();
            }
        }

        /// <summary>
        /// Keeps the rows in step when ActionSelection changes, including changes made by
        /// OnSelectItem from this window's own clicks.
        /// </summary>
        private void OnActionSelect(object sender, ActionSelectionEventArgs e)
        {
            List<ActionData> listSelectActions = DependencyInjection.Container.Resolve<ActionSelection>().GetSelectActions();
            if (listSelectActions != null && listSelectActions.Count > 0)
            {
                this.actionTree.MultiSelect(listSelectActions);
            }
            else
            {
                this.actionTree.DeselectMultiSelectItem();
            }
        }

        /// <summary>
        /// Passes a row deselection on to ActionSelection. Rows of other types, and rows without
        /// ActionData, are ignored.
        /// </summary>
        private void OnDeselectItem(UTreeItem item)
        {
            if (item != null && item is ActionWindowTreeItem)
            {
                if (item.treeData != null && item.treeData.data != null && item.treeData.data is ActionData)
                {
                    DependencyInjection.Container.Resolve<ActionSelection>().Deselect(item.treeData.data as ActionData);
                }
            }
        }
        /// <summary>
        /// Clears the selection before selecting every action on the current page, so the result is
        /// exactly the page's actions. With no open file or page, it does nothing.
        /// </summary>
        private void OnSelectAllItem()
        {
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                DependencyInjection.Container.Resolve<ActionSelection>().Clear();
                List<ActionData> listActions = GalroRo.FileManager.Instance.GetActions(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                DependencyInjection.Container.Resolve<ActionSelection>().Select(listActions);
            }
        }

        /// <summary>
        /// Passes a row click on to ActionSelection. The resulting OnActionSelect then redraws the
        /// rows from the whole selection.
        /// </summary>
        private void OnSelectItem(UTreeItem item)
        {
            if (item != null && item is ActionWindowTreeItem)
            {
                if (item.treeData != null && item.treeData.data != null && item.treeData.data is ActionData)
                {
                    DependencyInjection.Container.Resolve<ActionSelection>().Select(item.treeData.data as ActionData);
                }
            }
        }

        /// <summary>
        /// Filled by OnDragBegin with the dragged actions' indices in FileManager before the drop.
        /// OnDragEnd pairs it with the index list below.
        /// </summary>
        private List<int> listDragBeginIndexs = new List<int>();//记录拖拽开始的相关窗体item序号
        /// <summary>
        /// Filled by OnDragEnd with the dragged rows' positions in the tree after the drop.
        /// </summary>
        private List<int> listDragEndIndexs = new List<int>();//记录拖拽结束的相关窗体item序号
        //拖拽开始
        private void OnDragBegin(List<UTreeData> dragTreeData)
        {
            this.listDragBeginIndexs.Clear();
            this.listDragEndIndexs.Clear();
            if (dragTreeData != null && dragTreeData.Count > 0)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    for (int i = 0; i < dragTreeData.Count; i++)
                    {
                        int index = FileManager.Instance.GetActionIndex(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, dragTreeData[i].data as ActionData);
                        if (index >= 0)
                        {
                            this.listDragBeginIndexs.Add(index);
                        }
                    }
                }
            }
        }

        //拖拽结束
        private void OnDragEnd(List<UTreeData> dragTreeData, UTreeData willReplaceTreeData, UIListTreeCtrl.DragItemStatus dragItemStatus)
        {
            this.listDragEndIndexs.Clear();
            if (dragTreeData != null && dragTreeData.Count > 0)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    List<ActionData> listDragActions = new List<ActionData>();
                    for (int i = 0; i < dragTreeData.Count; i++)
                    {
                        if (dragTreeData[i].data != null && dragTreeData[i].data is ActionData)
                        {
                            ActionData actionData = dragTreeData[i].data as ActionData;
                            listDragActions.Add(actionData);

                            int actionIndex = this.actionTree.GetTreeItemIndexByTreeData(actionData);
                            if (actionIndex >= 0)
                            {
                                this.listDragEndIndexs.Add(actionIndex);                                
                            }
                        }
                    }

                    // If no dragged row carries ActionData, nothing is moved and no undo entry is
                    // added.
                    if (listDragActions.Count > 0)
                    {
                       // OnActionMoved handlers may also run during this call. This window's own
                       // handler reorders rows that are already in place.
                       bool result = FileManager.Instance.MoveAction(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, listDragActions, this.listDragBeginIndexs, this.listDragEndIndexs);
                        if (result)
                        {
                            //添加拖拽 undo redo 管理器
                            UndoRedoActionMove undoRedoActionMove = new UndoRedoActionMove(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, listDragActions, this.listDragBeginIndexs, this.listDragEndIndexs);
                            UndoRedoManager.Instance.AddOperation(undoRedoActionMove);
                            this.actionTree.RefreshNumber();
                        }
                    }
                }
            }

            // Runs whether or not the move succeeded. It turns the layout group on the rows'
            // parent back on, and it needs willReplaceTreeData and its row to be set.
            willReplaceTreeData.treeItem.transform.parent.GetComponent<VerticalLayoutGroup>().enabled = true;
        }

        #endregion
        /// <summary>
        /// Closes the window through UIManager and then reports the close to the statistics
        /// service.
        /// </summary>
        private void OnBtnCloseFormClick()
        {
            UIManager.Instance.Close(this);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionWindow_Close]);
        }
        /// <summary>
        /// Clears the scene selection in SelectionManager and the action selection, then clears the
        /// selected rows, so none of the three keeps a stale selection.
        /// </summary>
        void OnBtnClearAction()
        {
            BasicOperation.SelectionManager.Instance.ClearSelection();
            DependencyInjection.Container.Resolve<ActionSelection>().Clear();
            
            this.actionTree.DeselectMultiSelectItem();

        }

        /// <summary>
        /// 设置播放按钮初始状态
        /// </summary>
        private void SetPlayButtonInitState()
        {
            if (GalroRo.FileManager.Instance.CurrentFile != null)
            {
                if (GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    List<ActionData> listActions = GalroRo.FileManager.Instance.GetActions(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                    if (listActions != null && listActions.Count > 0)
                    {
                        this.btnPlay.interactable = true;
                    }
                    else
                    {
                        this.btnPlay.interactable = false;
                    }
                }
                else
                {
                    this.btnPlay.interactable = false;
                }
            }
        }
        /// <summary>
        /// Follows the edit panel as it hides or shows by changing the window's height by delta and
        /// moving it by half of delta in the same direction. For example, with delta 200 and the
        /// panel hidden, the window grows 200 units taller and moves 100 up. With a vertically
        /// centred pivot, that keeps the bottom edge fixed. Showing the panel reverses both
        /// changes.
        /// </summary>
        private void OnEditPanelChanged(float delta, bool isShow)
        {
            RectTransform rect = this.gameObject.GetComponent<RectTransform>();
            if (rect == null)
            {
                return;
            }
            if (!isShow)
            {
                this.transform.localPosition += new Vector3(0, 0.5f*delta, 0);
                rect.sizeDelta  +=   new Vector2(0, delta);
            }
            else
            {
                this.transform.localPosition -= new Vector3(0, 0.5f*delta, 0);
                rect.sizeDelta  -=   new Vector2(0, delta);
            }
        }
    }
}
