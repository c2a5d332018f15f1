/*
 * Partial AppManager that starts and stops the app's subsystems: multilingual text, transitions,
 * the embedded CEF browser, painter, downloads, drag-and-drop, 3D text, images, forms, hyperlinks,
 * charts, crash dumps, UI, files, focus, photo wall and asset unloading. Each Init_ method
 * configures a singleton module, then subscribes AppManager handlers to its static or instance
 * events. Most steps catch and log exceptions, so one failing module does not stop the others.
 * Release_ methods undo the subscriptions and free module resources, and the CEF and drag-file
 * releases are queued once in _winprocRelectList. Paths come from StreamingAssetsPath,
 * tempDirctory and roamingDirctory, and the launcher's arguments decide whether a blank file is
 * created at startup.
 */
using _3DPPT_IMAGE;
using EffectBackGround;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.ExtendFileData;
using PriviZo.FlyingText3D;
using PriviZo.Form;
using PriviZo.PPTFile;
using System;
using System.IO;
using UnityEngine;
using FileManager = GalroRo.FileManager;
using Log = PriviZo.FlyingText3D.Log;

namespace EltaTix
{
    public partial class AppManager : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser
    {
        #region 多语言配置
        /// <summary>
        /// Releases both multilingual singletons inside one try. If the first Release throws, the
        /// second is skipped and the exception is only logged.
        /// </summary>
        private void Release_MultiLanguageModule()
        {
            try
            {
                MultiLanguage.MultiLanguageManager.Instance.Release();
                MultiLanguageService.Instance.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        #endregion
        #region 转场特效播放

        /// <summary>
        /// The timing record starts before the try and ends after the catch, so EndRecord still
        /// runs when TransitionPlayControl.Init throws.
        /// </summary>
        void Init_TransitionEffectModule()
        {
            LogTime.StartRecord("(主线程初始化)转场特效初始化用时");
            try
            {
                TransitionPlayControl.Instance.Init();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            LogTime.EndRecord();
        }
        void Release_TransitionEffectModule()
        {
            try
            {
                TransitionPlayControl.Instance.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        #endregion
        #region CEF模块
        /// <summary>
        /// All CEF folders sit beside the Unity data folder. If dataPath is X/Data, then path is
        /// X/Data/../CefTools, webKitPath is .../CefTools/CefWebKit/ with a trailing slash,
        /// workingPath is .../CefWebKit/CoursePlayer and packPath is .../CefTools/Package.
        /// </summary>
        void Init_CefModule()
        {
            LogTime.StartRecord("(延迟初始化)CEF初始化用时");

            try
            {
                var path        = UnityEngine.Application.dataPath + "/../CefTools";
                var webKitPath  = path + "/CefWebKit/";
                var workingPath = webKitPath + "CoursePlayer";
                var packPath    = path + "/Package";
                // The package directory is given to NdrUtil before WebPluginMgr.Init, which
                // receives the same packPath.
                NdrUtil.SetPackageDir(packPath);

                // Both quit-time flags are static settings assigned before Init, so they are in
                // place before the plugin starts.
                CEF.WebPluginMgr.UninitializeSelf_On_ApplicationQuit = true;
                CEF.WebPluginMgr.DefaultReleaseWindowProcInUnityEditorOnApplicationQuit = false;
                CEF.WebPluginMgr.Init(MainWindowHandle, webKitPath, workingPath, packPath, false); // CEF的必备资源一定要在Package文件夹下才行（.dll，.dat文件）

                LogHelper.Log($"func:Init_CefModule-path:{workingPath}", LogHelper.LogType.Info);
                LogHelper.Log($"func:Init_CefModule-pk-path:{packPath}", LogHelper.LogType.Info);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            // The release callback is added outside the try, so it is queued even when CEF init
            // threw. The Contains check keeps it from being added twice when this method runs
            // again.
            if (!_winprocRelectList.Contains(Release_CefModule))
            {
                _winprocRelectList.Add(Release_CefModule);
            }

            LogTime.EndRecord();
        }
        /// <summary>
        /// Measures how long WebPluginMgr.Release takes using real time since startup, and logs the
        /// elapsed seconds. Nothing here catches an exception from Release.
        /// </summary>
        void Release_CefModule()
        {
            var t1 = Time.realtimeSinceStartup;

            CEF.WebPluginMgr.Release();

            // Log line format shared with Release_DragFile: module name, class, method and elapsed
            // release time.
            LogHelper.Log($" ## Uni Output ## module: 3DPPTEditor Plugin " +
                          $"cls:{nameof(AppManager)} " +
                          $"func:{nameof(Release_CefModule)} " +
                          $"info: release cef module time {Time.realtimeSinceStartup - t1}");
        }
        #endregion

        #region 画笔初始化

        /// <summary>
        /// Hands the temporary directory to the painter singleton. The timing record is opened and
        /// closed inside the try.
        /// </summary>
        void Init_Painter()
        {
            try
            {
                LogTime.StartRecord("(延迟初始化)画笔组件");

                PainterManager.Instance.Init(tempDirctory);

                LogTime.EndRecord();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        #endregion

        #region 资源库的初始化

        /// <summary>
        /// Starts the download part of the resources-center data manager. Errors are logged and the
        /// timing record is still closed.
        /// </summary>
        void Init_Download()
        {
            LogTime.StartRecord("(延迟初始化)下载模块初始化");

            try
            {
                //下载模块初始化
                EltaTix.ResourcesCenterData.ResourcesCenterDataMgr.Instance.InitDownload();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            LogTime.EndRecord();
        }

        #endregion

        #region 外部文件初始化

        /// <summary>
        /// Drag-and-drop of external files is only set up on Windows. Other platforms return before
        /// any timing record or registration.
        /// </summary>
        void Init_DragFile()
        {
            if (!PlatformUtility.IsWindows)
            {
                return;
            }

            try
            {
                LogTime.StartRecord("(延迟初始化)外部文件拖拽初始化用时");

                // The module's asset bundle is loaded before DragFile.Register, and the release
                // callback is queued only after both succeed.
                ExtendFileDataModule.Initialize(Path.Combine(StreamingAssetsPath, "ThirdPlugins/DragFile/dragfile.ab"));
                DragFile.Register();

                if (!_winprocRelectList.Contains(Release_DragFile))
                {
                    _winprocRelectList.Add(Release_DragFile);
                }

                LogTime.EndRecord();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Uses the same Windows-only guard as Init_DragFile, so DragFile.Release is never called
        /// on platforms where Register never ran.
        /// </summary>
        void Release_DragFile()
        {
            if (!PlatformUtility.IsWindows)
            {
                return;
            }

            try
            {
                var t1 = Time.realtimeSinceStartup;

                DragFile.Release();

                LogHelper.Log($" ## Uni Output ## module: 3DPPTEditor Plugin " +
                              $"cls:{nameof(AppManager)} " +
                              $"func:{nameof(Release_DragFile)} " +
                              $"info: release drag file module time {Time.realtimeSinceStartup - t1}");
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        #endregion

        #region 文本初始化

        /// <summary>
        /// Every Text3DSetting value is a static setting assigned before Text3DComponent.Initialize
        /// loads the bundle, so the component starts with this configuration.
        /// </summary>
        void Init_3DTextModule()
        {
            LogTime.StartRecord("(延迟初始化)3D文本初始化用时");
            try
            {
                // 设置库中Tag及层
                Text3DSetting.CanSetTagAndLayer = true;
                // Text objects are placed on the PPT item layer, and CanSetTagAndLayer lets the
                // library apply it.
                Text3DSetting.TextLayerName = SylaTec.LayerId.PPTItemName;

                // 设置库中参数
                Text3DSetting.WordArtModelPaddingScale = 6.25f;
                Text3DSetting.WordArtTextureScale = 1f;

                // 设置字体高亮z偏移
                Text3DSetting.HightlightZOffset = 0.106f;
                Text3DSetting.UseText3DCursor = false;
                Text3DSetting.InputAutoAdjustBorder = false;
                // Hands the library the conversion path through TextConvertPath.
                Text3DSetting.ConvertPath = TextConvertPath;
                Text3DSetting.BackgroundColorZOffset = 0.2f;
                // Depth is assigned 0.01 here and 1.8 further down. The later assignment wins, so
                // the value in effect at Initialize is 1.8.
                Text3DSetting.Depth = 0.01f;
                Text3DSetting.WordArtDepth = 0.01f;



                // Default text box: centred anchor, 500 by 200 with 10 padding on each axis, and
                // font size 18.
                Text3DSetting.TextAnchor = TextAnchor.MiddleCenter;
                Text3DSetting.TextWidth = 500;
                Text3DSetting.TextHeight = 200;
                Text3DSetting.PaddingWidth = 10;
                Text3DSetting.PaddingHeight = 10;
                Text3DSetting.FontSize = 18;
                Text3DSetting.SeparateEdge = true;

                Text3DSetting.Text2D = true;

                Text3DSetting.Depth = 1.8f;
                // Outline colour is mid grey (150,150,150), fully opaque.
                Text3DSetting.OutlineColor = new Color32(150, 150, 150, 255);

                // 加载资源
                string resPath = Path.Combine(StreamingAssetsPath, "ThirdPlugins/3DText/text3d.ab");
                // Loads the 3D text asset bundle only after all settings above are fixed. The
                // effect data is then initialised from it.
                new Text3DComponent().Initialize(resPath);
                EffectCommon.Instance.InitData();

                // OnEffectUpdateRender and Show3DTextMessage are subscribed here and removed in
                // Release_3DTextModule.
                EffectCommon.UpdateRender += OnEffectUpdateRender;
                ListenTextKeyboard.Instance.Init();
                //监听增加3dtext的log
                Log.Callback += Show3DTextMessage;

            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            LogTime.EndRecord();
        }
        /// <summary>
        /// Unsubscribes the two handlers added by Init_3DTextModule. Removing a delegate that was
        /// never added is a no-op, so this may run after a failed init.
        /// </summary>
        void Release_3DTextModule()
        {
            //移除监听增加3dtext的log
            Log.Callback -= Show3DTextMessage;
            EffectCommon.UpdateRender -= OnEffectUpdateRender;
        }
        #endregion

        #region 图片模块
        /// <summary>
        /// 图片模块的初始化
        /// </summary>
        void Init_ImageModule()
        {
            // Loads the image prefab bundle with the ThirdPlugins root. It then points the image
            // cache at SelvaNor's temp directory and initialises the insert-image handler resolved
            // from the Autofac container.
            try
            {
                var resPath = Path.Combine(StreamingAssetsPath, "ThirdPlugins/ImageComp/imageprefab.ab");
                var pluginPath = Path.Combine(StreamingAssetsPath, "ThirdPlugins");
                Singleton<ImageCompInitialize>.Instance.Initialize(resPath, pluginPath);
                // CachePath is assigned after Initialize, on the same singleton instance.
                Singleton<ImageCompInitialize>.Instance.CachePath = SelvaNor.Instance.TempDirectory;
                Autofac.ResolutionExtensions.Resolve<InsertItemImage>(Autofac.DependencyInjection.Container).Init();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        /// <summary>
        /// 图片抠像的初始化
        /// </summary>
        void Init_ImageCutModule()
        {
            try
            {
                // Resolves the image cutout edit controller from the Autofac container and
                // initialises it. A resolution failure is logged like any other error.
                Autofac.ResolutionExtensions.Resolve<ImageCutEditController>(Autofac.DependencyInjection.Container).Init();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        #endregion

        #region 表单逻辑
        /// <summary>
        /// Loads the form bundle, then sets tags, layers and the path converter. In SIMPLEPLAYER
        /// mode it only turns off dragging of dividing lines. In every other mode it registers the
        /// text input handler and the pointer, drag, selection and gizmo listeners, so AppManager
        /// drives form interaction there.
        /// </summary>
        void Init_FormModule()
        {
            try
            {
                // 加载资源
                string resPath = Path.Combine(StreamingAssetsPath, "ThirdPlugins/Form/form.ab");
                FormModule.Instance.Initialize(resPath);
                // All form-related objects use Unity's "Untagged" tag. Forms go on the selectable
                // layer and their text on the PPT item layer.
                FormSetting.FormTag = "Untagged";
                FormSetting.TagGraph = "Untagged";
                FormSetting.Text3DTag = "Untagged";
                FormSetting.TextTag = "Untagged";
                FormSetting.FormLayerName = SylaTec.LayerId.SelectableName;
                FormSetting.FormTextLayerName = SylaTec.LayerId.PPTItemName;
                // Form resource paths that do not exist on disk are resolved through
                // ConvertFormPath.
                FormSetting.OnConvertPath = ConvertFormPath;
                //放映模式下的表格交互是不需要通过管线去调用的
                if (SylaTec.RunEnvironment.Instance.PlayModeType == SylaTec.PlayModeType.SIMPLEPLAYER)
                {
                    FormSetting.CanDragPartingLine = false;
                }
                else
                {
                    PriviZo.Form.Events.FormEventManager.Instance.SetShowTextInputHandler(EditFormText);
                    PriviZo.Form.Events.FormEventManager.Instance.AddPointerEnterFormListener(OnPointerEnterForm);
                    PriviZo.Form.Events.FormEventManager.Instance.AddPointerExitFormListener(OnPointerExitForm);
                    PriviZo.Form.Events.FormEventManager.Instance.AddPointerDownFormListener(OnPointerDownForm);
                    PriviZo.Form.Events.FormEventManager.Instance.AddPointerUpFormListener(OnPointerUpForm);
                    PriviZo.Form.Events.FormEventManager.Instance.AddBeginDragFormListener(OnBeginDragForm);
                    PriviZo.Form.Events.FormEventManager.Instance.AddDragFormListener(OnDragForm);
                    PriviZo.Form.Events.FormEventManager.Instance.AddEndDragFormListener(OnEndDragForm);
                    PriviZo.Form.Events.FormEventManager.Instance.AddEnableHandleListener(OnEnableMouseEventHandler);
                    PriviZo.Form.Events.FormEventManager.Instance.AddClearSelectionListener(OnClearSelection);
                    PriviZo.Form.Events.FormEventManager.Instance.AddPickSelectObjectListener(OnPickSelectObject);
                    PriviZo.Form.Events.FormEventManager.Instance.AddEnableGizmoListener(OnEnableGizmo);
                }

            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        /// <summary>
        /// Returns the path unchanged if a file exists there. Otherwise it treats the path as
        /// relative to ThirdPlugins/Form under Application.streamingAssetsPath, for example
        /// "cell.png" becomes streamingAssetsPath/ThirdPlugins/Form/cell.png. The rebuilt path is
        /// not checked again.
        /// </summary>
        string ConvertFormPath(string path)
        {
            if (!File.Exists(path))
            {
                path = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Form/" + path);
            }
            return path;
        }

        /// <summary>
        /// Listeners are removed only when the mode is NORMALPLAY, while Init_FormModule adds them
        /// in every mode other than SIMPLEPLAYER.
        /// </summary>
        void Release_FormModule()
        {
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
            {
                // Passing null replaces the text input handler set in Init_FormModule.
                PriviZo.Form.Events.FormEventManager.Instance.SetShowTextInputHandler(null);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverPointerEnterFormListener(OnPointerEnterForm);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverPointerExitFormListener(OnPointerExitForm);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverPointerDownFormListener(OnPointerDownForm);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverPointerUpFormListener(OnPointerUpForm);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverBeginDragFormListener(OnBeginDragForm);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverDragFormListener(OnDragForm);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverEndDragFormListener(OnEndDragForm);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverEnableHandleListener(OnEnableMouseEventHandler);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverClearSelectionListener(OnClearSelection);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverPickSelectObjectListener(OnPickSelectObject);
                PriviZo.Form.Events.FormEventManager.Instance.RemoverEnableGizmoListener(OnEnableGizmo);
            }

        }
        #endregion
        #region 超链接
        /// <summary>
        /// Initialises the hyperlink module before subscribing, so the controller event is hooked
        /// to an initialised module.
        /// </summary>
        void Init_HyperLinkModule()
        {
            try
            {
                PriviZo.Hyperlink.HyperlinkModule.Instance.Initialize();
                PriviZo.Hyperlink.HyperlinkModule.Instance.OnGetHyperlinkControllerEvent += Instance_OnGetHyperlinkControllerEvent;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        /// <summary>
        /// Removes the controller subscription added in Init_HyperLinkModule.
        /// </summary>
        void Release_HyperLinkModule()
        {
            PriviZo.Hyperlink.HyperlinkModule.Instance.OnGetHyperlinkControllerEvent -= Instance_OnGetHyperlinkControllerEvent;
        }
        #endregion

        #region 3D图表初始化与操作

        /// <summary>
        /// The chart bundle must be loaded before chart data is read and before the edit control
        /// starts. All three steps share one try, so a failure skips the later ones.
        /// </summary>
        void Init_ChartModule()
        {
            try
            {
                // 加载资源
                string resPath = Path.Combine(StreamingAssetsPath, "ThirdPlugins/3DChart/chart3d.ab");
                PriviZo.ThreeDChart.Chart3DComponent.Initialize(resPath);

                ChartManager.Instance.InitLoadChartData();

                ChartEditControl.Instance.Init();

            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        /// <summary>
        /// Both releases share one try. If ChartManager.Release throws, ChartEditControl is not
        /// released and the exception is only logged.
        /// </summary>
        void Release_ChartModule()
        {
            try
            {
                // 释放图表管理器
                ChartManager.Instance.Release();
                // 图表编辑管理器
                ChartEditControl.Instance.Release();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        #endregion
        #region 崩溃信息
        /// <summary>
        /// The dump directory is set to roaming/Dump and the crash handler is subscribed before
        /// CreateCrashFile, so the crash file is created there.
        /// </summary>
        void Init_CrashModule()
        {
            try
            {
                CrashManager.Instance.DumpDirectory = Path.Combine(roamingDirctory, "Dump");
                CrashManager.Instance.OnApplicationCrash += Instance_OnApplicationCrash;
                CrashManager.Instance.CreateCrashFile();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        /// <summary>
        /// Removes only the crash event handler. DumpDirectory and the created crash file are left
        /// as they are.
        /// </summary>
        void Release_CrashModule()
        {
            CrashManager.Instance.OnApplicationCrash -= Instance_OnApplicationCrash;
        }
        #endregion

        #region UI模块
        /// <summary>
        /// Initialises the UI manager singleton and logs any failure.
        /// </summary>
        void Init_UIModule()
        {
            try
            {
                UIManager.Instance.Init();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        #endregion
        #region 文件模块初始化
        /// <summary>
        /// Resolves the art resource folder, initialises FileManager and then attaches every file,
        /// page, item and scene-load handler. The handlers are added only after Initialize
        /// succeeds.
        /// </summary>
        void Init_FileModule()
        {
            try
            {
                LogTime.StartRecord("(主线程初始化)文件管理初始化用时");

                string artResPath = StreamingAssetsPath + @"//ResourceManager";
                // On Android the resource folder is under persistentDataPath instead of
                // StreamingAssetsPath.
                if (PlatformUtility.IsAndroid)
                {
                    artResPath = UnityEngine.Application.persistentDataPath + @"//ResourceManager";
                }
                // 文件模块
                FileManager.Instance.Initialize(artResPath);
                // 文件打开事件
                OpenFile.OpenFileIgnoreFeedback += OpenFile_OpenFileIgnoreFeedback;
                // 文件文件事件
                FileManager.Instance.OnFileAdd += Instance_OnFileAdd;
                FileManager.Instance.OnFileCreateStart += Instance_OnFileCreateStart;
                FileManager.Instance.OnFileCreateCompeleted += Instance_OnFileCreateCompeleted;
                FileManager.Instance.OnFileOpenStart += Instance_OnFileOpenStart;
                FileManager.Instance.OnFileOpenProgressChanged += Instance_OnFileOpenProgressChanged;
                FileManager.Instance.OnFileOpenCompeleted += Instance_OnFileOpenCompeleted;
                FileManager.Instance.OnFileOpenCancel += Instance_OnFileOpenCancel;
                FileManager.Instance.OnFileSaveStart += Instance_OnFileSaveStart;
                FileManager.Instance.OnFileSaveProgressChanged += Instance_OnFileSaveProgressChanged;
                FileManager.Instance.OnFileSaveCompeleted += Instance_OnFileSaveCompeleted;
                FileManager.Instance.OnFileCloseStart += Instance_OnFileCloseStart;
                FileManager.Instance.OnFileCloseProgressChanged += Instance_OnFileCloseProgressChanged;
                FileManager.Instance.OnFileCloseCompeleted += Instance_OnFileCloseCompeleted;
                FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
                FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
                FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;
                FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
                FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
                FileManager.Instance.OnPageCreated += Instance_OnPageCreated;
                FileManager.Instance.OnItemRemoved += Instance_OnItemRemoved;
                FileManager.Instance.OnItemCreated += Instance_OnItemCreated;
                // 场景素材加载事件
                FileManager.Instance.LoadSceneEventHandler += OnLoadSceneFromFile;

                LogTime.EndRecord();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
        /// <summary>
        /// Decides whether to create a blank file at startup. A path from the launcher message
        /// overrides the command-line path when it is non-empty. A .pptx or .3dpx path suppresses
        /// creation, SIMPLEPLAYER mode always suppresses it, and an already open current file
        /// prevents it too.
        /// </summary>
        void Init_FileCreate()
        {
            LogTime.StartRecord("(主线程初始化)文件创建初始化用时");

            bool createFile = true;
            string filepath = string.Empty;
            // Null-conditional access leaves filepath null when there is no launcher, parser or
            // parameter.
            filepath = _launcher?.CommandsParser?.CommandParam.filePath;
            var handler = _launcher?.LauncherDataHandler?.launcherMsg.filepath;
            if (!string.IsNullOrEmpty(handler))
            {
                filepath = handler;
            }
            if (!string.IsNullOrEmpty(filepath))
            {
                // 如果启动器的文件路径存在，并且文件扩展名.pptx或者3dpx,则不执行创建新文件
                var extension = Path.GetExtension(filepath);
                // The comparison ignores case, so "lesson.PPTX" also stops creation. A path with
                // another extension, such as ".txt", still gets a blank file.
                if (".pptx".Equals(extension, StringComparison.OrdinalIgnoreCase))
                {
                    createFile = false;
                }
                else if (extension.Equals(".3dpx", StringComparison.OrdinalIgnoreCase))
                {
                    createFile = false;
                }
            }
            if (SylaTec.RunEnvironment.Instance.PlayModeType == SylaTec.PlayModeType.SIMPLEPLAYER)
            {
                createFile = false;
            }
            // 创建新文件
            if (createFile && FileManager.Instance.CurrentFile == null)
            {
                FileManager.Instance.Create(true);
                /// 自动保存需要记录文件1，文件才能保存
                fileDefault = FileManager.Instance.CurrentFile;
                
                
                PageAnimationManager.Instance.SetDataForNewFiles(fileDefault);
            }
            LogTime.EndRecord();
        }
        /// <summary>
        /// Shutdown order: close every open file, clear the file records and caches, detach all
        /// handlers, then release FileManager. Each phase's elapsed time is logged.
        /// </summary>
        void Release_FileModule()
        {
            var t1 = UnityEngine.Time.realtimeSinceStartup;

            // Closing from the last index down to 0 keeps the remaining indices valid if CloseFile
            // removes the file from the manager's list.
            for (int i = FileManager.Instance.FileCount - 1; i >= 0; i--)
            {
                FileInstance file = FileManager.Instance.GetFile(i);
                FileManager.Instance.CloseFile(file);
            }

            // Records and caches are cleared only after every file has been closed.
            FileOperationRecord.Instance.Clear();
            FileOpeningCache.Instance.Clear();
            FileSceneRecord.Instance.Clear();
            PPTFileRecord.Instance.Clear();

            LogHelper.Log(string.Format("FileModule close files {0}", UnityEngine.Time.realtimeSinceStartup - t1));

            // 文件打开事件
            OpenFile.OpenFileIgnoreFeedback -= OpenFile_OpenFileIgnoreFeedback;
            // 文件文件事件
            FileManager.Instance.OnFileAdd -= Instance_OnFileAdd;
            FileManager.Instance.OnFileCreateStart -= Instance_OnFileCreateStart;
            FileManager.Instance.OnFileCreateCompeleted -= Instance_OnFileCreateCompeleted;
            FileManager.Instance.OnFileOpenStart -= Instance_OnFileOpenStart;
            FileManager.Instance.OnFileOpenProgressChanged -= Instance_OnFileOpenProgressChanged;
            FileManager.Instance.OnFileOpenCompeleted -= Instance_OnFileOpenCompeleted;
            FileManager.Instance.OnFileOpenCancel -= Instance_OnFileOpenCancel;
            FileManager.Instance.OnFileSaveStart -= Instance_OnFileSaveStart;
            FileManager.Instance.OnFileSaveProgressChanged -= Instance_OnFileSaveProgressChanged;
            FileManager.Instance.OnFileSaveCompeleted -= Instance_OnFileSaveCompeleted;
            FileManager.Instance.OnFileCloseStart -= Instance_OnFileCloseStart;
            FileManager.Instance.OnFileCloseProgressChanged -= Instance_OnFileCloseProgressChanged;
            FileManager.Instance.OnFileCloseCompeleted -= Instance_OnFileCloseCompeleted;
            FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            FileManager.Instance.OnPageCreated -= Instance_OnPageCreated;
            FileManager.Instance.OnItemRemoved -= Instance_OnItemRemoved;
            FileManager.Instance.OnItemCreated -= Instance_OnItemCreated;
            // 场景素材加载事件
            FileManager.Instance.LoadSceneEventHandler -= OnLoadSceneFromFile;

            // The timer is restarted here so the second log reports only FileManager.Release.
            t1 = UnityEngine.Time.realtimeSinceStartup;

            FileManager.Instance.Release();

            LogHelper.Log(string.Format("FileModule release {0}", UnityEngine.Time.realtimeSinceStartup - t1));
        }

        #endregion

        #region 初始化焦点设置
        /// <summary>
        /// Makes this AppManager, an IFocusable, both the main focus and the current focus.
        /// </summary>
        void Init_FocusModule()
        {
            LogTime.StartRecord("(延迟初始化)焦点设置初始化用时");

            try
            {
                FocusControl.Instance.SetMainFocus(this);
                FocusControl.Instance.SetFocus(this);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            LogTime.EndRecord();
        }
        #endregion

        #region 照片墙
        void Register_PhotoWall()
        {
            LogTime.StartRecord("(延迟初始化)照片墙初始化用时");

            try
            {
                // Assigning null first drops any existing subscribers. Only OnPhotoWallRender
                // remains, even if this registration runs more than once.
                PhotoWallAnimStyle.PWAnimCommon.UpdateRender = null;
                PhotoWallAnimStyle.PWAnimCommon.UpdateRender += OnPhotoWallRender;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            LogTime.EndRecord();
        }

        /// <summary>
        /// Unsubscribes the photo wall render handler.
        /// </summary>
        void Release_PhotoWall()
        {
            PhotoWallAnimStyle.PWAnimCommon.UpdateRender -= OnPhotoWallRender;
        }
        #endregion

        #region 处理资源自动回收功能

        /// <summary>
        /// Adds AssetUnloadHelper to this GameObject only if it is missing, so repeated calls never
        /// attach a second copy.
        /// </summary>
        void Deal_AssetUnload()
        {
            LogTime.StartRecord("(延迟初始化)自动回收功能初始化用时");

            if (this.gameObject.GetComponent<AssetUnloadHelper>() == null)
            {
                this.gameObject.AddComponent<AssetUnloadHelper>();
            }

            LogTime.EndRecord();
        }

        #endregion
    }
}
