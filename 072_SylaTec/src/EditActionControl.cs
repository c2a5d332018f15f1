/*
 * Editor-side singleton that keeps an ordered list of play wrappers for the current page's actions
 * and drives previews of one action or of all of them. When a page switch starts, every action is
 * rolled back and removed from the action module; when it ends, the list is rebuilt from the file
 * manager. Add, remove and move requests change the list only when they name the current page.
 * Grouping comes from each action's start type: WithPrevious entries join the group before them,
 * while SingleClick and AfterPrevious entries begin a new step. EnterControl hooks the page and
 * action events, and ExitControl unhooks them and empties both lists.
 */
namespace SylaTec
{
    using System;
    using System.Collections.Generic;
    using PriviZo.ActionComponent;
    using PriviZo.PPTPage;
    using GalroRo;
    using UnityEngine.Events;

    /// <summary>
    /// 編輯器動畫控制器
    /// </summary>
    public class EditActionControl : BaseActionControl
    {
        /// <summary>
        /// EditActionControl Instance
        /// </summary>
        public static EditActionControl Instance { 
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test keeps two threads that both saw null from each creating one.
            get {
                if (instance == null) {
                    lock(locker) {
                        if(instance == null) {
                            instance = new EditActionControl();
                        }
                    }
                }

                return instance; 
            }
        }
        private static EditActionControl instance = null;
        /// <summary>
        /// Lock object used only by the Instance getter.
        /// </summary>
        private static object locker = new object();

        private List<PlayActionData> listPlayActionDatas = new List<PlayActionData>();                      // 當前頁所有動畫列表
        /// <summary>
        /// Holds raw ActionData, not wrappers, for single actions started while preview-all is off;
        /// each entry leaves on completion or revert.
        /// </summary>
        private List<ActionData> listPreviewActionDatas = new List<ActionData>();                           // 當前頁預覽單個動畫列表 
        private bool isPreviewAllActions = false;                                                           // 動畫控制器當前是否預覽所有動畫

        /// <summary>
        /// Private, so Instance is the only way to get the controller.
        /// </summary>
        private EditActionControl()
        {

        }

        /// <summary>
        /// Each call adds the file manager handlers again, so it must be balanced by ExitControl.
        /// </summary>
        public override void EnterControl()
        {
            base.EnterControl();
            GalroRo.FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;            
            GalroRo.FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            ActionModuleEvent.OnActionStartEvent.AddListener(OnActionStart);
            ActionModuleEvent.OnActionRevertEvent.AddListener(OnActionRevert);
            ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionCompeleted);
        }

        public override void ExitControl()
        {
            base.ExitControl();
            GalroRo.FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;            
            GalroRo.FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            ActionModuleEvent.OnActionStartEvent.RemoveListener(OnActionStart);
            ActionModuleEvent.OnActionRevertEvent.RemoveListener(OnActionRevert);
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionCompeleted);
            // Emptying both lists leaves nothing for a later rollback to touch.
            listPreviewActionDatas.Clear();
            listPlayActionDatas.Clear();
        }

        /// <summary>
        /// 初始化所有動畫
        /// </summary>
        protected override void InitActions()
        {
            base.InitActions();
            this.listPreviewActionDatas.Clear();
            // Cleared after the base call, so with no open file or page the list stays empty;
            // otherwise it holds one new wrapper per page action in file order.
            this.listPlayActionDatas.Clear();
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                List<ActionData> listActionDatas = GalroRo.FileManager.Instance.GetActions(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                if (listActionDatas != null && listActionDatas.Count > 0)
                {
                    for (int i = 0; i < listActionDatas.Count; i++)
                    {
                        ActionData actionData = listActionDatas[i];
                        PlayActionData playActionData = new PlayActionData(actionData);
                        this.listPlayActionDatas.Add(playActionData);
                    }
                }
            }
        }

        /// <summary>
        /// When given, listActionIndexs supplies a target position for each action at the same
        /// index i, so it needs an entry for every action.
        /// </summary>
        protected override void AddAction(PageInstance page, List<ActionData> listActionDatas, List<int> listActionIndexs = null)
        {
            if (page != null && listActionDatas != null && listActionDatas.Count > 0)
            {
                if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null
                    && GalroRo.FileManager.Instance.CurrentFile.CurrentPage == page)
                {
                    for (int i = 0; i < listActionDatas.Count; i++)
                    {
                        ActionData actionData = listActionDatas[i];
                        PlayActionData playActionData = this.GetPlayActionData(actionData);
                        // Actions that already have a wrapper in the list are skipped, so adding
                        // the same action twice creates no duplicate.
                        if (playActionData == null || !this.listPlayActionDatas.Contains(playActionData))
                        {
                            PlayActionData newPlayActionData = new PlayActionData(actionData);
                            this.listPlayActionDatas.Add(newPlayActionData);

                            // The wrapper is appended first and moved only if its index is before
                            // the end: with 4 entries the new one lands at 4, a requested index of
                            // 1 moves it to 1, and an index of 4 or more leaves it last.
                            if(listActionIndexs != null && listActionIndexs[i] < this.listPlayActionDatas.Count - 1) {
                                this.listPlayActionDatas.Remove(newPlayActionData);
                                this.listPlayActionDatas.Insert(listActionIndexs[i], newPlayActionData);
                            }
                        }
                    }
                }
            }
        }

        protected override void RemoveAction(PageInstance page, List<ActionData> listActionDatas)
        {
            if (page != null && listActionDatas != null && listActionDatas.Count > 0)
            {
                if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null
                    && GalroRo.FileManager.Instance.CurrentFile.CurrentPage == page)
                {
                    for (int i = 0; i < listActionDatas.Count; i++)
                    {
                        ActionData actionData = listActionDatas[i];
                        PlayActionData playActionData = this.GetPlayActionData(actionData);
                        // An unknown action gives a null wrapper, which the list does not contain,
                        // so it is skipped.
                        if (this.listPlayActionDatas.Contains(playActionData))
                        {
                            this.listPlayActionDatas.Remove(playActionData);
                        }
                    }
                }
            }
        }

        protected override void RemoveAction(PageInstance page)
        {
            if (page != null)
            {
                if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null
                    && GalroRo.FileManager.Instance.CurrentFile.CurrentPage == page)
                {
                    // Dropping a whole page clears every wrapper, but only when that page is the
                    // current one.
                    this.listPlayActionDatas.Clear();
                }
            }
        }

        /// <summary>
        /// Moves are applied in sequence, each on the list as the previous move left it.
        /// </summary>
        protected override void MoveAction(PageInstance page, List<ActionMoveInfo> listActionMoveInfos)
        {
            if (page != null && listActionMoveInfos != null)
            {
                if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null
                    && GalroRo.FileManager.Instance.CurrentFile.CurrentPage == page)
                {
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

                            PlayActionData playActionData = this.GetPlayActionData(actionData);
                            // A move applies only if the wrapper is still at PreIndex. An
                            // out-of-range PreIndex throws, and the catch below ends the whole
                            // batch.
                            if (playActionData != null && this.listPlayActionDatas[preIndex] == playActionData)
                            {
                                this.listPlayActionDatas.Remove(playActionData);
                                // TargetIndex counts in the list after removal: with 5 entries and
                                // a target of 4, the count drops to 4, so Insert(4) puts it last;
                                // any larger target appends.
                                if (targetIndex <= this.listPlayActionDatas.Count)
                                {
                                    this.listPlayActionDatas.Insert(targetIndex, playActionData);
                                }
                                else
                                {
                                    this.listPlayActionDatas.Add(playActionData);
                                }
                            }
                        }                        
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search comparing Action by reference; returns the first match, or null for a null
        /// or unknown action.
        /// </summary>
        public override PlayActionData GetPlayActionData(ActionData actionData)
        {
            PlayActionData playActionData = null;
            if (actionData != null)
            {
                for (int i = 0; i < this.listPlayActionDatas.Count; i++)
                {
                    if (this.listPlayActionDatas[i].Action == actionData)
                    {
                        playActionData = this.listPlayActionDatas[i];
                        break;
                    }
                }
            }

            return playActionData;
        }

        public override List<PlayActionData> GetPlayOverActions()
        {
            // Returns null rather than an empty list when nothing has finished or no file and page
            // are open, so callers must test for null.
            List<PlayActionData> listPlayOverActions = null;
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (this.listPlayActionDatas != null && this.listPlayActionDatas.Count > 0)
                {
                    for (int i = 0; i < this.listPlayActionDatas.Count; i++)
                    {
                        PlayActionData actionData = this.listPlayActionDatas[i];
                        if (actionData.PlayStatus == PlayActionStatus.PlayOver)
                        {
                            if (listPlayOverActions == null)
                            {
                                listPlayOverActions = new List<PlayActionData>();
                            }
                            listPlayOverActions.Add(actionData);
                        }
                    }
                }
            }

            return listPlayOverActions;
        }

        public override List<PlayActionData> GetPlayingActions()
        {
            // Null when no wrapper is Playing; unlike GetPlayOverActions this does not check for
            // an open file.
            List<PlayActionData> listPlayingActions = null;
            if (this.listPlayActionDatas.Count > 0)
            {
                for (int i = 0; i < this.listPlayActionDatas.Count; i++)
                {
                    PlayActionData actionData = this.listPlayActionDatas[i];
                    if (actionData.PlayStatus == PlayActionStatus.Playing)
                    {
                        if (listPlayingActions == null)
                        {
                            listPlayingActions = new List<PlayActionData>();
                        }
                        listPlayingActions.Add(actionData);
                    }
                }
            }

            return listPlayingActions;
        }

        public override List<PlayActionData> GetPlayWaitActions()
        {
            // Null when no wrapper is waiting to play.
            List<PlayActionData> listWaitPlayActions = null;

            if (this.listPlayActionDatas.Count > 0)
            {
                for (int i = 0; i < this.listPlayActionDatas.Count; i++)
                {
                    PlayActionData actionData = this.listPlayActionDatas[i];
                    if (actionData.PlayStatus == PlayActionStatus.PlayWait)
                    {
                        if (listWaitPlayActions == null)
                        {
                            listWaitPlayActions = new List<PlayActionData>();
                        }
                        listWaitPlayActions.Add(actionData);
                    }
                }
            }

            return listWaitPlayActions;
        }

        /// <summary>
        /// Builds the group that plays together. A WithPrevious action walks back until it reaches
        /// a non-WithPrevious entry that starts the group; then the walk goes forward while entries
        /// are WithPrevious. For types [Click, With, With, After] and index 2: back gives 1 and
        /// then 0 (stop), forward stops at 3, result [0,1,2]. Returns null for a null wrapper or
        /// action, and an empty list when the wrapper is not in the list.
        /// </summary>
        protected override List<PlayActionData> GetConcurrentActions(PlayActionData playActionData)
        {
            List<PlayActionData> listConcurrentPlayActions = null;
            if (playActionData != null && playActionData.Action != null)
            {
                listConcurrentPlayActions = new List<PlayActionData>();

                if (this.listPlayActionDatas.Contains(playActionData))
                {
                    int preIndex = this.listPlayActionDatas.IndexOf(playActionData);
                    if (playActionData.Action.startType == ActionStartType.WithPrevious)
                    {
                        for (int j = preIndex - 1; j >= 0; j--)
                        {
                            // Entries with a null Action are passed over without ending either
                            // walk.
                            if (this.listPlayActionDatas[j] != null && this.listPlayActionDatas[j].Action != null)
                            {
                                // Inserted at the front so the result stays in list order.
                                listConcurrentPlayActions.Insert(0, this.listPlayActionDatas[j]);
                                if (!(this.listPlayActionDatas[j].Action.startType == ActionStartType.WithPrevious))
                                {
                                    break;
                                }
                            }
                        }
                    }

                    listConcurrentPlayActions.Add(playActionData);
                    for (int k = preIndex + 1; k < this.listPlayActionDatas.Count; k++)
                    {
                        if (this.listPlayActionDatas[k] != null && this.listPlayActionDatas[k].Action != null)
                        {
                            if (this.listPlayActionDatas[k].Action.startType == ActionStartType.WithPrevious)
                            {
                                listConcurrentPlayActions.Add(this.listPlayActionDatas[k]);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return listConcurrentPlayActions;
        }

        /// <summary>
        /// Looks only at the first following entry with an action: if it is AfterPrevious it is
        /// returned alone, otherwise the result is null.
        /// </summary>
        protected override List<PlayActionData> GetAfterwardsActions(PlayActionData playActionData)
        {
            List<PlayActionData> listAfterwardsPlayActions = null;
            if (playActionData != null && playActionData.Action != null)
            {
                if (this.listPlayActionDatas.Contains(playActionData))
                {
                    int preIndex = this.listPlayActionDatas.IndexOf(playActionData);
                    for (int k = preIndex + 1; k < this.listPlayActionDatas.Count; k++)
                    {
                        if (this.listPlayActionDatas[k] != null && this.listPlayActionDatas[k].Action != null)
                        {
                            if (this.listPlayActionDatas[k].Action.startType == ActionStartType.AfterPrevious)
                            {
                                if (listAfterwardsPlayActions == null)
                                {
                                    listAfterwardsPlayActions = new List<PlayActionData>();
                                }
                                listAfterwardsPlayActions.Add(this.listPlayActionDatas[k]);
                            }
                            break;
                        }
                    }
                }
            }

            return listAfterwardsPlayActions;
        }

        /// <summary>
        /// Everything is rolled back before the module drops its actions, so no half-played state
        /// survives the switch; errors are logged so the switch can go on.
        /// </summary>
        private void Instance_OnSwitchPageStart(object sender, GalroRo.PageSwitchEventArgs e)
        {
            try
            {
                RollbackActions();
                PriviZo.ActionComponent.ActionModule.Instance.RemoveActions();
            }
            catch (Exception exception)
            {
                LogHelper.LogError(exception);
            }            
        }

        private void Instance_OnSwitchPage(object sender, GalroRo.PageSwitchEventArgs e)
        {
            // Rebuilds the wrapper list for the page now shown.
            InitActions();
        }

        /// <summary>
        /// 回退所有动画效果
        /// </summary>
        public override void RollbackActions()
        {
            // Leaving preview-all mode and detaching its completion listener stop a running
            // preview-all from starting the next step after a rollback.
            base.RollbackActions();
            this.isPreviewAllActions = false;
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnPreviewAllActionCompeleted);

            // Rolled back from the last entry to the first.
            for (int i = this.listPlayActionDatas.Count - 1; i >= 0; i--)
            {
                RollbackAction(this.listPlayActionDatas[i]);
            }
        }

        public void PreviewAction(ActionData actionData)
        {
            // Clears any earlier preview before playing the single wrapper for this action.
            RollbackActions();
            PlayActionData playActionData = this.GetPlayActionData(actionData);
            PlayAction(playActionData);
        }

        private void OnActionStart(ActionData actionData)
        {
            if (actionData != null)
            {
                // Recorded only for single previews, so OnActionCompeleted can roll them back;
                // Contains avoids double entries.
                if (!this.isPreviewAllActions)
                {
                    if (!this.listPreviewActionDatas.Contains(actionData))
                    {
                        this.listPreviewActionDatas.Add(actionData);
                    }
                }
            }
        }

        private void OnActionCompeleted(ActionData actionData)
        {
            if (actionData != null)
            {
                // Only recorded single previews are rolled back on completion; actions played
                // during preview-all keep their final state.
                if (this.listPreviewActionDatas.Contains(actionData))
                {
                    this.listPreviewActionDatas.Remove(actionData);
                    RollbackAction(actionData);
                }
            }
        }

        private void OnActionRevert(ActionData actionData)
        {
            if (actionData != null)
            {
                // A reverted action is just forgotten, since revert has already undone it.
                if (this.listPreviewActionDatas.Contains(actionData))
                {
                    this.listPreviewActionDatas.Remove(actionData);
                }
            }
        }

        /// <summary>
        /// 預覽所有动画列表
        /// </summary>
        public void PreviewAllActions()
        {
            // Rolling back first removes any earlier listener, so the listener added below is
            // attached only once.
            RollbackActions();

            if (this.listPlayActionDatas.Count > 0)
            {
                this.isPreviewAllActions = true;
                ActionModuleEvent.OnActionCompleteEvent.AddListener(OnPreviewAllActionCompeleted);
                // Only the first entry is played here; OnPreviewAllActionCompeleted starts each
                // later step.
                PlayActionData playActionData = this.listPlayActionDatas[0];
                PlayAction(playActionData);
            }
        }

        /// <summary>
        /// Advances preview-all only when every member of the finished action's group is PlayOver.
        /// Then it plays the first entry of the next step, or rolls everything back when none is
        /// left. An action not in the list yields a null wrapper, a null group and an empty next
        /// step, so the preview is rolled back.
        /// </summary>
        private void OnPreviewAllActionCompeleted(ActionData actionData)
        {
            if (actionData != null)
            {
                PlayActionData playActionData = this.GetPlayActionData(actionData);
                bool isAllComplete = true;
                List<PlayActionData> concurrentPlayActions = GetConcurrentActions(playActionData);
                if (concurrentPlayActions != null)
                {
                    for (int i = 0; i < concurrentPlayActions.Count; i++)
                    {
                        if (concurrentPlayActions[i].PlayStatus != PlayActionStatus.PlayOver)
                        {
                            isAllComplete = false;
                            break;
                        }
                    }
                }

                if (isAllComplete)
                {
                    List<PlayActionData> afterwardsPlayActions = GetAfterwardsPreviewActions(playActionData);
                    if (afterwardsPlayActions != null && afterwardsPlayActions.Count > 0)
                    {
                        PlayActionData newPlayActionData = afterwardsPlayActions[0];
                        PlayAction(newPlayActionData);
                    }
                    else
                    {
                        RollbackActions();
                    }
                }
            }
        }

        /// <summary>
        /// Collects the step after the given entry. Leading WithPrevious entries are skipped as
        /// part of the current group. The first SingleClick or AfterPrevious starts the step, and
        /// the WithPrevious entries after it join. Scanning stops at a later SingleClick, or at an
        /// AfterPrevious after any start. Types [With, Click, With, After] give [Click, With];
        /// [After, With, Click] give [After, With]. Returns an empty list, never null.
        /// </summary>
        private List<PlayActionData> GetAfterwardsPreviewActions(PlayActionData playActionData)
        {
            List<PlayActionData> listAfterwardsPlayActions = new List<PlayActionData>();
            if (playActionData != null && playActionData.Action != null)
            {
                if (this.listPlayActionDatas.Contains(playActionData))
                {
                    int preIndex = this.listPlayActionDatas.IndexOf(playActionData);
                    int idx = preIndex + 1;
                    bool isAfterClick = false;
                    bool isAfterPrevious = false;
                    while (idx < this.listPlayActionDatas.Count)
                    {
                        if (this.listPlayActionDatas[idx] != null && this.listPlayActionDatas[idx].Action != null)
                        {
                            if (this.listPlayActionDatas[idx].Action.startType == ActionStartType.SingleClick)
                            {
                                // A SingleClick only opens a step; once something is collected it
                                // marks the next step and ends the scan.
                                if(listAfterwardsPlayActions.Count == 0)
                                {
                                    listAfterwardsPlayActions.Add(this.listPlayActionDatas[idx]);
                                    isAfterClick = true;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else if (this.listPlayActionDatas[idx].Action.startType == ActionStartType.AfterPrevious)
                            {
                                // An AfterPrevious opens a step only if nothing has opened one;
                                // after a click or an earlier AfterPrevious it belongs to a later
                                // step.
                                if(!isAfterClick && !isAfterPrevious)
                                {
                                    listAfterwardsPlayActions.Add(this.listPlayActionDatas[idx]);
                                    isAfterPrevious = true;
                                }
                                else
                                {
                                    break;
                                }                                
                            }
                            else if(this.listPlayActionDatas[idx].Action.startType == ActionStartType.WithPrevious)
                            {
                                // WithPrevious entries before any step start are left out because
                                // they play with the finished group.
                                if(listAfterwardsPlayActions.Count > 0)
                                {
                                    listAfterwardsPlayActions.Add(this.listPlayActionDatas[idx]);
                                }
                            }
                        }

                        idx++;
                    }
                }
            }

            return listAfterwardsPlayActions;
        }
    }
}
