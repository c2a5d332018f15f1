/*
 * Saves open presentation files one at a time, either singly or as a batch that raises one
 * BatchSaveCompeleted event at its end. Save chooses between writing straight to the file's known
 * path and asking for a path through the save picker, and Save, SaveAs and the batches start each
 * write through LOParseManager.SaveStart. A batch is a chain of deferred tasks: each step takes
 * the first file off a queue, saves it if it is dirty, and waits for FileManager's
 * OnFileSaveCompeleted before scheduling the next step. The two completion handlers read the
 * static saveFileInfo, which each batch start replaces with a new object. DoSave and DoBackupSave
 * register every resource a page uses before writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using SylaTec.LO;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.Statistic;

namespace EltaTix
{
    public class SaveFile
    {
        /// <summary>
        /// Handlers are held through ND3DPPTCommon.WeakEvent, and every raise in this class passes
        /// a null sender, so handlers must read the outcome from BatchSaveFileArgs alone.
        /// </summary>
        private static ND3DPPTCommon.WeakEvent<EventHandler<BatchSaveFileArgs>> onBatchSaveCompeleted = new ND3DPPTCommon.WeakEvent<EventHandler<BatchSaveFileArgs>>();
        public static event EventHandler<BatchSaveFileArgs> BatchSaveCompeleted
        {
            add
            {
                onBatchSaveCompeleted.Add(value);
            }
            remove
            {
                onBatchSaveCompeleted.Remove(value);
            }
        }

        /// <summary>
        /// Batch state read by the two completion handlers. BatchSave and BatchSaveWithoutConfirm
        /// set it to a new object on each call, and the batch steps receive that same object as
        /// their parameter.
        /// </summary>
        private static BatchSaveFilesInfo saveFileInfo = null;

        /// <summary>
        /// listBatchSaveFiles is the queue of files still to visit and is the caller's own list, so
        /// RemoveAt(0) empties it as the batch runs. listDoSaveFiles collects the paths of saves
        /// reported as successful. saveFileTip is used as a format string whose argument 0 is the
        /// file name.
        /// </summary>
        private class BatchSaveFilesInfo
        {
            public List<FileInstance> listBatchSaveFiles = new List<FileInstance>();
            public string saveFileTip = string.Empty;
            public List<string> listDoSaveFiles = new List<string>();
        }

        #region 单文件保存

        /// <summary>
        /// Starts a save without waiting for it: every branch either schedules a task or opens a
        /// dialog, then returns. doSaveCallBacll runs just before the write starts, and
        /// cancelSaveCallBacl runs when the user backs out. If a save of the same file and path is
        /// already in progress, the method returns at once and neither callback runs.
        /// </summary>
        public static void Save(FileInstance file, Action doSaveCallBacll = null, Action cancelSaveCallBacl = null)
        {
            if (file != null)
            {
                if (LOSaveFactory.GetInstance(file.Data.Id).isSaving(file, file.FilePath))
                {
                    return;
                }

                if (!string.IsNullOrEmpty(file.FilePath))
                {
                    // A remembered path whose file no longer exists on disk is written to again at
                    // that same path, with no prompt.
                    if (!File.Exists(file.FilePath))
                    {
                        Task.CreateTask(DoSaveDelay(file, file.FilePath, doSaveCallBacll));
                        return;
                    }

                    // check is true when SaveFileCacheManager knows this path. An exception while
                    // asking is logged and leaves check false, which leads to the prompting
                    // branch.
                    bool check = false;
                    try
                    {
                        check = SaveFileCacheManager.Instance.ExistFile(file.FilePath);
                        SaveFileCacheManager.Instance.Release();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                    }

                    if (check)
                    {
                        // The callback runs here, so DoSaveDelay is given none. Batch callers
                        // subscribe a completion handler in it.
                        doSaveCallBacll?.Invoke();
                        Task.CreateTask(DoSaveDelay(file, file.FilePath, null));
                    }
                    else
                    {
                        // When the tip dialog is set to not prompt, or is already open, the path
                        // picker opens straight away instead of a second tip dialog.
                        if (DlgSaveFileTip.IsNoPrompt() || DlgSaveFileTip.hasOpen)
                        {
                            string fileFilter = "PPTX File(*.pptx)\0*.pptx\0";
                            Task.CreateTask(PickFilePathAndSave(fileFilter, file, doSaveCallBacll, cancelSaveCallBacl));
                        }
                        else
                        {
                            // The dialog only wires callbacks here. The picker opens from its save
                            // click, and its cancel click runs the caller's cancel callback
                            // directly.
                            DlgSaveFileTip dlgSaveFileTip = UIManager.Instance.Open<DlgSaveFileTip>();
                            dlgSaveFileTip.OnSaveClick += () =>
                            {
                                string fileFilter = "PPTX File(*.pptx)\0*.pptx\0";
                                Task.CreateTask(PickFilePathAndSave(fileFilter, file, doSaveCallBacll, cancelSaveCallBacl));
                            };
                            dlgSaveFileTip.OnCancelClick += cancelSaveCallBacl;
                        }
                    }
                }
                else
                {
                    // A file that has never been saved has no path, so the user must pick one.
                    string fileFilter = "PPTX File(*.pptx)\0*.pptx\0";
                    Task.CreateTask(PickFilePathAndSave(fileFilter, file, doSaveCallBacll, cancelSaveCallBacl));
                }
            }
        }

        /// <summary>
        /// Running doSaveAction before suspending lets a caller subscribe to save-completion events
        /// before SaveStart can report back. The batch steps use this to attach their completion
        /// handler.
        /// </summary>
        private static System.Collections.IEnumerator DoSaveDelay(FileInstance file, string filePath, Action doSaveAction)
        {
            doSaveAction?.Invoke();

            yield return null;

            LOParseManager.Instance.SaveStart(file, filePath);
        }

        /// <summary>
        /// 另存为
        /// </summary>
        /// <param name="file"></param>
        public static void SaveAs(FileInstance file)
        {
            if (file != null)
            {
                Task.CreateTask(DoSaveAs(file));
            }
        }

        /// <summary>
        /// The yield lets SaveAs return before the picker opens. No callbacks are passed, so
        /// cancelling the picker does nothing further.
        /// </summary>
        private static System.Collections.IEnumerator DoSaveAs(FileInstance file)
        {
            yield return null;
            if (file != null)
            {
                string fileFilter = "PPTX File(*.pptx)\0*.pptx\0";
                DoPickFilePathAndSave(fileFilter, file);
            }
        }

        #endregion 单文件保存

        #region 批量文件保存

        /// <summary>
        /// 批量文件保存，不带提示
        /// </summary>
        /// <param name="listFiles"></param>
        public static void BatchSaveWithoutConfirm(List<FileInstance> listFiles)
        {
            // A null or empty list still raises BatchSaveCompeleted at once, with Result
            // Compeleted and an empty SaveFiles list.
            if (listFiles != null && listFiles.Count > 0)
            {
                saveFileInfo = new BatchSaveFilesInfo();
                saveFileInfo.listBatchSaveFiles = listFiles;
                Task.CreateTask(DoBatchSaveWithoutConfirm(saveFileInfo));
            }
            else
            {
                BatchSaveFileArgs args = new BatchSaveFileArgs();
                onBatchSaveCompeleted.Raise(null, args);
                saveFileInfo = null;
            }
        }

        /// <summary>
        /// One step of the batch that asks no batch-level question: it takes the first file off the
        /// queue and saves it through Save if it has unsaved changes. Save may still show its own
        /// tip dialog or picker. A clean file goes straight to the next step.
        /// </summary>
        private static System.Collections.IEnumerator DoBatchSaveWithoutConfirm(BatchSaveFilesInfo saveFileInfo)
        {
            yield return null;

            if (saveFileInfo == null || saveFileInfo.listBatchSaveFiles == null || saveFileInfo.listBatchSaveFiles.Count == 0)
            {
                yield break;
            }

            // The file is removed before it is saved, so the queue shrinks by one per step; a
            // queue of three files takes three steps.
            FileInstance file = saveFileInfo.listBatchSaveFiles[0];
            saveFileInfo.listBatchSaveFiles.RemoveAt(0);
            var filePath = file.FilePath;

            // The do-save callback subscribes the completion handler just before the write starts,
            // and that handler drives the next step. The cancel callback ends the whole batch with
            // Result Cancel and reports no saved paths.
            if (FileManager.Instance.GetFileIsDirty(file))
            {
                Save(file, () =>
                {
                    FileManager.Instance.OnFileSaveCompeleted += Instance_OnFileSaveWithoutConfirmCompeleted;
                }, () =>
                {
                    BatchSaveFileArgs args = new BatchSaveFileArgs();
                    args.Result = BatchOperationResult.Cancel;
                    onBatchSaveCompeleted.Raise(null, args);
                    saveFileInfo = null;
                });
            }
            else
            {
                DoBatchSaveWithoutConfirmNext(saveFileInfo);
            }
        }


        /// <summary>
        /// Either schedules the next step or, once the queue is empty, raises the single completion
        /// event. Saved paths are copied without duplicates: a list of a.pptx, a.pptx, b.pptx is
        /// reported as a.pptx, b.pptx, and Result stays Compeleted.
        /// </summary>
        private static void DoBatchSaveWithoutConfirmNext(BatchSaveFilesInfo saveFileInfo)
        {
            // 没有文件可保存或无文件需要保存
            bool isNext = saveFileInfo != null && saveFileInfo.listBatchSaveFiles != null && saveFileInfo.listBatchSaveFiles.Count > 0;

            if (isNext)
            {
                Task.CreateTask(DoBatchSaveWithoutConfirm(saveFileInfo));
            }
            else
            {
                BatchSaveFileArgs args = new BatchSaveFileArgs();
                if (saveFileInfo != null && saveFileInfo.listDoSaveFiles != null && saveFileInfo.listDoSaveFiles.Count > 0)
                {
                    for (int i = 0; i < saveFileInfo.listDoSaveFiles.Count; i++)
                    {
                        if (!args.SaveFiles.Contains(saveFileInfo.listDoSaveFiles[i]))
                        {
                            args.SaveFiles.Add(saveFileInfo.listDoSaveFiles[i]);
                        }
                    }                    
                }                             
                onBatchSaveCompeleted.Raise(null, args);
                saveFileInfo = null;
            }
        }

        /// <summary>
        /// Unsubscribing first makes this handler fire for one save only, so each file adds at most
        /// one handler. A failed save still moves the batch on; its path is simply left out of the
        /// report.
        /// </summary>
        private static void Instance_OnFileSaveWithoutConfirmCompeleted(object sender, FileSavedEventArgs e)
        {
            FileManager.Instance.OnFileSaveCompeleted -= Instance_OnFileSaveWithoutConfirmCompeleted;

            if (e.Result == true)
            {
                if (saveFileInfo != null && !string.IsNullOrEmpty(e.FilePath))
                {
                    saveFileInfo.listDoSaveFiles.Add(e.FilePath);
                }
            }
            DoBatchSaveWithoutConfirmNext(saveFileInfo);
        }


        /// <summary>
        /// 批量文件保存
        /// </summary>
        /// <param name="listFiles"></param>
        public static void BatchSave(List<FileInstance> listFiles, string saveFileTip = "")
        {
            // Starts a batch in the same way as BatchSaveWithoutConfirm, but each dirty file is
            // confirmed in a dialog. An empty saveFileTip means the default not-saved message is
            // shown.
            if (listFiles != null && listFiles.Count > 0)
            {
                saveFileInfo = new BatchSaveFilesInfo();
                saveFileInfo.listBatchSaveFiles = listFiles;
                saveFileInfo.saveFileTip = saveFileTip;
                Task.CreateTask(DoBatchSave(saveFileInfo));
            }
            else
            {
                BatchSaveFileArgs args = new BatchSaveFileArgs();
                onBatchSaveCompeleted.Raise(null, args);
                saveFileInfo = null;
            }
        }

        /// <summary>
        /// Unlike the other batch step, this one does not check for an empty queue. It relies on
        /// BatchSave and DoBatchSaveNext scheduling it only when at least one file remains.
        /// </summary>
        private static System.Collections.IEnumerator DoBatchSave(BatchSaveFilesInfo saveFileInfo)
        {
            yield return null;

            FileInstance file = saveFileInfo.listBatchSaveFiles[0];
            saveFileInfo.listBatchSaveFiles.RemoveAt(0);

            string filePath = file.FilePath;
            if (FileManager.Instance.GetFileIsDirty(file))
            {
                string tip = MultiLanguageDef.STR_PPT_NOT_SAVE_TIP;
                if (!string.IsNullOrEmpty(saveFileInfo.saveFileTip))
                {
                    tip = saveFileInfo.saveFileTip;
                }

                // Yes saves the file, No skips it and moves on, and Cancel stops the batch with
                // Result Cancel. Each choice also records its own statistic event.
                DlgAlertBox.Show(DlgAlertBox.AlertType.YesNoCancel, MultiLanguageDef.COMMON_NOTIFY, string.Format(tip, file.FileName), () =>
                {
                    // A file with no path goes through the picker, where cancelling or choosing a
                    // name that does not end in .pptx ends the batch as cancelled. A file with a
                    // path is written in place, with the handler subscribed before SaveStart.
                    if (string.IsNullOrEmpty(filePath))
                    {
                        string fileFilter = "PPTX File(*.pptx)\0*.pptx\0";
                        DoPickFilePathAndSave(fileFilter, file, () =>
                        {
                            FileManager.Instance.OnFileSaveCompeleted += Instance_OnFileSaveCompeleted;
                        }, () =>
                        {
                            BatchSaveFileArgs args = new BatchSaveFileArgs();
                            args.Result = BatchOperationResult.Cancel;
                            onBatchSaveCompeleted.Raise(null, args);
                            saveFileInfo = null;
                        });
                    }
                    else
                    {
                        FileManager.Instance.OnFileSaveCompeleted += Instance_OnFileSaveCompeleted;
                        LOParseManager.Instance.SaveStart(file, filePath);
                    }

                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_ConfirmSaveFile]);
                }, () =>
                {
                    DoBatchSaveNext(saveFileInfo);

                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_NoSaveFile]);
                }, () =>
                {
                    BatchSaveFileArgs args = new BatchSaveFileArgs();
                    args.Result = BatchOperationResult.Cancel;
                    onBatchSaveCompeleted.Raise(null, args);
                    saveFileInfo = null;
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_CancelOperate]);
                });
            }
            else
            {
                DoBatchSaveNext(saveFileInfo);
            }
        }


        /// <summary>
        /// Works like the handler of the other batch, for the confirming batch. It reads the static
        /// saveFileInfo, which holds the same object that is passed along the batch steps.
        /// </summary>
        private static void Instance_OnFileSaveCompeleted(object sender, FileSavedEventArgs e)
        {
            FileManager.Instance.OnFileSaveCompeleted -= Instance_OnFileSaveCompeleted;

            if (e.Result == true)
            {
                if (saveFileInfo != null && !string.IsNullOrEmpty(e.FilePath))
                {
                    saveFileInfo.listDoSaveFiles.Add(e.FilePath);
                }
            }
            DoBatchSaveNext(saveFileInfo);
        }

        /// <summary>
        /// Ends in the same way as DoBatchSaveWithoutConfirmNext: it either schedules the next
        /// confirming step or raises one event carrying the saved paths without duplicates.
        /// </summary>
        private static void DoBatchSaveNext(BatchSaveFilesInfo saveFileInfo)
        {
            // 没有文件可保存或无文件需要保存
            bool isNext = saveFileInfo != null && saveFileInfo.listBatchSaveFiles != null && saveFileInfo.listBatchSaveFiles.Count > 0;

            if (isNext)
            {
                Task.CreateTask(DoBatchSave(saveFileInfo));
            }
            else
            {
                BatchSaveFileArgs args = new BatchSaveFileArgs();
                if (saveFileInfo != null && saveFileInfo.listDoSaveFiles != null && saveFileInfo.listDoSaveFiles.Count > 0)
                {
                    for (int i = 0; i < saveFileInfo.listDoSaveFiles.Count; i++)
                    {
                        if (!args.SaveFiles.Contains(saveFileInfo.listDoSaveFiles[i]))
                        {
                            args.SaveFiles.Add(saveFileInfo.listDoSaveFiles[i]);
                        }
                    }
                }
                saveFileInfo = null;
                onBatchSaveCompeleted.Raise(null, args);
            }
        }
        #endregion 批量文件保存

        #region 通用


        /// <summary>
        /// Suspends once so that the caller of Save returns before the picker opens.
        /// </summary>
        private static System.Collections.IEnumerator PickFilePathAndSave(string fileFilter, FileInstance file, Action doSaveCallBacll = null, Action cancelSaveCallBacl = null)
        {
            yield return null;

            DoPickFilePathAndSave(fileFilter, file, doSaveCallBacll, cancelSaveCallBacl);
        }

        /// <summary>
        /// Shows the save picker filled in with the file's name and a .pptx default. An empty
        /// result means the picker was dismissed, and the cancel callback runs.
        /// </summary>
        private static void DoPickFilePathAndSave(string fileFilter, FileInstance file, Action doSaveCallBack = null, Action cancelSaveCallBacl = null)
        {
            string filePath = FilePickerUtility.SaveFilePicker(fileFilter, file.FileName, ".pptx");
            if (!string.IsNullOrEmpty(filePath))
            {
                FileInstance fileInstanceTemp = FileManager.Instance.GetFile(filePath);
                // A path that belongs to a different open file is refused. Yes reopens the picker
                // with the same callbacks and the other choice runs the cancel callback, so this
                // repeats until a free path is chosen or the user gives up.
                if (fileInstanceTemp != null && fileInstanceTemp != file)
                {
                    DlgAlertBox.Show(DlgAlertBox.AlertType.YesCancel, MultiLanguageDef.COMMON_NOTIFY, string.Format(MultiLanguageDef.STR_PPT_SAVE_PATH_OPENED_TIP, "\"" + filePath + "\""), () =>
                   {
                       DoPickFilePathAndSave(fileFilter, file, doSaveCallBack, cancelSaveCallBacl);
                   }, null, () =>
                      {
                          if (cancelSaveCallBacl != null)
                          {
                              cancelSaveCallBacl();
                          }
                      });
                }
                else
                {
                    // Exceptions from the extension check, from the callback or from SaveStart are
                    // logged and not rethrown.
                    try
                    {
                        string extension = Path.GetExtension(filePath);
                        // Only .pptx targets start a save. For any other extension no save starts
                        // and the cancel callback runs instead.
                        if (".pptx".Equals(extension, StringComparison.OrdinalIgnoreCase))
                        {
                            if (doSaveCallBack != null)
                            {
                                doSaveCallBack();
                            }
                            LOParseManager.Instance.SaveStart(file, filePath);
                        }
                        else if (cancelSaveCallBacl != null)
                        {
                            cancelSaveCallBacl();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                    }
                }
            }
            else
            {
                if (cancelSaveCallBacl != null)
                {
                    cancelSaveCallBacl();
                }
            }
        }

        /// <summary>
        /// Registers every resource each page refers to with FileManager: the panorama, the scene
        /// image, the foreground decoration's resource, each action's sound and each item's
        /// ResFile. Then FileManager.Save writes to filePath directly, without LOParseManager. Each
        /// page's Data must be a PageData, since its fields are read without a null check.
        /// </summary>
        public static void DoSave(FileInstance file, string filePath)
        {
            for (int i = 0; i < file.PageCount; i++)
            {
                PageInstance page = FileManager.Instance.GetPage(file, i);
                PageData pageData = page.Data as PageData;

                // 增加全景图资源
                FileManager.Instance.AddRes(page, pageData.panoramaKey);

                // 增加图片背景资源
                FileManager.Instance.AddRes(page, pageData.imageScenePath);

                // 增加前景图
                Dictionary<string, object> parameters = ForegroundControl.ParseForegroundData(page);

                // The foreground resource is added only when the parsed parameters hold a non-null
                // Foreground entry, and that entry must be a
                // ForegroundComponent.ForegroundDecorationData.
                if (parameters != null && parameters.ContainsKey("Foreground") && parameters["Foreground"] != null)
                {
                    string resourceId = (parameters["Foreground"] as ForegroundComponent.ForegroundDecorationData).resourceId;

                    FileManager.Instance.AddRes(page, resourceId);
                }

                // 添加action音频资源
                if (pageData.ActionDatas != null)
                {
                    // Null actions and actions with no sound id are skipped.
                    for (int j = 0; j < pageData.ActionDatas.Count; j++)
                    {
                        PriviZo.ActionComponent.ActionData action = pageData.ActionDatas[j];
                        if (action != null && !string.IsNullOrEmpty(action.soundId))
                        {
                            FileManager.Instance.AddRes(page, action.soundId);
                        }
                    }
                }

                // 增加项目资源
                for (int j = 0; j < page.ListItems.Count; j++)
                {
                    BaseInstance item = page.ListItems[j];
                    FileManager.Instance.AddRes(item, item.Data.ResFile);
                }
            }

            FileManager.Instance.Save(file, filePath);
        }


        /// <summary>
        /// Registers the same resources as DoSave except the foreground resource. The write then
        /// goes through LOParseManager.SaveStart with its third argument set to true, instead of
        /// through FileManager.Save.
        /// </summary>
        public static void DoBackupSave(FileInstance file, string filePath)
        {
            for (int i = 0; i < file.PageCount; i++)
            {
                PageInstance page = FileManager.Instance.GetPage(file, i);
                PageData pageData = page.Data as PageData;

                // 增加全景图资源
                FileManager.Instance.AddRes(page, pageData.panoramaKey);

                // 增加图片背景资源
                FileManager.Instance.AddRes(page, pageData.imageScenePath);

                // 添加action音频资源
                if (pageData.ActionDatas != null)
                {
                    for (int j = 0; j < pageData.ActionDatas.Count; j++)
                    {
                        PriviZo.ActionComponent.ActionData action = pageData.ActionDatas[j];
                        if (action != null && !string.IsNullOrEmpty(action.soundId))
                        {
                            FileManager.Instance.AddRes(page, action.soundId);
                        }
                    }
                }

                // 增加项目资源
                for (int j = 0; j < page.ListItems.Count; j++)
                {
                    BaseInstance item = page.ListItems[j];
                    FileManager.Instance.AddRes(item, item.Data.ResFile);
                }
            }

            LOParseManager.Instance.SaveStart(file, filePath, true);
        }

        #endregion 通用
    }
}
