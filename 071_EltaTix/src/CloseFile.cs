/*
 * Closes open presentation files one at a time or as a batch, and asks the user whether to save
 * any file that FileManager reports as dirty. Each close first stops any pending open of the path
 * through OpenFile.StopOpen and then passes the file to FileManager.CloseFile. When the user
 * chooses to save, the close is deferred: a handler is subscribed to
 * FileManager.OnFileSaveCompeleted inside the save callback, and it removes itself on its first
 * call. The batch path takes one file per scheduled task from a shared list, and the static
 * listBatchCloseFiles field carries that list across the asynchronous save.
 */
using PriviZo.PPTFile;
using SylaTec;
using GalroRo;
using ND3DPPTCommon;
using System.Collections.Generic;
using System.Collections;
using PriviZo.Statistic;

namespace EltaTix
{
    class CloseFile
    {
        /// <summary>
        /// Looks the path up in FileManager. If no FileInstance exists for it, the open is still
        /// stopped and FileManager is asked to close by path, so a path without an instance is also
        /// cleared. A null or empty path does nothing.
        /// </summary>
        public static void Close(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                FileInstance _file = FileManager.Instance.GetFile(filePath);
                if (_file != null)
                {
                    Close(_file);
                }
                else
                {
                    OpenFile.StopOpen(filePath);
                    FileManager.Instance.CloseFile(filePath);
                }
            }
        }

        public static void Close(FileInstance file)
        {
            if (file != null)
            {
                // In SIMPLEPLAYER mode the dirty check and the dialog are skipped, and the file is
                // closed at once.
                if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
                {
                    OpenFile.StopOpen(file.FilePath);
                    FileManager.Instance.CloseFile(file);
                }
                else
                {
                    if (FileManager.Instance.GetFileIsDirty(file))
                    {
                        // The dialog takes three callbacks. The first stops the open and saves,
                        // and the file is closed later by the save-completed handler. The second
                        // closes without saving. The third only records a statistic and leaves the
                        // file open.
                        DlgAlertBox.Show(DlgAlertBox.AlertType.YesNoCancel, MultiLanguageDef.COMMON_NOTIFY, string.Format(MultiLanguageDef.STR_PPT_NOT_SAVE_TIP, file.FileName),
                            () => {
                                OpenFile.StopOpen(file.FilePath);
                                SaveFile.Save(file, () => {
                                    // Subscribing inside the save callback ties the close to the
                                    // next save-completed event rather than to the call to Save
                                    // itself.
                                    FileManager.Instance.OnFileSaveCompeleted += Instance_OnFileSaveCompeleted;
                                }, () => {  });
                                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_ConfirmSaveFile]);
                            },
                            () => {
                                OpenFile.StopOpen(file.FilePath);
                                FileManager.Instance.CloseFile(file);
                                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_NoSaveFile]);
                            },
                            () => {
                                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_CancelOperate]);
                            });
                    }
                    else
                    {
                        OpenFile.StopOpen(file.FilePath);
                        FileManager.Instance.CloseFile(file);
                    }
                }
            }
            
        }
        /// <summary>
        /// Unsubscribes first, so it handles a single save. The file in the event args is closed
        /// only when the save succeeded; otherwise it stays open.
        /// </summary>
        private static void Instance_OnFileSaveCompeleted(object sender, FileSavedEventArgs e)
        {
            FileManager.Instance.OnFileSaveCompeleted -= Instance_OnFileSaveCompeleted;

            if (e.Result)
            {
                FileManager.Instance.CloseFile(e.File);
            }
        }
        #region 批量关闭

        /// <summary>
        /// Holds the same list object that was passed to BatchClose, which DoBatchClose consumes
        /// from the front. The batch save handler reads it to continue, and setting it to null when
        /// the batch ends or is cancelled stops that continuation.
        /// </summary>
        static List<FileInstance> listBatchCloseFiles = null;
        /// <summary>
        /// 批量关闭
        /// </summary>
        /// <param name="listFiles">要关闭的列表</param>
        public static void BatchClose(List<FileInstance> listFiles)
        {
            // Cleared first, so a call with a null or empty list leaves no earlier batch to
            // resume.
            listBatchCloseFiles = null;

            if (listFiles != null && listFiles.Count > 0)
            {
                listBatchCloseFiles = listFiles;

                Task.CreateTask(DoBatchClose(listFiles), true);
            }
        }

        /// <summary>
        /// Removes the first file from the caller's list, so the list shrinks in place, and callers
        /// only schedule this when the list is non-empty. Example with [A, B, C]: A is clean, so it
        /// is closed and a new task runs with [B, C]. B is dirty, so the dialog shows. The first
        /// option saves B, and the handler continues with [C]. The third option nulls the field
        /// instead, and C stays in the list.
        /// </summary>
        static IEnumerator DoBatchClose(List<FileInstance> listFiles)
        {
            // Yields once before reading the list, so the file is taken when the task first
            // resumes rather than when it is scheduled.
            yield return null;

            FileInstance __file = listFiles[0];
            listFiles.RemoveAt(0);

            if (FileManager.Instance.GetFileIsDirty(__file))
            {
                DlgAlertBox.Show(DlgAlertBox.AlertType.YesNoCancel, MultiLanguageDef.COMMON_NOTIFY, string.Format(MultiLanguageDef.STR_PPT_NOT_SAVE_TIP, __file.FileName),
                    () => {
                        OpenFile.StopOpen(__file.FilePath);
                        SaveFile.Save(__file, () => {
                            FileManager.Instance.OnFileSaveCompeleted += Instance_OnBatchFileSaveCompeleted;
                        }, () => {  listBatchCloseFiles = null; });

                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_ConfirmSaveFile]);
                    },
                    () => {

                        OpenFile.StopOpen(__file.FilePath);
                        FileManager.Instance.CloseFile(__file);

                        DoBatchCloseNext(listFiles);

                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_NoSaveFile]);
                    },
                    () => {
                        listBatchCloseFiles = null;
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MenuPanel_StartMenu_CancelOperate]);
                    });
            }
            else
            {
                OpenFile.StopOpen(__file.FilePath);
                FileManager.Instance.CloseFile(__file);

                DoBatchCloseNext(listFiles);
            }
        }

        /// <summary>
        /// Unlike the single-file handler, this one moves on to the next file even when the save
        /// failed, and that file stays open.
        /// </summary>
        static void Instance_OnBatchFileSaveCompeleted(object sender, FileSavedEventArgs e)
        {
            FileManager.Instance.OnFileSaveCompeleted -= Instance_OnBatchFileSaveCompeleted;

            if (e.Result)
            {
                FileManager.Instance.CloseFile(e.File);

            }
            DoBatchCloseNext(listBatchCloseFiles);
        }

        /// <summary>
        /// Schedules the next step while files remain. An empty or null list clears the shared
        /// field, which ends the batch.
        /// </summary>
        static void DoBatchCloseNext(List<FileInstance> listFiles)
        {
            if (listFiles != null && listFiles.Count > 0)
            {

                Task.CreateTask(DoBatchClose(listFiles), true);
            }
            else
            {
                listBatchCloseFiles = null;
            }
        }
        #endregion

    }
}
