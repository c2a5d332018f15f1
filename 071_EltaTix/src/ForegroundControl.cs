/*
 * Manages per-page foreground decorations for a presentation. Each page stores its decoration's
 * data object under ForegroundPageKey in its ExtraPropDic, and ForegroundManager turns that data
 * back into a live ForegroundDecoration that is shown, hidden or destroyed. Init must run first:
 * it resolves the four managers from the container, builds a foreground camera that renders into a
 * screen-sized texture, and subscribes to file, page, transition, state and window events so the
 * visible decoration follows the current page. Apply and clear calls pick the pages whose
 * decoration changes and wrap the change in an undo record; they then download or locally resolve
 * the asset bundle, load its first prefab and attach the result to each page. Release unhooks
 * those events and saves the cache.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Autofac;
using Newtonsoft.Json;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.UndoRedo;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using ND3DPPTCommon;
using GalroRo;
using UnityEngine;
using UnityEngine.Events;
using SylaTec;
using EltaTix.UndoRedoOperations;
using CanvasPlugin;

namespace EltaTix
{
    /// <summary>
    /// 前景管理 
    /// </summary>
    [Register(Singleton = true)]
    public class ForegroundControl
    {
        #region Field
        /// <summary>
        /// Resolved in Init. It serves online search results, tags and downloads.
        /// </summary>
        private ForegroundDataManager _foregroundDataManager = null;
        /// <summary>
        /// Resolved in Init. It maps stored page data to live decorations and creates, shows and
        /// releases them.
        /// </summary>
        private ForegroundComponent.ForegroundManager _foregroundManager = null;
        /// <summary>
        /// Resolved in Init. It holds the recently searched and recently used lists, and Release
        /// saves them.
        /// </summary>
        private ForegroundCacheManager _foregroundCacheManager = null;
        /// <summary>
        /// Resolved in Init. It receives OnApplyForeground before each apply to the current page or
        /// to all pages.
        /// </summary>
        private ForegroundPreviewManager _foregroundPreviewManager = null;
        /// <summary>
        /// Key in each page's ExtraPropDic. Its value is a ForegroundDecorationData or null, and
        /// ParseForegroundData makes sure the key is present.
        /// </summary>
        public const string ForegroundPageKey = "Foreground";
        /// <summary>
        /// Prefab cache keyed by bundle path and filled by GetPrefab, so a bundle is loaded again
        /// only when its cached prefab is gone.
        /// </summary>
        private Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Last search result, replaced on every SearchForegroundDatas callback and read by
        /// GetForegroundByKey. It is null until the first search completes.
        /// </summary>
        private List<ForegroundComponent.ForegroundDecoration> _dataList = null;
        public List<ForegroundComponent.ForegroundDecoration> DataList { get { return _dataList; } }
        /// <summary>
        /// Raised with the success flag after a local apply or a download attempt. It is not raised
        /// when a decoration is removed.
        /// </summary>
        public UnityAction<bool, ForegroundComponent.ForegroundDecoration> onDownloadCompleted;
        public UnityAction<bool> onLoadCompleted;
        /// <summary>
        /// Created by ForegroundManager in Init. Its view is copied from the main camera whenever
        /// CopyComp runs.
        /// </summary>
        private Camera _foregroundCamera = null;
        public Camera ForegroundCamera
        {
            get { return _foregroundCamera; }
            set { _foregroundCamera = value; }
        }

        /// <summary>
        /// Temporary render texture with a 32-bit depth buffer and the foreground camera's target.
        /// It is sized from the screen at Init time, and OnWindowSizeChangeEvent only re-copies the
        /// camera.
        /// </summary>
        private RenderTexture _rt;
        #endregion

        #region Public Methods
        /// <summary>
        /// Must run before any other instance member. The order matters: ForegroundManager gets the
        /// search path before it creates the camera, and the camera must exist before
        /// CanvasViewChangeListener and the window and state handlers copy the main camera onto it.
        /// </summary>
        public void Init()
        {
            // Folder under StreamingAssets that is handed to ForegroundManager.Init; it is created
            // when absent.
            String resourceSearchPath = Application.streamingAssetsPath + "/ThirdPlugins/Foreground/";
            if (!Directory.Exists(resourceSearchPath))
            {
                Directory.CreateDirectory(resourceSearchPath);
            }

            _foregroundManager = DependencyInjection.Container.Resolve<ForegroundComponent.ForegroundManager>();
            _foregroundDataManager = DependencyInjection.Container.Resolve<ForegroundDataManager>();
            _foregroundCacheManager = DependencyInjection.Container.Resolve<ForegroundCacheManager>();
            _foregroundPreviewManager = DependencyInjection.Container.Resolve<ForegroundPreviewManager>();
            _foregroundManager.Init(resourceSearchPath);

            _foregroundCamera = _foregroundManager.CreateForegroundCamera();
            _rt = RenderTexture.GetTemporary(Screen.width, Screen.height, 32);
            _foregroundCamera.targetTexture = _rt;

            CanvasViewChangeListener();

            _foregroundDataManager.Init();


            _foregroundCacheManager.Init();
            _foregroundPreviewManager.Init();

            // Each FileManager, TransitionPlayControl and PPTStateManager handler is removed
            // before it is added, so calling Init again still leaves one subscription for each of
            // them.
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            FileManager.Instance.OnSwitchPage += OnSwitchPage;

            FileManager.Instance.OnFileSwitchStart -= OnFileSwitchStart;
            FileManager.Instance.OnFileSwitchStart += OnFileSwitchStart;

            FileManager.Instance.OnFileSwitchCompeleted -= OnFileSwitchCompeleted;
            FileManager.Instance.OnFileSwitchCompeleted += OnFileSwitchCompeleted;

            FileManager.Instance.OnPageRemoved -= OnPageRemoved;
            FileManager.Instance.OnPageRemoved += OnPageRemoved;

            FileManager.Instance.OnFileOpenCompeleted -= OnFileOpenCompeleted;
            FileManager.Instance.OnFileOpenCompeleted += OnFileOpenCompeleted;

            FileManager.Instance.OnFileCloseStart -= OnFileCloseStart;
            FileManager.Instance.OnFileCloseStart += OnFileCloseStart;

            TransitionPlayControl.Instance.OnTransitEffectCompleted -= OnTransitEfctCompleted;
            TransitionPlayControl.Instance.OnTransitEffectCompleted += OnTransitEfctCompleted;

            TransitionPlayControl.Instance.OnTransitEffectExit -= OnTransitExit;
            TransitionPlayControl.Instance.OnTransitEffectExit += OnTransitExit;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

            WinWindow.OnWindowSizeChange += OnWindowSizeChangeEvent;
        }

        /// <summary>
        /// Keeps the foreground camera matched to the main camera after a resize. The width and
        /// height arguments are not read.
        /// </summary>
        private void OnWindowSizeChangeEvent(int width, int height)
        {
            CanvasManager.Instance.CopyComp(CameraManager.MainCamera, _foregroundCamera);
        }

        /// <summary>
        /// Re-copies the main camera onto the foreground camera when the state machine reports the
        /// Edit state.
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            if (e.CurState == FSMStateEnum.Edit || e.CurState == FSMStateEnum.Edit)
            {
                CanvasManager.Instance.CopyComp(CameraManager.MainCamera, _foregroundCamera);
            }
        }

        /// <summary>
        /// 画布视角监听 改变前景摄像头的位置
        /// </summary>
        public void CanvasViewChangeListener()
        {
            //设置画面位置
            ForegroundComponent.FgCameraFade fgCameraFade = CameraManager.MainCamera.gameObject.AddComponent<ForegroundComponent.FgCameraFade>();
            // The FgCameraFade just added to the main camera is bound to the foreground camera,
            // and then the main camera's view is copied onto it. Each call adds another
            // FgCameraFade component.
            fgCameraFade.SetCamera(_foregroundCamera);
            CanvasManager.Instance.CopyComp(CameraManager.MainCamera, _foregroundCamera);
         
        }




        /// <summary>
        /// Destroys the live decoration of every page in the file being closed. The pages'
        /// ForegroundPageKey entries are left untouched.
        /// </summary>
        private void OnFileCloseStart(object sender, FileCloseEventArgs e)
        {
            if (e.File != null)
            {
                int pageCount = e.File.PageCount;
                for (int i = 0; i < pageCount; i++)
                {

                    PageInstance page = e.File.GetPage(i);
                    if (page != null)
                    {
                        Dictionary<string, object> extraPropDic = ParseForegroundData(page);
                        if (extraPropDic != null)
                        {
                            // ParseForegroundData guarantees the key exists, so this indexer does
                            // not throw. A null entry gives a null as-cast, which is passed
                            // straight to GetForegroundDecoration.
                            ForegroundComponent.ForegroundDecoration foreground = _foregroundManager.GetForegroundDecoration(extraPropDic[ForegroundPageKey] as ForegroundComponent.ForegroundDecorationData);
                            if (foreground != null)
                            {
                                foreground.Destroy();
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds decorations for every page of a newly opened file from the data already stored
        /// in each page.
        /// </summary>
        private void OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            if (e.File != null)
            {
                for (int j = 0; j < e.File.PageCount; j++)
                {
                    PageInstance pageInstance = e.File.GetPage(j);
                    Dictionary<string, object> extraPropDic = ParseForegroundData(pageInstance);
                    if (extraPropDic != null)
                    {


                        // Only pages that already carry foreground data are rebuilt. Other pages
                        // just gain a null entry from ParseForegroundData.
                        if (extraPropDic[ForegroundPageKey] != null)
                        {
                            // The decoration returned here is handed to ApplyLocalForeground,
                            // which reads its Data.resourceId to find the local bundle.
                            ForegroundComponent.ForegroundDecoration foreground = _foregroundManager.GetForegroundDecoration(extraPropDic[ForegroundPageKey] as ForegroundComponent.ForegroundDecorationData);
                            ApplyLocalForeground(foreground, e.File, pageInstance);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a decoration's resource id to a local bundle path and applies it to one page.
        /// The file argument is not read.
        /// </summary>
        private void ApplyLocalForeground(ForegroundComponent.ForegroundDecoration foreground, FileInstance file, PageInstance page)
        {
            // A null lookup result stays null and falls to the logged error. Doubled slashes are
            // collapsed first, for example "a//b.ab" becomes "a/b.ab".
            string path = GarreLor.ResFactory.Instance.GetFilePathByResourceId(foreground.Data.resourceId, "", "", "");
            path = path?.Replace("//", "/");
            if (!string.IsNullOrEmpty(path))
            {
                // ApplyForeground works on page lists, so the single page is wrapped in one.
                List<PageInstance> pageInstanceList = new List<PageInstance>() { page };
                ApplyForeground(foreground, pageInstanceList, path);
            }
            else
            {
                Debug.LogError("GetFilePathByResourceId failed");
            }
        }

        /// <summary>
        /// Runs callback after the current page's foreground animation. If the page has a
        /// decoration, callback is handed to ForegroundManager.Show; otherwise, or when no file is
        /// open, it is invoked at once.
        /// </summary>
        public void OnDelayStartEffect(UnityAction callback)
        {
            bool noFgEffect = true;
            if (FileManager.Instance.CurrentFile != null)
            {

                ForegroundComponent.ForegroundDecoration fg = GetForegroundDecorationFromPage(FileManager.Instance.CurrentFile.CurrentPage);
                if (fg != null)
                {
                    noFgEffect = false;
                    //1.display前景动画
                    _foregroundManager.Show(fg, false, true, callback);
                }
            }
            if (noFgEffect)
            {
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Destroys the live decoration of each removed page. A null Pages list is ignored.
        /// </summary>
        private void OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            var pages = e.Pages;
            if (pages != null)
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    Dictionary<string, object> extraPropDic = ParseForegroundData(pages[i]); ;
                    if (extraPropDic != null)
                    {
                        ForegroundComponent.ForegroundDecoration foreground = _foregroundManager.GetForegroundDecoration(extraPropDic[ForegroundPageKey] as ForegroundComponent.ForegroundDecorationData);
                        if (foreground != null)
                        {
                            foreground.Destroy();
                        }
                    }
                }
            }
        }

        private void OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
        }

        /// <summary>
        /// Hides the decoration on the old file's current page, then shows the one on the new
        /// file's current page. Either side is skipped when that file is null.
        /// </summary>
        private void OnFileSwitchStart(object sender, FileSwitchEventArgs e)
        {
            if (e.OldFile != null)
            {
                PageInstance pageInstance = e.OldFile.CurrentPage;
                ForegroundComponent.ForegroundDecoration foreground = GetForegroundDecorationFromPage(pageInstance);
                if (foreground != null)
                {
                    _foregroundManager.Show(foreground, false, false);
                }
            }

            if (e.CurrentFile != null)
            {
                PageInstance pageInstance = e.CurrentFile.CurrentPage;
                ShowPageForeground(pageInstance);
            }
        }


        /// <summary>
        /// Hides the decoration of the page being left, then shows the one on the page being
        /// entered. For example, a switch from index 2 to 3 hides page 2's foreground and shows
        /// page 3's.
        /// </summary>
        private void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            FileInstance file = e.File;
            PageInstance curPage = file.GetPage(e.CurrentIndex);
            PageInstance lastPage = file.GetPage(e.LastIndex);
            ForegroundComponent.ForegroundDecoration foreground = GetForegroundDecorationFromPage(lastPage);
            if (foreground != null)
            {
                _foregroundManager.Show(foreground, false, false);
            }

            ShowPageForeground(curPage);
        }

        private void OnTransitExit(object sender, EventArgs e)
        {
            // Fires when a transition effect exits. After the guard for an open file and current
            // page, the current page's foreground is shown again.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                ShowPageForeground(FileManager.Instance.CurrentFile.CurrentPage);
            }
        }

        private void OnTransitEfctCompleted(object sender, EventArgs e)
        {
            // Same re-show as OnTransitExit, run when the transition effect completes.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                ShowPageForeground(FileManager.Instance.CurrentFile.CurrentPage);
            }
        }

        /// <summary>
        /// Looks up the page's decoration and passes it to Show with both flags true, even when the
        /// lookup returns null. A null page is skipped.
        /// </summary>
        private void ShowPageForeground(PageInstance page)
        {
            if (page != null)
            {
                ForegroundComponent.ForegroundDecoration foreground = GetForegroundDecorationFromPage(page);
                _foregroundManager.Show(foreground, true, true);
            }
        }

        /// <summary>
        /// Mirror of Init. It unhooks every handler, saves the recent cache, then releases the
        /// managers; the null-conditional calls let it run even if Init never did.
        /// </summary>
        public void Release()
        {

            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            FileManager.Instance.OnFileSwitchStart -= OnFileSwitchStart;
            FileManager.Instance.OnFileSwitchCompeleted -= OnFileSwitchCompeleted;
            FileManager.Instance.OnPageRemoved -= OnPageRemoved;
            FileManager.Instance.OnFileOpenCompeleted -= OnFileOpenCompeleted;
            FileManager.Instance.OnFileCloseStart -= OnFileCloseStart;
            TransitionPlayControl.Instance.OnTransitEffectCompleted -= OnTransitEfctCompleted;
            TransitionPlayControl.Instance.OnTransitEffectExit -= OnTransitExit;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;

            WinWindow.OnWindowSizeChange -= OnWindowSizeChangeEvent;

            _foregroundCacheManager?.SaveForegroundCache();
            _foregroundManager?.Release();
            _foregroundDataManager?.Release();
            _foregroundPreviewManager?.Release();
        }

        /// <summary>
        /// 搜索在线前景数据
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="category"></param>
        /// <param name="search"></param>
        public void SearchForegroundDatas(UnityAction<List<ForegroundComponent.ForegroundDecoration>, bool> callback, string category = null, string search = null)
        {
            // The result replaces _dataList before the caller's callback runs, so
            // GetForegroundByKey sees this search inside that callback.
            _foregroundDataManager.SearchForegroundDatas((List<ForegroundComponent.ForegroundDecoration> datas, bool success) =>
            {
                _dataList = datas;
                callback?.Invoke(datas, success);
            }, category, search);
        }

        public void GetRecentForegroundDatas(UnityAction<Dictionary<RecentlyUsedData, ForegroundComponent.ForegroundDecoration>> callback, string search = "")
        {
            // Runs an uncategorised search with the given text, indexes the results by Data.id,
            // and lets the cache manager pair its recently used records with those decorations.
            SearchForegroundDatas((List<ForegroundComponent.ForegroundDecoration> list, bool success) =>
            {
                Dictionary<string, ForegroundComponent.ForegroundDecoration> idToForeground = new Dictionary<string, ForegroundComponent.ForegroundDecoration>();
                for (int i = 0; i < list.Count; i++)
                {
                    // Dictionary.Add requires each id in the result to be unique; a repeated id
                    // throws ArgumentException.
                    idToForeground.Add(list[i].Data.id, list[i]);
                }
                Dictionary<RecentlyUsedData, ForegroundComponent.ForegroundDecoration> foregrounds = _foregroundCacheManager.GetRecentlyUsed(idToForeground);
                callback?.Invoke(foregrounds);
            }, string.Empty, search);
        }

        public List<string> GetRecentlySearch()
        {
            return _foregroundCacheManager.RecentlySearch;
        }

        public void AddRecentlySearch(string search)
        {
            _foregroundCacheManager.AddRecentlySearch(search);
        }

        public void ClearRecentlySearch()
        {
            // Clears the list returned by RecentlySearch without saving. Saving happens through
            // SaveForegroundCache, which Release calls.
            _foregroundCacheManager.RecentlySearch.Clear();
        }

        public string[] GetTags()
        {
            return _foregroundDataManager.Tags;
        }

        /// <summary>
        /// 下载并应用前景
        /// </summary>
        /// <param name="foregroundDecoration"></param>
        /// <param name="pages"></param>
        public void DownloadAndApplyForeground(ForegroundComponent.ForegroundDecoration foregroundDecoration, List<PageInstance> pages, UnityAction<bool> onGetForegroundCompleted = null)
        {
            // A null decoration means "remove": every listed page is cleared and only
            // onGetForegroundCompleted fires, reporting success.
            if (foregroundDecoration == null)
            {
                // The loading dialog is closed in every branch: here at once, in the local branch
                // after applying, and in the download branch when the download callback runs.
                DlgLoadingForeground.Close();

                for (int j = 0; j < pages.Count; j++)
                {
                    ClearForeground(pages[j]);
                }
                onGetForegroundCompleted?.Invoke(true);
            }
            else if (foregroundDecoration.Local)
            {
                // A local decoration skips downloading. Each page resolves its own bundle path
                // through ApplyLocalForeground, and after the loop both callbacks report true.
                foreach (var page in pages)
                {
                    ApplyLocalForeground(foregroundDecoration, null, page);
                }
                DlgLoadingForeground.Close();
                onDownloadCompleted?.Invoke(true, foregroundDecoration);
                onGetForegroundCompleted?.Invoke(true);
            }
            else
            {
                // A remote decoration is downloaded first. On success the returned path feeds
                // ApplyForeground; on failure no page changes, but both callbacks still receive
                // the result.
                _foregroundDataManager.DownloadForeground(foregroundDecoration, (string path, bool success) =>
                {
                    DlgLoadingForeground.Close();

                    if (success)
                    {
                        ApplyForeground(foregroundDecoration, pages, path);
                    }
                    onDownloadCompleted?.Invoke(success, foregroundDecoration);
                    onGetForegroundCompleted?.Invoke(success);
                });

            }
        }

        /// <summary>
        /// Returns the page's ExtraPropDic, creating the dictionary and a null ForegroundPageKey
        /// entry when they are missing, so callers can index the key directly. It returns null only
        /// for a null page or pageData, and it writes to the page even when the caller only reads.
        /// </summary>
        public static Dictionary<string, object> ParseForegroundData(PageInstance page)
        {
            if (page != null && page.pageData != null)
            {
                if (page.pageData.ExtraPropDic == null)
                {
                    page.pageData.ExtraPropDic = new Dictionary<string, object>();
                }               
                Dictionary<string, object> extraPropDic = page.pageData.ExtraPropDic as Dictionary<string, object>;
                if (!extraPropDic.ContainsKey(ForegroundPageKey))
                {
                    extraPropDic.Add(ForegroundPageKey, null);
                }
                return extraPropDic;
            }
            return null;
        }

        /// <summary>
        /// Attaches a decoration built from the bundle at path to each page, and expects
        /// FileManager.Instance.CurrentFile to be set. If a page already has a decoration, that
        /// decoration is hidden when the page is current, and destroyed when its Data differs. With
        /// the same Data, a Root and the current page, it is shown again and the method returns.
        /// Otherwise a new decoration is created, stored on the page, and made visible only for the
        /// current page.
        /// </summary>
        public void ApplyForeground(ForegroundComponent.ForegroundDecoration olForeground, List<PageInstance> pages, string path)
        {
            for (int i = 0; i < pages.Count; i++)
            {
                PageInstance page = pages[i];
                // Cached by path, so the bundle is loaded on the first page and the later pages
                // reuse the prefab.
                GameObject prefab = GetPrefab(path);
                Dictionary<string, object> extraPropDic = ParseForegroundData(page);
                if (extraPropDic != null)
                {
                    ForegroundComponent.ForegroundDecoration oldFg = _foregroundManager.GetForegroundDecoration(extraPropDic[ForegroundPageKey] as ForegroundComponent.ForegroundDecorationData);
                    if (oldFg != null)
                    {
                        if (page == FileManager.Instance.CurrentFile.CurrentPage)
                        {
                            oldFg.Show(false);
                        }
                        // Compares the Data objects by reference, not by id.
                        if (oldFg.Data != olForeground.Data)
                        {
                            oldFg.Destroy();
                        }
                        else
                        {
                            if (oldFg.Root != null && page == FileManager.Instance.CurrentFile.CurrentPage)
                            {
                                oldFg.Show(true);
                                return;
                            }
                        }
                    }
                }

                // Builds the decoration from the prefab and records its data on the page before
                // the null check. If GetForeground returns null, the page entry is set to null.
                ForegroundComponent.ForegroundDecoration foregroundDecoration = _foregroundManager.GetForeground(olForeground.Data, prefab, true);
                SetPageForegroundDecoration(page, foregroundDecoration);
                if (foregroundDecoration != null)
                {
                    if (foregroundDecoration != null)
                    {
                        // With prewarm off, the effect starts from its first frame rather than
                        // mid-cycle. With useAutoRandomSeed off, the system uses its randomSeed
                        // property, so the effect plays the same way each time.
                        ParticleSystem particleSys = foregroundDecoration.Root.GetComponentInChildren<ParticleSystem>();
                        if (particleSys != null)
                        {
                            ParticleSystem.MainModule mainSettings = particleSys.main;
                            if (mainSettings.prewarm)
                                mainSettings.prewarm = false;
                            if (particleSys.useAutoRandomSeed)
                                particleSys.useAutoRandomSeed = false;
                        }
                        else
                        {
                            Debug.LogWarning(" ## Uni Output ## cls:ForegroundControl func:ApplyForeground info: fg not contain particleSysm ");
                        }
                    }
                    // Marked Local, so a later DownloadAndApplyForeground with this decoration
                    // resolves its bundle through ApplyLocalForeground instead of downloading
                    // again.
                    foregroundDecoration.Local = true;
                    PageInstance curPage = FileManager.Instance.CurrentFile.CurrentPage;
                    //防止用户在切换过程中过度点击目的页
                    if (page == curPage)
                    {
                        foregroundDecoration.Show(true);
                        continue;
                    }

                    // For a page that is not current, the new decoration is hidden unless the
                    // current page already carries a decoration with the same id.
                    ForegroundComponent.ForegroundDecoration curFg = GetForegroundDecorationFromPage(curPage);
                    if (curFg != null && curFg.Data.id == foregroundDecoration.Data.id)
                    {
                        continue;//在切换页面的过程 本页换成了目的页的前景, 不需要隐藏
                    }
                    foregroundDecoration.Show(false);
                }
            }
        }

        /// <summary>
        /// Linear search over the last search result by Data.id. It returns null before any search
        /// or when no id matches.
        /// </summary>
        public ForegroundComponent.ForegroundDecoration GetForegroundByKey(string key)
        {
            if (_dataList != null)
            {
                for (int i = 0; i < _dataList.Count; i++)
                {
                    if (_dataList[i].Data.id == key)
                    {
                        return _dataList[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Applies one decoration, or removes it when null, to the current page with undo support.
        /// When the page already has the same id, or there is neither an old nor a new decoration,
        /// it only closes the loading dialog.
        /// </summary>
        public void ApplyCurrentPage(ForegroundComponent.ForegroundDecoration foreground)
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                PageInstance page = FileManager.Instance.CurrentFile.CurrentPage;
                Dictionary<string, object> extraPropDic = ParseForegroundData(page); ;
                ForegroundComponent.ForegroundDecoration oldForeground = null;
                if (extraPropDic != null)
                {
                    oldForeground = _foregroundManager.GetForegroundDecoration(extraPropDic[ForegroundPageKey] as ForegroundComponent.ForegroundDecorationData);
                }
                // Example: old id "a" and new id "a" compare equal, so the method returns. Old
                // null and new "a" compares null with "a" and continues. Old "a" and new null also
                // continues, which is a removal.
                if ((oldForeground == null && foreground == null) || oldForeground?.Data.id == foreground?.Data.id)
                {
                    DlgLoadingForeground.Close();
                    return;
                }

                List<PageInstance> selectedPages = new List<PageInstance> { FileManager.Instance.CurrentFile.CurrentPage };
                //应用特效
                _foregroundPreviewManager.OnApplyForeground(foreground, selectedPages);
                // Recording starts before the asynchronous apply and ends in its callback, so the
                // undo step captures the state after the apply. If the callback never runs, no
                // undo entry is added.
                UndoRedoForeground undoRedo = OnStartChangeFg(selectedPages);
                DownloadAndApplyForeground(foreground, new List<PageInstance> { FileManager.Instance.CurrentFile.CurrentPage }, (bool success) =>
                {
                    if (success && foreground != null)
                    {
                        // A null foreground (removal) records nothing as recently used.
                        _foregroundCacheManager.AddRecentlyUsed(foreground.Data.id);
                    }
                    OnEndChangeFG(selectedPages, undoRedo);
                });
            }
            else
                DlgLoadingForeground.Close();
        }

        /// <summary>
        /// Applies to every page whose foreground id differs from the new one; pages that already
        /// match are kept out of the preview, the undo record and the apply. With no file, or no
        /// differing page, only the loading dialog is closed.
        /// </summary>
        public void ApplyAllPage(ForegroundComponent.ForegroundDecoration foreground)
        {
            FileInstance file = FileManager.Instance.CurrentFile;
            if (file != null)
            {
                List<PageInstance> selectedPages = new List<PageInstance>();
                int pageCount = file.PageCount;

                for (int i = 0; i < pageCount; i++)
                {
                    PageInstance page = file.GetPage(i);
                    Dictionary<string, object> extraPropDic = ParseForegroundData(page);
                    ForegroundComponent.ForegroundDecoration oldForeground = null;
                    if (extraPropDic != null)
                    {
                        oldForeground = _foregroundManager.GetForegroundDecoration(extraPropDic[ForegroundPageKey] as ForegroundComponent.ForegroundDecorationData);
                    }
                    if ((oldForeground == null && foreground == null) || oldForeground?.Data.id == foreground?.Data.id)
                    {
                        continue;//跳过前景不变的页
                    }
                    else
                    {
                        selectedPages.Add(page);
                    }
                }
                //还原应用
                if (selectedPages.Count > 0)
                {
                    UndoRedoForeground undoRedo = OnStartChangeFg(selectedPages);
                    //应用全部
                    _foregroundPreviewManager.OnApplyForeground(foreground, selectedPages);
                    DownloadAndApplyForeground(foreground, selectedPages, (bool success) =>
                    {
                        if (success && foreground != null)
                        {
                            _foregroundCacheManager.AddRecentlyUsed(foreground.Data.id);
                        }
                        OnEndChangeFG(selectedPages, undoRedo);
                    });
                    // Returning here skips the dialog close below, because
                    // DownloadAndApplyForeground closes the dialog itself.
                    return;
                }
            }
            DlgLoadingForeground.Close();
        }

        /// <summary>
        /// Removes the current page's decoration with an undo step. It does nothing when the page
        /// has no decoration.
        /// </summary>
        public void ClearCurrentPage()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                List<PageInstance> selectedPages = new List<PageInstance>();
                PageInstance page = FileManager.Instance.CurrentFile.CurrentPage;
                Dictionary<string, object> extraPropDic = ParseForegroundData(page);
                ForegroundComponent.ForegroundDecoration oldForeground = null;
                if (extraPropDic != null)
                {
                    oldForeground = _foregroundManager.GetForegroundDecoration(extraPropDic[ForegroundPageKey] as ForegroundComponent.ForegroundDecorationData);
                }
                if (oldForeground == null)
                {
                    return;
                }
                else
                    selectedPages.Add(page);
                // The decoration is hidden before recording starts. ClearForeground then destroys
                // it and nulls the page entry between the start and end of the record.
                oldForeground.Show(false);
                UndoRedoForeground undoRedo = OnStartChangeFg(selectedPages);
                ClearForeground(page);
                OnEndChangeFG(selectedPages, undoRedo);
            }
        }

        /// <summary>
        /// Collects the pages that have a decoration for the undo record, then clears every page of
        /// the file; pages without one only get their entry reset to null. If no page has a
        /// decoration, nothing is cleared and no undo entry is added.
        /// </summary>
        public void ClearAllPage()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                List<PageInstance> selectedPages = new List<PageInstance>();
                int pageCount = FileManager.Instance.CurrentFile.PageCount;

                for (int i = 0; i < pageCount; i++)
                {
                    PageInstance page = FileManager.Instance.CurrentFile.GetPage(i);
                    Dictionary<string, object> extraPropDic = ParseForegroundData(page);
                    ForegroundComponent.ForegroundDecoration oldForeground = null;
                    if (extraPropDic != null)
                    {
                        oldForeground = _foregroundManager.GetForegroundDecoration(extraPropDic[ForegroundPageKey] as ForegroundComponent.ForegroundDecorationData);
                    }
                    if (oldForeground == null)
                    {
                        continue;
                    }
                    else
                        selectedPages.Add(page);
                }
                if (selectedPages.Count > 0)
                {
                    UndoRedoForeground undoRedo = OnStartChangeFg(selectedPages);
                    for (int i = 0; i < pageCount; i++)
                    {
                        PageInstance page = FileManager.Instance.CurrentFile.GetPage(i);
                        ClearForeground(page);
                    }
                    OnEndChangeFG(selectedPages, undoRedo);
                }
            }
        }
        /// <summary>
        /// Hides the decoration when the page is current, destroys it, then sets the entry to null
        /// so later lookups find nothing. The manager is fetched from the container rather than the
        /// field, as the static helpers do.
        /// </summary>
        public void ClearForeground(PageInstance page)
        {
            Dictionary<string, object> extraPropDic = ParseForegroundData(page);
            if (extraPropDic == null)
            {
                return;
            }
            FileInstance fileInstance = FileManager.Instance.CurrentFile;
            var fgManager = DependencyInjection.Container.Resolve<ForegroundComponent.ForegroundManager>();
            ForegroundComponent.ForegroundDecoration foregroundDecoration = fgManager.GetForegroundDecoration(extraPropDic[ForegroundPageKey] as ForegroundComponent.ForegroundDecorationData);
            if (fileInstance != null && fileInstance.CurrentPage == page)
            {
                foregroundDecoration?.Show(false);
            }
            foregroundDecoration?.Destroy();
            extraPropDic[ForegroundPageKey] = null;
        }

        /// <summary>
        /// Returns a recorder that has already captured the pages' state, or null for a null list.
        /// The matching OnEndChangeFG must receive the same pages.
        /// </summary>
        private UndoRedoForeground OnStartChangeFg(List<PageInstance> pages)
        {
            UndoRedoForeground undoRedo = null;
            if (pages != null)
            {
                undoRedo = new UndoRedoForeground();
                undoRedo.StartRecord(pages);
            }
            return undoRedo;
        }

        /// <summary>
        /// Captures the state after the change and registers the operation only when IsVaild
        /// accepts it. A null recorder is ignored.
        /// </summary>
        private void OnEndChangeFG(List<PageInstance> pages, UndoRedoForeground undoRedo)
        {
            if (undoRedo != null)
            {
                undoRedo.EndRecord(pages);
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Stores only the decoration's Data object in the page, or null for a null decoration,
        /// which clears the page's foreground entry.
        /// </summary>
        public static void SetPageForegroundDecoration(PageInstance page, ForegroundComponent.ForegroundDecoration foregroundDecoration)
        {
            Dictionary<string, object> extraPropDic = ParseForegroundData(page);
            if (extraPropDic != null)
            {
                extraPropDic[ForegroundPageKey] = foregroundDecoration?.Data;
            }
        }
        /// <summary>
        /// Static, so it resolves ForegroundManager from the container to turn stored data back
        /// into a decoration. A null page yields null, and a page without data passes null to
        /// GetForegroundDecoration.
        /// </summary>
        public static ForegroundComponent.ForegroundDecoration GetForegroundDecorationFromPage(PageInstance page)
        {
            Dictionary<string, object> extraPropDic = ParseForegroundData(page);
            if (extraPropDic != null)
            {
                var fgManager = DependencyInjection.Container.Resolve<ForegroundComponent.ForegroundManager>();
                ForegroundComponent.ForegroundDecorationData fgData = extraPropDic[ForegroundPageKey] as ForegroundComponent.ForegroundDecorationData;
                return fgManager.GetForegroundDecoration(fgData);
            }
            return null;
        }

        /// <summary>
        /// Returns the first GameObject in the bundle at path and caches it. A bundle with no
        /// GameObject returns null and nothing is cached, so the next call loads the bundle again.
        /// </summary>
        private GameObject GetPrefab(string path)
        {
            GameObject prefab = null;
            // A cached entry whose prefab was destroyed (Unity null) falls to the reload branch.
            // The reloaded prefab then replaces the stale entry.
            if (_prefabs.ContainsKey(path) && _prefabs[path] != null)
            {
                prefab = _prefabs[path];
            }
            else
            {
                var bundle = LoadAssetsByAssetBundle.Instance.LoadAB(path);

                var types = bundle.LoadAllAssets<GameObject>();

                if (types.Length > 0)
                {
                    prefab = types[0];
                    _prefabs[path] = prefab;
                }
            }

            return prefab;
        }

        #endregion

    }
}
