/*
 * Ties slide playback to the PlayActionControl singleton: entering and leaving play state turns
 * its control on and off. The page-switch hooks first try to step through the current page's
 * actions. Going back rolls back playing actions, or else the most recently finished one, and
 * undoes related video and audio playback on the current page. Going forward completes playing
 * actions, or else plays the first waiting one. Each switch handler returns true when it acted on
 * an action or when IsOneKeyActionComplete is set.
 */
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.MediaComponent;
using PriviZo.PPTPage;
using GalroRo;

namespace SylaTec
{
    /// <summary>
    /// 播放过程中点击鼠标或按键
    /// </summary>
    public class PlayActionComponent : IPlayComponent
    {
        public void OnEnterPlayState(int curPageIndex)
        {
            PlayActionControl.Instance.EnterControl();
        }

        public void OnExitPlayState(int prevPageIndex, int curPageIndex)
        {
            PlayActionControl.Instance.ExitControl();
        }

        public void OnFileSwitchStart()
        {
        }

        /// <summary>
        /// True when any action has finished or is playing, meaning a backward step would have
        /// something to roll back.
        /// </summary>
        public bool CheckHasActionBeforeSwitchLastPage(int curPageIndex)
        {
            List<PlayActionData> playOverActions = PlayActionControl.Instance.GetPlayOverActions();
            List<PlayActionData> playingActions = PlayActionControl.Instance.GetPlayingActions();
            bool hasAction = false;
            if (playOverActions != null && playOverActions.Count > 0)
            {
                hasAction = true;
            }
            if (playingActions != null && playingActions.Count > 0)
            {
                hasAction = true;
            }
            return hasAction;
        }
        
        public bool OnSwitchLastPage(int curPageIndex)
        {
            var result = false;
            List<PlayActionData> playingActions = PlayActionControl.Instance.GetPlayingActions();
            // Playing actions take precedence: all of them are rolled back together, and finished
            // actions are left alone.
            if (playingActions != null && playingActions.Count > 0)
            {
                for (int i = 0; i < playingActions.Count; i++)
                {
                    PlayActionControl.Instance.RollbackAction(playingActions[i]);
                    OnRevertPageMediaState(playingActions[i].Action);
                }
                result = true;
            }
            if (!result)
            {
                List<PlayActionData> playOverActions = PlayActionControl.Instance.GetPlayOverActions();
                // Otherwise only the last finished action is rolled back, so each backward step
                // undoes one action. For example, with three finished actions, three steps undo
                // them newest first.
                if (playOverActions != null && playOverActions.Count > 0)
                {
                    PlayActionControl.Instance.RollbackAction(playOverActions[playOverActions.Count - 1]);
                    OnRevertPageMediaState(playOverActions[playOverActions.Count - 1].Action);
                    result = true;
                }
                if (!result)
                {
                    // With nothing to roll back, the result depends only on the
                    // IsOneKeyActionComplete flag.
                    if (PlayActionControl.Instance.IsOneKeyActionComplete)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 上一页执行重做操作 重做音视频播放
        /// </summary>
        /// <param name="actionData"></param>
        public void OnRevertPageMediaState(ActionData actionData)
        {
            // Only the current page is searched. With no file, page, item list or action, nothing
            // happens.
            PageInstance pageInstance = GalroRo.FileManager.Instance.CurrentFile?.CurrentPage;
            if (actionData != null && pageInstance != null && pageInstance.ListItems != null)
            {
                var pageItems = pageInstance.ListItems;
                for (int i = 0; i < pageItems.Count; i++)
                {
                    if (pageItems[i] is ItemVideo)
                    {
                        ItemVideo itemVideo = pageItems[i] as ItemVideo;
                        // A matching video is paused only for an Appear action. Otherwise the
                        // search continues past it.
                        if (itemVideo.ItemVideoData.Id == actionData.itemId && actionData.groupId == ActionGroup.Appear)
                        {
                            itemVideo.Pause();
                            break;
                        }
                    }

                    if (pageItems[i] is ItemAudio)
                    {
                        ItemAudio itemAudio = pageItems[i] as ItemAudio;
                        if (itemAudio.ItemDataAudio.Id == actionData.itemId)
                        {
                            // Only auto-start audio from an Appear action is paused. Any matching
                            // audio is then hidden, or, if it stays visible, the page is
                            // snapshotted, and the search stops.
                            if (itemAudio.StartType == AudioStartType.auto && actionData.groupId == ActionGroup.Appear)
                            {
                                itemAudio.Pause();
                            }
                            if (itemAudio.IsHideWhenPlay)
                            {
                                itemAudio.SetActive(false);
                            }
                            else
                            {
                                SnapshotHelper.SnapshotPage(pageInstance);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when an action waits to play or is playing. Unlike the backward check, finished
        /// actions do not count.
        /// </summary>
        public bool CheckHasActionBeforeSwitchNextPage(int curPageIndex)
        {
            var hasAction = false;
            List<PlayActionData> playWaitActions = PlayActionControl.Instance.GetPlayWaitActions();
            if (playWaitActions != null && playWaitActions.Count > 0)
            {
                hasAction = true;
            }
            if (!hasAction)
            {
                List<PlayActionData> playingActions = PlayActionControl.Instance.GetPlayingActions();
                if (playingActions != null && playingActions.Count > 0)
                {
                    hasAction = true;
                }
            }
            return hasAction;
        }

        public bool OnSwitchNextPage(int curPageIndex)
        {
            var result = false;
            List<PlayActionData> playingActions = PlayActionControl.Instance.GetPlayingActions();
            if (playingActions != null && playingActions.Count > 0)
            {
                for (int i = 0; i < playingActions.Count; i++)
                {
                    // All playing actions are completed in one step, and no waiting action is
                    // started.
                    PlayActionControl.Instance.CompeleteAction(playingActions[i]);
                }
                result = true;
            }
            if (!result)
            {
                List<PlayActionData> playWaitActions = PlayActionControl.Instance.GetPlayWaitActions();
                if (playWaitActions != null && playWaitActions.Count > 0)
                {
                    // Only the first waiting action is started, so each forward step plays one
                    // action.
                    PlayActionControl.Instance.PlayAction(playWaitActions[0]);
                    result = true;
                }
                if (!result)
                {
                    if (PlayActionControl.Instance.IsOneKeyActionComplete)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Jumping to a page finishes any playing actions, but the method always returns false.
        /// </summary>
        public bool OnSwitchToPage(int targetPageIndex)
        {
            List<PlayActionData> playingActions = PlayActionControl.Instance.GetPlayingActions();
            if (playingActions != null && playingActions.Count > 0)
            {
                for (int i = 0; i < playingActions.Count; i++)
                {
                    PlayActionControl.Instance.CompeleteAction(playingActions[i]);
                }
            }
            return false;
        }

        /// <summary>
        /// These hooks are left empty, so this component does nothing on them.
        /// </summary>
        public void OnSwitchPageImmediate(int curPageIndex)
        {
        }

        public void OnSwitchPageStart(int fromPageIndex, int toPageIndex)
        {
        }
        
        public void OnCurrentPageChange(int fromPageIndex, int toPageIndex)
        {
        }

        public void OnSwitchPageEnd(int fromPageIndex, int toPageIndex)
        {
        }
    }
}
