/*
 * Connects the editor's clipboard commands, launcher messaging and scene loading to the shared
 * singletons that hold files, pages, scene tracks and templates. Copy, cut and paste hand off to
 * clipboard singletons, and the cut/copy count comes from the injected ItemSelection. Launcher
 * calls edit the window handle and file path stored in the launcher's CommandParam, and messages
 * go out only when that handle is non-zero. Scene-load and parse callbacks rebuild scene tracks
 * from the scenes folder, reassign pages to tracks, scale page roots with GetRatioInPPTX2Screen,
 * and then place the current page's template and the main camera on the matching track.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using UnityEngine;
using PriviZo.UndoRedo;
using LitJson;
using PriviZo.Clipboard;
using UnityEngine.Profiling;
using ND3DPPTCommon;
using GalroRo;
using System.Timers;
using System.Threading;
using Autofac;

namespace EltaTix
{
    public partial class AppManager : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser
    {

        static AppManager instance = null;

        public static IntPtr MainWindowHandle = IntPtr.Zero;

        /// <summary>
        /// 存储检测到的已经存在的进程句柄
        /// </summary>
        static IntPtr intptrExistProcess = IntPtr.Zero;

        /// <summary>
        /// 标记编辑器初始化是否完成
        /// </summary>
        static bool _lateInitFlag = false;

        private Dictionary<int, string> UpdateLanguageDic = new Dictionary<int, string>();

        /// <summary>
        /// 是否正在退出更新程序标记，按PPT软件关闭或者点击关闭按钮，是一样的操作
        /// </summary>
        public static bool _updateQuitFlag = false;

        public static bool _forceUpdateFlag = false;

        string tempDirctory = string.Empty;

        public static FSMStateEnum FSMState = FSMStateEnum.None;
        public static Type DefaultUIType = typeof(DlgMain);

        string roamingDirctory = string.Empty;

        
        FileInstance fileDefault = null;
        private Coroutine coroutineOpenFileLongTimeCheck = null;

        private List<string> listOpenFilesAfterUpdate = null;

        public static bool UpdaterIsRestart = false;

        bool isEditor = false;


        /// <summary>
        /// 是否使用鼠标左右滚动按钮来实现播放状态下的点击转页操作，语音播放时要禁止转页
        /// </summary>
        public static bool UseMouseScrolSwitchPageInPlayState = true;

        private List<DlgModelBase> _dlgModelBaseUIs = new List<DlgModelBase>();

        private UIUpdateTipPanel _updateTipPanel = null;

        private List<Action> _winprocRelectList = new List<Action>();

        public void Copy()
        {
            ClipboardCopy.Instance.CopyItems();
        }

        public void Cut()
        {
            ClipboardCopy.Instance.CutItems();
        }

        public void Paste()
        {
            ClipboardManager.Instance.InvokePaste();
        }

        /// <summary>
        /// Counts the items currently held by ItemSelection; a null selection list gives 0.
        /// </summary>
        public int GetCutCopyTargetCount()
        {
            int count = 0;
            var items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (items != null)
            {
                count = items.Count;
            }
            return count;
        }

        /// <summary>
        /// 对象初始化完成后，直接设置到launcher，此时UIManager未初始化
        /// </summary>
        internal void SetLanucherHwnd(IntPtr hwnd)
        {
            LogHelper.Log(string.Format("设置Lanucher的句柄：{0}  launcher参数类是否为空：{1}", hwnd, _launcher == null));
            // Both a launcher and a non-zero handle are required, so a zero handle leaves any
            // handle already stored unchanged.
            if (_launcher != null && hwnd != IntPtr.Zero)
            {
                // CommandParam is read into a local, changed and assigned back, so the updated
                // value passes through the CommandParam setter.
                var cp = _launcher.CommandsParser.CommandParam;
                cp.hwnd = hwnd;
                _launcher.CommandsParser.CommandParam = cp;
            }
        }


        /// <summary>
        /// Sends a YanYiMessage of the given type to the launcher window whose handle
        /// SetLanucherHwnd stored; nothing is sent while that handle is zero.
        /// </summary>
        public static void PostMesToLanuch( LauncherPostMessageType MeTy)
        {
            LogHelper.Log($"发送消息给Launcher：{MeTy}  Launcher句柄：{_launcher.CommandsParser.CommandParam.hwnd}");
            if (_launcher.CommandsParser.CommandParam.hwnd != IntPtr.Zero)
            {
                CommandsParser.YanYiMessage yanyi = new CommandsParser.YanYiMessage(MeTy);
                LauncherSender reciver = new LauncherSender();
                reciver.Send((int)_launcher.CommandsParser.CommandParam.hwnd, yanyi);
            }
        }

        /// <summary>
        /// Stores the path in the launcher's CommandParam with the same read-change-assign pattern;
        /// with no launcher or parser the call does nothing.
        /// </summary>
        internal void SetOpenFilePath(string path)
        {
            if (_launcher != null && _launcher.CommandsParser != null)
            {
                var cp = _launcher.CommandsParser.CommandParam;
                cp.filePath = path;
                _launcher.CommandsParser.CommandParam = cp;
            }
        }

        /// <summary>
        /// Marks the camera as not initialized for the whole load. Tracks are rebuilt here only
        /// when the loading id is the default scene data id, and OnPPTSceneLoadCompleted rebuilds
        /// them again on success.
        /// </summary>
        void OnSceneLoadStart(string id)
        {
            CameraController.Instance.IsInited = false;
            if (PPTSceneController.Instance.GetDefaultSceneDataId() == id)
            {
                RefreshSceneTrack(id);
            }
        }

        void OnPPTSceneLoadCompleted(string id, bool isSuccess)
        {
            // On failure nothing is refreshed, and CameraController.IsInited stays false from
            // OnSceneLoadStart.
            if (isSuccess)
            {
                // Tracks are rebuilt first so that dirty flags, saved scene info and page scale
                // reflect the new scene; the camera is flagged initialized only when the default
                // scene is 3D.
                RefreshSceneTrack(id);
                RefreshFileDirty();
                PPTSceneController.Instance.SaveSceneInfoToFile();
                PageScaleController.Instance.SetPageScale(1);
                CameraController.Instance.IsInited = SceneDataManager.Instance.DefaultSceneIs3D;
            }
        }

        /// <summary>
        /// Rebuilds SceneTrackController for scene id and attaches each page of each open file to a
        /// track, then shows the current page on its track; an empty id leaves everything
        /// untouched.
        /// </summary>
        void RefreshSceneTrack(string id)
        {
            if (string.IsNullOrEmpty(id)) return;

            string folder = PPTSceneController.Instance.ScenesPath;
            string path = System.IO.Path.Combine(folder, id);
            SceneTrackController.Instance.Clear();
            // GetPPTRatio is passed as the per-page scale callback, so track setup uses the same
            // ratio that is applied to parsed page roots.
            SceneTrackController.Instance.Initialize(path, GetPPTRatio);
            PageScaleController.Instance.SetPageScale(1);

            var indexTrack = 0;
            SceneTrack curSceneTrack = null;

            if (FileManager.Instance.FileCount > 0)
            {
                var id2 = PPTSceneController.Instance.GetDefaultSceneID();
                for (int i = 0; i < FileManager.Instance.FileCount; i++)
                {
                    var file = FileManager.Instance.GetFile(i);
                    if (file != null)
                    {
                        // The flag is set when the file already had a non-empty theme id that
                        // differs from the default scene id; the new id is written onto the file
                        // in every case.
                        var same = false;
                        if (!string.IsNullOrEmpty(file.SceneThemeId))
                        {
                            if (!file.SceneThemeId.Equals(id2))
                            {
                                same = true;
                            }
                        }
                        file.SceneThemeId = id2;
                        for (int j = 0; j < file.PageCount; j++)
                        {
                            var page = FileManager.Instance.GetPage(file, j);
                            if (page != null)
                            {
                                var newTrackIndex = -1;
                                var preEndTrackIndex = -1;

                                var pageIndex = FileManager.Instance.GetPageIndex(file, page);

                                // When the flag is false, the page's stored TrackIndex and the
                                // previous page's TrackIndex are passed on; when it is true, both
                                // stay -1. Example: a first page with TrackIndex 2 gives
                                // newTrackIndex 2 and preEndTrackIndex -1 when the previous-page
                                // lookup yields null.
                                if (!same)
                                {
                                    newTrackIndex = page.TrackIndex;
                                    //获取preEndTrackIndex
                                    var prePage = FileManager.Instance.GetPage(file, pageIndex - 1);
                                    preEndTrackIndex = prePage?.TrackIndex ?? -1;
                                }
                                SceneTrackController.Instance.SetPageSceneTrack(page, pageIndex, newTrackIndex, preEndTrackIndex, page.PanoramaKey);
                                TemplateController.Instance.SetPPTAndTemplate(page?.Root, SceneTrackController.Instance.GetSceneTrackByPage(page), j, PageChangeTrackType.Scene);
                            }

                        }

                    }
                }
            }

            // With no current file or page, or a negative TrackIndex, the nullable comparison is
            // false and track 0 is used; the page index likewise falls back to 0.
            var track = SceneTrackController.Instance.GetSceneTrackByTrackIndex(FileManager.Instance.CurrentFile?.CurrentPage?.TrackIndex >= 0 ? (int)FileManager.Instance.CurrentFile?.CurrentPage?.TrackIndex : 0);
            TemplateController.Instance.SetPPTAndTemplate(FileManager.Instance.CurrentFile?.CurrentPage?.Root, track, FileManager.Instance.CurrentFile?.CurrentPageIndex ?? 0, PageChangeTrackType.Scene);
            // The main camera is moved to the chosen track's camera point after the template is
            // set.
            SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, track);

        }

        /// <summary>
        /// A file is marked dirty when its scene record is dirty or when its recorded operation
        /// count differs from its undo count; for example, 3 recorded operations against 2 undo
        /// entries makes it dirty even with a clean scene.
        /// </summary>
        private void RefreshFileDirty()
        {
            if (FileManager.Instance.FileCount > 0)
            {
                for (int i = 0; i < FileManager.Instance.FileCount; i++)
                {
                    var file = FileManager.Instance.GetFile(i);
                    if (file != null)
                    {
                        var operationCount = FileOperationRecord.Instance.GetRecordCount(file);
                        var undoCount = UndoRedoManager.Instance.GetMappingObjectUndoCount(file);
                        FileManager.Instance.SetFileIsDirty(file, FileSceneRecord.Instance.IsDirty(file) || operationCount != undoCount);
                    }
                }
            }
        }

        void OnLoadSceneFromFile(object obj, LoadSceneEventArgs arg)
        {
            PPTSceneController.Instance.LoadSceneFromArgs(arg);
        }

        /// <summary>
        /// This is the scale callback given to SceneTrackController; it reads the world flag and
        /// the version from SceneTrackManager on each call.
        /// </summary>
        float GetPPTRatio(FileInstance file, int pageIndex)
        {
            return GetRatioInPPTX2Screen(file, pageIndex, SceneTrackManager.Instance.isWorld, SceneTrackManager.Instance.Version);
        }

        void Instance_OnParseCompletedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// After pages are inserted, each page of the current file gets the default template index
        /// of its own track, and the templates are refreshed once at the end rather than per page.
        /// </summary>
        void Instance_OnParsePagesInsertCompletedEvent(object sender, EventArgs e)
        {
            for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++)
            {
                var page = FileManager.Instance.CurrentFile.GetPage(i);
                page.DisplayTemplateIndex = TemplateController.Instance.GetCurTrackDefaultTemplateInfoIndex(page.TrackIndex);
            }
            TemplateController.Instance.RefreshTemplate();
        }

        /// <summary>
        /// 监听一页解析完成
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="pageID"></param>
        void OnParsePageItemsCompleted(string fileId, string pageID)
        {
            FileInstance file = FileManager.Instance.GetFileById(fileId);
            if (file != null)
            {
                PageInstance pageData = FileManager.Instance.GetPage(file, pageID);
                if (pageData != null)
                {
                    //静止等比缩放
                    var pageIndex = FileManager.Instance.GetPageIndex(file, pageData);
                    try
                    {
                        if (pageIndex >= 0)
                        {
                            // The track is looked up by the page's position in the file, not by
                            // its TrackIndex; a missing track is only logged.
                            var sceneTrack = SceneTrackController.Instance.GetSceneTrackByPageIndex(pageIndex);
                            if (sceneTrack != null)
                            {
                                Vector3 pptPointScale = sceneTrack.GetPPTPointScaleWithRatio();
                                float ratio = GetRatioInPPTX2Screen(file, pageIndex, SceneTrackManager.Instance.isWorld, SceneTrackManager.Instance.Version);
                                // The track's PPT point scale is multiplied by the ratio on all
                                // three axes; for example, scale (2,2,1) with ratio 0.5 becomes
                                // (1,1,0.5).
                                pptPointScale.x *= ratio;
                                pptPointScale.y *= ratio;
                                pptPointScale.z *= ratio;
                                pageData.Root.transform.localScale = pptPointScale;
                                SnapshotHelper.SnapshotPageDelay(pageData, 0.1f);
                            }
                            else
                            {
                                LogHelper.Log($"ParsePageItemsCompleted page scenetrack is null,pageindex {pageIndex} TrackIndex {pageData.TrackIndex}");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e);
                    }


                    // Only the page currently shown moves the template and camera; other pages are
                    // just scaled.
                    if (pageData == FileManager.Instance.CurrentFile?.CurrentPage)
                    {
                        var track = SceneTrackController.Instance.GetSceneTrackByTrackIndex(pageData.TrackIndex >= 0 ? (int)pageData.TrackIndex : 0);
                        TemplateController.Instance.SetPPTAndTemplate(FileManager.Instance.CurrentFile.CurrentPage?.Root, track, FileManager.Instance.CurrentFile.CurrentPageIndex, PageChangeTrackType.Scene);
                        SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, track);
                    }
                }
            }

        }

        /// <summary>
        /// Shows a one-button alert. Both the confirm button and the close button call
        /// CloseFileBrokenTip, which closes the DlgAlertBox.
        /// </summary>
        private void OnPPTFileBroken(object sender, EventArgs e)
        {
            var msgParam = new DlgAlertBox.CustomParam
            {
                buttonArr = new DlgAlertBox.ButtonType[] { DlgAlertBox.ButtonType.Center },
                buttonTextArr = new string[] { MultiLanguageDef.Common_Confirm },
                buttonClickActionArr = new Action[] { CloseFileBrokenTip },
                buttonSpacing = 0,
                centerText = "文件已损坏，无法打开",
                OnCloseButtonClickAction = CloseFileBrokenTip,
                titleText = MultiLanguageDef.COMMON_NOTIFY
            };
            DlgAlertBox.CustomShow(msgParam);
        }

        /// <summary>
        /// 关闭文件损坏提示
        /// </summary>
        private void CloseFileBrokenTip()
        {
            UIManager.Instance.Close<DlgAlertBox>();
        }

        /// <summary>
        /// Returns the scale factor between a page's PPTX size and the scene; without a page, or
        /// with a width or height of zero, it returns 1.
        /// </summary>
        internal float GetRatioInPPTX2Screen(FileInstance file, int pageIndex, bool isWorld, int version)
        {
            PageInstance page = file?.GetPage(pageIndex);  

            float fPptxWidth = 0;
            float fPptxHeight = 0;
            if (page != null && page.Data != null)
            {
                fPptxWidth = page.Data.Width;
                fPptxHeight = page.Data.Height;
            }
            
            float snapshotRatio = 1.0f;

            if (fPptxWidth == 0 || fPptxHeight == 0)
            {
                return snapshotRatio;
            }

            // 3D版的计算方法，2D版与原来逻辑一样
            float horizontalW = 33.87f / (fPptxWidth / 28.346f);
            float horizontalV = horizontalW;
            float virtualUnit = fPptxWidth / 16;
            // columnCount is the height measured in units of one sixteenth of the width, so
            // 960x540 gives 9 and 720x540 gives 12.
            float columnCount = fPptxHeight / virtualUnit;

            // Version 0 switches to a height-based value above 9 and rescales both branches by
            // 1080 or 1920 over the page size. Version 1 switches only above 10 and applies no
            // rescale, and other versions keep horizontalW. Example: 960x540 at version 0 stays
            // width-based and is doubled by 1920/960.
            if (version == 0)
            {
                if (columnCount > 9)
                {
                    horizontalV = 19.05f / (fPptxHeight / 28.346f);
                    horizontalV = horizontalV * (1080f / fPptxHeight);
                }
                else
                {
                    horizontalV = horizontalV * (1920f / fPptxWidth);
                }
            }
            else if (version == 1)
            {
                if (columnCount > 10)
                {
                    horizontalV = 19.05f / (fPptxHeight / 28.346f);
                }
            }

            // The aspect is rounded to two decimals before it is divided by 16:9, so 1920x1080
            // gives 1.78 and newScaleX of about 1.001.
            double newAspect = Math.Round((float)CameraManager.MainCamera.pixelWidth / CameraManager.MainCamera.pixelHeight, 2);
            float newScaleX = (float)newAspect / (16.0f / 9);  //当前根节点的横向缩放

            // scaleHorL is the horizontal limit from PPTRatioController as a fraction of the
            // camera's pixel width.
            float scaleHorL = PPTRatioController.Instance.GetHoriLimit() / CameraManager.MainCamera.pixelWidth;

            // In world mode the result is horizontalV; otherwise it is the camera-based product
            // with horizontalW, so the version changes only the world-mode result.
            snapshotRatio = isWorld ? horizontalV : newScaleX * scaleHorL * horizontalW;
            return snapshotRatio;
        }

        List<Action> _waitInitList = new List<Action>();

        int _waitInitStartIndex = 0;

        int _waitInitFrameCount = 1;

        float _initTime = 0;

        bool _dlgCreated = false;

        static System.Threading.Timer tCheckUpdate = null;

        static System.Timers.Timer tCloseTip = null;


        static bool bSettingUpdateShowTip = false;

        /// <summary>
        /// Resets the wait-init queue to its starting state: an empty list, start index 0 and frame
        /// count 1.
        /// </summary>
        private void ClearWaitInitList()
        {
            _waitInitList.Clear();
            _waitInitStartIndex = 0;
            _waitInitFrameCount = 1;
        }

        /// <summary>
        /// Tells the launcher that initialization succeeded, but only once a launcher window handle
        /// has been stored.
        /// </summary>
        void SendInitSuccess()
        {
            LauncherSender sender = new LauncherSender();
            if (_launcher.CommandsParser.CommandParam.hwnd != System.IntPtr.Zero)
            {
                if (sender != null)
                {
                    CommandsParser.InitMessage msg = new CommandsParser.InitMessage();
                    sender.Send((int)_launcher.CommandsParser.CommandParam.hwnd, msg);
                }
            }
        }
    }
}
