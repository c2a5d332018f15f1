using SylaTec;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

using UnityEngine;
using UnityEngine.UI;

using Newtonsoft.Json.Linq;
using EltaTix;
using EltaTix.CursorSystem;
using PriviZo.UndoRedo;
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.DynamicNumber;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using SylaTec.LO;
using GalroRo;
#if !UNITY_ANDROID
#endif

namespace EltaTix
{
    public partial class AppManager : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser
    {
        private bool OnTerminateCloseApplication()
        {
            bool ret = true;

            //transitive =>quit
            if (!Application.isEditor)
            {
                if (PPTStateManager.Instance.CurState == FSMStateEnum.None)
                {


                    bool bQuit = true;

                            bool shouldSave = false;

                            List<FileInstance> saveFileList = new List<FileInstance>();

                            if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
                            {
                                if (FileManager.Instance.FileCount > 0)
                                {
                                    for (int i = 0; i < FileManager.Instance.FileCount; i++)
                                    {
                                        FileInstance file = FileManager.Instance.GetFile(i);
                                        if (FileManager.Instance.GetFileIsDirty(file))
                                        {
                                            saveFileList.Add(file);
                                            shouldSave = true;
                                        }
                                    }

                                    if (shouldSave)
                                    {
                                        if (!Application.isFocused)
                                        {
                                            WindowController.Instance.SetTopWindow();
                                        }

                                        SaveFile.BatchSaveCompeleted += SaveFile_BatchSaveCompeleted;

                                        SaveFile.BatchSave(saveFileList, "");


                                        ret = false;
                                        bQuit = false;

                                    }
                                }

                            }

                            if (bQuit)
                            {
                                FastQuit();
                            }
                }
                else
                {
                    PPTStateManager.Instance.Transite(FSMStateEnum.None);
                    ret = false;
                }


            }

            return ret;
        }

        private void SaveFile_BatchSaveCompeleted(object sender, BatchSaveFileArgs e)
        {
            SaveFile.BatchSaveCompeleted -= SaveFile_BatchSaveCompeleted;

            if (e.Result == BatchOperationResult.Compeleted)
            {
                FastQuit();
            }
        }

        private void FastQuit()
        {
            global::LogHelper.Log("FastQuit", global::LogHelper.LogType.Info);

            if (!Application.isEditor)
            {
                if (!PlatformUtility.IsAndroid)
                {
                    WindowsAPI.ShowWindow(MainWindowHandle, SHOW_WND_CMD.SW_HIDE);
                }

                
                OnApplicationQuit();
            }
            Application.Quit();


        }

        private bool OnWinWindowCursurChange(int cursorId)
        {
            if (cursorId == WindowsAPI.IDC_ARROW)
            {
                CursorManager.Enqueue(new CursorInfo() { cursorStyle = CursorStyle.Arrow, priority = -1 });

                return true;
            }

            return false;
        }

        private void Show3DTextMessage(PriviZo.FlyingText3D.Log.LogType logType, string msg)
        {
            switch (logType)
            {
                case PriviZo.FlyingText3D.Log.LogType.Info:
                    global::LogHelper.Log(msg, global::LogHelper.LogType.Info);
                    break;

                case PriviZo.FlyingText3D.Log.LogType.Warning:
                    global::LogHelper.Log(msg, global::LogHelper.LogType.Warning);
                    break;

                case PriviZo.FlyingText3D.Log.LogType.Debug:
                    global::LogHelper.Log(msg, global::LogHelper.LogType.Info);
                    break;
            }


        }

        /// <summary>
        /// 注册文件和撤销重做的管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnFileAdd(object sender, FileAddEventArgs e)
        {
            if (e?.File != null)
            {
                if(!string.IsNullOrEmpty(e.File?.SceneThemeId))
                {
                    e.File.SceneThemeId = null;
                }

                UndoRedoStack undoRedoStack = new UndoRedoStack();
                UndoRedoManager.Instance.SetStackMappingObject(e.File, undoRedoStack);

                FileOpeningCache.Instance.Remove(e.File.FilePath);
            }
        }

        private void Instance_OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            if (e.File != null)
            {
                FileOpeningCache.Instance.Remove(e.File.FilePath);
                FileSceneRecord.Instance.Remove(e.File);
            }
            FileOperationRecord.Instance.Remove(e.File);


            string filePath = PPTFileRecord.Instance.GetFilePath(e.File);
            
            FileOpeningCache.Instance.Remove(filePath);
            PPTFileRecord.Instance.Remove(e.File);

            PriviZo.UndoRedo.UndoRedoManager.Instance.ClearOperation();
            PriviZo.UndoRedo.UndoRedoManager.Instance.ClearStackMappingObjectByMappingObject(e.File);

            if (FileOpeningCache.Instance.GetOpeningFileCount() == 0)
            {
                CloseOpenFileLongTimeCheck();
            }
        }

        private void Instance_OnFileCloseProgressChanged(object sender, FileCloseProgressEventArgs e)
        {

        }

        private void Instance_OnFileCloseStart(object sender, FileCloseEventArgs e)
        {
            LOParseManager.Instance.StopParse(e.File);
            BasicOperation.SelectionManager.Instance.ClearSelection();

            ResFactorySync.Instance.ClearResSpot(e.File);

            if (fileDefault == e.File)
            {
                fileDefault = null;
            }

            

        }

        private void Instance_OnFileSaveCompeleted(object sender, FileSavedEventArgs e)
        {
            if (!e.Result)
            {
                string msg = MultiLanguageDef.STR_PPT_SAVE_FAILED_UNKNOWN;
                msg = msg.Replace("\\n", "\n");
                DlgAlertBox.Show(DlgAlertBox.AlertType.Yes, MultiLanguageDef.COMMON_NOTIFY, msg);
            }
            else
            {
                PPTFileRecord.Instance.Remove(e.File);

                if (Is2DPPTPath(e.FilePath))
                {
                    PPTFileRecord.Instance.Add(e.File, e.FilePath);
                }

                int undoCount = PriviZo.UndoRedo.UndoRedoManager.Instance.GetMappingObjectUndoCount(e.File);
                FileOperationRecord.Instance.Add(e.File, undoCount);

                FileSceneRecord.Instance.Add(e.File, PPTSceneController.Instance.GetDefaultSceneDataGuid());



            }

        }

        private void Instance_OnFileSaveProgressChanged(object sender, FileSaveProgressEventArgs e)
        {

        }

        private void Instance_OnFileSaveStart(object sender, FileSaveStartEventArgs e)
        {
            if (fileDefault == e.File)
            {
                fileDefault = null;
            }

            {

                string defaultSceneId = PPTSceneController.Instance.GetDefaultSceneID();
                e.File.SceneThemeId = defaultSceneId;
            }



        }


        private void Instance_OnFileOpenCancel(object sender, FileOpenCancelEventArgs e)
        {
            if (FileOpeningCache.Instance.GetOpeningFileCount() == 0)
            {
                CloseOpenFileLongTimeCheck();
            }
        }

        private void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            FileOpeningCache.Instance.Remove(e.FilePath);

            if (e.Result)
            {
                if (e.File.PageCount <= 0 && !string.IsNullOrEmpty(e.File.FilePath))
                {
                        DlgToast.ShowToast(MultiLanguageDef.Toast_PageNoContent);
                        FileManager.Instance.CreateBlankPage(e.File);
                }

                FileSceneRecord.Instance.Add(e.File, PPTSceneController.Instance.GetDefaultSceneDataGuid());
            }
            else
            {
                if (e.File == null)
                {
                    //打开文件失败,新建当前文档
                    FileManager.Instance.Create(true);
                }
                else if (e.File.PageCount <= 0)
                {
                    // 解析失败, 仍需创建空白页
                    FileManager.Instance.CreateBlankPage(e.File);
                }
                DlgAlertBox.Show(DlgAlertBox.AlertType.Yes, MultiLanguageDef.COMMON_NOTIFY, MultiLanguageDef.OPEN_FILE_ERROR);
            }



            CloseOpenFileLongTimeCheck();
        }

        private void CheckPPTXContent(string fileId)
        {
            FileInstance file = FileManager.Instance.GetFileById(fileId);
            if (file != null && file.PageCount <= 0)
            {
                DlgToast.ShowToast(MultiLanguageDef.Toast_PageNoContent);
                FileManager.Instance.CreateBlankPage(file);
            }
        }

        private void Instance_OnFileOpenProgressChanged(object sender, FileOpenProgressEventArgs e)
        {

        }

        private void Instance_OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
            if (Is2DPPTPath(e.FilePath))
            {
                PPTFileRecord.Instance.Add(e.File, e.FilePath);
            }

            //当有双击打开ppt的时候,不会关闭预览状态
            if (_launcher.CommandsParser.IsOpenWithPlayMode || _launcher.LauncherDataHandler.IsOpenWithPlayMode)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.Root != null)
                {
                    FileManager.Instance.CurrentFile.Root.SetActive(false);
                }
                FileManager.Instance.SwitchCurrentFile(null);
                PPTStateManager.Instance.Transite(FSMStateEnum.Play);
                WindowsAPI.SetFocus(MainWindowHandle);
                _launcher.CommandsParser.IsOpenWithPlayMode = false;
                _launcher.LauncherDataHandler.IsOpenWithPlayMode = false;
            }

            if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
            {
                if (!EditControl.Instance.isEnterEdit)
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.Root != null)
                    {
                        FileManager.Instance.CurrentFile.Root.SetActive(false);
                    }
                    FileManager.Instance.SwitchCurrentFile(null);
                    PPTStateManager.Instance.Transite(FSMStateEnum.Play);
                    WindowsAPI.SetFocus(MainWindowHandle);
                }
            }



            if (fileDefault != null)
            {
                if (!FileManager.Instance.GetFileIsDirty(fileDefault))
                {

                    FileManager.Instance.CloseFile(fileDefault);
                }


            }

            OpenFileLongTimeCheck();

        }

        //signal when opening file long time and show toast
        private void CloseOpenFileLongTimeCheck()
        {
            if (coroutineOpenFileLongTimeCheck != null)
            {
                StopCoroutine(coroutineOpenFileLongTimeCheck);
                coroutineOpenFileLongTimeCheck = null;
            }
        }
        private void OpenFileLongTimeCheck()
        {

            if (coroutineOpenFileLongTimeCheck == null)
            {
                coroutineOpenFileLongTimeCheck = StartCoroutine(DoFileLongTimeCheck());
            }
        }
        private IEnumerator DoFileLongTimeCheck()
        {

            float timeSpan = 0f;
            float timeTotal = 3f;
            yield return null;
            while (timeSpan < timeTotal)
            {
                timeSpan = timeSpan + Time.deltaTime;
                yield return null;
            }
            DlgToast.ShowToast(MultiLanguageDef.Common_WorkHard_Loading);

            timeSpan = 0f;
            timeTotal = 20f;
            int count = 0;
            int countTotal = 10;
            while (count < countTotal)
            {
                while (timeSpan < timeTotal)
                {
                    timeSpan = timeSpan + Time.deltaTime;
                    yield return null;
                }
                DlgToast.ShowToast(MultiLanguageDef.Common_WorkHard_Loading);
                timeSpan = 0f;
                ++count;
            }
            coroutineOpenFileLongTimeCheck = null;
        }

        private void Instance_OnFileCreateStart(object sender, EventArgs e)
        {
        }

        private void Instance_OnFileCreateCompeleted(object sender, FileCreateEventArgs e)
        {
        }

        private void Instance_OnFileSwitchStart(object sender, FileSwitchEventArgs e)
        {

            if (e.OldFile != null && e.OldFile.Root != null)
            {
                e.OldFile.Root.SetActive(false);
            }

            DependencyInjection.Container.Resolve<ItemSelection>().Select(null);
            DependencyInjection.Container.Resolve<ActionSelection>().Clear();

            string filePath = string.Empty;
            if (e.CurrentFile != null)
            {
                filePath = e.CurrentFile.FilePath;
                if (string.IsNullOrEmpty(filePath))
                {
                    filePath = PPTFileRecord.Instance.GetFilePath(e.CurrentFile);
                }
                //文件打开完以后,如果是预览状态,转为预览状态
                if (_launcher.CommandsParser.CommandParam.filePath == filePath && _launcher.CommandsParser.IsOpenWithPlayMode)
                {
                    PPTStateManager.Instance.Transite(FSMStateEnum.Play);
                    _launcher.CommandsParser.IsOpenWithPlayMode = false;
                }
                else if (_launcher.LauncherDataHandler.launcherMsg.filepath == filePath && _launcher.LauncherDataHandler.IsOpenWithPlayMode)
                {
                    PPTStateManager.Instance.Transite(FSMStateEnum.Play);
                    _launcher.LauncherDataHandler.IsOpenWithPlayMode = false;
                }

                if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
                {
                    if (_launcher.LauncherDataHandler.launcherMsg.filepath == filePath)
                    {

                        if (!EditControl.Instance.isEnterEdit)
                        {
                            PPTStateManager.Instance.Transite(FSMStateEnum.Play);

                        }
                    }
                }
            }

        }

        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            UndoRedoStack undoRedoStack = PriviZo.UndoRedo.UndoRedoManager.Instance.GetMappingObjectStack(e.CurrentFile);

            PriviZo.UndoRedo.UndoRedoManager.Instance.SetCurrentUndoRedoStack(e.CurrentFile, undoRedoStack);


            if (e.CurrentFile != null)
            {
                if (e.CurrentFile.Root != null)
                {
                    e.CurrentFile.Root.SetActive(true);
                }

                if (e.CurrentFile.CurrentPage != null)
                {
                    SceneTrack sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(e.CurrentFile.CurrentPage);
                    TemplateController.Instance.SetPPTAndTemplate(e.CurrentFile.CurrentPage?.Root, sceneTrack, FileManager.Instance.CurrentFile.CurrentPageIndex, PageChangeTrackType.File);
                    SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, sceneTrack);
                }
            }


            string appName = string.Empty;
            if (e.CurrentFile != null)
            {
                appName = e.CurrentFile.FileName;
            }
            if (string.IsNullOrEmpty(appName))
            {
                appName = Application.productName;
            }

            WindowController.Instance.SetWindowTitle(appName);
        }

        private void OpenFile_OpenFileIgnoreFeedback(object sender, OpenFileFeedbackEventArgs e)
        {
            string filePath = string.Empty;
            if (e.ExistFile != null)
            {
                filePath = e.ExistFile.FilePath;
                if (string.IsNullOrEmpty(filePath))
                {
                    filePath = PPTFileRecord.Instance.GetFilePath(e.ExistFile);
                }
                if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
                {
                    if (!EditControl.Instance.isEnterEdit)
                    {
                        if (_launcher.LauncherDataHandler.launcherMsg.filepath == filePath)
                        {
                            PPTStateManager.Instance.Transite(FSMStateEnum.Play);
                        }

                    }

                }

                if (_launcher.CommandsParser.CommandParam.filePath == filePath && _launcher.CommandsParser.IsOpenWithPlayMode)
                {
                    PPTStateManager.Instance.Transite(FSMStateEnum.Play);
                    WindowsAPI.SetFocus(MainWindowHandle);
                    _launcher.CommandsParser.IsOpenWithPlayMode = false;
                }
                else if (_launcher.LauncherDataHandler.launcherMsg.filepath == filePath && _launcher.LauncherDataHandler.IsOpenWithPlayMode)
                {
                    PPTStateManager.Instance.Transite(FSMStateEnum.Play);
                    WindowsAPI.SetFocus(MainWindowHandle);
                    _launcher.LauncherDataHandler.IsOpenWithPlayMode = false;
                }
                else
                {
                    DlgToast.ShowToast("已经打开该文档");
                }

                FileManager.Instance.SwitchCurrentFile(e.ExistFile);
            }
        }

        private bool Is2DPPTPath(string path)
        {
            bool ret = false;
            if (!string.IsNullOrEmpty(path))
            {
                string ext2D = ".pptx";
                string ext = Path.GetExtension(path).ToLower();

                if (ext == ext2D)
                {
                    ret = true;
                }
            }

            return ret;
        }

        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {

            if (FileManager.Instance.CurrentFile == e.File)
            {

                DependencyInjection.Container.Resolve<ItemSelection>().Select(null);
                DependencyInjection.Container.Resolve<ActionSelection>().Clear();
            }



        }

        /// <summary>
        /// Pages切换 设置场景 pages无切换特效
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (FileManager.Instance.CurrentFile == e.File)
            {
                PageScaleController.Instance.SetPageScale(1f);

                if (FileManager.Instance.CurrentFile != null)
                {
                    PageInstance pageOrg = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, e.LastIndex);
                    if (pageOrg != null)
                    {
                        pageOrg.SetActive(false);
                    }

                    if (FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        FileManager.Instance.CurrentFile.CurrentPage.SetActive(true);

                        float orginalScale = PageScaleController.Instance.CurrentPageScale;
                        PageScaleController.Instance.SetPageScale(1);

                        PageInstance lastPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, e.CurrentIndex - 1);
                        int lastIndex = lastPage?.TrackIndex ?? -1;
                        SceneTrackController.Instance.SetPageSceneTrack(FileManager.Instance.CurrentFile.CurrentPage, e.CurrentIndex, FileManager.Instance.CurrentFile.CurrentPage.TrackIndex, lastIndex, FileManager.Instance.CurrentFile.CurrentPage.PanoramaKey);
                        SceneTrack sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(FileManager.Instance.CurrentFile.CurrentPage);
                        SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, sceneTrack);

                        PageScaleController.Instance.SetPageScale(orginalScale);

                    }

                }
            }
        }

        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            //Clear specific res positions
            if (e.File != null && e.Pages != null && e.Pages.Count > 0 && e.Indexs != null && e.Indexs.Count > 0)
            {
                for (int i = 0; i < e.Pages.Count; ++i)
                {
                    ResFactorySync.Instance.ClearResSpot(e.Pages[i]);
                }
            }

            if (FileManager.Instance.CurrentFile != null && e.File != null && e.File == FileManager.Instance.CurrentFile)
            {
                if (e.Pages != null && e.Pages.Count > 0)
                {
                    for (int i = 0; i < e.Pages.Count; ++i)
                    {
                        if (e.Pages[i] == FileManager.Instance.CurrentFile.CurrentPage)
                        {
                            BasicOperation.SelectionManager.Instance.ClearSelection();
                        }
                    }
                }
            }

        }

        private void Instance_OnPageCreated(object sender, PageCreatedEventArgs e)
        {
            if (e.File != null && e.Pages != null && e.Pages.Count > 0)
            {
                for (int i = 0; i < e.Pages.Count; ++i)
                {
                    int trackIndex = FileManager.Instance.GetPageIndex(e.File, e.Pages[i]);
                    int lastIndex = trackIndex - 1;
                    PageInstance lastPage = FileManager.Instance.GetPage(e.File, lastIndex);
                    int lastTrackIndex = lastPage?.TrackIndex ?? -1;
                    SceneTrackController.Instance.SetPageSceneTrack(e.Pages[i], trackIndex, e.Pages[i].TrackIndex, lastTrackIndex, e.Pages[i].PanoramaKey);
                    LayerUtility.SetLayer(e.Pages[i].Root.transform, LayerId.PPTPage, false);

                    SceneTrack sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(e.Pages[i]);
                    TemplateController.Instance.SetPPTAndTemplate(e.Pages[i]?.Root, sceneTrack, trackIndex, PageChangeTrackType.Page);

                    SnapshotHelper.SnapshotPage(e.Pages[i]);
                }
            }
        }

        /// <summary>
        /// 删除某页上的道具
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnItemRemoved(object sender, ItemRemoveEventArgs e)
        {
            SnapshotHelper.SnapshotPage(e.Page);

            if (FileManager.Instance.CurrentFile != null && e.File != null && e.File == FileManager.Instance.CurrentFile)
            {
                if (e.Page == FileManager.Instance.CurrentFile.CurrentPage)
                {
                    BasicOperation.SelectionManager.Instance.ClearSelection();
                }
            }
        }
    }
}
