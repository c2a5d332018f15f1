/*
 * Keeps display templates in step with presentation pages: it fetches template configurations for
 * the loaded scene, turns a page's track and DisplayTemplateIndex into a TemplateInfo, makes sure
 * that template's asset bundle is on disk, and places the page's PPT through SceneTrackController.
 * Scene, page-switch, snapshot and selection events, plus UI calls to apply, preview or cancel a
 * template, all lead into SetTemplateByTrack. The shared state is as follows.
 * _dicUsedTemplateByPages tracks which template each page uses, and
 * templateInfoOfCurrentNeedLoadTemplate names the single template to load when its bundle download
 * finishes. The update-time dictionaries, persisted as JSON, decide whether to download again.
 * Init must run before use to subscribe events and create folders, and Release undoes it.
 */
using Autofac;
using DisplayTemplate;
using Newtonsoft.Json;
using GalroRo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.NetMonitor;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using PriviZo.Snapshot;
using PriviZo.UndoRedo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using DownloadArgs = SylaTec.DownloadArgs;
using JsonHelper = SylaTec.JsonHelper;

namespace EltaTix
{
    /// <summary>
    /// 模板控制器
    /// </summary>
    public class TemplateController
    {

        #region Single instance
        /// <summary>
        /// Created lazily by Instance using a double-checked lock. Release sets this back to null,
        /// so the next access builds a fresh controller that needs Init again.
        /// </summary>
        private static TemplateController instance;
        private static object locker = new object();
        public static TemplateController Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new TemplateController();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion
        #region Private Specified

        /// <summary>
        /// Template whose bundle is awaited. SetTemplateByTrack and PagePreviewTemplateByUI set it
        /// before calling DownloadTemplateAB, and it is cleared once LoadTemplate runs. Only one is
        /// held, so a later request overwrites it, and a finished download for an older ResId is
        /// then not loaded.
        /// </summary>
        DisplayTemplate.TemplateInfo templateInfoOfCurrentNeedLoadTemplate;
        #endregion
        #region Public Field

        /// <summary>
        /// Invoked from the CanUseTemplate setter with the new value.
        /// </summary>
        public TemplateController.TemplateStateChanged templateStateChanged;

        public delegate void TemplateStateChanged(bool canUse);

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool CanUseTemplate
        {
            get
            {
                return _canUseTemplate;
            }
            set
            {
                // The event fires only on a real change, so setting the same value twice notifies
                // subscribers once.
                if (_canUseTemplate != value)
                {
                    _canUseTemplate = value;
                    if (templateStateChanged != null)
                    {
                        templateStateChanged(_canUseTemplate);
                    }
                }
            }
        }

        /// <summary>
        /// 是否有预览页
        /// </summary>
        public bool HavePreviewPage
        {
            get
            {
                // True between PagePreviewTemplateByUI and the next ApplyPreviewTemplate or
                // RevertPreviewTemplate.
                return _previewPage != null ? true : false;
            }
        }

        /// <summary>
        /// 下载模板文件字典
        /// 资源标识--下载对象DownloadArgs
        /// </summary>
        private readonly Dictionary<string, DownloadArgs> _templateInfoDownloadingDict = new Dictionary<string, DownloadArgs>();

        /// <summary>
        /// 需要加载预览模板
        /// </summary>
        private readonly Dictionary<DisplayTemplate.TemplateInfo, System.Action<UnityEngine.Texture>> templateInfosOfNeedLoadPreview = new Dictionary<DisplayTemplate.TemplateInfo, System.Action<UnityEngine.Texture>>();

        /// <summary>
        /// 模板info更新时间(json文件)
        /// </summary>
        private readonly Dictionary<string, long> templateInfosUpdateTime = new Dictionary<string, long>();

        /// <summary>
        /// 模板下载ab文件所在路径
        /// </summary>
        private string _templateABFolder = Path.Combine(AppManager.Instance.RoamingDirctory, "Config/DisplayTemplate/TemplateAssetBundles");

        /// <summary>
        /// 模板info文件下载路径
        /// </summary>
        private string _templateInfoFolder = Path.Combine(AppManager.Instance.RoamingDirctory, "Config/DisplayTemplate/TemplateInfo");

        /// <summary>
        /// 模板预览图文件
        /// </summary>
        private string _templatePreviewFolder = Path.Combine(AppManager.Instance.RoamingDirctory, "Config/DisplayTemplate/TemplatePreview");

        /// <summary>
        /// 模板预览图 resId-更新时间
        /// </summary>
        private Dictionary<string, string> DicPreviewUpdateTime = new Dictionary<string, string>();

        /// <summary>
        /// Read again before each online preview check and rewritten after a preview download
        /// completes.
        /// </summary>
        private string _templatePreviewUpdateTime = Path.Combine(AppManager.Instance.RoamingDirctory, "Config/DisplayTemplate/TemplatePreview/UpdateTime.json");

        /// <summary>
        /// 模板ab resId-更新时间
        /// </summary>
        private Dictionary<string, string> DicABUpdateTime = new Dictionary<string, string>();

        /// <summary>
        /// Read again before each online bundle check and rewritten only after the pending
        /// template's bundle finishes downloading.
        /// </summary>
        private string _templateABUpdateTime = Path.Combine(AppManager.Instance.RoamingDirctory, "Config/DisplayTemplate/TemplateAssetBundles/UpdateTime.json");

        /// <summary>
        /// 当前使用模板的页面.模板是否可见，改变
        /// </summary>
        private readonly Dictionary<PageInstance, string> _dicUsedTemplateByPages = new Dictionary<PageInstance, string>();


        #endregion

        #region Private Field


        /// <summary>
        /// Stays false until template infos exist and exactly one page is selected, or until
        /// AddTemplateInfos sets it.
        /// </summary>
        private bool _canUseTemplate = false;

        /// <summary>
        /// Last value reported by TemplateManager.TemplateInfoLoaded. It is combined with the
        /// selection count whenever the selection changes.
        /// </summary>
        private bool haveInfos = false;
        #endregion

        #region Private Constuctor
        /// <summary>
        /// Only the Instance getter constructs the controller.
        /// </summary>
        private TemplateController()
        {

        }
        #endregion

        #region Public fucntion the ppt model,template controll interface method

        /// <summary>
        /// Subscribes to scene, file, snapshot, selection and TemplateManager events, then prepares
        /// folders and update times before TemplateManager.Init. That order lets TemplateManager
        /// find the folders already in place.
        /// </summary>
        public void Init()
        {
            PPTSceneController.Instance.OnSceneLoadStart += OnPPTSceneLoadStart;
            PPTSceneController.Instance.OnSceneLoadCompleted += OnPPTSceneLoadCompleted;
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            SnapshotManager.Instance.OnSnapshotStart += Instance_OnSnapshotStart;
            SnapshotManager.Instance.OnSnapshotCompeleted += Instance_OnSnapshotCompeleted;
            DependencyInjection.Container.Resolve<PageSelection>().OnPageSelectChanged += TemplateController_OnPageSelectChanged;

            //TemplateManager初始化
            TemplateManager.Instance.TemplateInfoLoaded += Instance_TemplateInfoLoaded;
            TemplateManager.Instance.TemplateLoaded += Instance_TemplateLoaded;
            CreateDefaultFolder(_templateABFolder);
            CreateDefaultFolder(_templateInfoFolder);
            CreateDefaultFolder(_templatePreviewFolder);
            LoadInfoUpdateTime();

            // TemplateManager receives the same bundle and preview folders that DownloadTemplateAB
            // and DownloadTemplatePreview save into.
            TemplateManager.Instance.Init(_templateABFolder, _templatePreviewFolder);
        }

        private void Instance_TemplateLoaded(DisplayTemplate.TemplateInfo templateInfo)
        {
            // Logs the seconds since timeSpan, which is stamped just before each LoadTemplate
            // call.
            LogHelper.Log(null, this.GetType().Name, "Instance_TemplateLoaded", "ResId:" + templateInfo.ResId, Time.realtimeSinceStartup - timeSpan);
        }

        private void Instance_TemplateInfoLoaded(bool haveinfos)
        {
            haveInfos = haveinfos;
            // The property pattern is false for a null list or any count other than 1. So
            // templates become usable only with one selected page and loaded infos.
            CanUseTemplate = DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages is { Count: 1 } ? haveInfos : false;
        }

        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            // Re-applies the template of the page at e.CurrentIndex in the switching file.
            PageInstance page = FileManager.Instance.GetPage(e.File, e.CurrentIndex);
            RefreshTemplate(page);
        }

        private void TemplateController_OnPageSelectChanged(object sender, EventArgs e)
        {
            List<PageInstance> pages = DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages;
            // A null selection leaves CanUseTemplate unchanged. Otherwise one page restores
            // haveInfos, and zero or several pages disable templates.
            if (pages != null)
            {
                if (pages.Count == 1)
                {
                    CanUseTemplate = haveInfos;
                }
                else
                {
                    CanUseTemplate = false;
                }
            }
        }

        private void Instance_OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            // Only snapshots whose target is a GameObject belonging to a page are handled.
            GameObject gobj = e.Target as GameObject;
            if (gobj != null)
            {
                PageInstance page = FileManager.Instance.GetPage(gobj);
                PageInstance current = FileManager.Instance.CurrentFile.CurrentPage;
                if (page != null && current != null)
                {
                    TemplateInfo currentTemplateInfo = GetTemplateInfo(current);
                    DisplayTemplate.TemplateInfo snapShotPageTemplateInfo = GetTemplateInfo(page);
                    // Once the snapshot is taken, the current page is re-applied if it has no
                    // template or if its TemplateInfo differs by reference from the snapshotted
                    // page's. This undoes the setup that Instance_OnSnapshotStart did for the
                    // captured page.
                    if (currentTemplateInfo != null)
                    {
                        if (snapShotPageTemplateInfo != currentTemplateInfo)
                        {
                            RefreshTemplate();
                        }
                    }
                    else
                    {
                        RefreshTemplate();
                    }
                }
            }
        }

        private void Instance_OnSnapshotStart(object sender, SnapshotEventArgs e)
        {
            GameObject gobj = e.Target as GameObject;
            if (gobj != null)
            {
                PageInstance page = FileManager.Instance.GetPage(gobj);
                if (page != null)
                {
                    // The captured page gets its template applied before the snapshot, so the
                    // image shows it.
                    RefreshTemplate(page);
                }
            }
        }

        /// <summary>
        /// Pending preview callbacks are dropped, so a preview download finishing later finds
        /// nothing to call.
        /// </summary>
        public void ClearTemplateNeedLoadPreview()
        {
            templateInfosOfNeedLoadPreview.Clear();
        }

        /// <summary>
        /// Turns the change type into two flags for SetTemplateByTrack. Page, File and Cancel keep
        /// the page's index and reset the PPT when no template is found. Apply keeps the index and
        /// never resets. Scene, Track and PPTParse switch to the track default. Any other type
        /// leaves both flags false.
        /// </summary>
        public void SetPPTAndTemplate(GameObject gObj, SceneTrack trackInfo, int pageIndex, PageChangeTrackType type)
        {
            if (gObj != null && trackInfo != null)
            {
                bool useDefault = false;
                bool resetPPTDefault = false;
                switch (type)
                {
                    case PageChangeTrackType.Page:
                    case PageChangeTrackType.File:
                    case PageChangeTrackType.Cancel:
                        useDefault = false;
                        resetPPTDefault = true;
                        break;
                    case PageChangeTrackType.Apply:
                        useDefault = false;
                        resetPPTDefault = false;
                        break;
                    case PageChangeTrackType.Scene:
                    case PageChangeTrackType.Track:
                    case PageChangeTrackType.PPTParse:
                        useDefault = true;
                        resetPPTDefault = true;
                        break;
                    default:
                        break;
                }
                SetTemplateByTrack(gObj, trackInfo, pageIndex, useDefault, resetPPTDefault);
            }
        }

        public int GetCurTrackTemplateCount(int curTrackIndex)
        {
            return TemplateManager.Instance.GetCurTrackTemplateCount(curTrackIndex);
        }

        /// <summary>
        /// Commits a template choice with undo support. UnloadTemplate runs first so the page's old
        /// template can be freed if no other page uses it. The undo operation records the old index
        /// before DisplayTemplateIndex is overwritten. Apply is then used so the chosen index is
        /// not replaced by the default.
        /// </summary>
        public void PageChangeTemplateByUI(FileInstance file, PageInstance page, int templateIndex)
        {
            if (file != null && page != null)
            {
                UnloadTemplate(page);
                UndoRedoDisplayTemplateChange undoRedoDisplayTemplateChange = new UndoRedoDisplayTemplateChange(page.DisplayTemplateIndex, templateIndex, page);
                UndoRedoManager.Instance.AddOperation(undoRedoDisplayTemplateChange);
                page.DisplayTemplateIndex = templateIndex;
                SceneTrack track = SceneTrackController.Instance.GetSceneTrackByPage(page);
                int pageIndex = FileManager.Instance.GetPageIndex(file, page);
                SetPPTAndTemplate(page.Root, track, pageIndex, PageChangeTrackType.Apply);
                int index = SceneTrackManager.Instance.GetSceneTrackIndex(track);
            }
        }

        /// <summary>
        /// Shows a template on the page without changing DisplayTemplateIndex or the undo history.
        /// ApplyPreviewTemplate commits it and RevertPreviewTemplate discards it.
        /// </summary>
        public void PagePreviewTemplateByUI(FileInstance file, PageInstance page, int templateIndex)
        {
            if (file != null && page != null)
            {
                TemplateManager.Instance.HideAllTemplate();
                _previewPage = page;
                _previewTemplateIndex = templateIndex;
                SceneTrack track = SceneTrackController.Instance.GetSceneTrackByPage(page);
                int pageIndex = FileManager.Instance.GetPageIndex(file, page);
                int index = SceneTrackManager.Instance.GetSceneTrackIndex(track);
                // The template is looked up by the page's track index and the previewed
                // templateIndex, not by the page's stored index.
                TemplateInfo info = TemplateManager.Instance.GetTemplateInfo(index, templateIndex);
                if (info != null)
                {
                    templateInfoOfCurrentNeedLoadTemplate = info;
                    DownloadTemplateAB(info);
                    SceneTrackController.Instance.SetPPTByTrack(page.Root, info, pageIndex);
                }
            }
        }

        private int _previewTemplateIndex;
        /// <summary>
        /// Commits the preview on the current file, then resets the preview fields. Going through
        /// PageChangeTemplateByUI reaches SetTemplateByTrack, whose RevertPreviewTemplate call does
        /// the full preview cleanup first.
        /// </summary>
        public void ApplyPreviewTemplate()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                if (HavePreviewPage)
                {
                    PageChangeTemplateByUI(FileManager.Instance.CurrentFile, _previewPage, _previewTemplateIndex);
                    _previewPage = null;
                    _previewTemplateIndex = -1;
                }
            }
        }
        /// <summary>
        /// Clears the preview fields before RefreshTemplate. RefreshTemplate reaches
        /// SetTemplateByTrack, which calls this method again, and with _previewPage already null
        /// HavePreviewPage is false, so that call returns at once.
        /// </summary>
        public void RevertPreviewTemplate()
        {
            if (HavePreviewPage)
            {
                try
                {
                    _previewPage = null;
                    _previewTemplateIndex = -1;
                    TemplateManager.Instance.HideAllTemplate();
                    // With null, no page entry is removed, but every loaded template not used by
                    // any page is unloaded, including the one that was previewed.
                    UnloadTemplate(null);
                    RefreshTemplate();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        /// <summary>
        /// Removes the page's template, recording the change for undo with -1 as the new index.
        /// Cancel makes SetTemplateByTrack reset the PPT to the track's point whenever no
        /// TemplateInfo is found for the page.
        /// </summary>
        public void PageCancelTemplateByUI(FileInstance file, PageInstance page)
        {
            if (file != null && page != null)
            {
                UnloadTemplate(page);
                UndoRedoDisplayTemplateChange undoRedoDisplayTemplateChange = new UndoRedoDisplayTemplateChange(page.DisplayTemplateIndex, -1, page);
                UndoRedoManager.Instance.AddOperation(undoRedoDisplayTemplateChange);
                page.DisplayTemplateIndex = -1;
                SceneTrack track = SceneTrackController.Instance.GetSceneTrackByPage(page);
                int pageIndex = FileManager.Instance.GetPageIndex(file, page);
                SetPPTAndTemplate(page.Root, track, pageIndex, PageChangeTrackType.Cancel);
            }
        }

        public void GetTemplatePreview(int curTrackIndex, int TemplateIndex, System.Action<UnityEngine.Texture> callback)
        {
            // The preview for an unknown track or template index is silently skipped and the
            // callback is never invoked.
            TemplateInfo info = TemplateManager.Instance.GetTemplateInfo(curTrackIndex, TemplateIndex);
            if (info != null)
            {
                // Stored before downloading so OnDownloadCompleteEvent can find the callback. A
                // second request for the same info replaces the earlier callback.
                templateInfosOfNeedLoadPreview[info] = callback; //检查下载完成 可用
                DownloadTemplatePreview(info, callback);
            }
        }

        /// <summary>
        /// Returns the index of the track's default template, or -1 when the lookup throws.
        /// </summary>
        public int GetCurTrackDefaultTemplateInfoIndex(int curTrackIndex)
        {
            int index = -1;
            try
            {
                index = TemplateManager.Instance.GetTemplateInfoIndex(TemplateManager.Instance.GetDefaultTemplateInfo(curTrackIndex));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            return index;
        }

        /// <summary>
        /// Re-applies the template of the current file's current page. It does nothing when either
        /// is null.
        /// </summary>
        public void RefreshTemplate()
        {
            FileInstance file = FileManager.Instance.CurrentFile;
            if (file != null)
            {
                PageInstance page = file.CurrentPage;
                if (page != null)
                {
                    RefreshTemplate(page);
                }
            }

        }

        /// <summary>
        /// Re-applies the page's stored template using the Page change type, then refreshes the
        /// template dialog if one is open.
        /// </summary>
        public void RefreshTemplate(PageInstance page)
        {
            if (FileManager.Instance.CurrentFile != null && page != null)
            {
                SceneTrack track = SceneTrackController.Instance.GetSceneTrackByPage(page);
                int pageIndex = FileManager.Instance.CurrentFile.GetPageIndex(page);
                SetPPTAndTemplate(page.Root, track, pageIndex, PageChangeTrackType.Page);
                DlgDisplayTemplate dlg = UIManager.Instance.GetExistDlg<DlgDisplayTemplate>();
                dlg?.RefreshItem();
            }
        }

        /// <summary>
        /// Resolves the page's track to its index, then asks TemplateManager for the template at
        /// the page's DisplayTemplateIndex. A null page gives null.
        /// </summary>
        public DisplayTemplate.TemplateInfo GetTemplateInfo(PageInstance page)
        {
            TemplateInfo info = null;
            if (page != null)
            {
                SceneTrack track = SceneTrackController.Instance.GetSceneTrackByPage(page);
                int index = SceneTrackManager.Instance.GetSceneTrackIndex(track);
                info = TemplateManager.Instance.GetTemplateInfo(index, page.DisplayTemplateIndex);
            }
            return info;
        }

        public GameObject GetTemplateGameObj(DisplayTemplate.TemplateInfo info)
        {
            GameObject gObj = null;
            if (info != null)
            {
                gObj = TemplateManager.Instance.GetTemplateGameObject(info);
            }
            return gObj;
        }

        /// <summary>
        /// Mirrors the subscriptions made in Init, releases TemplateManager and clears the
        /// singleton, so the next Instance access creates a new controller.
        /// </summary>
        public void Release()
        {
            PPTSceneController.Instance.OnSceneLoadCompleted -= OnPPTSceneLoadCompleted;
            PPTSceneController.Instance.OnSceneLoadStart -= OnPPTSceneLoadStart;

            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            SnapshotManager.Instance.OnSnapshotStart -= Instance_OnSnapshotStart;
            SnapshotManager.Instance.OnSnapshotCompeleted -= Instance_OnSnapshotCompeleted;
            DependencyInjection.Container.Resolve<PageSelection>().OnPageSelectChanged -= TemplateController_OnPageSelectChanged;
            TemplateManager.Instance.TemplateLoaded -= Instance_TemplateLoaded;
            TemplateManager.Instance.TemplateInfoLoaded -= Instance_TemplateInfoLoaded;
            TemplateManager.Instance.Release();
            instance = null;
        }

        public void HideAllTemplate()
        {
            TemplateManager.Instance.HideAllTemplate();
        }
        #endregion

        #region Private Function 隐藏该类

        /// <summary>
        /// Disables templates and clears every loaded template while a new scene loads.
        /// </summary>
        private void OnPPTSceneLoadStart(string floder)
        {
            CanUseTemplate = false;
            TemplateManager.Instance.ClearAllTempalte();
        }
        /// <summary>
        /// After a successful load, template configurations are requested for each GUID in the
        /// scene. An empty or null list clears the infos. A failed load changes nothing.
        /// </summary>
        private void OnPPTSceneLoadCompleted(string floder, bool isSuccess)
        {
            if (isSuccess)
            {
                if (SceneDataManager.Instance.CurrentScene != null)
                {
                    List<string> configGuids = SceneDataManager.Instance.CurrentScene.TemplateConfig; //场景里的显示模板的配置信息
                    if (configGuids != null && configGuids.Count > 0)
                    {
                        foreach (string configGuid in configGuids)
                        {
                            DownloadTemplateInfo(configGuid);
                        }
                    }
                    else
                    {
                        TemplateManager.Instance.ClearTemplateInfo(); //数量为零，要清空
                    }
                }
            }
        }

        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {

        }

        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
 
        }


        /// <summary>
        /// 根据场景和模板同步PPT
        /// </summary>
        /// <param name="gObj"></param>
        /// <param name="trackInfo"></param>
        /// <param name="pageIndex"></param>
        /// <param name="useDefault">是否直接设置默认模板，场景切换、轨道改变需要直接设置默认模板</param>
        /// <param name="resetPPTDefault">是否重置默认值，页面片段 轨道切换 取消应用设为true</param>
        private void SetTemplateByTrack(GameObject gObj, SceneTrack trackInfo, int pageIndex, bool useDefault, bool resetPPTDefault)
        {
            // Any open preview is discarded first, so it does not remain over the page being set
            // up.
            RevertPreviewTemplate();
            int index = SceneTrackManager.Instance.GetSceneTrackIndex(trackInfo);
            // gObj is expected to belong to a page, because the result is used without a null
            // check.
            PageInstance page = FileManager.Instance.GetPage(gObj);
            // Despite the name, this holds the page's DisplayTemplateIndex.
            int curTrackIndex = page.DisplayTemplateIndex;
            TemplateInfo info = null;
            // The default replaces a chosen template only when the page already has one. A page at
            // -1 stays without a template even on a scene or track change. For example, index 2 on
            // a track change becomes the default template's index.
            if (useDefault && curTrackIndex >= 0) //使用默认模板
            {
                info = TemplateManager.Instance.GetDefaultTemplateInfo(index);
                page.DisplayTemplateIndex = TemplateManager.Instance.GetTemplateInfoIndex(info);
            }
            else
            {
                info = TemplateManager.Instance.GetTemplateInfo(index, curTrackIndex);
            }

            //通过TemplateInfo同步模板
            if (info != null)
            {
                // The pending template is recorded before DownloadTemplateAB, so either an
                // immediate load or a later download completion can load it.
                templateInfoOfCurrentNeedLoadTemplate = info;
                DownloadTemplateAB(info);
                SceneTrackController.Instance.SetPPTByTrack(gObj, info, pageIndex);

                // A page without an entry gets the template's ResId. An existing non-empty ResId
                // is replaced when it differs. An existing empty ResId is left as it is.
                if (_dicUsedTemplateByPages.TryGetValue(page, out string templateResId))
                {
                    if (!string.IsNullOrEmpty(templateResId))
                    {
                        if (templateResId != info.ResId)
                        {
                            _dicUsedTemplateByPages[page] = info.ResId;
                        }
                    }
                }
                else
                {
                    _dicUsedTemplateByPages[page] = info.ResId;
                }
            }
            else
            {
                // With no template, all are hidden. The PPT is reset to the track's point only
                // when resetPPTDefault is set.
                TemplateManager.Instance.HideAllTemplate();
                if (resetPPTDefault) //一个册子，页面片段应用，切换轨道，取消应用，需要重置为默认值
                {
                    SceneTrackController.Instance.SetGObjByPPTPoint(gObj, trackInfo, pageIndex);
                }
            }
            //快照
            if (PPTStateManager.Instance.CurState != SylaTec.FSMStateEnum.Play)
            {
                // Snapshots are refreshed everywhere except in the Play state.
                SnapshotHandler.SnapshotPage(page);
            }
        }

        /// <summary>
        /// Loads one template configuration into TemplateManager. The cached file is named after
        /// the GUID inside the template info folder.
        /// </summary>
        private void DownloadTemplateInfo(string ConfigGuid)
        {
            string templateInfoFilePath = Path.Combine(_templateInfoFolder, ConfigGuid);
            DisplayTemplateConfig templateConfig = new DisplayTemplateConfig();

            if (!NetMonitorSingleton.Instance.HasNetwork) //没网：本地有就加载，没有就为Null
            {
                // Offline, the cached file is used if present. Otherwise the infos are cleared. An
                // empty GUID resolves to the folder itself, which File.Exists reports as missing.
                if (File.Exists(templateInfoFilePath))
                {
                    templateConfig.ParseFile(templateInfoFilePath);
                    AddTemplateInfos(templateConfig, true);
                }
                else
                {
                    AddTemplateInfos(templateConfig, false);
                }
            }
            else  //有网：有则判断ID是否更新，在下载，没有则下载
            {
                if (!string.IsNullOrEmpty(ConfigGuid))
                {
                    ServerManager.Instance.GetDisplayTemplateConfig(ConfigGuid, (bool success, string msg) =>
                    {
                        if (success)
                        {
                            // The cached file is parsed first and the server JSON is then parsed
                            // into the same config. The file is rewritten only when the server
                            // JSON parses, and the infos are added either way.
                            if (File.Exists(templateInfoFilePath))
                            {
                                templateConfig.ParseFile(templateInfoFilePath);
                            }
                            if (templateConfig.ParseJson(msg))
                            {
                                templateConfig.SaveConfig(templateInfoFilePath);
                            }
                            AddTemplateInfos(templateConfig, true);
                        }
                        else  //下载失败了
                        {
                            AddTemplateInfos(templateConfig, false);
                        }
                    });
                }
                else
                {
                    TemplateManager.Instance.ClearTemplateInfo(); //添加失败，要清空InfoList
                }
            }
        }

        /// <summary>
        /// If canAddTemplateInfos is true and tracks are present, the infos are added and
        /// CanUseTemplate is set to true without checking the selection. If it is true but no
        /// tracks are present, the infos are cleared and CanUseTemplate is set to false. If it is
        /// false, the infos are cleared and CanUseTemplate is left unchanged.
        /// </summary>
        private void AddTemplateInfos(DisplayTemplateConfig templateConfig, bool canAddTemplateInfos)
        {
            if (canAddTemplateInfos)
            {
                if (templateConfig.DicTrackTemplates != null && templateConfig.DicTrackTemplates.Count > 0)
                {
                    TemplateManager.Instance.AddTemplateInfos(templateConfig.DicTrackTemplates);
                    CanUseTemplate = true;
                }
                else
                {
                    TemplateManager.Instance.ClearTemplateInfo(); //添加失败，要清空InfoList
                    CanUseTemplate = false;
                }
            }
            else
            {
                TemplateManager.Instance.ClearTemplateInfo(); //添加失败，要清空InfoList
            }
        }

        /// <summary>
        /// Makes the template's bundle available and loads it. The local file is expected to be
        /// named ResId.assetbundle inside the bundle folder.
        /// </summary>
        private void DownloadTemplateAB(TemplateInfo templateInfo)
        {
            string filePath = Path.Combine(_templateABFolder, templateInfo.ResId + ".assetbundle");
            // Offline with no local file, nothing loads and templateInfoOfCurrentNeedLoadTemplate
            // stays set.
            if (!NetMonitorSingleton.Instance.HasNetwork)
            {
                if (File.Exists(filePath))
                {
                    timeSpan = Time.realtimeSinceStartup;
                    TemplateManager.Instance.LoadTemplate(templateInfo);
                    templateInfoOfCurrentNeedLoadTemplate = null;
                }
            }
            else //判断ID是否更新，在下载，没有则下载
            {
                //ab文件更新时间
                if (File.Exists(_templateABUpdateTime))
                {
                    string jsonStr = File.ReadAllText(_templateABUpdateTime);
                    if (!string.IsNullOrEmpty(jsonStr))
                    {
                        // The in-memory dictionary is replaced by the file's contents, so entries
                        // not yet written to disk are dropped.
                        DicABUpdateTime = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonStr);
                    }
                }

                PrivateResourcesManager.SearchArgs args = new PrivateResourcesManager.SearchArgs()
                {
                    category = "3D半成品",
                    moreFilter = new PrivateResourcesManager.Filter { Identifiers = new List<string>() { templateInfo.ResId } },
                    callback = (searchArgs, result) =>
                    {
                        // A failed search ends here, with no load and no download.
                        if (!searchArgs.success) return;

                        result.items.ForEach(data =>
                        {
                            // An identifier already downloading is skipped. Its completion handler
                            // loads the bundle.
                            if (_templateInfoDownloadingDict.ContainsKey(data.identifier)) return;

                            bool needDownload = true;

                            string oldUpdateTime;
                            // DateTime.Parse throws on an unparsable lastUpdate, and that
                            // exception leaves the callback.
                            DateTime newUpdateTime = DateTime.Parse(data.lifeCycle.lastUpdate);
                            // The stored time is advanced before the download finishes. If the
                            // download then fails, the next call sees an equal time and
                            // downloads again only when the bundle file is missing.
                            if (DicABUpdateTime.TryGetValue(templateInfo.ResId, out oldUpdateTime))
                            {
                                if (DateTime.Parse(oldUpdateTime) < newUpdateTime)
                                {
                                    DicABUpdateTime[templateInfo.ResId] = data.lifeCycle.lastUpdate;
                                }
                                else
                                {
                                    // A time that is not newer than the stored one means no
                                    // download, unless the bundle file is missing. An unknown
                                    // ResId is recorded and downloaded.
                                    needDownload = !File.Exists(filePath);
                                }
                            }
                            else
                            {
                                DicABUpdateTime.Add(templateInfo.ResId, data.lifeCycle.lastUpdate);
                            }

                            if (needDownload)
                            {
                                // The "pc" platform file is tried first, then the "source" file.
                                // The saved name is the identifier plus the URL's extension.
                                DownloadArgs downloadArgs = GetDownloadArgs(_templateABFolder, data, data.identifier, "pc");
                                if (downloadArgs == null)
                                {
                                    downloadArgs = GetDownloadArgs(_templateABFolder, data, data.identifier);
                                }

                                if (downloadArgs != null)
                                {
                                    // The "ab" tag sends the completion to the bundle branch of
                                    // OnDownloadCompleteEvent.
                                    downloadArgs.custom = "ab";
                                    _templateInfoDownloadingDict[data.identifier] = downloadArgs;
                                    CreateDownload(downloadArgs);
                                }
                            }

                            // The local bundle is loaded at once only when no download of it is in
                            // progress; otherwise the completion handler loads the new bundle.
                            if (!_templateInfoDownloadingDict.ContainsKey(data.identifier) && File.Exists(filePath))
                            {
                                timeSpan = Time.realtimeSinceStartup;
                                TemplateManager.Instance.LoadTemplate(templateInfo);
                                templateInfoOfCurrentNeedLoadTemplate = null;
                            }
                        });
                    },
                };

                var ppm = PrivateResourcesManager.Instance;
                ppm.SearchResources(args);
            }
        }

        /// <summary>
        /// Delivers the thumbnail texture through callback. The thumbnail is stored as
        /// ThumbnailResId.png in the preview folder.
        /// </summary>
        private void DownloadTemplatePreview(TemplateInfo templateInfo, Action<Texture> callback)
        {
            //本地库有文件的情况需判断是否版本更新
            string filePath = Path.Combine(_templatePreviewFolder, templateInfo.ThumbnailResId + ".png");

            if (!NetMonitorSingleton.Instance.HasNetwork)
            {
                if (File.Exists(filePath))
                {
                    TemplateManager.Instance.GetPreview(templateInfo, callback);
                    templateInfosOfNeedLoadPreview.Remove(templateInfo);//用完就清理
                }
                else//没网且预览文件没下载 没预览
                {
                    // Offline with no file, the callback gets null, meaning no preview.
                    callback(null);
                }
            }
            else//判断ID是否更新，在下载，没有则下载
            {
                if (File.Exists(_templatePreviewUpdateTime))
                {
                    string jsonStr = File.ReadAllText(_templatePreviewUpdateTime);
                    if (!string.IsNullOrEmpty(jsonStr))
                    {
                        // The in-memory dictionary is replaced by the file's contents on every
                        // online request.
                        DicPreviewUpdateTime = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonStr);
                    }
                }

                PrivateResourcesManager.SearchArgs args = new PrivateResourcesManager.SearchArgs()
                {
                    moreFilter = new PrivateResourcesManager.Filter
                    {
                        Identifiers = new List<string> { templateInfo.ThumbnailResId }
                    },
                    callback = (searchArgs, result) =>
                    {
                        if (!searchArgs.success) return;

                        result.items.ForEach(data =>
                        {
                            // A thumbnail already downloading is skipped. The callback stored in
                            // templateInfosOfNeedLoadPreview is used once it completes.
                            if (_templateInfoDownloadingDict.ContainsKey(data.identifier)) return;

                            bool needDownload = true;

                            string oldUpdateTime;
                            DateTime newUpdateTime = DateTime.Parse(data.lifeCycle.lastUpdate);
                            if (DicPreviewUpdateTime.TryGetValue(templateInfo.ThumbnailResId, out oldUpdateTime))
                            {
                                if (DateTime.Parse(oldUpdateTime) < newUpdateTime)
                                {
                                    DicPreviewUpdateTime[templateInfo.ThumbnailResId] = data.lifeCycle.lastUpdate;
                                }
                                else
                                {
                                    // Unlike the bundle path, a time that is not newer never
                                    // downloads, even if the local file is missing. That case
                                    // reaches callback(null) below.
                                    needDownload = false;
                                }
                            }
                            else
                            {
                                DicPreviewUpdateTime.Add(templateInfo.ThumbnailResId, data.lifeCycle.lastUpdate);
                            }

                            if (needDownload)
                            {
                                DownloadArgs downloadArgs = GetDownloadArgs(_templatePreviewFolder, data, data.identifier);
                                if (downloadArgs != null)
                                {
                                    // The "preview" tag sends the completion to the preview branch
                                    // of OnDownloadCompleteEvent.
                                    downloadArgs.custom = "preview";
                                    _templateInfoDownloadingDict[data.identifier] = downloadArgs;
                                    CreateDownload(downloadArgs);
                                }
                            }
                            else
                            {
                                if (File.Exists(filePath))
                                {
                                    TemplateManager.Instance.GetPreview(templateInfo, callback);
                                    templateInfosOfNeedLoadPreview.Remove(templateInfo);//用完就清理
                                }
                                else//已是最新版本，但本地没有预览文件
                                {
                                    callback(null);//没有预览
                                }
                            }

                        });
                    }
                };

                var prm = PrivateResourcesManager.Instance;
                prm.SearchImage(args);
            }

        }

        /// <summary>
        /// Returns null when the folder is empty, data or techInfo is null, or techInfo lacks the
        /// platform key. For example, customName "abc" with a URL ending ".png" saves as "abc.png"
        /// in fullpath. Without customName the title is used.
        /// </summary>
        private DownloadArgs GetDownloadArgs(string fullpath, ResourceData data, string customName = null, string platform = "source")
        {
            if (string.IsNullOrEmpty(fullpath) || data == null || data.techInfo == null || !data.techInfo.ContainsKey(platform))
                return null;

            string url = PrivateResourcesManager.Instance.GetResourceUrl(data, platform);
            string extensionName = Path.GetExtension(url);
            string fileName = (string.IsNullOrEmpty(customName) ? data.title : customName) + extensionName;
            string savePath = Path.Combine(fullpath, fileName);
            return new DownloadArgs()
            {
                identifier = data.identifier,
                url = url,
                savePath = savePath
            };
        }

        /// <summary>
        /// Starts only downloads whose progress is below 1. The handler is removed before being
        /// added, so the same args object never carries it twice.
        /// </summary>
        private void CreateDownload(DownloadArgs args)
        {
            if (args != null && args.progress < 1)
            {
                args.OnDownloadCompleted -= OnDownloadCompleteEvent;
                args.OnDownloadCompleted += OnDownloadCompleteEvent;
                PrivateResourcesManager.Instance.CreateDownload(args, false);
            }
        }

        /// <summary>
        /// Handles a finished download. It returns early when there is no request or it is not
        /// finished.
        /// </summary>
        private void OnDownloadCompleteEvent(DownloadArgs args)
        {
            try
            {
                if (args?.DownloadRequest == null)
                {
                    return;
                }

                if (args.DownloadRequest.IsFinished())
                {
                    // Removing the identifier lets later searches start a new download for it.
                    _templateInfoDownloadingDict.Remove(args.identifier);
                    if ("ab".Equals(args.custom))
                    {
                        // The bundle loads only if it belongs to the template still pending. The
                        // AB update times are saved only in that case.
                        if (templateInfoOfCurrentNeedLoadTemplate != null && args.identifier == templateInfoOfCurrentNeedLoadTemplate.ResId)
                        {
                            timeSpan = Time.realtimeSinceStartup;
                            TemplateManager.Instance.LoadTemplate(templateInfoOfCurrentNeedLoadTemplate);
                            templateInfoOfCurrentNeedLoadTemplate = null;

                            //保存ab文件更新时间
                            string jsonInfos = JsonConvert.SerializeObject(DicABUpdateTime);
                            // The JSON fully overwrites the update-time file.
                            StreamWriter sw = new StreamWriter(_templateABUpdateTime);
                            sw.Write(jsonInfos);
                            sw.Flush();
                            sw.Close();
                        }

                    }

                    else if ("preview".Equals(args.custom))
                    {
                        // The first pending request whose ThumbnailResId matches receives its
                        // texture, and the preview update times are saved. The pending entry
                        // itself stays in the dictionary.
                        if (templateInfosOfNeedLoadPreview.Count > 0)
                        {
                            foreach (var item in templateInfosOfNeedLoadPreview.Keys)
                            {
                                if (item.ThumbnailResId == args.identifier)
                                {
                                    TemplateManager.Instance.GetPreview(item, templateInfosOfNeedLoadPreview[item]);
                                    //保存预览文件更新时间
                                    string jsonInfos = JsonConvert.SerializeObject(DicPreviewUpdateTime);
                                    StreamWriter sw = new StreamWriter(_templatePreviewUpdateTime);
                                    sw.Write(jsonInfos);
                                    sw.Flush();
                                    sw.Close();

                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Creates the folder if it is absent, including missing parent folders.
        /// </summary>
        private void CreateDefaultFolder(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Replaces templateInfosUpdateTime with UpdateTime.json from the info folder, but only
        /// when it loads as a non-null dictionary.
        /// </summary>
        private void LoadInfoUpdateTime()
        {
            string filepath = Path.Combine(_templateInfoFolder, "UpdateTime.json");
            var configDict = JsonHelper.LoadConfig<Dictionary<string, long>>(filepath);
            if (configDict != null)
            {
                templateInfosUpdateTime.Clear();
                foreach (var keyValue in configDict)
                {
                    templateInfosUpdateTime[keyValue.Key] = keyValue.Value;
                }
            }
        }

        /// <summary>
        /// Writes templateInfosUpdateTime to the same file LoadInfoUpdateTime reads.
        /// </summary>
        private void SaveInfoUpdateTime()
        {
            string filepath = Path.Combine(_templateInfoFolder, "UpdateTime.json");
            JsonHelper.SaveConfig(templateInfosUpdateTime, filepath);
        }

        /// <summary>
        /// Page currently showing a preview, or null. HavePreviewPage is derived from it.
        /// </summary>
        PageInstance _previewPage;

        /// <summary>
        /// Removes the page's entry, then unloads every loaded template whose id no page still
        /// uses. For example, with A and B loaded and pages using only A, B is unloaded.
        /// </summary>
        private void UnloadTemplate(PageInstance UnloadPage)
        {
            if (UnloadPage != null && _dicUsedTemplateByPages.ContainsKey(UnloadPage))
            {
                _dicUsedTemplateByPages.Remove(UnloadPage);
            }
            List<string> templateUUIDs = _dicUsedTemplateByPages.Values.ToList();
            Dictionary<string, GameObject> tempDic = TemplateManager.Instance.templateGameObjs;
            List<string> noUsedTempIds = tempDic.Keys.ToList();
            foreach (var tempId in tempDic.Keys)
            {
                foreach (var usedTempId in templateUUIDs)
                {
                    if (tempId == usedTempId)
                    {
                        if (noUsedTempIds.Contains(tempId)) //把正在使用的去掉
                        {
                            noUsedTempIds.Remove(tempId);
                        }
                    }
                }
            }
            // The loop runs over a copied list of ids, so TemplateManager.UnloadTemplate never
            // changes the collection being iterated.
            foreach (var tempId in noUsedTempIds)//把没使用的清除
            {
                TemplateManager.Instance.UnloadTemplate(tempId);
            }

        }
        #endregion Private Function


        /// <summary>
        /// realtimeSinceStartup captured just before LoadTemplate, read by Instance_TemplateLoaded
        /// to log load time.
        /// </summary>
        float timeSpan;
    }
}
