/*
 * A singleton that keeps, for each page of the current file, an ordered list of actions wrapped as
 * PlayActionData with a play status, and uses that order to decide what plays next. InitActions
 * rebuilds the map from FileManager and sets each item's starting visibility. AddAction,
 * RemoveAction and MoveAction keep the lists in step with edits. The queries read the current
 * page's list by status or by start type (single click, with previous, after previous).
 * EnterControl subscribes to file and action events, and ExitControl unsubscribes, shows items
 * again, passes still-waiting actions to ActionModule.SyncActionData and clears the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalroRo;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using UnityEngine;

namespace SylaTec
{
    public class PlayActionControl : BaseActionControl
    {
        /// <summary>
        /// Created on first read of Instance and kept for the rest of the process.
        /// </summary>
        private static PlayActionControl instance = null;
        private static readonly object locker = new object();
        public static PlayActionControl Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating an instance.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new PlayActionControl();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// The position in each list is the play order. Queries combine an entry's index with its
        /// startType to group actions, so the order must match the page's action order. A page is
        /// absent when it has no actions, and most queries treat that as an empty page.
        /// </summary>
        private Dictionary<PageInstance, List<PlayActionData>> dicPagePlayActionDatas = new Dictionary<PageInstance, List<PlayActionData>>();
        /// <summary>
        /// 点击续播全部时候不触发自动下一步
        /// </summary>
        private bool isOneKeyActionComplete = false;
        /// <summary>
        /// While true, OnActionCompeleted returns at once, so finishing an action does not start
        /// the after-previous action that follows it.
        /// </summary>
        public bool IsOneKeyActionComplete
        {
            get { return isOneKeyActionComplete; }
            set { isOneKeyActionComplete = value; }
        }

        /// <summary>
        /// The private constructor forces all use through Instance.
        /// </summary>
        private PlayActionControl() { }

        /// <summary>
        /// The same three handlers are removed in ExitControl, so the two calls are meant to come
        /// in pairs.
        /// </summary>
        public override void EnterControl()
        {
            base.EnterControl();
            FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
            ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionCompeleted);
            FileManager.Instance.OnActionAdded += Instance_OnActionAdd;
        }
        public override void ExitControl()
        {
            base.ExitControl();
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionCompeleted);
            FileManager.Instance.OnActionAdded -= Instance_OnActionAdd;
            // This must run before the map is cleared because it finds the items through the map.
            RollbackItemActionState();
            // Any action still in PlayWait when control ends is passed, with its item's root
            // object, to ActionModule.SyncActionData. Actions already played or playing are
            // skipped.
            foreach (PageInstance pageInstance in dicPagePlayActionDatas.Keys)
            {
                if (dicPagePlayActionDatas[pageInstance] != null && dicPagePlayActionDatas[pageInstance].Count > 0)
                {
                    for (int i = 0; i < dicPagePlayActionDatas[pageInstance].Count; i++)
                    {
                        if (dicPagePlayActionDatas[pageInstance][i].PlayStatus == PlayActionStatus.PlayWait)
                        {
                            BaseInstance item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, pageInstance, dicPagePlayActionDatas[pageInstance][i].Action.itemId);
                            if (item != null && item.Root != null)
                            {
                                ActionModule.Instance.SyncActionData(item.Root, dicPagePlayActionDatas[pageInstance][i].Action);
                            }
                        }
                    }
                }
            }

            dicPagePlayActionDatas.Clear();
        }

        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            // Any sound started by an action is stopped as soon as a page switch begins, so it
            // does not carry over to the next page.
            ActionModule.Instance.StopSound();
        }
        /// <summary>
        /// 刷新所有动作数据
        /// </summary>
        protected override void InitActions()
        {
            // The map is rebuilt from scratch after the base call, so every wrapper is new and
            // starts in PlayWait.
            base.InitActions();
            dicPagePlayActionDatas.Clear();
            if (FileManager.Instance.CurrentFile != null)
            {
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++)
                {
                    PageInstance page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                    if (page != null)
                    {
                        // Pages whose action list is null or empty get no entry, so later lookups
                        // report no actions for them.
                        List<ActionData> list = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, page);
                        if (list != null && list.Count > 0)
                        {
                            List<PlayActionData> playActionDatas = new List<PlayActionData>();
                            dicPagePlayActionDatas[page] = playActionDatas;
                            for (int j = 0; j < list.Count; j++)
                            {
                                ActionData actionData = list[j];
                                PlayActionData playActionData = new PlayActionData(actionData);
                                playActionDatas.Add(playActionData);
                            }
                        }
                    }

                }
            }
            // Visibility is set only after every page is loaded, because it reads the whole map.
            InitItemActionState();
        }
        /// <summary>
        /// 初始化item状态
        /// </summary>
        private void InitItemActionState()
        {
            // Ids are collected across all pages, not per page. An item met on an earlier page in
            // the walk is skipped on later pages.
            List<string> temPItemIds = new List<string>();
            foreach (PageInstance pageInstance in dicPagePlayActionDatas.Keys)
            {
                if (dicPagePlayActionDatas[pageInstance] != null && dicPagePlayActionDatas[pageInstance].Count > 0)
                {
                    for (int i = 0; i < dicPagePlayActionDatas[pageInstance].Count; i++)
                    {
                        if (dicPagePlayActionDatas[pageInstance][i].Action != null && !string.IsNullOrEmpty(dicPagePlayActionDatas[pageInstance][i].Action.itemId))
                        {
                            // Only the first action found for an item sets its state. Example: an
                            // item with [Appear, Quit] is hidden, so the appear action can reveal
                            // it. An item whose first action is Quit is shown so it can leave.
                            // Other groups leave the item unchanged.
                            if (!temPItemIds.Contains(dicPagePlayActionDatas[pageInstance][i].Action.itemId))
                            {
                                temPItemIds.Add(dicPagePlayActionDatas[pageInstance][i].Action.itemId);
                                BaseInstance item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, pageInstance, dicPagePlayActionDatas[pageInstance][i].Action.itemId);
                                if (item != null && item.Root != null)
                                {
                                    if (dicPagePlayActionDatas[pageInstance][i].Action.groupId == ActionGroup.Appear)
                                    {
                                        item.Root.SetActive(false);
                                    }
                                    else if (dicPagePlayActionDatas[pageInstance][i].Action.groupId == ActionGroup.Quit)
                                    {
                                        item.Root.SetActive(true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 重置item状态
        /// </summary>
        private void RollbackItemActionState()
        {
            // Shows every item that has at least one action, once per item id, which undoes the
            // hiding done by InitItemActionState.
            List<string> temPItemIds = new List<string>();
            foreach (PageInstance pageInstance in dicPagePlayActionDatas.Keys)
            {
                if (dicPagePlayActionDatas[pageInstance] != null && dicPagePlayActionDatas[pageInstance].Count > 0)
                {
                    for (int i = 0; i < dicPagePlayActionDatas[pageInstance].Count; i++)
                    {
                        if (dicPagePlayActionDatas[pageInstance][i].Action != null && !string.IsNullOrEmpty(dicPagePlayActionDatas[pageInstance][i].Action.itemId))
                        {
                            if (!temPItemIds.Contains(dicPagePlayActionDatas[pageInstance][i].Action.itemId))
                            {
                                temPItemIds.Add(dicPagePlayActionDatas[pageInstance][i].Action.itemId);
                                BaseInstance item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, pageInstance, dicPagePlayActionDatas[pageInstance][i].Action.itemId);
                                if (item != null && item.Root != null)
                                {
                                    item.Root.SetActive(true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  添加动作（如果存在则移动）
        /// </summary>
        /// <param name="page"></param>
        /// <param name="listActionDatas"></param>
        /// <param name="listActionIndexs"></param>
        protected override void AddAction(PageInstance page, List<ActionData> listActionDatas, List<int> listActionIndexs = null)
        {
            // Nothing happens for a null page or an empty batch. Otherwise the page gets a list,
            // replacing a null one, before any action is added.
            if (page != null && listActionDatas != null && listActionDatas.Count > 0)
            {
                if (!dicPagePlayActionDatas.ContainsKey(page))
                {
                    dicPagePlayActionDatas[page] = new List<PlayActionData>();
                }
                else if (dicPagePlayActionDatas[page] == null)
                {
                    dicPagePlayActionDatas[page] = new List<PlayActionData>();
                }

                for (int i = 0; i < listActionDatas.Count; i++)
                {
                    ActionData actionData = listActionDatas[i];
                    // The lookup searches only the current page. An action is skipped only when
                    // its wrapper is found there and is also in this page's list. In every other
                    // case a new PlayActionData in PlayWait is created.
                    PlayActionData playActionData = GetPlayActionData(actionData);
                    if (playActionData == null || !dicPagePlayActionDatas[page].Contains(playActionData))
                    {
                        PlayActionData newPlayActionData = new PlayActionData(actionData);
                        dicPagePlayActionDatas[page].Add(newPlayActionData);
                        // When indexes are given, they must have an entry for every action in the
                        // batch. The new wrapper is first appended. If its target index is below
                        // the last position, it is moved there. Example: with [a,b,c], adding at
                        // index 1 appends to position 3, and since 1 < 3 the list becomes
                        // [a,new,b,c]. An index at or past the end leaves it appended.
                        if (listActionIndexs != null && listActionIndexs[i] < dicPagePlayActionDatas[page].Count - 1)
                        {
                            dicPagePlayActionDatas[page].Remove(newPlayActionData);
                            //移动
                            dicPagePlayActionDatas[page].Insert(listActionIndexs[i], newPlayActionData);
                        }
                    }


                }
            }
        }

        /// <summary>
        /// 移除动作（批量）
        /// </summary>
        /// <param name="page"></param>
        /// <param name="listActionDatas"></param>
        protected override void RemoveAction(PageInstance page, List<ActionData> listActionDatas)
        {
            // Wrappers are found through GetPlayActionData, so only actions on the current page
            // can be matched. Unmatched actions are ignored.
            if (page != null && listActionDatas != null && listActionDatas.Count > 0)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    if (dicPagePlayActionDatas[page] != null)
                    {
                        for (int i = 0; i < listActionDatas.Count; i++)
                        {
                            ActionData actionData = listActionDatas[i];
                            PlayActionData playActionData = GetPlayActionData(actionData);
                            if (dicPagePlayActionDatas[page].Contains(playActionData))
                            {
                                dicPagePlayActionDatas[page].Remove(playActionData);
                            }
                        }
                        // A page emptied by the batch loses its key, so it is reported the same
                        // way as a page that never had actions.
                        if (dicPagePlayActionDatas[page].Count == 0)
                        {
                            dicPagePlayActionDatas.Remove(page);
                        }
                    }
                    else
                    {
                        dicPagePlayActionDatas.Remove(page);
                    }
                }
            }
        }
        /// <summary>
        /// 移除动作
        /// </summary>
        /// <param name="page"></param>
        protected override void RemoveAction(PageInstance page)
        {
            if (page != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    // Drops the page's whole list at once, with no per-action work and no change
                    // to item visibility.
                    dicPagePlayActionDatas.Remove(page);
                }
            }
        }
        /// <summary>
        /// 移动动作位置(批量)
        /// </summary>
        /// <param name="page"></param>
        /// <param name="listActionMoveInfos"></param>
        protected override void MoveAction(PageInstance page, List<ActionMoveInfo> listActionMoveInfos)
        {
            if (page != null && listActionMoveInfos != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    List<PlayActionData> actionDatas = dicPagePlayActionDatas[page];
                    if (actionDatas != null)
                    {
                        // Moves are applied in batch order, so each PreIndex is read against the
                        // list as left by the moves before it. A PreIndex outside the list throws.
                        // The error is caught and logged here, and the remaining moves in the
                        // batch are not applied.
                        try
                        {
                            int preIndex = 0;
                            int targetIndex = 0;
                            for (int i = 0; i < listActionMoveInfos.Count; i++)
                            {
                                ActionMoveInfo actionMoveInfo = listActionMoveInfos[i];
                                ActionData actionData = actionMoveInfo.ActionData;
                                preIndex = actionMoveInfo.PreIndex;
                                targetIndex = actionMoveInfo.TargetIndex;

                                PlayActionData playActionData = GetPlayActionData(actionData);
                                if (playActionData != null)
                                {
                                    // The move is applied only when the entry at PreIndex is that
                                    // same wrapper. Otherwise the move is skipped, which guards
                                    // against stale indexes.
                                    if (actionDatas[preIndex] == playActionData)
                                    {
                                        //移动
                                        actionDatas.Remove(playActionData);
                                        // The target index is applied after removal. Example:
                                        // [a,b,c] moving a from 0 to 2 removes it to give [b,c],
                                        // and since 2 <= 2 it is inserted at the end as [b,c,a]. A
                                        // target beyond the shortened list appends.
                                        if (targetIndex <= actionDatas.Count)
                                        {
                                            actionDatas.Insert(targetIndex, playActionData);
                                        }
                                        else
                                        {
                                            actionDatas.Add(playActionData);
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogError(ex, "");
                        }

                    }

                }
            }
        }

        /// <summary>
        /// 获取动作
        /// </summary>
        /// <param name="actionData"></param>
        /// <returns></returns>
        public override PlayActionData GetPlayActionData(ActionData actionData)
        {
            // Searches only the current page's list and returns the first wrapper whose Action is
            // == to the given ActionData. It returns null when there is no file, no current page,
            // or no match, including actions that live on other pages.
            PlayActionData playActionData = null;
            if (actionData != null)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    if (dicPagePlayActionDatas.ContainsKey(FileManager.Instance.CurrentFile.CurrentPage))
                    {
                        List<PlayActionData> actionDatas = dicPagePlayActionDatas[FileManager.Instance.CurrentFile.CurrentPage];
                        if (actionDatas != null && actionDatas.Count > 0)
                        {
                            for (int i = 0; i < actionDatas.Count; i++)
                            {
                                if (actionDatas[i].Action == actionData)
                                {
                                    playActionData = actionDatas[i];
                                    break;
                                }
                            }
                        }

                    }
                }

            }
            return playActionData;
        }

        /// <summary>
        /// 获取播放完的动作
        /// </summary>
        /// <returns></returns>
        public override List<PlayActionData> GetPlayOverActions()
        {
            // Returns null rather than an empty list when the current page has no finished
            // actions, so callers must check for null.
            List<PlayActionData> list = null;
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(FileManager.Instance.CurrentFile.CurrentPage))
                {
                    List<PlayActionData> actionDatas = dicPagePlayActionDatas[FileManager.Instance.CurrentFile.CurrentPage];
                    if (actionDatas != null && actionDatas.Count > 0)
                    {
                        for (int i = 0; i < actionDatas.Count; i++)
                        {
                            PlayActionData playAction = actionDatas[i];
                            if (playAction.PlayStatus == PlayActionStatus.PlayOver)
                            {
                                if (list == null)
                                {
                                    list = new List<PlayActionData>();
                                }
                                list.Add(playAction);
                            }
                        }
                    }


                }
            }
            return list;
        }
        /// <summary>
        /// 获取正在播放的动作
        /// </summary>
        /// <returns></returns>
        public override List<PlayActionData> GetPlayingActions()
        {
            // Same shape as GetPlayOverActions but for the Playing status. It returns null when
            // nothing is playing on the current page.
            List<PlayActionData> list = null;
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(FileManager.Instance.CurrentFile.CurrentPage))
                {
                    List<PlayActionData> actionDatas = dicPagePlayActionDatas[FileManager.Instance.CurrentFile.CurrentPage];
                    if (actionDatas != null && actionDatas.Count > 0)
                    {
                        for (int i = 0; i < actionDatas.Count; i++)
                        {
                            PlayActionData playAction = actionDatas[i];

                            if (playAction.PlayStatus == PlayActionStatus.Playing)
                            {
                                if (list == null)
                                {
                                    list = new List<PlayActionData>();
                                }
                                list.Add(playAction);
                            }
                        }
                    }


                }
            }
            return list;
        }
        /// <summary>
        /// 获取播放等待的动作
        /// </summary>
        /// <returns></returns>
        public override List<PlayActionData> GetPlayWaitActions()
        {

            // Collects the current page's actions still in PlayWait, in play order, or returns
            // null when there are none.
            List<PlayActionData> list = null;
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(FileManager.Instance.CurrentFile.CurrentPage))
                {
                    List<PlayActionData> actionDatas = dicPagePlayActionDatas[FileManager.Instance.CurrentFile.CurrentPage];
                    if (actionDatas != null && actionDatas.Count > 0)
                    {
                        for (int i = 0; i < actionDatas.Count; i++)
                        {
                            PlayActionData playAction = actionDatas[i];
                            if (playAction.PlayStatus == PlayActionStatus.PlayWait)
                            {
                                if (list == null)
                                {
                                    list = new List<PlayActionData>();
                                }
                                list.Add(playAction);
                            }
                        }
                    }
                }
            }
            return list;
        }
        protected override List<PlayActionData> GetConcurrentActions(PlayActionData playActionData)
        {
            // Returns the whole group that runs together with the given action, in play order, or
            // null if no page holds it. A with-previous action first walks back, inserting each
            // earlier entry at the front, up to and including the first entry that is not
            // with-previous. Then it walks forward through following with-previous entries.
            // Example: [A click, B with, C with, D after] for C gives [A,B,C]. Null entries are
            // skipped without ending a walk.
            List<PlayActionData> resultActionDatas = null;
            if (playActionData != null && playActionData.Action != null)
            {
                foreach (PageInstance page in dicPagePlayActionDatas.Keys)
                {
                    List<PlayActionData> actionDatasInPage = dicPagePlayActionDatas[page];
                    if (actionDatasInPage.Contains(playActionData))
                    {
                        resultActionDatas = new List<PlayActionData>();
                        int indexOfAction = actionDatasInPage.IndexOf(playActionData);
                        if (playActionData.Action.startType == ActionStartType.WithPrevious)
                        {
                            for (int j = indexOfAction - 1; j >= 0; j--)
                            {
                                if (actionDatasInPage[j] != null && actionDatasInPage[j].Action != null)
                                {
                                    resultActionDatas.Insert(0, actionDatasInPage[j]);
                                    if (actionDatasInPage[j].Action.startType != ActionStartType.WithPrevious)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        resultActionDatas.Add(playActionData);
                        for (int i = indexOfAction + 1; i < actionDatasInPage.Count; i++)
                        {
                            if (actionDatasInPage[i] != null && actionDatasInPage[i].Action != null)
                            {
                                if (actionDatasInPage[i].Action.startType == ActionStartType.WithPrevious)
                                {
                                    resultActionDatas.Add(actionDatasInPage[i]);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
            return resultActionDatas;
        }
        protected override List<PlayActionData> GetAfterwardsActions(PlayActionData playActionData)
        {
            // Looks only at the first non-null entry after the action. It returns a one-item list
            // if that entry is after-previous, otherwise null. Example: [A, B after, C after]
            // gives [B] for A. C is not returned here. [A, B with, C after] gives null for A.
            List<PlayActionData> list = null;

            if (playActionData != null && playActionData.Action != null)
            {
                foreach (PageInstance page in dicPagePlayActionDatas.Keys)
                {
                    List<PlayActionData> actionDatasInPage = dicPagePlayActionDatas[page];
                    if (actionDatasInPage.Contains(playActionData))
                    {
                        int indexOfAction = actionDatasInPage.IndexOf(playActionData);
                        for (int i = indexOfAction + 1; i < actionDatasInPage.Count; i++)
                        {
                            if (actionDatasInPage[i] != null && actionDatasInPage[i].Action != null)
                            {
                                if (actionDatasInPage[i].Action.startType == ActionStartType.AfterPrevious)
                                {
                                    if (list == null)
                                    {
                                        list = new List<PlayActionData>();
                                    }
                                    list.Add(actionDatasInPage[i]);
                                }
                                break;
                            }
                        }
                        break;
                    }
                }

            }
            return list;
        }

        /// <summary>
        /// 从头开始执行当前时刻的以后动作
        /// </summary>
        /// <param name="playActionData"></param>
        /// <returns></returns>
        public List<PlayActionData> GetAfterwardsPlayActions(PageInstance page,PlayActionData playActionData)
        {
            // Always returns a list, which is empty when the action or page is not found. It
            // starts with the action itself, then adds every following with-previous or
            // after-previous entry, and stops at the next single-click one. Example: [A click, B
            // with, C after, D click] from A gives [A,B,C]. Start types other than these three are
            // neither added nor stop the walk.
            List<PlayActionData> list = new List<PlayActionData>();

            if (page != null && dicPagePlayActionDatas != null && playActionData != null && playActionData.Action != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    List<PlayActionData> actions = dicPagePlayActionDatas[page];
                    if (actions.Contains(playActionData))
                    {
                        LogHelper.Log("##GetAfterwardsPlayActions actionName:" + playActionData.Action.actionTemplateId, LogHelper.LogType.Info);
                        list.Add(playActionData);
                        int indexOfAction = actions.IndexOf(playActionData);
                        for (int i = indexOfAction + 1; i < actions.Count; i++)
                        {
                            if (actions[i] != null && actions[i].Action != null)
                            {
                                if (actions[i].Action.startType == ActionStartType.AfterPrevious
                                    || actions[i].Action.startType == ActionStartType.WithPrevious)
                                {
                                    list.Add(actions[i]);

                                }
                                if (actions[i].Action.startType == ActionStartType.SingleClick)
                                {
                                    break;
                                }
                            }
                        }

                    }
                }

            }
            return list;
        }
        public PlayActionData GetFirstActionInPage(PageInstance page)
        {
            PlayActionData playActionData = null;
            if (page != null && FileManager.Instance.CurrentFile != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    List<PlayActionData> actionDatas = dicPagePlayActionDatas[page];
                    // Returns null when the page has no entry or an empty list.
                    if (actionDatas.Count > 0)
                    {
                        playActionData = actionDatas[0];
                    }
                }
            }
            return playActionData;
        }
        public PlayActionData GetLastActionInPage(PageInstance page)
        {
            PlayActionData playActionData = null;
            if (page != null && FileManager.Instance.CurrentFile != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    List<PlayActionData> actionDatas = dicPagePlayActionDatas[page];
                    if (actionDatas.Count > 0)
                    {
                        // For a list of 5 entries this reads index 4, the last one in play order.
                        int lastIndex = actionDatas.Count - 1;
                        playActionData = actionDatas[lastIndex];
                    }
                }
            }
            return playActionData;
        }

        public PlayActionData GetPrePlayActionInPage(PageInstance page, PlayActionData referAction)
        {
            // Finds the action that starts the group the reference belongs to. A single-click or
            // after-previous action is its own starter. A with-previous action walks back to the
            // nearest single-click or after-previous entry. Example: [A after, B with, C with]
            // gives A for C. At index 0 it returns itself. In other cases it returns null, such as
            // when the reference is not in the list or no starter lies before it.
            PlayActionData playActionData = null;
            if (page != null && referAction != null && referAction.Action != null)
            {
                if (referAction.Action.startType == ActionStartType.SingleClick
                    || referAction.Action.startType == ActionStartType.AfterPrevious)
                {
                    playActionData = referAction;
                }
                else if (referAction.Action.startType == ActionStartType.WithPrevious)
                {
                    if (dicPagePlayActionDatas.ContainsKey(page))
                    {
                        List<PlayActionData> actionDatas = dicPagePlayActionDatas[page];
                        if (actionDatas.Contains(referAction))
                        {
                            int preIndex = actionDatas.IndexOf(referAction);
                            if (preIndex == 0)
                            {
                                return referAction;
                            }
                            for (int i = preIndex - 1; i >= 0; i--)
                            {
                                if (actionDatas[i] != null && actionDatas[i].Action != null)
                                {
                                    if (actionDatas[i].Action.startType == ActionStartType.AfterPrevious
                                        || actionDatas[i].Action.startType == ActionStartType.SingleClick)
                                    {
                                        playActionData = actionDatas[i];
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
            }


            return playActionData;
        }
        /// <summary>
        /// 是否存在幻灯片动作
        /// </summary>
        /// <returns></returns>
        public bool IsPageWithUnPlayAction(PageInstance page)
        {
            // True as soon as one action on the page is still in PlayWait. A page without an entry
            // gives false.
            bool isWithAction = false;
            if (page != null && FileManager.Instance.CurrentFile != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    List<PlayActionData> actionDatas = dicPagePlayActionDatas[page];
                    foreach (PlayActionData playAction in actionDatas)
                    {
                        if (playAction.PlayStatus == PlayActionStatus.PlayWait)
                        {
                            isWithAction = true;
                            break;
                        }
                    }
                }
            }
            return isWithAction;
        }
        /// <summary>
        /// 获取幻灯片已经完成动作的数量
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public int GetPlayedCompletedActionNum(PageInstance page)
        {
            // Counts only PlayOver entries, so playing and waiting actions are excluded. Together
            // with GetPageActionNums, this can give progress such as 2 of 5.
            int completedCount = 0;
            if (page != null && FileManager.Instance.CurrentFile != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    List<PlayActionData> actionDatas = dicPagePlayActionDatas[page];
                    foreach (PlayActionData playAction in actionDatas)
                    {
                        if (playAction.PlayStatus == PlayActionStatus.PlayOver)
                        {
                            completedCount++;
                        }
                    }
                }
            }
            return completedCount;
        }
        /// <summary>
        /// 获取幻灯片动作数量
        /// </summary>
        /// <returns></returns>
        public int GetPageActionNums(PageInstance page)
        {
            // Counts every entry on the page whatever its status, and gives 0 when the page has no
            // entry.
            int actionCount = 0;
            if (page != null && FileManager.Instance.CurrentFile != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    List<PlayActionData> actionDatas = dicPagePlayActionDatas[page];
                    actionCount = actionDatas.Count;
                }
            }
            return actionCount;
        }
        /// <summary>
        /// 回滚幻灯片所有动作
        /// </summary>
        public override void RollbackActions()
        {
            // Pages are visited in dictionary order, but within a page actions are undone from
            // last to first, so later actions are rolled back before the ones they followed.
            foreach (var item in dicPagePlayActionDatas.Keys)
            {
                List<PlayActionData> actions = dicPagePlayActionDatas[item];
                if (actions != null)
                {
                    for (int i = actions.Count - 1; i >= 0; i--)
                    {
                        RollbackAction(actions[i]);
                    }
                }
            }
        }
        public void RollbackAction(PageInstance page)
        {
            if (page != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    if (dicPagePlayActionDatas[page] != null && dicPagePlayActionDatas[page].Count > 0)
                    {
                        // Unlike RollbackActions, this rolls the page back from first to last.
                        for (int i = 0; i < dicPagePlayActionDatas[page].Count; i++)
                        {
                            RollbackAction(dicPagePlayActionDatas[page][i]);
                        }
                    }

                }
            }
        }
        public void CompeleteAction(PageInstance page)
        {
            if (page != null)
            {
                if (dicPagePlayActionDatas.ContainsKey(page))
                {
                    if (dicPagePlayActionDatas[page] != null && dicPagePlayActionDatas[page].Count > 0)
                    {
                        // Hands the page's whole list to the list overload in one call.
                        CompeleteAction(dicPagePlayActionDatas[page]);
                    }

                }
            }
        }
        public void RevertAfterWardsActions(PlayActionData playActionData)
        {
            if (playActionData != null)
            {
                // Uses the current page, which is null when there is no file, and then the list
                // comes back empty. Entries are handled from last to first. Each is rolled back,
                // then its action is removed from its item's root object through ActionModule.
                List<PlayActionData> afterWardsActionDatas = GetAfterwardsPlayActions(FileManager.Instance.CurrentFile?.CurrentPage,playActionData);
                if (afterWardsActionDatas.Count > 0)
                {
                    for (int i = afterWardsActionDatas.Count - 1; i >= 0; i--)
                    {
                        RollbackAction(afterWardsActionDatas[i]);
                        // The item is looked up by id only, without the page used elsewhere in
                        // this class.
                        BaseInstance item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, afterWardsActionDatas[i].Action.itemId);
                        if (item != null && item.Root != null)
                        {
                            ActionModule.Instance.RemoveAction(item.Root, afterWardsActionDatas[i].Action);
                        }

                    }

                }
            }
        }

        /// <summary>
        /// 获取下一个属于“单击时”
        /// </summary>
        /// <param name="actionData"></param>
        /// <returns></returns>
        public PlayActionData GetNextClickPlayAction(ActionData actionData)
        {
            // Returns the first single-click action strictly after the given one on the current
            // page, or null. Entries of other start types in between are passed over.
            PlayActionData playActionData = GetPlayActionData(actionData);
            if (playActionData != null && playActionData.Action != null)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    if (dicPagePlayActionDatas.ContainsKey(FileManager.Instance.CurrentFile.CurrentPage))
                    {
                        List<PlayActionData> actionDatas = dicPagePlayActionDatas[FileManager.Instance.CurrentFile.CurrentPage];
                        if (actionDatas.Contains(playActionData))
                        {
                            int indexOfAction = actionDatas.IndexOf(playActionData);
                            if (indexOfAction + 1 < actionDatas.Count)
                            {
                                PlayActionData nexPlayActionData = null;
                                for (int i = indexOfAction + 1; i < actionDatas.Count; i++)
                                {
                                    nexPlayActionData = actionDatas[i];
                                    if (nexPlayActionData != null && nexPlayActionData.Action != null)
                                    {
                                        if (nexPlayActionData.Action.startType == ActionStartType.SingleClick)
                                        {
                                            return nexPlayActionData;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// 动作的完成事件
        /// </summary>
        /// <param name="actionData"></param>
        private void OnActionCompeleted(ActionData actionData)
        {
            // Completion of an action not on the current page finds no wrapper and is ignored.
            // Each after-previous action that is returned is played in turn.
            PlayActionData playActionData = GetPlayActionData(actionData);
            if (playActionData != null && !isOneKeyActionComplete)
            {
                List<PlayActionData> afterWardsActionDatas = GetAfterwardsActions(playActionData);
                if (afterWardsActionDatas != null && afterWardsActionDatas.Count > 0)
                {
                    for (int i = 0; i < afterWardsActionDatas.Count; i++)
                    {
                        PlayAction(afterWardsActionDatas[i]);
                    }
                }
            }
        }
        private void Instance_OnActionAdd(object sender, ActionAddEventArgs e)
        {
            if (e.Actions != null && e.Actions.Count > 0)
            {
                // The id carries over between actions in the batch, so visibility is set only when
                // an action's item differs from the previous action's. Example: [X Appear, X Quit,
                // Y Quit] hides X and shows Y. In [X Appear, Y Quit, X Quit], X is handled twice
                // and ends shown.
                string itemId = string.Empty;
                BaseInstance item = null;
                e.Actions.ForEach((ActionData actionData) =>
                {
                    if (itemId != actionData.itemId)
                    {
                        itemId = actionData.itemId;
                        item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, actionData.itemId);
                        if (item != null && item.Root != null)
                        {
                            if (actionData.groupId == ActionGroup.Appear)
                            {
                                item.Root.SetActive(false);
                            }
                            else if (actionData.groupId == ActionGroup.Quit)
                            {
                                item.Root.SetActive(true);
                            }
                        }
                    }
                });


            }
        }
    }
}
