/*
 * Keeps the presenter window's current-slide and next-slide thumbnails in step with the slideshow.
 * Page snapshots are written as PNG files into a per-application cache folder, and their paths are
 * handed to PresenterModeApi. Init must run first: it empties and recreates that folder, fixes the
 * tail and next-action image paths, and subscribes to the page-switch and snapshot events; Release
 * undoes both. Each finished snapshot is saved as image{N}.png, where N is the 1-based page
 * number. GetPageThumbFilePath then decides which files are shown as current and next, and
 * RefreshPresenterWindowThumbnail pushes them. curPageActionState, isCurPageSnapCompleted and
 * PlayActionControl's IsOneKeyActionComplete flag carry a one-key animation run across several
 * snapshot rounds.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using PriviZo.PPTFile;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.PPTPage;
using PriviZo.Snapshot;
using UnityEngine;
using UnityEngine.UI;
namespace EltaTix
{
    /// <summary>
    /// Reached only through Instance, because the constructor is private; the fields below are
    /// shared by every event handler, so a handler may leave state that the next one acts on.
    /// </summary>
    public class PageViewShowControl
    {
        /// <summary>
        /// Holds a 1-based page number: OnSwitchLeaveTailPage sets it to CurrentPageIndex + 1, and
        /// SnapshotHelper_SnapshotPageRequest compares curPageIndex - 1 with a zero-based page
        /// index.
        /// </summary>
        private int curPageIndex = 0;
        
        public int CurPageIndex
        {
            get { return curPageIndex; }
            set { curPageIndex = value; }
        }

        /// <summary>
        /// Stays empty until Init runs; while it is empty SaveCacheImage refuses to write and only
        /// logs.
        /// </summary>
        private string thumbCacheFoderPath = string.Empty;

        public string ThumbCacheFolderPath
        {
            get { return thumbCacheFoderPath; }
        }

        /// <summary>
        /// Raised at the start of SaveTailCacheImage, and its completed partner at the end, even
        /// when the tail file already exists and nothing is captured.
        /// </summary>
        private Action onSnapTailStartEvent = null;

        public Action OnSnapTailStartEvent
        {
            get { return onSnapTailStartEvent; }
            set { onSnapTailStartEvent = value; }
        }
        private Action onSnapTailCompletedEvent = null;

        public Action OnSnapTailCompletedEvent
        {
            get { return onSnapTailCompletedEvent; }
            set { onSnapTailCompletedEvent = value; }
        }

        /// <summary>
        /// Raised by PlayOrCompleteOneGroupAction(true), and the stop event by
        /// PlayOrCompleteOneGroupAction(false), around a group of actions completed in one step.
        /// </summary>
        private Action onStartShowPageMaskEvent;
        public Action OnStartShowPageMaskEvent
        {
            get { return onStartShowPageMaskEvent; }
            set { onStartShowPageMaskEvent = value; }
        }

        private Action onStopShowPageMaskEvent;
        public Action OnStopShowPageMaskEvent
        {
            get { return onStopShowPageMaskEvent; }
            set { onStopShowPageMaskEvent = value; }
        }

        /// <summary>
        /// When false, RefreshPresenterWindowSubThumbnail and RefreshPresenterWindowThumbnail both
        /// skip their push for one snapshot; the main refresh then sets it back to true, so setting
        /// it false suppresses a single round.
        /// </summary>
        private bool refreshThumb = true;

        public bool RefreshThumb
        {
            get { return refreshThumb; }
            set { refreshThumb = value; }
        }
        
        /// <summary>
        /// Selects how GetNextReferAction finds the reference action: EnterPage starts from the
        /// page's first action, NextPlayAction reuses the stored one, and PreRevertAction steps
        /// back one action.
        /// </summary>
        private CurNPageStateEnum curPageActionState = CurNPageStateEnum.None;

        public CurNPageStateEnum CurPageActionState
        {
            get { return curPageActionState; }
            set { curPageActionState = value; }
        }

        /// <summary>
        /// Points to the play-end image captured from the play dialog; SetNextPageTitleShow
        /// compares paths with it by plain string equality to choose the play-end title.
        /// </summary>
        private string tailFilePath = string.Empty;

        /// <summary>
        /// While this file exists, RefreshPresenterWindowThumbnail ignores snapshots of pages other
        /// than the current one. It is deleted when a current-page snapshot arrives outside a
        /// one-key run.
        /// </summary>
        private string nextActionThumbPath = string.Empty;

        /// <summary>
        /// Set when a current-page snapshot finishes while an action state is pending, which
        /// triggers OnPageNextActionPlay; GetNextActionThumbFilePath clears it when the one-key run
        /// ends.
        /// </summary>
        private bool isCurPageSnapCompleted = false;
        private PageViewShowControl()
        {

        }

        /// <summary>
        /// Must run before any snapshot work, because CreateCacheFloder deletes and recreates the
        /// cache folder, discarding images from an earlier run. Calling it twice subscribes every
        /// handler a second time, since += does not check for duplicates. An exception is logged
        /// and leaves the remaining subscriptions undone.
        /// </summary>
        public void Init()
        {
            try
            {
                isCurPageSnapCompleted = false;
                thumbCacheFoderPath = CreateCacheFloder();
                tailFilePath = thumbCacheFoderPath + "/imageTail.png";
                nextActionThumbPath = thumbCacheFoderPath + "/NextPageThumb.png";
                PlayControl.Instance.OnSwitchTailPage += OnSwitchTailPage;
                PlayControl.Instance.SwitchLeaveTailPage += OnSwitchLeaveTailPage;
                SnapshotHelper.SnapshotPageRequest += SnapshotHelper_SnapshotPageRequest;
                SnapshotManager.Instance.OnSnapshotCompeleted += Instance_OnSnapshotCompeleted;
            }
            catch (Exception ex)
            {
                LogHelper.LogError("cls:PageViewShowControl cls:Init info:" + ex);
            }
        }

      

        /// <summary>
        /// Unsubscribes the four handlers and then deletes the cache folder with every image in it;
        /// any paths already handed to the presenter window point to removed files afterwards.
        /// </summary>
        public void Release()
        {
            SnapshotManager.Instance.OnSnapshotCompeleted -= Instance_OnSnapshotCompeleted;
            PlayControl.Instance.OnSwitchTailPage -= OnSwitchTailPage;
            SnapshotHelper.SnapshotPageRequest -= SnapshotHelper_SnapshotPageRequest;
            PlayControl.Instance.SwitchLeaveTailPage -= OnSwitchLeaveTailPage;
            ReleaseCacheFloder();
        }

        /// <summary>
        /// 保存缓存图片
        /// </summary>
        /// <returns></returns>
        public bool SaveCacheImage(Texture2D image, ref string filePath,string imageName)
        {
            // Writes image as a PNG to cacheFolder/imageName and returns that path through
            // filePath. When the folder path is empty, the folder is missing, image is null or
            // imageName is empty, it returns false and leaves filePath untouched. The result turns
            // true once those checks pass and the path is assigned; an empty encoding or an
            // exception after that point is only logged.
            bool ret = false;

            if (!string.IsNullOrEmpty(thumbCacheFoderPath) && image != null && !string.IsNullOrEmpty(imageName))
            {
                if (Directory.Exists(thumbCacheFoderPath))
                {
                    try
                    {
                        ret = true;
                        filePath = Path.Combine(thumbCacheFoderPath, $"{imageName}");
                                          
                        // Deleting first means a failed encode leaves no stale image under this
                        // name for later File.Exists checks to find.
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }

                        byte[] bytes = image.EncodeToPNG();
                        if (bytes != null)
                        {
                            if (bytes.Length > 0)
                            {
                                File.WriteAllBytes(filePath, bytes);
                            }
                            else
                            {
                                LogHelper.LogError("cls:PageViewShowControl cls:SaveCacheImage Info:bytes length 0");
                            }
                        }
                        else
                        {
                            LogHelper.LogError("cls:PageViewShowControl cls:SaveCacheImage Info:bytes is null");
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError("cls:PageViewShowControl cls:SaveCacheImage ExceptionInfo:" + ex);
                    }
                }
                else
                {
                    LogHelper.LogError("cls:PageViewShowControl cls:SaveCacheImage info:CacheFoder  isn't exist, path:!" + thumbCacheFoderPath);
                }               
            }
            else
            {
                LogHelper.LogError("cls:PageViewShowControl cls:SaveCacheImage info:Error! CacheFoder:" + thumbCacheFoderPath + ",imageName:" +imageName);
            }

            return ret;
        }   

        //根据是否存在下个动画来判断是否显示动画下一步
        public void SetNextPageShowMark(int pageIndex, bool checkPageAnima = false)
        {
            var page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, pageIndex);
            if (page != null)
            {
                PlayActionData playActionData = checkPageAnima ? PlayActionControl.Instance.GetLastActionInPage(page) : PlayActionControl.Instance.GetFirstActionInPage(page);

                if (playActionData != null)
                {
                    if (checkPageAnima)
                    {
                        var itemInstance = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, playActionData.Action.itemId);
                        if (itemInstance != null && itemInstance.Root != null)
                        {
                            var isPlay = PriviZo.ActionComponent.ActionModule.Instance.IsActionPlay(itemInstance.Root, playActionData.Action);
                            curPageActionState = isPlay ? CurNPageStateEnum.None : CurNPageStateEnum.NextPlayAction;
                            LogHelper.Log("SetNextPageShowMark isPlay:" + isPlay + ";actionName:" + playActionData.Action.actionTemplateId);
                        }
                    }
                    else
                    {
                        curPageActionState = CurNPageStateEnum.NextPlayAction;
                    }

                    
                }
                else
                {
                    curPageActionState = CurNPageStateEnum.None;
                }
            }
        }

        //设置下一页是否显示“下一步”
        public void SetNextPageTitleShow(PageInstance page, string filePath)
        {
            if (page != null)
            {
                LogHelper.Log("SetNextPageTitleShow HasAction:" + PlayActionControl.Instance.IsPageWithUnPlayAction(page)
                           + ";IsOneKeyActionComplete:" + PlayActionControl.Instance.IsOneKeyActionComplete + ";filePath:" + filePath);

                if (PlayActionControl.Instance.IsPageWithUnPlayAction(page) || PlayActionControl.Instance.IsOneKeyActionComplete)
                {
                    PresenterModeApi.Instance.SetNextSlideTitle(PresenterViewController.Instance.HDCPresWnd, MultiLanguageDef.PresenterTitle_NextAction);
                }
                else if (filePath == tailFilePath && filePath != string.Empty)
                {
                    PresenterModeApi.Instance.SetNextSlideTitle(PresenterViewController.Instance.HDCPresWnd, MultiLanguageDef.PresenterTitle_PlayEnd);
                }
                else
                {
                    PresenterModeApi.Instance.SetNextSlideTitle(PresenterViewController.Instance.HDCPresWnd, MultiLanguageDef.PresenterTitle_NextPage);
                }
            }
        }

        /// <summary>
        /// 播放目录结束播放切换到播放结束页
        /// </summary>
        private void OnSwitchTailPage(object sender, EventArgs e)
        {
            // Only logs; the handler still goes on, and SaveTailCacheImage below sets the path
            // from the cache folder.
            if (tailFilePath == string.Empty)
            {
                LogHelper.LogError("cls:PageViewShowControl cls:OnSwitchTailPage tailFilePath is not init");
            }
            if (!File.Exists(tailFilePath))
            {
                SaveTailCacheImage();
            }
            string curFilePath = tailFilePath;
            string nextFilePath = string.Empty;

            // These counts are only logged; SetPresenterThumbnail below is given 0 and 0 for the
            // tail page.
            int nextPlayedCompletedActionNum = PlayActionControl.Instance.GetPlayedCompletedActionNum(FileManager.Instance.CurrentFile?.CurrentPage);
            int nextPageActionNum = PlayActionControl.Instance.GetPageActionNums(FileManager.Instance.CurrentFile?.CurrentPage);

            LogHelper.Log(" OnSwitchTailPage curPageIndex:" + curPageIndex + ";playedActionNum:" + nextPlayedCompletedActionNum + ";pageActionNum:" + nextPageActionNum);
            PresenterModeApi.Instance.SetPresenterThumbnail(PresenterViewController.Instance.HDCPresWnd, curPageIndex, 0, 0, curFilePath, nextFilePath, true);
            PresenterViewController.StopScreenEffectImmediate();
        }

        /// <summary>
        /// 播放目录结束离开播放结束页
        /// </summary>
        private void OnSwitchLeaveTailPage(object sender, EventArgs e)
        {
            if (!File.Exists(tailFilePath))
            {
                SaveTailCacheImage();
            }

            int fileCurPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex + 1;

            if (curPageIndex != fileCurPageIndex)
            {
                curPageIndex = fileCurPageIndex;
            }

            // For example, CurrentPageIndex 4 gives curPageIndex 5 and the file name image5.png.
            string curPageThumbName = "image" + curPageIndex.ToString() + ".png";

            string curFile = thumbCacheFoderPath + "/" + curPageThumbName;
            if (File.Exists(curFile))
            {
                string curFilePath = curFile;
                string nextFilePath = tailFilePath;

                int nextPlayedCompletedActionNum = PlayActionControl.Instance.GetPlayedCompletedActionNum(FileManager.Instance.CurrentFile?.CurrentPage);
                int nextPageActionNum = PlayActionControl.Instance.GetPageActionNums(FileManager.Instance.CurrentFile?.CurrentPage);
                LogHelper.Log("OnSwitchLeaveTailPage curPageIndex:" + curPageIndex + ";playedActionNum:" + nextPlayedCompletedActionNum + ";pageActionNum:" + nextPageActionNum);
                PresenterModeApi.Instance.SetPresenterThumbnail(PresenterViewController.Instance.HDCPresWnd, curPageIndex, nextPlayedCompletedActionNum, nextPageActionNum, curFilePath, nextFilePath, false);
            }
        }

        /// <summary>
        /// 快照服务的快照全屏完成事件
        /// </summary>
        private void Instance_OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            if (e.Target is GameObject && !e.IsSyncSnap && PresenterViewController.Instance.IsUsePresenterView)
            {
                try
                {
                    PageInstance page = FileManager.Instance.GetPage(e.Target as GameObject);
                    FileInstance curFileInstance = FileManager.Instance.CurrentFile;
                    if (curFileInstance != null && page != null)
                    {
                        // GetPageIndex is zero-based, so a page at index 2 gives snapPageIndex 3
                        // and the default file name image3.png.
                        int snapPageIndex = FileManager.Instance.GetPageIndex(curFileInstance, page) + 1;                        
                        LogHelper.Log("##Start Instance_OnSnapshotCompeleted SnapPageIndex:" + snapPageIndex + ";IsOneKeyActionComplete:" + PlayActionControl.Instance.IsOneKeyActionComplete + ";isCurPageSnapCompleted:" + isCurPageSnapCompleted + ";curPageActionState:" + curPageActionState);

                        int fileCurPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex + 1;

                        string snapThumbPath = "image" + snapPageIndex.ToString() + ".png";

                        // A current-page capture made during a one-key run is saved as
                        // NextPageThumb.png. That keeps the earlier image{N}.png as the before
                        // state, and GetNextActionThumbFilePath later shows the new capture as the
                        // next slide.
                        if (page == FileManager.Instance.CurrentFile?.CurrentPage)
                        {

                            if (PlayActionControl.Instance.IsOneKeyActionComplete)
                            {
                                snapThumbPath = "NextPageThumb.png";
                            }
                            else
                            {
                                // Outside a one-key run, the old one-key image is removed, which
                                // lets RefreshPresenterWindowThumbnail accept snapshots of other
                                // pages again.
                                if (File.Exists(nextActionThumbPath))
                                {
                                    File.Delete(nextActionThumbPath);
                                }
                                if (curPageActionState != CurNPageStateEnum.None)
                                {
                                    isCurPageSnapCompleted = true;
                                }
                            }
                        }                      



                        string fileFullPath = string.Empty;
                        // If the save is refused, fileFullPath stays empty; the later File.Exists
                        // checks then fail and the main thumbnail push is skipped.
                        SaveCacheImage(e.Texture, ref fileFullPath, snapThumbPath);

                        // GetPage takes a zero-based index, so passing the 1-based current page
                        // number requests a capture of the page after the current one. For
                        // example, current page 3 captures the page at index 3, which is page 4.
                        // SnapshotHelper_SnapshotPageRequest drops requests while the black back
                        // shows, so captures are chained here instead.
                        if (ScreenEffectControl.Instance.IsBlackBackShow && snapPageIndex == fileCurPageIndex)
                        {                           
                            PageInstance nextPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, fileCurPageIndex);
                            SnapshotHandler.SnapshotPageFullScreen(nextPage);
                        }

                        if (!File.Exists(tailFilePath))
                        {
                            SaveTailCacheImage();
                        }
                        // The sub thumbnail is refreshed before the main one, because the main
                        // refresh may reset refreshThumb, which both methods read.
                        RefreshPresenterWindowSubThumbnail(page, snapPageIndex, fileFullPath);

                        string curpageFilePath = string.Empty;
                        string nextPageFilePath = string.Empty;

                        // Both paths start empty. If the snapshot page is neither the current
                        // page, the page after it, nor the next shown page, they stay empty, and
                        // the refresh below is skipped.
                        GetPageThumbFilePath(page, fileFullPath, ref curpageFilePath, ref nextPageFilePath);

                        RefreshPresenterWindowThumbnail(page, curpageFilePath, nextPageFilePath);

                        LogHelper.Log("Instance_OnSnapshotCompeleted  isCurPageSnapCompleted:"+ isCurPageSnapCompleted + ";fileCurPageIndex:"+ fileCurPageIndex+ ";snapPageIndex:"+ snapPageIndex);
                        // The next action step starts only from the current page's own snapshot. A
                        // null ReferActionData means no step has run yet, so EnterPage makes
                        // GetNextReferAction begin from the page's first action.
                        if (isCurPageSnapCompleted && fileCurPageIndex == snapPageIndex)
                        {
                            PresenterViewController ctrl = PresenterViewController.Instance;
                            if (ctrl.ReferActionData == null)
                            {
                                curPageActionState = CurNPageStateEnum.EnterPage;
                            }
                            
                            OnPageNextActionPlay(page);
                        }
                        LogHelper.Log("Completed! Instance_OnSnapshotCompeleted  isCurPageSnapCompleted:" + isCurPageSnapCompleted + ";IsOneKeyActionComplete:" + PlayActionControl.Instance.IsOneKeyActionComplete + ";curPageActionState:" + curPageActionState);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(
                        string.Format("Cls:PageViewshowControl func:Instance_OnSnapshotCompeleted Excetpion occured！info:{0} ", ex));
                }
            }
        }

        //响应快照服务的外部快照请求事件
        private void SnapshotHelper_SnapshotPageRequest(object sender, SnapshotPageRequestEventArgs e)
        {
            // Stays -1 when no file is open, and the >= 0 check below also rejects a negative
            // index from GetPageIndex.
            int snapPageIndex = -1;
            if (FileManager.Instance.CurrentFile != null)
            {
                snapPageIndex = FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, e.Page);
            }
            
            if (snapPageIndex >= 0)
            {
                if (curPageIndex - 1 == snapPageIndex && !ScreenEffectControl.Instance.IsBlackBackShow)
                {                  

                    if (!e.IsImmediately)
                    {
                        if (e.DelayTime > 0)
                        {
                            SnapshotHandler.SnapshotPageDelay(e.Page, e.DelayTime, true);
                        }
                        else
                        {
                            SnapshotHandler.SnapshotPageFullScreen(e.Page);
                        }
                    }
                    else
                    {
                        SnapshotHandler.SnapshotPageImmediately(e.Page, true);
                    }

                 
                }
                
            }
        }

        //动画相关临时处理

        /// <summary>
        /// 获取临时实际应操作的页面快照文件路径
        /// </summary>
        /// <param name="page">发生操作的页面</param>
        /// <param name="snapFilePath">实际下行页面文件路径</param>
        /// <param name="curpageFilePath">返回参数，当前页面缩略图路径</param>
        /// <param name="nextPageFilePath">返回参数，下行页面缩略图路径</param>
        private void GetPageThumbFilePath(PageInstance page, string snapFilePath, ref string curpageFilePath, ref string nextPageFilePath)
        {
            int snapPageIndex = FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, page) + 1;
            int targetIndex = PlaySwitch.Instance.GetNextShowPage(FileManager.Instance.CurrentFile.CurrentPageIndex, FileManager.Instance.CurrentFile) + 1;
            int fileCurPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex + 1;
            LogHelper.Log($"GetPageThumbFilePath CurrentPageIndex:{FileManager.Instance.CurrentFile.CurrentPageIndex}, targetIndex:{targetIndex}, fileCurPageIndex:{fileCurPageIndex}, snapPageIndex:{snapPageIndex}, pageCount:{FileManager.Instance.CurrentFile.PageCount}, refreshThumb:{refreshThumb}");
            // On the last page, only a snapshot of that page matters. The tail page shows the tail
            // image alone; otherwise the capture is current and the tail image is next.
            if (FileManager.Instance.CurrentFile.PageCount == fileCurPageIndex)
            {
                if (fileCurPageIndex == snapPageIndex)
                {
                    if (!File.Exists(tailFilePath))
                    {
                        SaveTailCacheImage();
                    }
                    if (PlayControl.Instance.IsTailPage)
                    {
                        curpageFilePath = tailFilePath;
                        nextPageFilePath = String.Empty;
                    }else
                    {
                        curpageFilePath = snapFilePath;
                        nextPageFilePath = tailFilePath;
                    }                          
                }
            }
            else
            {
                // A capture of the page right after the current one becomes the next slide, shown
                // beside the cached current image.
                if (fileCurPageIndex + 1 == snapPageIndex)
                {
                    curpageFilePath = thumbCacheFoderPath + "/image" + fileCurPageIndex.ToString() + ".png";
                    nextPageFilePath = snapFilePath;
                }
                else if (fileCurPageIndex == snapPageIndex)
                {
                    // targetIndex equal to the current page means PlaySwitch found no later page
                    // to show, so the tail image becomes the next slide.
                    if (fileCurPageIndex == targetIndex)
                    {
                        curpageFilePath = snapFilePath;
                        if (!File.Exists(tailFilePath))
                        {
                            SaveTailCacheImage();
                        }
                        nextPageFilePath = tailFilePath;
                    }
                    else
                    {
                        // For a current page marked not shown, the next slide is the following
                        // page's cached image, captured on demand when missing.
                        if (!page.IsShow)
                        {
                            if (fileCurPageIndex != FileManager.Instance.CurrentFile.PageCount)
                            {
                                nextPageFilePath = thumbCacheFoderPath + "/image" + (fileCurPageIndex + 1).ToString() + ".png";
                                if (!File.Exists(nextPageFilePath))
                                {
                                    // The zero-based index fileCurPageIndex names the page right
                                    // after the current one.
                                    PageInstance nextPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, fileCurPageIndex);
                                    SnapshotHandler.SnapshotPageFullScreen(nextPage);
                                }
                            }
                            else
                            {
                                if (!File.Exists(tailFilePath))
                                {
                                    SaveTailCacheImage();
                                }

                                nextPageFilePath = tailFilePath;
                            }
                        }
                        else
                        {
                            // A missing target image triggers a capture of it. If that capture
                            // completes through Instance_OnSnapshotCompeleted, it matches the
                            // targetIndex branch below and fills the next slide.
                            nextPageFilePath = thumbCacheFoderPath + "/image" + targetIndex.ToString() + ".png";

                            if (!File.Exists(nextPageFilePath))
                            {
                                PageInstance nextPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, targetIndex - 1);
                                SnapshotHandler.SnapshotPageFullScreen(nextPage);
                            }
                        }

                        curpageFilePath = snapFilePath;
                    }
                }
                else if (targetIndex == snapPageIndex)
                {
                    curpageFilePath = thumbCacheFoderPath + "/image" + fileCurPageIndex.ToString() + ".png";
                    nextPageFilePath = snapFilePath;
                }
            }
            LogHelper.Log("GetPageThumbFilePath snapPageIndex:" + snapPageIndex + ";fileCurPageIndex:" + fileCurPageIndex + ";IsOneKeyActionComplete:" + PlayActionControl.Instance.IsOneKeyActionComplete);

            // Current-page captures may be overridden by the one-key before-and-after pair.
            if (snapPageIndex == fileCurPageIndex)
            {
                GetNextActionThumbFilePath(page, snapFilePath, ref curpageFilePath, ref nextPageFilePath);
            }
        }

        /// <summary>
        /// Sets the next-slide title from the chosen next path. Then, if a one-key run is flagged
        /// complete and a reference action is stored, it reverts the actions after that reference
        /// action, removes the mask and reactivates the page root. It shows image{N}.png as the
        /// current slide and the new capture as the next slide, and finally clears the reference
        /// action, the one-key flag, the action state and isCurPageSnapCompleted.
        /// </summary>
        private void GetNextActionThumbFilePath(PageInstance page, string snapFilePath, ref string curpageFilePath, ref string nextPageFilePath)
        {
            SetNextPageTitleShow(page, nextPageFilePath);

            if (PlayActionControl.Instance.IsOneKeyActionComplete && PresenterViewController.Instance.ReferActionData != null)
            {
                int snapPageIndex = FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, page) + 1;
                PlayActionControl.Instance.RevertAfterWardsActions(PresenterViewController.Instance.ReferActionData);
                PlayOrCompleteOneGroupAction(false);

                
                curpageFilePath = thumbCacheFoderPath + "/image" + snapPageIndex.ToString() + ".png";
                nextPageFilePath = snapFilePath;

                LogHelper.Log("GetNextActionThumbFilePath ActionName:" + PresenterViewController.Instance.ReferActionData?.Action?.actionTemplateId + ";curpageFilePath:" + curpageFilePath+";nextPageFilePath:"+ nextPageFilePath);
                // The reset comes last because the revert and the log above still read
                // ReferActionData.
                PresenterViewController.Instance.ReferActionData = null;
                PlayActionControl.Instance.IsOneKeyActionComplete = false;
                curPageActionState = CurNPageStateEnum.None;
                isCurPageSnapCompleted = false;
            }
        }

        /// <summary>
        /// Pushes one page's image into the presenter's list of page thumbnails, using the 1-based
        /// page number and flagging pages that are not shown.
        /// </summary>
        private void RefreshPresenterWindowSubThumbnail(PageInstance page, int pageIndex, string filePath)
        {
            var canRefresh = true;
            if (!refreshThumb)
            {
                canRefresh = false;
            }

            //在执行一步动画时，并且一键动画设置为已执行，那么当前页面的上一页的缩略图
            if (page == FileManager.Instance.CurrentFile?.CurrentPage && PlayActionControl.Instance.IsOneKeyActionComplete)
            {
                canRefresh = false;
            }

            LogHelper.Log("RefreshPresenterWindowSubThumbnail canRefresh:" + canRefresh + ";pageIndex:" + pageIndex + ";filePath:" + filePath+ ";refreshThumb:"+ refreshThumb+ ";IsOneKeyActionComplete:"+ PlayActionControl.Instance.IsOneKeyActionComplete);
            if (canRefresh)
            {
                PresenterModeApi.Instance.SetPresenterSubThumbnail(PresenterViewController.Instance.HDCPresWnd, pageIndex, filePath, !page.IsShow, true);
            }           
        }

        /// <summary>
        /// Pushes the current and next slide images unless a rule blocks the push. A skipped push,
        /// whether because of refreshThumb or canRefresh, sets refreshThumb back to true. A shown
        /// black back or the PreRevertAction state also blocks the push but leaves refreshThumb
        /// unchanged.
        /// </summary>
        private void RefreshPresenterWindowThumbnail(PageInstance page, string curpageFilePath, string nextPageFilePath)
        {
            var snapPageIndex = FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, page) + 1;
              
            var fileCurPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex + 1;

            bool canRefresh = true;

            //一键动画执行完后，不应该刷新下一页的缩略图
            if (File.Exists(nextActionThumbPath) && snapPageIndex != fileCurPageIndex)
            {
                LogHelper.Log("RefreshPresenterWindowThumbnail can not SetPresenterThumbnail  snapPageIndex:" + snapPageIndex + ";fileCurPageIndex:" + fileCurPageIndex);
                canRefresh = false;
            }

            // File.Exists returns false for an empty string, so an unset path from
            // GetPageThumbFilePath also blocks the push.
            if (!File.Exists(curpageFilePath) || !File.Exists(nextPageFilePath))
            {
                LogHelper.Log($"RefreshPresenterWindowThumbnail FilePath is not exist！ CurpageFilePath:{curpageFilePath}, NextPageFilePath:{nextPageFilePath}");
                canRefresh = false;
            }

            LogHelper.Log($"RefreshPresenterWindowThumbnail refreshThumb:{refreshThumb}, canRefresh:{canRefresh}, CurpageFilePath:{curpageFilePath}, NextPageFilePath:{nextPageFilePath}");

            if (refreshThumb && canRefresh)
            {
                if (!ScreenEffectControl.Instance.IsBlackBackShow && curPageActionState != CurNPageStateEnum.PreRevertAction)
                {

                    // A current-page push uses the curPageIndex field and the page's played and
                    // total action counts; other pages push fileCurPageIndex with zero counts.
                    if (fileCurPageIndex == snapPageIndex)
                    {
                        //当前页面存在待执行的动画，那么不显示“下一步”字样
                        if (PlayActionControl.Instance.IsPageWithUnPlayAction(page) && !nextPageFilePath.Contains("NextPageThumb"))
                        {
                            nextPageFilePath = string.Empty;
                        }

                        int nextPlayedCompletedActionNum = PlayActionControl.Instance.GetPlayedCompletedActionNum(page);
                        int nextPageActionNum = PlayActionControl.Instance.GetPageActionNums(page);

                        LogHelper.Log(" RefreshPresenterWindowThumbnail curPageIndex:" + curPageIndex + ";playedActionNum:" + nextPlayedCompletedActionNum + ";pageActionNum:" + nextPageActionNum + ";curpageFilePath:" + curpageFilePath + ";nextPageFilePath:" + nextPageFilePath);
                        PresenterModeApi.Instance.SetPresenterThumbnail(PresenterViewController.Instance.HDCPresWnd, curPageIndex, nextPlayedCompletedActionNum, nextPageActionNum, curpageFilePath, nextPageFilePath, false);
                    }
                    else
                    {
                        LogHelper.Log("RefreshPresenterWindowThumbnail fileCurPageIndex:" + fileCurPageIndex + "curpageFilePath:" + curpageFilePath + "nextPageFilePath:" + nextPageFilePath);
                        PresenterModeApi.Instance.SetPresenterThumbnail(PresenterViewController.Instance.HDCPresWnd, fileCurPageIndex, 0, 0, curpageFilePath, nextPageFilePath, false);
                    }
                }
            }
            else
            {
                refreshThumb = true;
            }
        }

        /// <summary>
        /// Skipped while a one-key run is already flagged complete. PreRevertAction completes only
        /// the single previous action; any other state completes the whole list after the reference
        /// action. A new reference action is stored and the page is captured one frame later. That
        /// capture arrives with IsOneKeyActionComplete set, so it is saved as NextPageThumb.png and
        /// handled by GetNextActionThumbFilePath.
        /// </summary>
        private void OnPageNextActionPlay(PageInstance page)
        {
            LogHelper.Log("Func:OnPageNextActionPlay curPageActionState:" + CurPageActionState + ";IsOneKeyActionComplete:" + PlayActionControl.Instance.IsOneKeyActionComplete);
            if (page != null && !PlayActionControl.Instance.IsOneKeyActionComplete)
            {
                var playActionData = GetNextReferAction(page);
                if (playActionData != null)
                {
                    LogHelper.Log("OnPageNextActionPlay actionId:" + playActionData.Action.actionTemplateId + ";CurPageActionState:" + CurPageActionState);
                    if (CurPageActionState == CurNPageStateEnum.PreRevertAction)
                    {
                        PlayOrCompleteOneGroupAction(true);
                        PlayActionControl.Instance.IsOneKeyActionComplete = true;
                        PlayActionControl.Instance.CompeleteAction(playActionData);
                    }
                    else
                    {
                        CompleteOneListAction(page, playActionData);
                    }
                    if (playActionData != PresenterViewController.Instance.ReferActionData)
                    {
                        PresenterViewController.Instance.ReferActionData = playActionData;

                        //玩游戏看他人的动画效果，因为会发生截图现象，所以一键全部播放的话，需要延迟截图，不然会看不到效果
                        Task.CreateTask(DoSnapshotDelayFrame(page), true);
                    }
                }
            }
        }

        /// <summary>
        /// The yield return null gives up one frame before the capture, so the actions completed
        /// above can be drawn first.
        /// </summary>
        IEnumerator DoSnapshotDelayFrame(PageInstance page)
        {
            yield return null;
            SnapshotHandler.SnapshotPageFullScreen(page);
        }
      

        /// <summary>
        /// Returns null for a null page, for the None state, or when no action is found. EnterPage
        /// on a page without actions also resets the state to None, which stops further steps.
        /// </summary>
        private PlayActionData GetNextReferAction(PageInstance page)
        {
            PlayActionData playActionData = null;
            if (page != null)
            {
                switch (CurPageActionState)
                {
                    case CurNPageStateEnum.EnterPage:
                        playActionData = PlayActionControl.Instance.GetFirstActionInPage(page);
                        if (playActionData == null)
                        {
                            CurPageActionState = CurNPageStateEnum.None;
                        }
                        break;
                    case CurNPageStateEnum.NextPlayAction:
                        playActionData = PresenterViewController.Instance.ReferActionData;
                        break;
                    case CurNPageStateEnum.PreRevertAction:
                        playActionData = PlayActionControl.Instance.GetPrePlayActionInPage(page, PresenterViewController.Instance.ReferActionData);
                        break;
                }

                LogHelper.Log("$$GetNextReferAction After CurPageActionState:" + CurPageActionState);
              
            }

            return playActionData;
        }

        /// <summary>
        /// Completes every action that follows playActionData in a single call, after showing the
        /// mask and hiding the page root. The one-key flag is set and true returned only when that
        /// list is non-empty.
        /// </summary>
        private bool CompleteOneListAction(PageInstance page, PlayActionData playActionData)
        {
            bool isCompletedList = false;

            if (page != null && playActionData != null)
            {
                List<PlayActionData> actions = PlayActionControl.Instance.GetAfterwardsPlayActions(page, playActionData);
                LogHelper.Log("OnPageNextActionPlay AfterWardsActionCount:" + actions.Count);

                if (actions.Count > 0)
                {
                    PlayActionControl.Instance.IsOneKeyActionComplete = true;

                    LogHelper.Log("CompleteOneListAction listFirstActionName:" + actions[0].Action.actionTemplateId);
                    isCompletedList = true;
                    PlayOrCompleteOneGroupAction(true);
                    PlayActionControl.Instance.CompeleteAction(actions);
                }
            }

            return isCompletedList;
        }

        #region 素材路径

        

        /// <summary>
        /// Builds ApplicationData/productName/PresenterImageThumbCache, with an extra Editor
        /// subfolder when running in the editor. Because CreateCacheFloder empties the folder, this
        /// keeps editor runs and player runs from wiping each other's images.
        /// </summary>
        static string GetThumbImageCachePath()
        {
            string parentFolder = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Application.productName);

            string thumbCacheFoderPath = string.Empty;

            if (Application.isEditor)
            {
                thumbCacheFoderPath = parentFolder + "/PresenterImageThumbCache" + "/Editor";
            }
            else
            {
                thumbCacheFoderPath = parentFolder + "/PresenterImageThumbCache";
            }
            return thumbCacheFoderPath;
        }
        #endregion

        #region 专家模式截图

        //Snapshot the tail of PPT file  
        private void SaveTailCacheImage()
        {
            if (onSnapTailStartEvent != null)
            {
                onSnapTailStartEvent();
            }

            string tailFileName = "imageTail.png";

            // tailFilePath is rebuilt here with Path.Combine, replacing the value composed in
            // Init.
            tailFilePath = Path.Combine(thumbCacheFoderPath, $"{tailFileName}");

            if (!File.Exists(tailFilePath))
            {
                DlgPlayMode curDlg = UIManager.Instance.GetExistDlg<DlgPlayMode>();
                if (curDlg != null)
                {
                    var btnPlayOverTip = curDlg.gameObject.transform.FindDeepChild("BtnPlayOverTip", true);

                    if (btnPlayOverTip != null)
                    {
                        btnPlayOverTip.gameObject.SetActive(true);
                        curDlg.ResetPlayOverTipTextPos();
                        Texture2D image = SnapshotHandler.SnapshotUIImmediately(btnPlayOverTip.gameObject, true);                       
                        SaveCacheImage(image, ref tailFilePath, tailFileName);

                        btnPlayOverTip.gameObject.SetActive(false);
                    }
                }
            }

            if (onSnapTailCompletedEvent != null)
            {
                onSnapTailCompletedEvent();
            }
        }
           
        #endregion

        private bool CheckThumbImageCacheExist()
        {
            return Directory.Exists(thumbCacheFoderPath);
        }

        /// <summary>
        /// Always leaves an empty folder: an existing one is deleted with all its contents and then
        /// created again.
        /// </summary>
        private string CreateCacheFloder()
        {
            string thumbCacheFoderPath = GetThumbImageCachePath();

            if (!string.IsNullOrEmpty(thumbCacheFoderPath))
            {
                if (!Directory.Exists(thumbCacheFoderPath))
                {
                    var systemFile = Directory.CreateDirectory(thumbCacheFoderPath);
                }
                else
                {
                    Directory.Delete(thumbCacheFoderPath, true);

                    var systemFile = Directory.CreateDirectory(thumbCacheFoderPath);
                }
            }
            return thumbCacheFoderPath;
        }

        /// <summary>
        /// Deletes the cache folder recursively if it exists; the flow does nothing when Init never
        /// set the path.
        /// </summary>
        private void ReleaseCacheFloder()
        {
            if (CheckThumbImageCacheExist())
            {
                if (!string.IsNullOrEmpty(thumbCacheFoderPath))
                {
                    Directory.Delete(thumbCacheFoderPath, true);
                }
            }
        }

        /// <summary>
        /// The instance is created lazily on first access; the null check is repeated inside the
        /// lock so two threads cannot both construct it.
        /// </summary>
        private static PageViewShowControl _instace;
        private static readonly object locker = new object();

        public static PageViewShowControl Instance
        {
            get
            {
                if (_instace == null)
                {
                    lock (locker)
                    {
                        if (_instace == null)
                        {
                            _instace = new PageViewShowControl();
                        }
                    }
                }
                return _instace;
            }
        }

        /// <summary>
        /// With isStart true, it raises the start-mask event and deactivates the current page's
        /// root; with false, it raises the stop-mask event and reactivates the root. Exceptions
        /// from the handlers or the page are logged and not rethrown.
        /// </summary>
        public void PlayOrCompleteOneGroupAction(bool isStart)
        {
            try
            {
                if (isStart)
                {
                    onStartShowPageMaskEvent?.Invoke();
                }
                else
                {
                    onStopShowPageMaskEvent?.Invoke();
                }

                var page = FileManager.Instance.CurrentFile?.CurrentPage;
                if (page != null && FileManager.Instance != null && page.Root != null)
                {
                    page.Root.SetActive(!isStart);
                }                
            }
            catch (Exception ex)
            {
                LogHelper.LogError("Cls:PageViewShowControl func:PlayOrCompleteOneGroupAction ExceptionInfo:" +ex);
            }
        }

    }
}
