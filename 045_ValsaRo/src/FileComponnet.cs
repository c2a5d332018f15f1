/*
 * Bridges the shared FileManager singleton to the editor's other services by attaching handlers to
 * its file, page and item events. Init must run before Release, which closes the current file,
 * detaches the same handlers and releases the manager. Each added file gets its own undo/redo
 * stack keyed by the file object; a completed file switch makes that stack current and a completed
 * close removes it. Page and item handlers keep scene-track placement, render layers and page
 * snapshots in step with the document. Selection is cleared before the visible file or page
 * changes, and when the page on screen is removed or loses an item.
 */
using Autofac;
using PriviZo.DataProvider.BaseData;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using SylaTec.LO;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using System;
using System.Collections;
using UnityEngine;
namespace ValsaRo
{
    class FileComponnet : IComponent
    {
        public string ComponentName
        {
            get
            {
                return "FileManager";
            }
        }
        public void Init(string tempDirctory)
        {
            // Resources go in a "ResourceManager" subfolder of the given directory, for example
            // "C:/temp" becomes "C:/temp/ResourceManager" with the platform separator, and the
            // manager is initialized before any handler is attached.
            tempDirctory = System.IO.Path.Combine(tempDirctory, "ResourceManager");
            GalroRo.FileManager.Instance.Initialize(tempDirctory);
            // Every subscription here has a matching removal in Release; an event added in only
            // one place leaves the singleton holding a reference to this component after release.
            GalroRo.FileManager.Instance.OnFileAdd        += Instance_OnFileAdd;
            GalroRo.FileManager.Instance.OnFileCreateStart      += Instance_OnFileCreateStart;
            GalroRo.FileManager.Instance.OnFileCreateCompeleted += Instance_OnFileCreateCompeleted;
            GalroRo.FileManager.Instance.OnFileOpenStart  += Instance_OnFileOpenStart;
            GalroRo.FileManager.Instance.OnFileOpenProgressChanged += Instance_OnFileOpenProgressChanged;
            GalroRo.FileManager.Instance.OnFileOpenCompeleted      += Instance_OnFileOpenCompeleted;
            GalroRo.FileManager.Instance.OnFileOpenCancel += Instance_OnFileOpenCancel;
            GalroRo.FileManager.Instance.OnFileSaveStart          += Instance_OnFileSaveStart;
            GalroRo.FileManager.Instance.OnFileSaveProgressChanged += Instance_OnFileSaveProgressChanged;
            GalroRo.FileManager.Instance.OnFileSaveCompeleted += Instance_OnFileSaveCompeleted;
            GalroRo.FileManager.Instance.OnFileCloseStart += Instance_OnFileCloseStart;
            GalroRo.FileManager.Instance.OnFileCloseProgressChanged += Instance_OnFileCloseProgressChanged;
            GalroRo.FileManager.Instance.OnFileCloseCompeleted      += Instance_OnFileCloseCompeleted;
            GalroRo.FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
            GalroRo.FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            GalroRo.FileManager.Instance.OnPageRemoved        += Instance_OnPageRemoved;
            GalroRo.FileManager.Instance.OnSwitchPageStart    += Instance_OnSwitchPageStart;
            GalroRo.FileManager.Instance.OnSwitchPage         += Instance_OnSwitchPage;
            GalroRo.FileManager.Instance.OnPageCreated        += Instance_OnPageCreated;
            GalroRo.FileManager.Instance.OnItemRemoved        += Instance_OnItemRemoved;
            GalroRo.FileManager.Instance.OnItemCreated        += Instance_OnItemCreated;
            GalroRo.FileManager.Instance.LoadSceneEventHandler += OnLoadSceneFromFile;
        }

        public void Release()
        {
            // The current file is closed while the handlers are still attached, so the close
            // handlers still stop its parsing, clear selection and resource spots, and drop its
            // undo/redo stack.
            GalroRo.FileManager.Instance.CloseFile(GalroRo.FileManager.Instance.CurrentFile);
            GalroRo.FileManager.Instance.OnFileAdd        -= Instance_OnFileAdd;
            GalroRo.FileManager.Instance.OnFileCreateStart      -= Instance_OnFileCreateStart;
            GalroRo.FileManager.Instance.OnFileCreateCompeleted -= Instance_OnFileCreateCompeleted;
            GalroRo.FileManager.Instance.OnFileOpenStart        -= Instance_OnFileOpenStart;
            GalroRo.FileManager.Instance.OnFileOpenProgressChanged -= Instance_OnFileOpenProgressChanged;
            GalroRo.FileManager.Instance.OnFileOpenCompeleted -= Instance_OnFileOpenCompeleted;
            GalroRo.FileManager.Instance.OnFileOpenCancel -= Instance_OnFileOpenCancel;
            GalroRo.FileManager.Instance.OnFileSaveStart -= Instance_OnFileSaveStart;
            GalroRo.FileManager.Instance.OnFileSaveProgressChanged -= Instance_OnFileSaveProgressChanged;
            GalroRo.FileManager.Instance.OnFileSaveCompeleted -= Instance_OnFileSaveCompeleted;
            GalroRo.FileManager.Instance.OnFileCloseStart -= Instance_OnFileCloseStart;
            GalroRo.FileManager.Instance.OnFileCloseProgressChanged -= Instance_OnFileCloseProgressChanged;
            GalroRo.FileManager.Instance.OnFileCloseCompeleted -= Instance_OnFileCloseCompeleted;
            GalroRo.FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
            GalroRo.FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            GalroRo.FileManager.Instance.OnPageRemoved        -= Instance_OnPageRemoved;
            GalroRo.FileManager.Instance.OnSwitchPageStart    -= Instance_OnSwitchPageStart;
            GalroRo.FileManager.Instance.OnSwitchPage         -= Instance_OnSwitchPage;
            GalroRo.FileManager.Instance.OnPageCreated        -= Instance_OnPageCreated;
            GalroRo.FileManager.Instance.OnItemRemoved        -= Instance_OnItemRemoved;
            GalroRo.FileManager.Instance.OnItemCreated        -= Instance_OnItemCreated;
            GalroRo.FileManager.Instance.LoadSceneEventHandler -= OnLoadSceneFromFile;
            // The manager itself is released last, once nothing in this component listens to it.
            GalroRo.FileManager.Instance.Release();
        }

        /// <summary>
        /// Creates a fresh undo/redo stack for each added file and maps it to the file object; the
        /// switch-completed handler later fetches it with GetMappingObjectStack, and the
        /// close-completed handler removes the mapping.
        /// </summary>
        private void Instance_OnFileAdd(object sender, FileAddEventArgs e)
        {
            var stack = new UndoRedoStack();
            UndoRedoManager.Instance.SetStackMappingObject(e.File, stack);
        }

        private void Instance_OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            // Clears the recorded opened path, then wipes pending undo operations and the file's
            // stack mapping, so a closed file leaves no history behind.
            FileUtility.SetOpenedPPTPath(string.Empty);
            UndoRedoManager.Instance.ClearOperation();
            UndoRedoManager.Instance.ClearStackMappingObjectByMappingObject(e.File);
        }

        private void Instance_OnFileCloseProgressChanged(object sender, FileCloseProgressEventArgs e)
        {
        }

        /// <summary>
        /// Runs before the file closes: parsing for that file is stopped first, then selection is
        /// cleared and the file's resource spots are cleared.
        /// </summary>
        private void Instance_OnFileCloseStart(object sender, FileCloseEventArgs e)
        {
            LOParseManager.Instance.StopParse(e.File);
            var _select = DependencyInjection.Container.Resolve<ItemSelection>();
            _select.Select(null);
            ResFactorySync.Instance.ClearResSpot(e.File);

        }

        private void Instance_OnFileSaveCompeleted(object sender, FileSavedEventArgs e)
        {
        }

        private void Instance_OnFileSaveProgressChanged(object sender, FileSaveProgressEventArgs e)
        {
        }

        private void Instance_OnFileSaveStart(object sender, FileSaveStartEventArgs e)
        {
        }
        /// <summary>
        /// A cancelled open resets the opened path the same way a close does; the recent-file entry
        /// added when the open started is not removed here.
        /// </summary>
        private void Instance_OnFileOpenCancel(object sender, FileOpenCancelEventArgs e)
        {
            FileUtility.SetOpenedPPTPath(string.Empty);
        }

        private void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
        }

        private void Instance_OnFileOpenProgressChanged(object sender, FileOpenProgressEventArgs e)
        {
        }

        private void Instance_OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
            // The path goes into the recent list as soon as opening starts, before it is known
            // whether the open completes or is cancelled.
            RecentFileManager.Instance.AddNormalFile(e.FilePath);
        }

        private void Instance_OnFileCreateStart(object sender, System.EventArgs e)
        {
        }

        private void Instance_OnFileCreateCompeleted(object sender, FileCreateEventArgs e)
        {
        }

        private void Instance_OnFileSwitchStart(object sender, FileSwitchEventArgs e)
        {
            // Selection is cleared before the switch, so nothing stays selected on the file being
            // left.
            var _select = DependencyInjection.Container.Resolve<ItemSelection>();
            _select.Select(null);
        }
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            // The stack registered for this file in the add handler becomes current, so undo and
            // redo act on that file only.
            var stack = UndoRedoManager.Instance.GetMappingObjectStack(e.CurrentFile);
            UndoRedoManager.Instance.SetCurrentUndoRedoStack(e.CurrentFile, stack);

            // Only the roots are toggled: the old file's root is hidden and the new one shown, and
            // a null file or root is skipped.
            if (e.OldFile != null && e.OldFile.Root != null)
            {
                e.OldFile.Root.SetActive(false);
            }
            if (e.CurrentFile != null)
            {
                if (e.CurrentFile.Root != null)
                {
                    e.CurrentFile.Root.SetActive(true);
                }
                if (e.CurrentFile.CurrentPage != null)
                {
                    // Places the new file's current page root at its scene-track PPT point and
                    // moves the main camera to the track's camera point; the point index passed is
                    // the manager's CurrentFile.CurrentPageIndex.
                    var sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(e.CurrentFile.CurrentPage);
                    SceneTrackController.Instance.SetGObjByPPTPoint(e.CurrentFile.CurrentPage?.Root, sceneTrack, GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex);
                    SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, sceneTrack);
                }
            }
        }
        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            // Page-switch events for a file other than the current one are ignored, so a
            // background file never clears the selection.
            if (GalroRo.FileManager.Instance.CurrentFile == e.File)
            {
                var _select = DependencyInjection.Container.Resolve<ItemSelection>();
                _select.Select(null);
            }
        }
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (GalroRo.FileManager.Instance.CurrentFile == e.File)
            {
                // Page scale is reset to 1 before the pages are swapped and placed.
                PageScaleController.Instance.SetPageScale(1);

                if (GalroRo.FileManager.Instance.CurrentFile != null)
                {
                    // The page at e.LastIndex is hidden and the file's current page is shown.
                    var _prePage = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, e.LastIndex);
                    if (_prePage != null)
                    {
                        _prePage.SetActive(false);
                    }
                    if (GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        GalroRo.FileManager.Instance.CurrentFile.CurrentPage.SetActive(true);
                        // The scale is read, forced to 1 while the track and camera are
                        // positioned, and written back at the end, so placement works on unscaled
                        // values.
                        float _scale = PageScaleController.Instance.CurrentPageScale;
                        PageScaleController.Instance.SetPageScale(1f);
                        // The page before the new one supplies the previous track index: switching
                        // to index 3 reads page 2's TrackIndex, and when GetPage returns null, -1
                        // is passed instead.
                        var _page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, e.CurrentIndex - 1);
                        var _lastTrackIndex = _page?.TrackIndex ?? -1;
                        SceneTrackController.Instance.SetPageSceneTrack(
                            GalroRo.FileManager.Instance.CurrentFile.CurrentPage,
                            e.CurrentIndex,
                            GalroRo.FileManager.Instance.CurrentFile.CurrentPage.TrackIndex,
                            _lastTrackIndex,
                            GalroRo.FileManager.Instance.CurrentFile.CurrentPage.PanoramaKey
                        );
                        var _sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                        // The camera is moved to the track's camera point only when a main camera
                        // exists; the scale is restored either way.
                        if(CameraManager.MainCamera != null)
                        {
                            SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, _sceneTrack);
                        }
                        PageScaleController.Instance.SetPageScale(_scale);
                    }
                }
            }
        }

        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            // remove page res index
            if(e.File != null && e.Pages != null && e.Pages.Count > 0 && e.Indexs != null && e.Indexs.Count > 0)
            {
                // Runs only when the event has a file and non-empty Pages and Indexs lists; each
                // removed page's resource spots are cleared whether or not its file is current.
                for (int i = 0; i < e.Pages.Count; i++)
                    ResFactorySync.Instance.ClearResSpot(e.Pages[i]);
            }

            // Selection is cleared only when a removed page is the current page of the file on
            // screen; pages removed from other files, or other pages of this file, leave it
            // intact.
            if (GalroRo.FileManager.Instance.CurrentFile != null && e.File != null)
            {
                if (e.File == GalroRo.FileManager.Instance.CurrentFile)
                {
                    if(e.Pages != null && e.Pages.Count > 0)
                    {
                        for (int i = 0; i < e.Pages.Count; i++)
                        {
                            if (e.Pages[i] == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
                            {
                                var _select = DependencyInjection.Container.Resolve<ItemSelection>();
                                _select.Select(null);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For each new page, computes its index in the file, links its scene track to the previous
        /// page's track, puts it on the PPTPage layer, moves its root to its track point and takes
        /// a snapshot.
        /// </summary>
        private void Instance_OnPageCreated(object sender, PageCreatedEventArgs e)
        {
            if(e.File != null && e.Pages != null && e.Pages.Count > 0)
            {
                for (int i = 0; i < e.Pages.Count; i++)
                {
                    var _pageIndex = GalroRo.FileManager.Instance.GetPageIndex(e.File, e.Pages[i]);
                    // A page created at index 4 reads page 3's TrackIndex from the manager's
                    // current file; when GetPage returns null, -1 is passed as the last track
                    // index.
                    var _preIndex = _pageIndex - 1;
                    var _page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, _preIndex);
                    var _lastTrackIndex = _page?.TrackIndex ?? -1;

                    SceneTrackController.Instance.SetPageSceneTrack(
                        e.Pages[i],
                        _pageIndex, 
                        e.Pages[i].TrackIndex, 
                        _lastTrackIndex,
                        e.Pages[i].PanoramaKey
                    );
                    LayerUtility.SetLayer(e.Pages[i].Root.transform, LayerId.PPTPage, false);

                    //移动页面展示位置
                    var _sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(e.Pages[i]);
                    // The page's own index in the file is passed as the point index.
                    SceneTrackController.Instance.SetGObjByPPTPoint(e.Pages[i]?.Root, _sceneTrack, _pageIndex);

                    // The snapshot is taken after the page is placed and layered, once for each
                    // created page.
                    SnapshotHelper.SnapshotPage(e.Pages[i]);
                }
            }
        }

        private void Instance_OnItemRemoved(object sender, ItemRemoveEventArgs e)
        {
            // The page snapshot is retaken before anything else, even when the item came from a
            // file that is not current.
            SnapshotHelper.SnapshotPage(e.Page);

            if (GalroRo.FileManager.Instance.CurrentFile != null && e.File != null)
            {
                if(e.File == GalroRo.FileManager.Instance.CurrentFile)
                {
                    // Selection is cleared only when the item came from the page shown in the
                    // current file.
                    if (e.Page == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
                    {
                        var _select = DependencyInjection.Container.Resolve<ItemSelection>();
                        _select.Select(null);
                    }
                }
            }
        }
        /// <summary>
        /// Each new item gets a deferred parent-scale check and is put on the PPTItem and
        /// Selectable layers, then the page is snapshotted once for the whole batch.
        /// </summary>
        private void Instance_OnItemCreated(object sender, ItemCreatedEventArgs e)
        {
            if(e.Items != null && e.Items.Count > 0)
            {
                // The items are copied into a separate list first, so the loop runs over the items
                // as they were when the event fired.
                var _copyItems = new System.Collections.Generic.List<BaseInstance>();
                for (int i = 0; i < e.Items.Count; i++)
                {
                    _copyItems.Add(e.Items[i]);
                }
                for (int i = 0; i < _copyItems.Count; i++)
                {
                    var _item = _copyItems[i];
                    // Each item has its own try block: an item that throws is logged, the rest are
                    // still processed, and the final snapshot still runs.
                    try
                    {

                        // The coroutine is handed to Task.CreateTask rather than run inline, and
                        // its body only acts one frame later.
                        Task.CreateTask(SetItemParentScale(_item, e.Page), true);
                        LayerUtility.SetLayer(_item.Root.transform, LayerId.PPTItem, true);
                        LayerUtility.SetLayer(_item.Root.transform, LayerId.Selectable, false);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex, "");
                    }
                }

                SnapshotHelper.SnapshotPage(e.Page);
            }
        }

        /// <summary>
        /// Waits one frame, then resets a non-unit parent scale on the item's root to Vector3.one,
        /// waits another frame and retakes the page snapshot; when the parent is missing or already
        /// at scale one, nothing changes and no extra snapshot is taken.
        /// </summary>
        private IEnumerator SetItemParentScale(BaseInstance item, PageInstance page)
        {
            yield return null;

            if (item != null && item.Root != null)
            {
                if (item.Root.transform.parent != null && item.Root.transform.parent.localScale != Vector3.one)
                {
                    item.Root.transform.parent.localScale = Vector3.one;
                    // The second wait gives the new scale one frame to take effect before the
                    // snapshot is taken.
                    yield return null;

                    if (page != null)
                    {
                        SnapshotHelper.SnapshotPage(page);
                    }
                }
            }
        }

        /// <summary>
        /// Scene data carried by the manager's load event is passed straight to PPTSceneController.
        /// </summary>
        private void OnLoadSceneFromFile(object obj, LoadSceneEventArgs arg)
        {
            PPTSceneController.Instance.LoadSceneFromArgs(arg);
        }
    }

}
