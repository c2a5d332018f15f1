/*
 * Keeps a per-action play-status model in step with the open file and with ActionModule while the
 * control is active. EnterControl runs InitActions and then subscribes to ActionModule action
 * events, PPTStateManager transitions and FileManager file, page, item and action events;
 * ExitControl rolls back, clears ActionModule and removes every one of those subscriptions. Most
 * handlers act only when the event's file is FileManager's current file, and pass page and action
 * changes on to protected hooks that subclasses override. Action start, revert and completion
 * events move a PlayActionData between Playing, PlayWait and PlayOver. PlayAction and the
 * CompeleteAction overloads expand an action into its concurrent group, group the group by item
 * and pass each action the effect types gathered from the actions after it on the same item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using PriviZo.ActionComponent;
using PriviZo.MediaComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using GalroRo;
namespace SylaTec
{
    /// <summary>
    /// Base for play controls: the virtual hooks hold no state and the lookups return null, so a
    /// subclass must override GetPlayActionData and GetConcurrentActions before PlayAction,
    /// RollbackAction or the status handlers do anything.
    /// </summary>
    public abstract class BaseActionControl
    {
        /// <summary>
        /// Must be paired with ExitControl. The singletons hold a delegate to this instance until
        /// it is removed, and calling EnterControl twice adds every C# event handler twice, so each
        /// event would then run its handler twice.
        /// </summary>
        public virtual void EnterControl()
        {
            // InitActions runs before any subscription is made, so none of the handlers below can
            // run until the subclass's initial setup has returned.
            InitActions();
            ActionModuleEvent.OnActionStartEvent.AddListener(OnActionStart);
            ActionModuleEvent.OnActionRevertEvent.AddListener(OnActionRevert);
            ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionCompeleted);
            PPTStateManager.Instance.OnBeforeStateTransition += Instance_OnBeforeStateTransition;
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
            FileManager.Instance.OnFileSaveStart += Instance_OnFileSaveStart;
            FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileOpenCompeleted += Instance_OnFileOpenCompeleted;

            FileManager.Instance.OnPageAdded += Instance_OnPageAdded;
            FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;

            FileManager.Instance.OnItemAdded += Instance_OnItemAdded;
            FileManager.Instance.OnItemRemoveStart += Instance_OnItemRemoveStart;
            FileManager.Instance.OnItemRemoved += Instance_OnItemRemoved;
            FileManager.Instance.OnItemCreated += Instance_OnItemCreated;
            FileManager.Instance.OnItemModify += Instance_OnItemModify;
            
            FileManager.Instance.OnActionAdded += Instance_OnActionAdded;
            FileManager.Instance.OnActionRemoveStart += Instance_OnActionRemoveStart;
            FileManager.Instance.OnActionRemoved+= Instance_OnActionRemoved;
            FileManager.Instance.OnActionMoved += Instance_OnActionMoved;
        }
        /// <summary>
        /// Undoes EnterControl: played actions are rolled back and ActionModule is cleared first,
        /// while the handlers are still attached, and only then are the subscriptions removed one
        /// for one.
        /// </summary>
        public virtual void ExitControl()
        {
            // Rollback has to come before RemoveActions, because RollbackAction reverts through
            // ActionModule and finds nothing to revert once its actions are gone.
            RollbackActions();
            ActionModule.Instance.RemoveActions();
            ActionModuleEvent.OnActionStartEvent.RemoveListener(OnActionStart);
            ActionModuleEvent.OnActionRevertEvent.RemoveListener(OnActionRevert);
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionCompeleted);
     
            PPTStateManager.Instance.OnBeforeStateTransition -= Instance_OnBeforeStateTransition;
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;

            FileManager.Instance.OnFileSaveStart -= Instance_OnFileSaveStart;
            FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;

            FileManager.Instance.OnFileOpenCompeleted -= Instance_OnFileOpenCompeleted;

            FileManager.Instance.OnPageAdded -= Instance_OnPageAdded;
            FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;

            FileManager.Instance.OnItemAdded -= Instance_OnItemAdded;
            FileManager.Instance.OnItemRemoveStart -= Instance_OnItemRemoveStart;
            FileManager.Instance.OnItemRemoved -= Instance_OnItemRemoved;
            FileManager.Instance.OnItemCreated -= Instance_OnItemCreated;
            FileManager.Instance.OnItemModify -= Instance_OnItemModify;

            FileManager.Instance.OnActionAdded -= Instance_OnActionAdded;
            FileManager.Instance.OnActionRemoveStart -= Instance_OnActionRemoveStart;
            FileManager.Instance.OnActionRemoved -= Instance_OnActionRemoved;
            FileManager.Instance.OnActionMoved -= Instance_OnActionMoved;
        }

        /// <summary>
        /// Hook for building the subclass's action model from the current file. It runs on
        /// EnterControl, after a file switch completes and after the current file finishes opening.
        /// </summary>
        protected virtual void InitActions()
        {

        }
        /// <summary>
        /// Hook for actions that appear on a page. Only the action-added event passes
        /// listActionIndexs; page-added and item-added calls leave it null.
        /// </summary>
        protected virtual void AddAction(PageInstance page, List<ActionData> listActionDatas, List<int> listActionIndexs = null)
        {

        }

        /// <summary>
        /// Hook for actions that leave a page. Callers revert the affected items in ActionModule
        /// before this runs, so the subclass only has to update its own model.
        /// </summary>
        protected virtual void RemoveAction(PageInstance page, List<ActionData> listActionDatas)
        {

        }

        /// <summary>
        /// Page-wide removal hook, called once for each removed page after all of that page's items
        /// have been reverted and taken out of ActionModule.
        /// </summary>
        protected virtual void RemoveAction(PageInstance page)
        {

        }

        /// <summary>
        /// Hook for reordered actions. It gets the move list exactly as the event carried it, with
        /// no null or empty check.
        /// </summary>
        protected virtual void MoveAction(PageInstance page, List<ActionMoveInfo> listActionMoveInfos)
        {

        }

        #region 播放相关
        /// <summary>
        /// Maps stored action data to its play-state entry. Returning null, as the base version
        /// does, turns off every status update, PlayAction, RollbackAction(ActionData) and the
        /// PlayWait sync in the item-modify handler.
        /// </summary>
        public virtual PlayActionData GetPlayActionData(ActionData actionData)
        {
            return null;
        }

        /// <summary>
        /// Play-state queries for subclasses to answer; the base versions return null and this
        /// class never calls them.
        /// </summary>
        public virtual List<PlayActionData> GetPlayOverActions()
        {
            return null;
        }

        public virtual List<PlayActionData> GetPlayingActions()
        {
            return null;
        }

        public virtual List<PlayActionData> GetPlayWaitActions()
        {
            return null;
        }

        /// <summary>
        /// Returns the group that plays together with the given action, and callers treat it as
        /// including that action. Null or empty makes PlayAction, RollbackAction and the list form
        /// of CompeleteAction skip the action entirely.
        /// </summary>
        protected virtual List<PlayActionData> GetConcurrentActions(PlayActionData playActionData)
        {
            return null;
        }

        /// <summary>
        /// Lookup for the actions that follow the given one; the base returns null and nothing in
        /// this class calls it.
        /// </summary>
        protected virtual List<PlayActionData> GetAfterwardsActions(PlayActionData playActionData)
        {
            return null;
        }
        #endregion

        #region file
        /// <summary>
        /// Runs for any switched file, without a current-file check, and rebuilds the model from
        /// scratch after the start handler has cleared ActionModule.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            //重新初始化
            InitActions();
        }

        /// <summary>
        /// Clears played state before the file changes. Any exception is logged and swallowed so
        /// that it cannot interrupt the switch.
        /// </summary>
        private void Instance_OnFileSwitchStart(object sender, FileSwitchEventArgs e)
        {
            try
            {
                //回退action
                RollbackActions();
                //一定要移除
                //切换时，这里一定要移除 
                //FileMenu 里面，切换文件前调用保存文件，保存文件修改page的Items的排序
                //后续，如果操作控制，移除Page的item时，会出现Item移除不掉的异常
                
                ActionModule.Instance.RemoveActions();
            }
            catch(Exception ex)
            {
                // Logs with an empty message, so only the exception itself identifies the failure.
                LogHelper.LogError(ex, "");
            }
        }

        /// <summary>
        /// Only a save of the current file triggers a rollback; saving any other file leaves the
        /// play state alone.
        /// </summary>
        private void Instance_OnFileSaveStart(object sender, FileSaveStartEventArgs e)
        {
            //保存时，出现点击保存按钮时(或其他保存操作时)，如果播放动作，会出现回退不掉情况。
            //这里，强制回退动作，以正在执行的动作为准。
            if (e.File == FileManager.Instance.CurrentFile)
            {
                //用户行为触发保存，play时，动作回退问题.
                //回退所有action
                RollbackActions();
            }
        }

        /// <summary>
        /// A completed open of the current file resets the model in two steps: roll back whatever
        /// the old model had played, then rebuild through InitActions. Opens of other files are
        /// ignored.
        /// </summary>
        private void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            //刷新动作
            if (e.File == FileManager.Instance.CurrentFile)
            {
                //回退
                RollbackActions();

                //重新初始化
                InitActions();
            }
        }


        /// <summary>
        /// Feeds each added page's stored actions to AddAction. Null pages and pages with no
        /// actions are skipped, so AddAction never receives an empty list from here.
        /// </summary>
        private void Instance_OnPageAdded(object sender, PageAddEventArgs e)
        {
            //重新初始化
            if (e.File == FileManager.Instance.CurrentFile && e.Pages != null)
            {
                for (int i = 0; i < e.Pages.Count; i++)
                {
                    PageInstance page = e.Pages[i];
                    if (page != null)
                    {
                        // Actions are read back from FileManager for the page rather than taken
                        // from the event args, so the hook sees whatever the file holds at the
                        // moment the event fires.
                        List<ActionData> listActionDatas = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, page);
                        if (listActionDatas != null && listActionDatas.Count > 0)
                        {
                            AddAction(page, listActionDatas);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// For each removed page, every item's actions are reverted and dropped from ActionModule
        /// before the subclass hook runs.
        /// </summary>
        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile && e.Pages != null)
            {
                for (int i = 0; i < e.Pages.Count; i++)
                {
                    PageInstance page = e.Pages[i];
                    if (page != null)
                    {
                        //移除之前回退移除actionmodule
                        List<BaseInstance> items = FileManager.Instance.GetItems(FileManager.Instance.CurrentFile, page);
                        // When the page has no item list, the loop is skipped but
                        // RemoveAction(page) below is still called.
                        if (items != null)
                        {
                            for (int j = 0; j < items.Count; j++)
                            {
                                if (items[j] != null && items[j].Root != null)
                                {
                                    // Revert comes before remove so that the item's played effects
                                    // are undone while ActionModule still tracks them. Items
                                    // without a Root are passed over.
                                    ActionModule.Instance.RevertAction(items[j].Root);
                                    ActionModule.Instance.RemoveAction(items[j].Root);
                                }
                            }
                        }
                        RemoveAction(page);
                    }
                }
            }
        }
        #endregion

        #region item
        /// <summary>
        /// Only forwards to AddAction when a page is given and the event carries at least one
        /// action; items added without actions cause no call.
        /// </summary>
        private void Instance_OnItemAdded(object sender, ItemAddEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile && e.Page != null &&
                e.Actions != null && e.Actions.Count > 0)
            {
                AddAction(e.Page, e.Actions);
            }
        }

        /// <summary>
        /// Subscribed and unsubscribed like the other handlers, but item creation needs no change
        /// to the action model.
        /// </summary>
        private void Instance_OnItemCreated(object sender, ItemCreatedEventArgs e)
        {
        }

        /// <summary>
        /// Removal is handled here at its start, while the items can still be looked up. Each item
        /// with a Root is reverted and then dropped from ActionModule, and after that the subclass
        /// is told which actions went away.
        /// </summary>
        private void Instance_OnItemRemoveStart(object sender, ItemRemoveEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile && e.Items!=null)
            {
                //revert item
                for (int i = 0; i < e.Items.Count; i++)
                {
                    if (e.Items[i] != null && e.Items[i].Root != null)
                    {
                        ActionModule.Instance.RevertAction(e.Items[i].Root);
                        ActionModule.Instance.RemoveAction(e.Items[i].Root);
                    }
                }

                // The removed items' actions are looked up as one batch, and the hook is skipped
                // when that yields nothing.
                List<ActionData> listActionDatas = FileManager.Instance.GetActions(e.File, e.Page, e.Items);
                if (listActionDatas != null && listActionDatas.Count > 0)
                {
                    RemoveAction(e.Page, listActionDatas);
                }
            }

        }

        /// <summary>
        /// Nothing to do: all cleanup already happened in the remove-start handler.
        /// </summary>
        private void Instance_OnItemRemoved(object sender, ItemRemoveEventArgs e)
        {
            //do nothing
        }

        /// <summary>
        /// Pushes edited action data into ActionModule for each modified item with a Root. Only
        /// actions still waiting to play are synced.
        /// </summary>
        private void Instance_OnItemModify(object sender, ItemModifyEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile &&  e.Items != null)
            {
                for (int i = 0; i < e.Items.Count; i++)
                {
                    if (e.Items[i] != null && e.Items[i].Root != null)
                    {
                        List<ActionData> listActionDatas = FileManager.Instance.GetActions(e.File, e.Page, e.Items[i]);
                        if (listActionDatas != null && listActionDatas.Count > 0)
                        {
                            for (int j = 0; j < listActionDatas.Count; j++)
                            {
                                PlayActionData playActionData = GetPlayActionData(listActionDatas[j]);
                                // Playing and PlayOver actions are skipped, so an action that is
                                // running or already finished keeps the data it started with.
                                if (playActionData != null && playActionData.PlayStatus == PlayActionStatus.PlayWait)
                                {
                                    ActionModule.Instance.SyncActionData(e.Items[i].Root, listActionDatas[j]);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region action
        /// <summary>
        /// Passes moves on to the subclass only for the current file; nothing is reverted or
        /// resynced here.
        /// </summary>
        private void Instance_OnActionMoved(object sender, ActionMoveEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                MoveAction(e.Page, e.ActionMoveInfos);
            }
        }
        /// <summary>
        /// Final step of action removal. The actions were already rolled back in the remove-start
        /// handler, so here they are only detached from their items in ActionModule.
        /// </summary>
        private void Instance_OnActionRemoved(object sender, ActionRemovedEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                //已经移除之前，已经回退了，不在回退
                if (e.Actions != null && e.Actions.Count > 0)
                {
                    //移除actionmodule
                    for (int i = 0; i < e.Actions.Count; i++)
                    {
                        // The item is found by page and itemId; an action whose item is missing is
                        // not detached but is still passed to RemoveAction below.
                        BaseInstance item = FileManager.Instance.GetItem(e.File, e.Page, e.Actions[i].itemId);
                        if (item != null)
                        {
                            ActionModule.Instance.RemoveAction(item.Root, e.Actions[i]);
                        }
                    }
                }
                // Called even when the event carries a null or empty action list, so overrides
                // must cope with both.
                RemoveAction(e.Page, e.Actions);
            }
        }

        /// <summary>
        /// Runs before action removal. Rolling each action back also reverts its concurrent group,
        /// so removing one action of a group undoes the actions played with it.
        /// </summary>
        private void Instance_OnActionRemoveStart(object sender, ActionRemovedEventArgs e)
        {
            //移除之前回退动作
            if (e.File == FileManager.Instance.CurrentFile)
            {
                if (e.Actions != null && e.Actions.Count > 0)
                {
                    for (int i = 0; i < e.Actions.Count; i++)
                    {
                        RollbackAction(e.Actions[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the event's actions and their indexes to AddAction for the current file, with
        /// no check for empty lists.
        /// </summary>
        private void Instance_OnActionAdded(object sender, ActionAddEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                AddAction(e.Page, e.Actions, e.ActionIndexs);
            }
        }
        #endregion

        #region 状态机相关
        /// <summary>
        /// Subscribed so that subclasses share the same lifecycle, but state transitions change
        /// nothing here.
        /// </summary>
        private void Instance_OnBeforeStateTransition(object sender, StateBeforeTransitionEventArgs e)
        {
            //nothing
        }

        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            //nothing
        }
        #endregion

        #region 动作事件
        /// <summary>
        /// Marks the matching play entry Playing when ActionModule starts an action. Actions with
        /// no entry are ignored.
        /// </summary>
        private void OnActionStart(ActionData actionData)
        {
            if (actionData != null)
            {
                PlayActionData playActionData = GetPlayActionData(actionData);
                if (playActionData != null)
                {
                    //status
                    playActionData.PlayStatus = PlayActionStatus.Playing;
                }
            }
        }

        /// <summary>
        /// A revert from ActionModule puts the action back to PlayWait, so PlayAction can run it
        /// again.
        /// </summary>
        private void OnActionRevert(ActionData actionData)
        {
            if (actionData != null)
            {
                PlayActionData playActionData = GetPlayActionData(actionData);
                if (playActionData != null)
                {
                    playActionData.PlayStatus = PlayActionStatus.PlayWait;
                }
            }
        }

        /// <summary>
        /// Handles completion of media actions first and then marks the action PlayOver. Status is
        /// set last, so PlayOver is what remains after this handler even if the media branch
        /// reverts the action.
        /// </summary>
        private void OnActionCompeleted(ActionData actionData)
        {
            if (actionData != null)
            {
                //音视频处理
                if (actionData.groupId == (int)ActionGroupEnum.EffectMedia)
                {
                    //非消失类 播放后，保存为消失状态
                    if (actionData.actionTemplateId != Constants.ACTION_EFFECT_DISAPPEAR
                     && PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                    {
                        // Only in the Edit state, a completed media action other than the
                        // disappear template is reverted on its item, so in edit mode the item
                        // does not stay in its played state.
                        BaseInstance item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, actionData.itemId);
                        if (item != null && item.Root != null)
                        {
                            ActionModule.Instance.RevertAction(item.Root, actionData);
                        }
                    }
                    //播放完成后，停止声音、视频。
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        // Whatever the state, a completed media action stops its item's playback:
                        // ItemAudio through Stop and ItemVideo through its VideoPlayer. Items of
                        // any other type are left as they are.
                        BaseInstance item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, actionData.itemId);
                        if (item != null)
                        {
                            if (item is ItemAudio)
                            {
                                (item as ItemAudio).Stop();
                            }
                            else if (item is ItemVideo)
                            {
                                (item as ItemVideo)?.VideoPlayer.Stop();
                            }
                        }
                    }
                }

                //play over
                //status
                PlayActionData playActionData = GetPlayActionData(actionData);
                if (playActionData != null)
                {
                    playActionData.PlayStatus = PlayActionStatus.PlayOver;
                }
            }
        }

        /// <summary>
        /// 执行动作
        /// </summary>
        /// <param name="actionData"></param>
        protected void PlayAction(ActionData actionData)
        {
            // A null result from GetPlayActionData is passed straight through, and the overload
            // below ignores it.
            PlayActionData playActionData = GetPlayActionData(actionData);
            PlayAction(playActionData);
        }

        /// <summary>
        /// Runs an action together with its concurrent group against the current file; without a
        /// current file or a group nothing happens.
        /// </summary>
        public void PlayAction(PlayActionData playActionData)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                if (playActionData != null)
                {
                    List<PlayActionData> listPlayActionData = GetConcurrentActions(playActionData);
                    if (listPlayActionData != null && listPlayActionData.Count > 0)
                    {
                        // A group of two or more is first split by item so that each item's
                        // actions can be run with knowledge of each other's effects; a group of
                        // one takes the simpler path below.
                        if (listPlayActionData.Count > 1)
                        {
                            //合并相同itemid的动作
                            Dictionary<BaseInstance, List<PlayActionData>> dicItemActionData = new Dictionary<BaseInstance, List<PlayActionData>>();
                            // dicItemEffectType collects the effect types seen so far for each
                            // item. dicActionGroupEffectType records, for each action, a snapshot
                            // of that collection taken just before the action's own types were
                            // added.
                            Dictionary<BaseInstance, List<ActionEffectType>> dicItemEffectType = new Dictionary<BaseInstance, List<ActionEffectType>>();
                            Dictionary<BaseInstance, Dictionary<ActionData, List<ActionEffectType>>> dicActionGroupEffectType = new Dictionary<BaseInstance, Dictionary<ActionData, List<ActionEffectType>>>();
                            //.获取播放动作item
                            for (int i = 0; i < listPlayActionData.Count; i++)
                            {
                                // Only waiting actions are grouped, so entries already Playing or
                                // PlayOver are not started again.
                                if (listPlayActionData[i].PlayStatus == PlayActionStatus.PlayWait)
                                {
                                    BaseInstance baseItem = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, listPlayActionData[i].Action.itemId);
                                    if (baseItem != null && baseItem.Root != null)
                                    {
                                        if (!dicItemActionData.ContainsKey(baseItem))
                                        {
                                            dicItemActionData.Add(baseItem, new List<PlayActionData>());
                                        }
                                        dicItemActionData[baseItem].Add(listPlayActionData[i]);
                                    }
                                    else//playover
                                    {
                                        // A waiting action whose item is missing or has no Root
                                        // cannot run, so it is closed out as PlayOver instead of
                                        // staying in PlayWait.
                                        listPlayActionData[i].PlayStatus = PlayActionStatus.PlayOver;
                                    }
                                }
                            }
                            //.获取item执行动作
                            foreach (BaseInstance baseItem in dicItemActionData.Keys)
                            {
                                // Walks each item's actions from last to first. With A, B, C in
                                // list order, C gets an empty list, B gets C's effect types and A
                                // gets the types of both B and C.
                                List<PlayActionData> playActionDatas = dicItemActionData[baseItem];

                                //->按照组降序排序
                                for (int j = playActionDatas.Count - 1; j >= 0; j--)
                                {
                                    ActionData actionData = playActionDatas[j].Action;
                                    //effectType
                                    if (!dicItemEffectType.ContainsKey(baseItem))
                                    {
                                        dicItemEffectType.Add(baseItem, new List<ActionEffectType>());
                                    }

                                    if (!dicActionGroupEffectType.ContainsKey(baseItem))
                                    {
                                        dicActionGroupEffectType.Add(baseItem, new Dictionary<ActionData, List<ActionEffectType>>());
                                    }

                                    if (!dicActionGroupEffectType[baseItem].ContainsKey(actionData))
                                    {
                                        dicActionGroupEffectType[baseItem].Add(actionData, new List<ActionEffectType>());
                                    }
                                    // The snapshot is copied before this action's types are merged
                                    // in, so no action ever receives its own effect types.
                                    dicActionGroupEffectType[baseItem][actionData].AddRange(dicItemEffectType[baseItem]);

                                    // None is skipped and duplicates are kept out, so the list
                                    // handed to RunAction holds each real effect type at most
                                    // once.
                                    List<ActionEffectType> effectTypes = ActionModule.Instance.GetActionEffectTypes(baseItem.Root, actionData);
                                    if (effectTypes != null)
                                    {
                                        foreach (ActionEffectType effectType in effectTypes)
                                        {
                                            if (effectType != ActionEffectType.None)
                                            {
                                                if (!dicItemEffectType[baseItem].Contains(effectType))
                                                {
                                                    dicItemEffectType[baseItem].Add(effectType);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            //排序后，播放动作
                            if (dicActionGroupEffectType.Count > 0)
                            {
                                // Each grouped action is run on its item's Root with its own
                                // effect-type snapshot, so actions that share an item are started
                                // together in one pass.
                                foreach (BaseInstance baseItem in dicActionGroupEffectType.Keys)
                                {
                                    if (dicActionGroupEffectType[baseItem].Count > 0)
                                    {
                                        foreach (ActionData actionData in dicActionGroupEffectType[baseItem].Keys)
                                        {
                                            ActionModule.Instance.RunAction(baseItem.Root, actionData, dicActionGroupEffectType[baseItem][actionData]);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With a group of one, the argument itself is run rather than the list
                            // entry, with no effect-type list.
                            if (playActionData.Action != null)
                            {
                                if (playActionData.PlayStatus == PlayActionStatus.PlayWait)
                                {
                                    BaseInstance baseItem = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, playActionData.Action.itemId);
                                    if (baseItem != null && baseItem.Root != null)
                                    {
                                        // A null effect list means no later actions on the same
                                        // item have to be taken into account.
                                        ActionModule.Instance.RunAction(baseItem.Root, playActionData.Action, null);
                                    }
                                    else//playover
                                    {
                                        playActionData.PlayStatus = PlayActionStatus.PlayOver;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Hook for undoing every played action. It is called on ExitControl, at file switch start,
        /// before saving the current file and after opening it.
        /// </summary>
        public virtual void RollbackActions()
        {

        }

        /// <summary>
        /// 回退动作
        /// </summary>
        /// <param name="actionData"></param>
        public void RollbackAction(ActionData actionData)
        {
            // Maps the data to its play entry, so an action the subclass does not track is never
            // rolled back.
            PlayActionData playActionData = GetPlayActionData(actionData);
            RollbackAction(playActionData);
        }

        /// <summary>
        /// Reverts the action together with its whole concurrent group, so one rollback undoes
        /// everything that started with it.
        /// </summary>
        public virtual void RollbackAction(PlayActionData playActionData)
        {
            //回退当前动作以及同时动作
            if (playActionData != null && playActionData.Action != null && FileManager.Instance.CurrentFile != null)
            {
                // A null or empty group means nothing is reverted, not even the given action.
                List<PlayActionData> listPlayActionData = GetConcurrentActions(playActionData);
                if (listPlayActionData != null && listPlayActionData.Count > 0)
                {
                    for (int i = 0; i < listPlayActionData.Count; i++)
                    {
                        if (listPlayActionData[i] != null && listPlayActionData[i].Action != null)
                        {
                            // Each group member is reverted in its own try, so a failure on one is
                            // logged and the rest are still reverted.
                            try
                            {
                                BaseInstance item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, listPlayActionData[i].Action.itemId);
                                if (item != null)
                                {
                                    // When the item has a Root, ActionModule does the revert and
                                    // the resulting revert event sets PlayWait. Without a Root
                                    // nothing can be reverted, so the status is reset directly; a
                                    // missing item leaves the status unchanged.
                                    if (item.Root != null)
                                    {
                                        //do nothing, active 事件 update状态
                                        ActionModule.Instance.RevertAction(item.Root, listPlayActionData[i].Action);
                                    }
                                    else
                                    {
                                        //wait
                                        listPlayActionData[i].PlayStatus = PlayActionStatus.PlayWait;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logs with an empty message and moves on to the next group
                                // member.
                                LogHelper.LogError(ex, "");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// (预览/播放)立即完成动作
        /// </summary>
        /// <param name="playActionData"></param>
        public virtual void CompeleteAction(PlayActionData playActionData)
        {
            // Finishes only this one action, not its concurrent group, and passes no effect types.
            // Nothing happens when the item is missing or has no Root.
            if (playActionData != null && playActionData.Action != null && FileManager.Instance.CurrentFile != null)
            {
                BaseInstance item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, playActionData.Action.itemId);
                if (item != null)
                {
                    if (item.Root != null)
                    {
                        //do nothing, active 事件 update状态
                        ActionModule.Instance.CompeleteAction(item.Root, playActionData.Action, null);
                    }
                }
            }
        }

        /// <summary>
        /// Actions with no play entry are dropped. When none are left, the empty list makes the
        /// overload below do nothing.
        /// </summary>
        public void CompeleteAction(List<ActionData> actionDatas)
        {
            if (actionDatas != null && actionDatas.Count > 0)
            {
                List<PlayActionData> playActionDatas = new List<PlayActionData>();
                for (int i = 0; i < actionDatas.Count; i++)
                {
                    PlayActionData playActionData = GetPlayActionData(actionDatas[i]);
                    if (playActionData != null)
                    {
                        playActionDatas.Add(playActionData);
                    }
                }
                CompeleteAction(playActionDatas);
            }
        }

        /// <summary>
        /// Completes the given actions together with their concurrent groups. It first builds one
        /// batch per item, mapping each action to its effect-type list, and then completes each
        /// batch in order.
        /// </summary>
        public void CompeleteAction(List<PlayActionData> playActionDatas)
        {
            if (playActionDatas != null && playActionDatas.Count > 0)
            {
                List<Dictionary<PlayActionData, List<ActionEffectType>>> listDicPlayActionDataEffectType = new List<Dictionary<PlayActionData, List<ActionEffectType>>>();

                for (int i = 0; i < playActionDatas.Count; i++)
                {
                    PlayActionData playActionData = playActionDatas[i];
                    {
                        bool isExist = false;
                        // Skips an action that an earlier batch already covers. With input [A, B]
                        // where B is in A's group, B is handled inside A's batches and is not
                        // completed a second time.
                        for (int j = 0; j < listDicPlayActionDataEffectType.Count; j++)
                        {
                            Dictionary<PlayActionData, List<ActionEffectType>> value = listDicPlayActionDataEffectType[j];
                            if (value != null && value.ContainsKey(playActionData))
                            {
                                isExist = true;
                                break;
                            }
                        }

                        if (!isExist)
                        {
                            //立即完成(包括同时动作）
                            List<PlayActionData> listPlayActionData = GetConcurrentActions(playActionData);
                            // As in PlayAction, a null or empty group leaves the action
                            // uncompleted.
                            if (listPlayActionData != null && listPlayActionData.Count > 0)
                            {
                                //播放动作数大于1，相同itemid动作会播放在一起.避免相同itemid动作ondisable，导致后续动作不能执行问题
                                if (listPlayActionData.Count > 1)
                                {
                                    //合并相同itemid的动作
                                    Dictionary<string, List<PlayActionData>> dicItemActionData = new Dictionary<string, List<PlayActionData>>();
                                    // Grouping here is by itemId string, not by item instance, and
                                    // unlike PlayAction it includes every status and items that
                                    // have no Root; those are sorted out in the final loop.
                                    Dictionary<string, List<ActionEffectType>> dicItemEffectType = new Dictionary<string, List<ActionEffectType>>();
                                    Dictionary<string, Dictionary<PlayActionData, List<ActionEffectType>>> dicActionGroupEffectType = new Dictionary<string, Dictionary<PlayActionData, List<ActionEffectType>>>();

                                    for (int j = 0; j < listPlayActionData.Count; j++)
                                    {
                                        // Assumes each group member has Action set, since itemId
                                        // is read without a null check.
                                        string itemId = listPlayActionData[j].Action.itemId;
                                        if (!dicItemActionData.ContainsKey(itemId))
                                        {
                                            dicItemActionData.Add(itemId, new List<PlayActionData>());
                                        }
                                        dicItemActionData[itemId].Add(listPlayActionData[j]);
                                    }

                                    //获取item执行动作
                                    foreach (string itemId in dicItemActionData.Keys)
                                    {
                                        List<PlayActionData> playActionDatas2 = dicItemActionData[itemId];

                                        //->按照组降序排序
                                        for (int j = playActionDatas2.Count - 1; j >= 0; j--)
                                        {
                                            // The same last-to-first accumulation as in
                                            // PlayAction: each action gets the effect types of the
                                            // actions after it on the same item, never its own.
                                            PlayActionData playActionData1 = playActionDatas2[j];

                                            //effectType
                                            if (!dicItemEffectType.ContainsKey(itemId))
                                            {
                                                dicItemEffectType.Add(itemId, new List<ActionEffectType>());
                                            }

                                            if (!dicActionGroupEffectType.ContainsKey(itemId))
                                            {
                                                dicActionGroupEffectType.Add(itemId, new Dictionary<PlayActionData, List<ActionEffectType>>());
                                            }

                                            if (!dicActionGroupEffectType[itemId].ContainsKey(playActionData1))
                                            {
                                                dicActionGroupEffectType[itemId].Add(playActionData1, new List<ActionEffectType>());
                                            }
                                            dicActionGroupEffectType[itemId][playActionData1].AddRange(dicItemEffectType[itemId]);

                                            // Effect types are queried with a null root, so the
                                            // lookup depends only on the action data, even for
                                            // items whose Root is missing.
                                            List<ActionEffectType> effectTypes = ActionModule.Instance.GetActionEffectTypes(null, playActionData1.Action);
                                            if (effectTypes != null)
                                            {
                                                foreach (ActionEffectType effectType in effectTypes)
                                                {
                                                    if (effectType != ActionEffectType.None)
                                                    {
                                                        if (!dicItemEffectType[itemId].Contains(effectType))
                                                        {
                                                            dicItemEffectType[itemId].Add(effectType);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    //排序后，播放动作
                                    if (dicActionGroupEffectType.Count > 0)
                                    {
                                        foreach (string itemId in dicActionGroupEffectType.Keys)
                                        {
                                            // Each item's mapping becomes its own batch, so
                                            // actions on the same item are completed together in
                                            // the final loop.
                                            listDicPlayActionDataEffectType.Add(dicActionGroupEffectType[itemId]);
                                        }
                                    }
                                }
                                else
                                {

                                    // A one-member group becomes a batch of just this action with
                                    // a null effect list, matching the single-action path of
                                    // PlayAction.
                                    Dictionary<PlayActionData, List<ActionEffectType>> dicTemp = new Dictionary<PlayActionData, List<ActionEffectType>> ();
                                    dicTemp.Add(playActionData, null);
                                    listDicPlayActionDataEffectType.Add(dicTemp);
                                }
                            }
                        }
                    }
                }
                // Batches are completed in the order they were built; within a batch each action
                // gets its own effect-type list.
                if (listDicPlayActionDataEffectType.Count > 0)
                {
                    for (int i = 0; i < listDicPlayActionDataEffectType.Count; i++)
                    {
                        Dictionary<PlayActionData, List<ActionEffectType>> dicItem = listDicPlayActionDataEffectType[i];
                        if (dicItem != null && dicItem.Count > 0)
                        {
                            foreach (PlayActionData playActionData in dicItem.Keys)
                            {
                                // The item is looked up again at completion time, so one that lost
                                // its Root after grouping is treated as missing.
                                BaseInstance item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, playActionData.Action.itemId);
                                if (item != null && item.Root != null)
                                {
                                    //do nothing, active 事件 update状态
                                    //后续动作 需要play直到播放完成后，最后播放动作执行结束，执行finalcompelete方法时执行
                                    ActionModule.Instance.CompeleteAction(item.Root, playActionData.Action, dicItem[playActionData]);
                                }
                                else//playover
                                {
                                    // An action whose item is gone or has no Root cannot complete
                                    // through ActionModule, so it is marked PlayOver directly and
                                    // is not left waiting.
                                    playActionData.PlayStatus = PlayActionStatus.PlayOver;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
