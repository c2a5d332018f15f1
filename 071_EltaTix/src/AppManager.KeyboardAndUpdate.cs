/*
 * Turns keyboard shortcuts into editing actions on the current file and page, and handles the
 * crash, launch and update callbacks for the application. In normal play mode
 * OnKeyboardEventListener tests each editing shortcut in a fixed order and runs only the first one
 * that matches. Page-navigation shortcuts are checked afterwards in every play mode, but they act
 * only in the Edit state. When an update package is ready, dirty files may first be batch-saved,
 * and the paths of open files are collected in listOpenFilesAfterUpdate and written to
 * AutoOpenFiles.Config in the roaming directory, where LoadOpenFilesAfterUpdate reads them back.
 * The update paths end in CoverUpdateFile, which hides the window, saves the settings, kills the
 * helper processes and then ends the current process.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using ND3DPPTCommon;
using PriviZo.API.PlatformUpdate;
using SylaTec;

using BaseData = PriviZo.DataProvider.BaseData;
using System;
using System.Text;
using System.Collections.Concurrent;
using PriviZo.InputEvent;
using PriviZo.Statistic;
using AIAssistantComponent;
using AIAssistant;
using PriviZo.Update;
using Autofac;

using SylaTec.LO;
using Timer = System.Timers.Timer;
namespace EltaTix
{
    public partial class AppManager : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser
    {        
        /// <summary>
        /// Compares the event against named shortcuts. The first if/else-if chain runs only in
        /// NORMALPLAY, so at most one editing action fires per event. The page-navigation chain
        /// below is separate, so it is also evaluated for the same event whether or not an editing
        /// shortcut matched. A null event is ignored.
        /// </summary>
        void OnKeyboardEventListener(PriviZo.InputEvent.KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo==null)
                return ;
            if(RunEnvironment.Instance.PlayModeType==PlayModeType.NORMALPLAY)
            {
                // Playback from the current page and the Shift+F5 statistic happen whenever this
                // shortcut matches. The state machine moves to Play only when a current file with
                // a current page exists.
                if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ShowCurrentPage,eventinfo))
                {
                    SylaTec.PlaySwitch.Instance.PlayFromCurrentPage();
                    if (GalroRo.FileManager.Instance.CurrentFile!=null&&GalroRo.FileManager.Instance.CurrentFile.CurrentPage!=null)
                        PPTStateManager.Instance.Transite(FSMStateEnum.Play);
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_ShiftF5]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Delete,eventinfo))
                {
                    // Delete needs an open file and page. When the AI manager reports a selection,
                    // only the removal alert opens and nothing is deleted here. That branch checks
                    // for a non-null selection list, not a non-empty one.
                    if(GalroRo.FileManager.Instance.CurrentFile!=null&&GalroRo.FileManager.Instance.CurrentFile.CurrentPage!=null)
                    {
                        List<BaseData.BaseInstance> selected = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
                        if (selected!=null && AIManager.Instance.IsSelected)
                        {
                            // 弹出框
                            UIManager.Instance.Open<DlgRemoveAIAlert>();
                        }
                        else if (selected != null && selected.Count > 0)
                        {
                            // OnDeleteItems is called with the same file, page and selection
                            // before FileManager.RemoveItem removes the items from the page.
                            DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItems(GalroRo.FileManager.Instance.CurrentFile, 
                            GalroRo.FileManager.Instance.CurrentFile.CurrentPage, selected);
                            GalroRo.FileManager.Instance.RemoveItem(GalroRo.FileManager.Instance.CurrentFile, 
                            GalroRo.FileManager.Instance.CurrentFile.CurrentPage, 
                            selected);
                        }
                    }
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SelectAll,eventinfo))
                {
                    if(GalroRo.FileManager.Instance.CurrentFile!=null&&GalroRo.FileManager.Instance.CurrentFile.CurrentPage!=null)
                    {
                        // Select-all does nothing on the tail page, but the Ctrl+A statistic below
                        // is still recorded.
                        if (!PlayControl.Instance.IsTailPage)
                        {
                            // The list is created only when the first item with a non-null Root is
                            // found, so on a page without such items it stays null and Select is
                            // skipped. For example, three items where one has a null Root give a
                            // list of two GameObjects.
                            List<GameObject> listSelectedItems = null;
                            for (var i = 0; i < GalroRo.FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count; i++)
                            {
                                BaseData.BaseInstance item = GalroRo.FileManager.Instance.CurrentFile.CurrentPage.GetItem(i);
                                if(item!=null&&item.Root!=null)
                                {
                                    if (listSelectedItems == null)
                                    {
                                        listSelectedItems = new List<GameObject>();
                                    }
                                    listSelectedItems.Add(item.Root);
                                }
                            }
                            if (listSelectedItems != null && listSelectedItems.Count > 0)
                            {
                                // This branch selects through BasicOperation.SelectionManager with
                                // scene GameObjects, while SelectOther below selects data
                                // instances through ItemSelection.
                                BasicOperation.SelectionManager.Instance.Select(listSelectedItems);
                            }
                        }
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_A_Object]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Copy,eventinfo))
                {
                    // When image-cut mode is active, Copy, Paste and Cut each first call
                    // ConfirmCut with CutOperateType.None, so the pending cut is confirmed before
                    // the clipboard operation runs.
                    if (DependencyInjection.Container.Resolve<ImageCutEditController>().IsImageCutMode)
                    {
                        DependencyInjection.Container.Resolve<ImageCutEditController>().ConfirmCut(ImageCutEditController.CutOperateType.None, true, false, false);
                    }
                    ClipboardCopy.Instance.CopyItems();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_C]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Paste,eventinfo))
                {
                    if (DependencyInjection.Container.Resolve<ImageCutEditController>().IsImageCutMode)
                    {
                        DependencyInjection.Container.Resolve<ImageCutEditController>().ConfirmCut(ImageCutEditController.CutOperateType.None, true, false, false);
                    }
                    PriviZo.Clipboard.ClipboardManager.Instance.InvokePaste();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_V]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Cut, eventinfo))
                {
                    if (DependencyInjection.Container.Resolve<ImageCutEditController>().IsImageCutMode)
                    {
                        DependencyInjection.Container.Resolve<ImageCutEditController>().ConfirmCut(ImageCutEditController.CutOperateType.None, true, false, false);
                    }
                    ClipboardCopy.Instance.CutItems();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_X]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Undo,eventinfo))
                {
                    // StartRecord and EndRecord enclose both the undo and its statistic event, so
                    // the recorded span covers both calls.
                    ProfilerLog.StartRecord("撤销");
                    PriviZo.UndoRedo.UndoRedoManager.Instance.Undo();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Z]);
                    ProfilerLog.EndRecord();

                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Redo,eventinfo))
                {
                    // Redo uses the same profiler pairing as Undo.
                    ProfilerLog.StartRecord("恢复");
                    PriviZo.UndoRedo.UndoRedoManager.Instance.Redo();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Y]);
                    ProfilerLog.EndRecord();
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Hyperlink,eventinfo))
                {
                    //Open-up HyperlinkMainAction widow
                    PriviZo.Hyperlink.IHyperlinkInstance hyperLinkItem = HyperLinkRule.Instance.GetHyperlinkInstance();
                    // The dialog opens only when a hyperlink instance is available and the module
                    // UI reports DlgHyperlinkMain as active. The second SetCurrentItem argument is
                    // true when the instance is a CharInfoHyperlinkHelper. The Ctrl+K statistic is
                    // recorded either way.
                    if (hyperLinkItem != null && SylaTec.ModuleUIManager.Instance.IsItemActive("DlgHyperlinkMain"))
                    {
                        DlgHyperlinkMain  dlgHyperlinkMain = UIManager.Instance.Open<DlgHyperlinkMain>();
                        dlgHyperlinkMain?.SetCurrentItem(hyperLinkItem,hyperLinkItem is CharInfoHyperlinkHelper);
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_K]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SelectOther, eventinfo))
                {
                    // With a selection, the next item is taken from the first selected item
                    // through GetNextItem. With no selection, it starts from GetStartItem. In both
                    // cases the result replaces the whole selection with that single item, and a
                    // null result leaves the selection unchanged.
                    List<BaseData.BaseInstance> _selected = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
                    if (_selected != null && _selected.Count > 0)
                    {
                        BaseData.BaseInstance item = _selected[0];
                        item = GetNextItem(item);
                        if (item != null)
                        {
                            DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().Select(new List<BaseData.BaseInstance> { item });
                        }
                    }
                    else
                    {
                        BaseData.BaseInstance item = GetStartItem();
                        if (item != null)
                        {
                            DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().Select(new List<BaseData.BaseInstance> { item });
                        }
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ResetItem, eventinfo))
                {
                    // Resets the positions of the selected items through ResetItemManager.
                    SylaTec.ResetItemManager.Instance.ResetSeletedItemsPosition();
                }
            }

            // Navigation sits outside the play-mode check but acts only in the Edit state with a
            // current file. The target is CurrentPageIndex plus or minus one. For example, on
            // index 4, next asks GetPage for 5. Nothing switches when GetPage returns null.
            if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.PageViewListNextPage, eventinfo))
            {
                if(SylaTec.PPTStateManager.Instance.CurState== SylaTec.FSMStateEnum.Edit)
                {
                    if(GalroRo.FileManager.Instance.CurrentFile!=null)
                    {
                        PriviZo.PPTPage.PageInstance page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile,
                            GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex + 1);

                        if(page!=null)
                        {
                            GalroRo.FileManager.Instance.SwitchCurrentPage(GalroRo.FileManager.Instance.CurrentFile, page);
                        }
                    }
                }
            }
            else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.PageViewListPrePage,eventinfo))
            {
                if(SylaTec.PPTStateManager.Instance.CurState== SylaTec.FSMStateEnum.Edit)
                {
                    if(GalroRo.FileManager.Instance.CurrentFile!=null)
                    {
                        PriviZo.PPTPage.PageInstance page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, 
                            GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex - 1);
                        if(page!=null)
                        {
                            GalroRo.FileManager.Instance.SwitchCurrentPage(GalroRo.FileManager.Instance.CurrentFile, page);

                        }

                    }
                }
            }
        }
        /// <summary>
        /// Records the crash statistic, logs the stack trace and releases the LO parser. It then
        /// unsubscribes itself, so a later crash event does not run this handler again. Outside the
        /// editor it posts InterfaceLoad to the launcher and opens the crash dialog with the stack
        /// trace and crash time. Failures while showing the dialog are logged rather than thrown
        /// out of the handler.
        /// </summary>
        private void Instance_OnApplicationCrash(object sender, CrashExceptionEventArgs e)
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Software_Crashes]);
            LogHelper.Log(string.Format("Application Crash \r\n{0}", e.StackTraceInfo),LogHelper.LogType.Info);

            SylaTec.LO.LOParseManager.Instance.DoRelease();

            CrashManager.Instance.OnApplicationCrash -= Instance_OnApplicationCrash;

            if (!isEditor)
            {
                PostMesToLanuch(LauncherPostMessageType.InterfaceLoad);
                LogHelper.Log(string.Format("ApplicationCrash show DlgCrashNotify UI begin"),LogHelper.LogType.Info);
                try
                {
                    DlgCrashNotify dlg = UIManager.Instance.Open<DlgCrashNotify>();
                    if (dlg != null && dlg != null)
                    {
                        dlg.SetCrashInfo(e.StackTraceInfo, e.CrashDateTime);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                }
                
                LogHelper.Log(string.Format("ApplicationCrash show DlgCrashNotify UI end"),LogHelper.LogType.Info);
            }
            else
            {
                LogHelper.Log(string.Format("ApplicationCrash at Editor enviromet"),LogHelper.LogType.Info);
            }
        }
        /// <summary>
        /// Opens the mask dialog when the update function starts.
        /// </summary>
        private void Instance_OnUpdateFunctionStart(object sender, EventArgs e)
        {
            LogHelper.Log(string.Format("UpdateFunctionStart show DlgMask"),LogHelper.LogType.Info);
            UIManager.Instance.Open<DlgMask>();
        }
        private void Instance_OnUpdateFunctionCompeleted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// This handler and the two that follow unpack the update event arguments and pass them to
        /// the private callbacks in the update region below.
        /// </summary>
        private void Instance_OnUpdateProcCallBack(object sender, UpdateProcCallBackEventArgs e)
        {
            OnUpdateProcFuncCallBack(e.Type, e.CoverConfirmData);
        }
        private void Instance_OnUpdateStatisticsCallBack(object sender, UpdateStatisticsCallBackEventArgs e)
        {
            LogHelper.Log(string.Format("Instance_OnUpdateStatisticsCallBack"),LogHelper.LogType.Info);
            OnUpdateStatisticsFuncCallBack(e.StatisticsData);
        }
        private void Instance_OnUpdateCheckCallBack(object sender, UpdateCheckCallBackEventArgs e)
        {
            LogHelper.Log(string.Format("Instance_OnUpdateCheckCallBack"),LogHelper.LogType.Info);
            OnUpdateCheckFuncCallBack(e.DetectResultData);
        }
        
        /// <summary>
        /// A launch callback ends the app at once through FastQuit.
        /// </summary>
        private void Instance_OnLaunchCallBack(object sender, LaunchCallBackEventArgs e)
        {
            FastQuit();
        }

        #region 升级相关
        /// <summary>
        /// Reacts to update-process stages. When the package has been fetched, _updateQuitFlag is
        /// set, and the code either covers the files at once or first saves dirty documents. A
        /// storage check result also covers at once. Other callback types are only logged.
        /// </summary>
        private void OnUpdateProcFuncCallBack(UpdateProcCallBackType callbackType, UpdateCoverConfirmData confirmData)
        {
            LogHelper.Log(string.Format("UpdateCallBack event arg type is {0}", callbackType),LogHelper.LogType.Info);
            if (callbackType == UpdateProcCallBackType.GET_UPDATE_PACKAGE_COPMPELE)
            {
                _updateQuitFlag = true;
                // A silent update returns right after setting the quit flag, without saving files
                // or covering.
                if (confirmData.lpcsUpdateType == "silence")
                {
                    return;
                }

                // Saving is offered only while the main window is visible; with a hidden window
                // the code goes straight to CoverUpdateFile.
                if (WindowsAPI.IsWindowVisible(MainWindowHandle))
                {
                    // flag stays true unless a batch save is started. In that case CoverUpdateFile
                    // is left to the save-completed handler, so it does not run twice.
                    bool flag = true;
                    if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
                    {
                        if (GalroRo.FileManager.Instance.FileCount > 0)
                        {
                            List<PriviZo.PPTFile.FileInstance> saveFiles = new List<PriviZo.PPTFile.FileInstance>();
                            // A clean file is remembered by its FilePath or, if that is empty, by
                            // the path PPTFileRecord holds for it. Dirty files go to saveFiles,
                            // and their paths are added only after saving succeeds. Example: A is
                            // dirty, B is clean with a path, and C is clean with no path and no
                            // record; the result is saveFiles = [A], the list holds B's path, and
                            // C is not remembered.
                            for (int i = 0; i < GalroRo.FileManager.Instance.FileCount; i++)
                            {
                                PriviZo.PPTFile.FileInstance file = GalroRo.FileManager.Instance.GetFile(i);
                                if (GalroRo.FileManager.Instance.GetFileIsDirty(file))
                                {
                                    saveFiles.Add(file);
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(file.FilePath))
                                    {
                                        AddOpenFilesAfterUpdate(file.FilePath);
                                    }
                                    else
                                    {
                                        if (PPTFileRecord.Instance.Contains(file))
                                        {
                                            string filepath = PPTFileRecord.Instance.GetFilePath(file);
                                            AddOpenFilesAfterUpdate(filepath);
                                        }
                                    }
                                }
                            }

                            if (saveFiles.Count > 0)
                            {
                                // The main window is shown and brought to the foreground before
                                // BatchSave prompts about the unsaved files.
                                WindowsAPI.ShowWindow(MainWindowHandle, 9);
                                WindowsAPI.SetForegroundWindow(MainWindowHandle);

                                flag = false;
                                // The handler is attached before BatchSave starts, and it detaches
                                // itself when it runs.
                                SaveFile.BatchSaveCompeleted += SaveFile_BatchSaveCompeleted_CoverUpdateFile;
                                SaveFile.BatchSave(saveFiles, MultiLanguageDef.STR_UPDATE_PPT_NOT_SAVE_TIP);
                            }
                            else
                            {
                                // With no dirty files, the reopen list is written now and
                                // CoverUpdateFile follows through flag.
                                SaveOpenFilesAfterUpdate();
                            }
                        }
                    }

                    if (flag)
                    {
                        CoverUpdateFile();
                    }

                }
                else
                {
                    CoverUpdateFile();
                }
            }
            else if (callbackType == UpdateProcCallBackType.CHECK_STORAGE_COMPELETE)
            {
                CoverUpdateFile();
            }
        }
        /// <summary>
        /// Turns the update module's numeric nEventType into a statistic key and records it with
        /// the event time under "BeginTime". Values 1 to 7 map to check, download begin and finish,
        /// cover begin and finish, cancel, and process close. Value 0 and any other value leave
        /// statisticKey at its initial value, and the map is still sent.
        /// </summary>
        private void OnUpdateStatisticsFuncCallBack(UpdateStatisticsData statisticsData)
        {
            string statisticKey = string.Empty;
            long updateTime = statisticsData.ullEventTime;
            LogHelper.Log(string.Format("OnUpdateStatisticsFuncCallBack nEventType is {0}", statisticsData.nEventType),LogHelper.LogType.Info);

            if (statisticsData.nEventType == 0)
            {
            }
            else if (statisticsData.nEventType == 1)
            {
                statisticKey = StatisticEventImpl.Instance.statisticData[StatisticEventType.Update_Check];
            }
            else if (statisticsData.nEventType == 2)
            {
                statisticKey = StatisticEventImpl.Instance.statisticData[StatisticEventType.Update_BeginDownload];
            }
            else if (statisticsData.nEventType == 3)
            {
                statisticKey = StatisticEventImpl.Instance.statisticData[StatisticEventType.Update_DownloadFinish];
            }
            else if (statisticsData.nEventType == 4)
            {
                statisticKey = StatisticEventImpl.Instance.statisticData[StatisticEventType.Update_BeginCover];
            }
            else if (statisticsData.nEventType == 5)
            {
                statisticKey = StatisticEventImpl.Instance.statisticData[StatisticEventType.Update_CoverFinish];
            }
            else if (statisticsData.nEventType == 6)
            {
                statisticKey = StatisticEventImpl.Instance.statisticData[StatisticEventType.Update_Cancel];
            }
            else if (statisticsData.nEventType == 7)
            {
                statisticKey = StatisticEventImpl.Instance.statisticData[StatisticEventType.Update_ProcessClose];
            }

            Dictionary<string, string> data = new Dictionary<string, string>();
            // The event time is sent as the decimal text of the long value; for example, 1234
            // becomes "1234".
            string sUpdateTime = updateTime.ToString();
            data.Add("BeginTime", sUpdateTime);
            StatisticManager.Instance.StatisticEventMap(statisticKey, data);
        }
        /// <summary>
        /// Acts only when an update is reported. "normal" shows update tips, "force" only sets
        /// _forceUpdateFlag, and "silence" only logs; any other type does nothing.
        /// </summary>
        private void OnUpdateCheckFuncCallBack(DetectResult detectResult)
        {
            if (detectResult.bHasUpdate == true)
            {
                LogHelper.Log("OnUpdateCheckFuncCallBack bHasUpdate",LogHelper.LogType.Info);
                if (detectResult.lpcsUpdateType == "normal")
                {
                    LogHelper.Log("detectResult.lpcsUpdateType == normal",LogHelper.LogType.Info);

                    // No tip is shown while a play-mode dialog exists.
                    DlgPlayMode dlgPlayMode = null;
                    dlgPlayMode = UIManager.Instance.GetExistDlg<DlgPlayMode>();
                    if (dlgPlayMode != null)
                    {
                        LogHelper.Log("detectResult dlgPlayMode != null",LogHelper.LogType.Info);
                        return;
                    }


                    try
                    {                        
                        // The UI work is queued onto the Unity main thread, as the log text in the
                        // lambda states. The try/catch covers only the queuing, not exceptions
                        // thrown when the lambda runs later.
                        Loom.QueueOnMainThread(() =>
                        {
                            LogHelper.Log("回到unity线程继续运行",LogHelper.LogType.Info);
                            if (SylaTec.PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Edit)
                            {
                                LogHelper.Log("PPTStateManager.Instance.CurState == FSMStateEnum.Edit Open UIUpdateTipPanel",LogHelper.LogType.Info);
                                // In the Edit state the tip panel opens and a timer starts.
                                // AutoReset false makes it fire once, 5000 ms later, and call
                                // tCloseTip_Elapsed.
                                _updateTipPanel = UIManager.Instance.Open<UIUpdateTipPanel>();
                                tCloseTip =new Timer();
                                tCloseTip.AutoReset = false;
                                tCloseTip.Enabled = true;
                                tCloseTip.Interval = 5000;
                                tCloseTip.Elapsed += tCloseTip_Elapsed;
                                tCloseTip.Start();
                            }

                            // The main dialog's update tip is shown whether or not the editor is
                            // in the Edit state.
                            DlgMain dlgMain = null;
                            dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
                            if (dlgMain != null)
                            {
                                dlgMain.showHideUpdateTip(true);
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                }
                else if (detectResult.lpcsUpdateType == "force")
                {
                    Debug.Log("detectResult.lpcsUpdateType == force");
                    _forceUpdateFlag = true;
                }
                else if (detectResult.lpcsUpdateType == "silence")
                {
                    Debug.Log("detectResult.lpcsUpdateType == silence");
                }
            }
        }

        /// <summary>
        /// Detaches itself first, so it handles one batch save only. When the result is Compeleted,
        /// the saved files' paths join the reopen list, the list is written, and the update is
        /// covered. For any other result no cover happens. The in-memory list is cleared in both
        /// cases, after it has been written.
        /// </summary>
        void SaveFile_BatchSaveCompeleted_CoverUpdateFile(object sender, BatchSaveFileArgs e)
        {
            SaveFile.BatchSaveCompeleted -= SaveFile_BatchSaveCompeleted_CoverUpdateFile;
            if (e.Result == BatchOperationResult.Compeleted)
            {
                if (e.SaveFiles != null && e.SaveFiles.Count > 0)
                {
                    for (int i = 0; i < e.SaveFiles.Count; i++)
                    {
                        AddOpenFilesAfterUpdate(e.SaveFiles[i]);
                    }
                }
                SaveOpenFilesAfterUpdate();
                CoverUpdateFile();
            }

            ClearOpenFilesAfterUpdate();
        }

        /// <summary>
        /// Starts the update hand-off and ends this process. Because the process kills itself at
        /// the end, every step that must persist or notify has to come before that.
        /// </summary>
        void CoverUpdateFile()
        {
            // Passing SW_HIDE to ShowWindow hides the main window so the user does not see it while the
            // app shuts down for the update. This is skipped in the editor and on Android, where
            // the Windows handle does not apply.
            if (!Application.isEditor && !PlatformUtility.IsAndroid)
            {
                WindowsAPI.ShowWindow(MainWindowHandle, SHOW_WND_CMD.SW_HIDE);
            }

            // IsUpdateStart is written to the config file before shutdown so the flag survives the
            // process ending.
            PublicSettingManager.Instance.PublicSettingModel.IsUpdateStart = true;
            PublicSettingManager.Instance.SaveConfigToFile();
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Update_Exit]);

            // The shutdown runs on the main thread. OnApplicationQuit runs first, in every
            // environment. Outside the editor the listed helper processes are then killed, the LO
            // parser is released, the update command is sent, and the current process closes its
            // window and kills itself.
            Loom.QueueOnMainThread(() =>
            {
                OnApplicationQuit();

                if (!Application.isEditor)
                {
                    try
                    {
                        List<string> processExceptLauncher = new List<string>()
                        {
                            "ndnode",
                            "QuariVikClients",
                            "3DCefClients",
                            "NDVLCPlayer",
                            "NatureLanProcess",
                            "LoSdkServer",
                            "python",
                            "soffice",
                            "soffice",
                            "PPTMonitor",
                            "PPTServices",
                            "launcher"
                        };

                        // Each running process with each listed name is killed, from the last
                        // index down. An exception for one name skips its remaining processes but
                        // not the names after it, because the inner try wraps a single name.
                        for (int i = 0; i < processExceptLauncher.Count; i++)
                        {
                            try
                            {
                                string name = processExceptLauncher[i];
                                System.Diagnostics.Process[] rocesses = System.Diagnostics.Process.GetProcessesByName(name);
                                if (rocesses != null && rocesses.Length > 0)
                                {
                                    for (int j = rocesses.Length - 1; j >= 0; j--)
                                    {
                                        if (rocesses[j] != null)
                                        {
                                            LogHelper.Log(string.Format("UpdateModule CoverUpdateFile kill process {0}", name),LogHelper.LogType.Info);
                                            rocesses[j].Kill();
                                        }
                                    }
                                }
                                else
                                {
                                    LogHelper.Log(string.Format("UpdateModule CoverUpdateFile process {0} not found", name),LogHelper.LogType.Info);
                                }
                            }
                            catch (System.Exception e)
                            {
                                LogHelper.LogError(e);
                            }

                        }

                        SylaTec.LO.LOParseManager.Instance.DoRelease(true);
                        
                        // SendCommand must come before the current process is killed, since no
                        // code after Kill runs.
                        PriviZo.Update.UpdateManager.Instance.SendCommand();

                        System.Diagnostics.Process curProcess = System.Diagnostics.Process.GetCurrentProcess();
                        if (curProcess != null)
                        {
                            // CloseMainWindow only asks the window to close, so Kill follows to
                            // make sure the process ends.
                            curProcess.CloseMainWindow();
                            
                            curProcess.Kill();
                        }
                    }
                    catch (System.Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                }
            });
        }
        /// <summary>
        /// Adds a non-empty path once and creates the list on first use. Example: adding "a", then
        /// "a", then "" leaves ["a"].
        /// </summary>
        void AddOpenFilesAfterUpdate(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                if (listOpenFilesAfterUpdate == null)
                {
                    listOpenFilesAfterUpdate = new List<string>();
                }
                if (!listOpenFilesAfterUpdate.Contains(filePath))
                    listOpenFilesAfterUpdate.Add(filePath);
            }
        }

        /// <summary>
        /// Clears the list and sets it to null, so the next AddOpenFilesAfterUpdate starts a new
        /// list.
        /// </summary>
        void ClearOpenFilesAfterUpdate()
        {
            if (listOpenFilesAfterUpdate != null)
            {
                listOpenFilesAfterUpdate.Clear();
                listOpenFilesAfterUpdate = null;
            }
        }

        /// <summary>
        /// Joins the paths with CRLF and no trailing line break, so ["a","b"] is written as
        /// "a\r\nb". A null or empty list writes nothing and leaves any existing file as it is.
        /// Write errors are logged, not thrown.
        /// </summary>
        void SaveOpenFilesAfterUpdate()
        {
            if (listOpenFilesAfterUpdate != null && listOpenFilesAfterUpdate.Count > 0)
            {
                try
                {
                    string configPath = Path.Combine(roamingDirctory, "AutoOpenFiles.Config");
                    StringBuilder stringBuilder = new StringBuilder();
                    for (int i = 0; i < listOpenFilesAfterUpdate.Count; i++)
                    {
                        stringBuilder.Append(listOpenFilesAfterUpdate[i]);
                        if (i < listOpenFilesAfterUpdate.Count - 1)
                        {
                            stringBuilder.Append("\r\n");
                        }
                    }

                    File.WriteAllText(configPath, stringBuilder.ToString());
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Reads the file written by SaveOpenFilesAfterUpdate, one path per line, and drops blank
        /// lines and duplicates. It returns null when the file is missing or has no lines, or when
        /// reading throws. A file with only blank lines gives an empty list.
        /// </summary>
        List<string> LoadOpenFilesAfterUpdate()
        {
            List<string> filePathList = null;
            try
            {
                string configPath = Path.Combine(roamingDirctory, "AutoOpenFiles.Config");
                if (File.Exists(configPath))
                {
                    string[] filePaths = File.ReadAllLines(configPath);
                    if (filePaths != null && filePaths.Length > 0)
                    {
                        filePathList = new List<string>();
                        for (int i = 0; i < filePaths.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(filePaths[i]))
                            {
                                if (!filePathList.Contains(filePaths[i]))
                                {
                                    filePathList.Add(filePaths[i]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }
            return filePathList;
        }
        #endregion

        /// <summary>
        /// Applies a track or template change to a page. It stores the new track index, then calls
        /// SetPPTAndTemplate with the page's index and either Track or Page, depending on
        /// SceneTrackChanged, and finally rescales the page root. Exceptions are logged at Info
        /// level instead of being passed on.
        /// </summary>
        void Instance_OnPageTrackChanged(object sender,SylaTec.SceneTrackChangedEvent e)
        {
            try
            {
                PriviZo.PPTPage.PageInstance page = e.Target;
                if (page != null && GalroRo.FileManager.Instance.CurrentFile != null) 
                { 
                    page.TrackIndex = e.SceneTrackIndex;
                    //切换ppt轨道或者模版
                    PriviZo.PPTSceneModule.SceneTrack target = e.SceneTrack;
                    if (e.SceneTrackChanged)
                    {
                        TemplateController.Instance.SetPPTAndTemplate(page.Root, target, GalroRo.FileManager.Instance.CurrentFile.GetPageIndex(page), PageChangeTrackType.Track);
                    }
                    else
                    {
                        TemplateController.Instance.SetPPTAndTemplate(page.Root, target, GalroRo.FileManager.Instance.CurrentFile.GetPageIndex(page), PageChangeTrackType.Page);
                    }

                    if (page.Root != null)
                    {
                        if (page.Root != null)
                        {
                            //更新编辑区缩放
                            page.Root.transform.localScale *= page.DisplayTemplatePageSizeValue;
                        }
                    }
                }

            }
            catch(System.Exception ex)
            {
                global::LogHelper.Log("Instance_OnPageTrackChanged info:" + ex,LogHelper.LogType.Info);
            }
                
        }

        /// <summary>
        /// Passes a null starting controller and the hyperlink data to HyperLinkRule and returns
        /// the controller it gives back.
        /// </summary>
        PriviZo.Hyperlink.IHyperlinkController Instance_OnGetHyperlinkControllerEvent(PriviZo.Hyperlink.IHyperlinkData hyperlinkData)
        {
            PriviZo.Hyperlink.IHyperlinkController controller = null;

            controller = HyperLinkRule.Instance.Instance_OnGetHyperlinkControllerEvent(controller,hyperlinkData);

            return controller;
        }
    }

}
