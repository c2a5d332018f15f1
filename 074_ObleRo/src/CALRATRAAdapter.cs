/*
 * Loads a package file of scenes from disk and saves scenes back to one, reporting each step
 * through events. When a file is opened, its scenes are sorted by their "Type" info into one file
 * scene, pages numbered by "PageNum", and other scenes. The file scene is built first, then the
 * pages one at a time, and each page's items are gathered under an "ItemContainer" object. Open
 * requests wait in a queue and only the head runs; each finished or cancelled request leaves the
 * queue, which starts the next one. The Add, Delete and Res methods create or remove scenes, scene
 * nodes and resource ids, and keep GalnoBex's instance-to-scene pairs in step so that Save can
 * find them again.
 */
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using ND3DPPTCommon;
using CalsaVo;
using SceneMgr;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObleRo
{
    // SceneMgr.Scene: the global namespace Scene (022) would hide it.
    using Scene = SceneMgr.Scene;
    //3dp适配器类
    [Autofac.Register(Singleton = true)]
    public class ND3DPAdapter : IFileAdapter
    {
        /// <summary>
        /// Queue of open requests. The entry at index 0 is the one whose DoLoad runs; later entries
        /// wait until RemoveOpenFileInfo takes the current one out and starts the new head. Each
        /// read or write of the list in this class happens under a lock on the list itself.
        /// </summary>
        List<OpenFileInfo> listOpenFiles = new List<OpenFileInfo>();
        /// <summary>
        /// The entry whose DoLoad has been scheduled. Load sets it for the request that makes the
        /// queue non-empty, RemoveOpenFileInfo sets it for each next head, and it is cleared when
        /// that entry is removed. RemoveOpenFileInfo compares against it to decide whether to start
        /// another file.
        /// </summary>
        OpenFileInfo currentOpenFileInfo = null;

        /// <summary>
        /// Timestamps from Time.realtimeSinceStartup that all requests share. The total is set when
        /// DoLoad starts work. The scene-load time is reset to zero there and set when
        /// LoadFileScene begins, so that InvokeFileOpenCompeleted can log both spans. Because the
        /// queue runs one request at a time, they describe the request that is running.
        /// </summary>
        float openFileTotalTime = 0;
        float openFileSceneLoadTime = 0;

        /// <summary>
        /// Each public event below forwards add and remove to one of these WeakEvent fields, and
        /// the class raises through the fields with Raise(this, args). No code in this class
        /// assigns the fields after this point, so the null checks in the accessors pass.
        /// </summary>
        WeakEvent<System.EventHandler<FileLoadCompeletedEventArgs>> weakFileLoadCompeleted = new WeakEvent<System.EventHandler<FileLoadCompeletedEventArgs>>();
        WeakEvent<System.EventHandler<PageLoadStartEventArgs>> weakPageLoadStart = new WeakEvent<EventHandler<PageLoadStartEventArgs>>();
        WeakEvent<System.EventHandler<PageLoadCompeletedEventArgs>> weakPageLoadCompeleted = new WeakEvent<EventHandler<PageLoadCompeletedEventArgs>>();
        WeakEvent<System.EventHandler<ItemLoadCompeletedEventArgs>> weakItemLoadCompeleted = new WeakEvent<EventHandler<ItemLoadCompeletedEventArgs>>();

        WeakEvent<System.EventHandler<FileOpenProgeressEventArgs>> weakFileOpenProgressChanged = new WeakEvent<EventHandler<FileOpenProgeressEventArgs>>();
        WeakEvent<System.EventHandler<FileOpenCompeletedEventArgs>> weakFileOpenCompeleted = new WeakEvent<EventHandler<FileOpenCompeletedEventArgs>>();
        WeakEvent<System.EventHandler<FileOpenCancelEventArgs>> weakFileOpenCancel = new WeakEvent<EventHandler<FileOpenCancelEventArgs>>();
        WeakEvent<System.EventHandler<FileSaveCompeletedEventArgs>> weakFileSaveCompeleted = new WeakEvent<EventHandler<FileSaveCompeletedEventArgs>>();
        WeakEvent<System.EventHandler<FileSaveProgressEventArgs>> weakFileSaveProgress = new WeakEvent<EventHandler<FileSaveProgressEventArgs>>();
        WeakEvent<EventHandler<StartLoadSceneEventArgs>> weakStartLoadSceneEvt = new WeakEvent<EventHandler<StartLoadSceneEventArgs>>();

        /// <summary>
        /// Raised from LoadFileScene's finish handler once the file scene has built, with Result
        /// set to the build outcome. FileInstance is filled only when the file node's
        /// SceneNodeDataComponent carries an instance.
        /// </summary>
        public event EventHandler<FileLoadCompeletedEventArgs> FileLoadCompeleted
        {
            add
            {
                if (weakFileLoadCompeleted != null)
                {
                    weakFileLoadCompeleted.Add(value);
                }
            }

            remove
            {
                if (weakFileLoadCompeleted != null)
                {
                    weakFileLoadCompeleted.Remove(value);
                }
            }
        }

        /// <summary>
        /// Raised by LoadPageScene just before a page scene's build is handed off. PageIndex is
        /// zero-based and PageCount is the number of page scenes whose PageNum parsed.
        /// </summary>
        public event EventHandler<PageLoadStartEventArgs> PageLoadStart
        {
            add
            {
                if (weakPageLoadStart != null)
                {
                    weakPageLoadStart.Add(value);
                }
            }

            remove
            {
                if (weakPageLoadStart != null)
                {
                    weakPageLoadStart.Remove(value);
                }
            }
        }

        /// <summary>
        /// Raised after every page scene finishes, failed builds included; on failure PageInstance
        /// stays null and Result is false.
        /// </summary>
        public event EventHandler<PageLoadCompeletedEventArgs> PageLoadCompeleted
        {
            add
            {
                if (weakPageLoadCompeleted != null)
                {
                    weakPageLoadCompeleted.Add(value);
                }
            }

            remove
            {
                if (weakPageLoadCompeleted != null)
                {
                    weakPageLoadCompeleted.Remove(value);
                }
            }
        }

        /// <summary>
        /// Raised after PageLoadCompeleted, and only when a page instance was found and at least
        /// one direct child of the page object carried an instance. Items lists those children in
        /// transform order.
        /// </summary>
        public event EventHandler<ItemLoadCompeletedEventArgs> ItemLoadCompeleted
        {
            add
            {
                if (weakItemLoadCompeleted != null)
                {
                    weakItemLoadCompeleted.Add(value);
                }
            }

            remove
            {
                if (weakItemLoadCompeleted != null)
                {
                    weakItemLoadCompeleted.Remove(value);
                }
            }
        }

        /// <summary>
        /// Raised from the package-read progress callback while the request's TaskState is still
        /// set. A cancelled request stops reporting, although the callback still logs.
        /// </summary>
        public event EventHandler<FileOpenProgeressEventArgs> FileOpenProgressChanged
        {
            add
            {
                if (weakFileOpenProgressChanged != null)
                {
                    weakFileOpenProgressChanged.Add(value);
                }
            }

            remove
            {
                if (weakFileOpenProgressChanged != null)
                {
                    weakFileOpenProgressChanged.Remove(value);
                }
            }
        }

        /// <summary>
        /// The last event of an open request that was not cancelled. InvokeFileOpenCompeleted
        /// raises it on success, on each failure path, and for a path that is empty or does not
        /// exist.
        /// </summary>
        public event EventHandler<FileOpenCompeletedEventArgs> FileOpenCompeleted
        {
            add
            {
                if (weakFileOpenCompeleted != null)
                {
                    weakFileOpenCompeleted.Add(value);
                }
            }

            remove
            {
                if (weakFileOpenCompeleted != null)
                {
                    weakFileOpenCompeleted.Remove(value);
                }
            }
        }

        /// <summary>
        /// Raised by StopLoad after the request's loaded scenes have been deleted and before its
        /// entry leaves the queue.
        /// </summary>
        public event EventHandler<FileOpenCancelEventArgs> FileOpenCancel
        {
            add
            {
                if (weakFileOpenCancel != null)
                {
                    weakFileOpenCancel.Add(value);
                }
            }

            remove
            {
                if (weakFileOpenCancel != null)
                {
                    weakFileOpenCancel.Remove(value);
                }
            }
        }

        /// <summary>
        /// Raised once per Save call. It comes either from the save callback, which ignores any
        /// second callback, or directly with Result false when nothing could be saved or the save
        /// call threw.
        /// </summary>
        public event EventHandler<FileSaveCompeletedEventArgs> FileSaveCompeleted
        {
            add
            {
                if (weakFileSaveCompeleted != null)
                {
                    weakFileSaveCompeleted.Add(value);
                }
            }

            remove
            {
                if (weakFileSaveCompeleted != null)
                {
                    weakFileSaveCompeleted.Remove(value);
                }
            }
        }

        /// <summary>
        /// Raised from the save progress callback until completion has been reported; later
        /// progress reports are dropped.
        /// </summary>
        public event EventHandler<FileSaveProgressEventArgs> FileSaveProgress
        {
            add
            {
                if (weakFileSaveProgress != null)
                {
                    weakFileSaveProgress.Add(value);
                }
            }

            remove
            {
                if (weakFileSaveProgress != null)
                {
                    weakFileSaveProgress.Remove(value);
                }
            }
        }

        /// <summary>
        /// Raised during DoLoad for each scene that is neither the file scene nor a page scene and
        /// that has a Module-type node; the args carry that node's BuildParam and the scene ids.
        /// The scene itself is deleted right after.
        /// </summary>
        public event EventHandler<StartLoadSceneEventArgs> StartLoadSceneHandler
        {
            add
            {
                if (weakStartLoadSceneEvt != null)
                {
                    weakStartLoadSceneEvt.Add(value);
                }
            }

            remove
            {
                if (weakStartLoadSceneEvt != null)
                {
                    weakStartLoadSceneEvt.Remove(value);
                }
            }
        }

        /// <summary>
        /// Empties the request queue and forgets the current entry. Unlike StopLoad, it neither
        /// clears TaskState, deletes loaded scenes nor raises FileOpenCancel, and DoLoad's
        /// callbacks keep their own reference to their OpenFileInfo.
        /// </summary>
        public void Release()
        {
            lock (listOpenFiles)
            {
                listOpenFiles.Clear();
            }
            
            currentOpenFileInfo = null;
        }

        /// <summary>
        /// 加载文件
        /// </summary>
        /// <param name="filePath"></param>
        public void Load(string filePath)
        {
            // Only files that exist are queued. An empty, null or missing path goes straight to
            // FileOpenCompeleted with only FilePath set, so the caller still gets a final event
            // for it.
            if (!string.IsNullOrEmpty(filePath)
                && System.IO.File.Exists(filePath))
            {
                OpenFileInfo openFileInfo = null;
                lock (listOpenFiles)
                {
                    // A path that is already queued or loading is ignored without any event, so
                    // two Load calls for the same path give one load and one completion.
                    bool bHasFound = false;
                    for (var i = 0; i < listOpenFiles.Count; ++i)
                    {
                        if (listOpenFiles[i].FilePath == filePath)
                        {
                            bHasFound = true;
                            break;
                        }
                    }

                    if (!bHasFound)
                    {
                        OpenFileInfo newOpenFileInfo = new OpenFileInfo();
                        newOpenFileInfo.FilePath = filePath;
                        listOpenFiles.Add(newOpenFileInfo);

                        // Only the request that makes the queue non-empty starts at once; while
                        // another file loads, the new entry waits for RemoveOpenFileInfo. E.g.
                        // Load(a) then Load(b): a runs, and b waits at index 1 until a completes
                        // or is cancelled.
                        if (listOpenFiles.Count == 1)
                        {
                            openFileInfo = newOpenFileInfo;
                        }
                    }
                }

                // Scheduling happens outside the lock, and the coroutine yields once before it
                // reads the entry.
                if (openFileInfo != null)
                {
                    currentOpenFileInfo = openFileInfo;
                    Task.CreateTask(DoLoad(openFileInfo), true);
                }
            }
            else
            {
                FileOpenCompeletedEventArgs arg = new FileOpenCompeletedEventArgs();
                arg.FilePath = filePath;
                InvokeFileOpenCompeleted(arg);
            }
        }

        /// <summary>
        /// Cancels one request. Clearing TaskState makes DoLoad's callbacks and the page chain take
        /// their StopLoad branch instead of going on. The scenes read from the package are deleted;
        /// an error during deletion is logged and skips the rest. Then FileOpenCancel is raised and
        /// the entry removed, which starts the next queued file if this one was current. A null
        /// entry does nothing.
        /// </summary>
        void StopLoad(OpenFileInfo openFileInfo)
        {
            if (openFileInfo != null)
            {
                openFileInfo.TaskState = false;
                if (openFileInfo.LoadScenes != null && openFileInfo.LoadScenes.Count > 0)
                {
                    try
                    {
                        for (var i = 0; i < openFileInfo.LoadScenes.Count; ++i)
                        {
                            SceneManager.Instance.DeleteScene(openFileInfo.LoadScenes[i]);
                        }
                    }
                    catch (System.Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                }
                
                FileOpenCancelEventArgs arg = new FileOpenCancelEventArgs();
                arg.FilePath = openFileInfo.FilePath;

                weakFileOpenCancel.Raise(this, arg);
                RemoveOpenFileInfo(openFileInfo);
            }
        }

        /// <summary>
        /// 停止加载文件
        /// </summary>
        /// <param name="filePath"></param>
        public void StopLoad(string filePath)
        {
            // Looks up the first queued entry with this path; when none matches, StopLoad(null)
            // does nothing and no event is raised. An entry that is queued but not yet started is
            // cancelled as well: it gets FileOpenCancel and leaves the queue without ever running.
            if (!string.IsNullOrEmpty(filePath))
            {
                OpenFileInfo openFileInfo = null;
                lock (listOpenFiles)
                {
                    for (var i = 0; i < listOpenFiles.Count; ++i)
                    {
                        if (listOpenFiles[i].FilePath == filePath)
                        {
                            openFileInfo = listOpenFiles[i];
                            break;
                        }
                    }
                }

                StopLoad(openFileInfo);
            }
        }
        
        /// <summary>
        /// 开始加载文件
        /// </summary>
        /// <param name="openFileInfo"></param>
        /// <returns></returns>
        IEnumerator DoLoad(OpenFileInfo openFileInfo)
        {
            // The first yield defers all work by one coroutine step, so Load or RemoveOpenFileInfo
            // returns before the package read begins. A StopLoad made in between is seen through
            // TaskState below.
            yield return null;

            try
            {
                if (openFileInfo.TaskState)
                {
                    // The shared timing fields restart here for each request that actually runs.
                    openFileTotalTime = Time.realtimeSinceStartup;
                    openFileSceneLoadTime = 0;
                    LogHelper.Log(string.Format("3DPAdapter DoLoad start {0}", openFileInfo.FilePath));
                    
                    var timeSpan = Time.realtimeSinceStartup;
                    var fileLoadTimeSpan = Time.realtimeSinceStartup;
                    // The package read reports through two callbacks: the first gets the success
                    // flag and the scenes found, and the second gets a progress value. The closing
                    // false argument is passed through as given.
                    SceneManager.Instance.LoadPackageFromLocalFile(openFileInfo.FilePath, (bool bSuccess, List<Scene> loadScenes) =>
                    {
                        //记录3DP加载场景
                        if (loadScenes != null && loadScenes.Count > 0)
                        {
                            // Scenes are recorded on the entry before anything else, so StopLoad
                            // can delete them if the request is cancelled at any later step.
                            openFileInfo.LoadScenes.AddRange(loadScenes);
                        }

                        LogHelper.Log(this.GetType().Assembly.FullName, this.GetType().Name, "DoLoad", "文件加载完成", Time.realtimeSinceStartup - fileLoadTimeSpan);
                        // If the request was cancelled while the package was being read, StopLoad
                        // deletes the scenes just recorded instead of building them.
                        if (openFileInfo.TaskState)
                        {
                            // This flag decides who raises FileOpenCompeleted. It stays true on
                            // every failure in this callback and becomes false only when
                            // LoadFileScene takes over and raises the event itself.
                            bool canInvokeFileOpenCompeleted = true;
                            FileOpenCompeletedEventArgs fileOpenArg = new FileOpenCompeletedEventArgs();
                            fileOpenArg.FileInstance = null;
                            fileOpenArg.FilePath = openFileInfo.FilePath;
                            fileOpenArg.Result = false;

                            if (bSuccess)
                            {
                                if (loadScenes != null && loadScenes.Count > 0)
                                {
                                    Scene fileScene = null;
                                    Dictionary<int, Scene> dicPageScenes = new Dictionary<int, Scene>();
                                    List<Scene> listOtherScenes = new List<Scene>();

                                    for (var i = 0; i < loadScenes.Count; ++i)
                                    {
                                        var scene = loadScenes[i];
                                        if (scene != null)
                                        {
                                            // Scenes are sorted by their root's "Type" info, the
                                            // value AddFile and AddPage write. If several scenes
                                            // claim "PPTFile", the last one wins.
                                            var type = scene.Root.GetInfo("Type");
                                            if (type == "PPTFile")
                                            {
                                                fileScene = scene;
                                            }
                                            else if (type == "PPTPage")
                                            {
                                                // Page scenes are keyed by their "PageNum" info. A
                                                // value that does not parse as an int drops the
                                                // page, and a repeated number keeps the later scene.
                                                var pageNumStr = scene.Root.GetInfo("PageNum");
                                                int pageNum = -1;
                                                if (int.TryParse(pageNumStr, out pageNum))
                                                {
                                                    // E.g. PageNum "3" becomes key 3, which
                                                    // LoadPageScene reads when loadPageIndex is 2.
                                                    dicPageScenes[pageNum] = scene;
                                                }
                                            }
                                            else
                                            {
                                                listOtherScenes.Add(scene);
                                            }
                                        }
                                    }

                                    //加载文件节点和页面节点
                                    if (fileScene != null)
                                    {
                                        // From here LoadFileScene owns the final event for this
                                        // request.
                                        canInvokeFileOpenCompeleted = false;
                                        Task.CreateTask(LoadFileScene(openFileInfo, fileScene, dicPageScenes), true);
                                    }
                                    else
                                    {
                                        // Without a file scene the request completes with Result
                                        // false.
                                        LogHelper.LogError(string.Format("Load file fail not find file scene"));
                                    }

                                    // 加载别的节点
                                    for (var i = 0; i < listOtherScenes.Count; ++i)
                                    {
                                        var scene = listOtherScenes[i];
                                        if (scene != null)
                                        {

                                            // Only the first Module-type node in a scene's root
                                            // list is reported, and a scene with no such node
                                            // raises nothing. Each other scene is deleted whether
                                            // or not it was reported, so StartLoadSceneHandler
                                            // subscribers get ResID, SceneID and BuildParam rather
                                            // than the scene object.
                                            if (scene.Root.SceneNodes != null && scene.Root.SceneNodes.Count > 0)
                                            {
                                                for (var j = 0; j < scene.Root.SceneNodes.Count; ++j)
                                                {
                                                    var sceneNode = scene.Root.SceneNodes[j];
                                                    if (sceneNode != null && sceneNode.Type == SceneNodeType.Module)
                                                    {
                                                        StartLoadSceneEventArgs startArg = new StartLoadSceneEventArgs();
                                                        startArg.ResID = scene.ResID;
                                                        startArg.SceneID = scene.SceneID;
                                                        startArg.BuildParam = sceneNode.BuildParam;

                                                        weakStartLoadSceneEvt.Raise(this, startArg);
                                                        break;
                                                    }
                                                }
                                            }

                                            SceneManager.Instance.DeleteScene(scene);
                                        }
                                    }
                                }
                                else
                                {
                                    LogHelper.LogError(string.Format("Load file fail file not contain scenes"));
                                }
                            }
                            else
                            {
                                LogHelper.LogError(string.Format("Load file fail 3dp load unsuccess"));
                            }

                            //保证调用
                            if (canInvokeFileOpenCompeleted)
                            {
                                // Reached when the read failed, when it found no scenes, or when
                                // none of them was the file scene; fileOpenArg still has Result
                                // false and no instance.
                                InvokeFileOpenCompeleted(fileOpenArg);
                            }
                        }
                        else
                        {
                            StopLoad(openFileInfo);
                        }
                    }, (float progress) =>
                    {
                        // timeSpan is reset after each report, so each logged value is the time
                        // since the previous progress report, not since the start.
                        LogHelper.Log(this.GetType().Assembly.FullName, this.GetType().Name, "DoLoad", string.Format("文件加载进度 {0}", progress), Time.realtimeSinceStartup - timeSpan);
                        timeSpan = Time.realtimeSinceStartup;
                        if (openFileInfo.TaskState)
                        {
                            FileOpenProgeressEventArgs args = new FileOpenProgeressEventArgs();
                            args.FilePath = openFileInfo.FilePath;
                            args.Progress = progress;

                            weakFileOpenProgressChanged.Raise(this, args);
                        }
                    },false);
                }
                else
                {
                    // A request cancelled before its first step runs ends here and is cleaned up
                    // like any other cancellation.
                    StopLoad(openFileInfo);
                }
            }
            catch (System.Exception e)
            {
                // Catches exceptions thrown while the read is started. The request then ends with
                // a FileOpenCompeleted that carries only the path, and that also removes it from
                // the queue.
                LogHelper.LogError(e);
                FileOpenCompeletedEventArgs fileOpenArg = new FileOpenCompeletedEventArgs();
                fileOpenArg.FilePath = openFileInfo.FilePath;
                InvokeFileOpenCompeleted(fileOpenArg);
            }
        }

        /// <summary>
        /// 加载文件
        /// </summary>
        /// <param name="fileScene"></param>
        /// <param name="dicPageScenes"></param>
        /// <returns></returns>
        IEnumerator LoadFileScene(OpenFileInfo openFileInfo, Scene fileScene, Dictionary<int, Scene> dicPageScenes)
        {
            // Another one-step delay before the build. The openFileSceneLoadTime set next becomes
            // the start of the scene-load span that InvokeFileOpenCompeleted logs.
            yield return null;
            openFileSceneLoadTime = Time.realtimeSinceStartup;
            // fileInstance starts null, so fileOpenArg.FileInstance stays null until the finish
            // handler fills it. The handler captures this local and sets it before passing it to
            // LoadPageScene.
            BaseInstance fileInstance = null;
            FileOpenCompeletedEventArgs fileOpenArg = new FileOpenCompeletedEventArgs();
            fileOpenArg.FileInstance = fileInstance;
            fileOpenArg.FilePath = openFileInfo.FilePath;
            fileOpenArg.Result = false;

            try
            {
                var timeSpan = Time.realtimeSinceStartup;
                // The handler is attached before Mode is set at the end, so it is in place before
                // the scene switches to LoadMode.Default. It is the only place that carries this
                // open forward.
                fileScene.LoadSceneFinishedEvent += (Scene sceneFile, bool isSuccess) =>
                {
                    // Stays true unless page loading is handed off. An exception inside the
                    // handler therefore still falls through to InvokeFileOpenCompeleted with
                    // whatever fileOpenArg holds at that point.
                    bool canInvokeFileOpen = true;
                    try
                    {
                        LogHelper.Log(this.GetType().Assembly.FullName, this.GetType().Name, "LoadFileScene", "文件加载完成", Time.realtimeSinceStartup - timeSpan);
                        FileLoadCompeletedEventArgs fileArg = new FileLoadCompeletedEventArgs();
                        fileArg.Result = isSuccess;
                        fileArg.FilePath = openFileInfo.FilePath;
                        if (isSuccess)
                        {
                            // The scene's "Id" info names its file node, which AddFile records
                            // from the node's Guid. The node's GameObject carries the
                            // SceneNodeDataComponent whose Instance becomes the file instance.
                            string fileId = sceneFile.Root.GetInfo("Id");
                            GameObject fileGameObject = sceneFile.Root.GetSceneNode(fileId).RealObject;
                            if (fileGameObject != null)
                            {
                                var nodeData1 = fileGameObject.GetComponent<SceneNodeDataComponent>();
                                if (nodeData1 != null && nodeData1.Instance != null)
                                {
                                    fileInstance = nodeData1.Instance;

                                    fileOpenArg.FileInstance = nodeData1.Instance;
                                    fileArg.FileInstance = nodeData1.Instance;
                                    // Registering the pair lets Save, DeleteFile and AddPage find
                                    // this scene from the instance later.
                                    GalnoBex.Instance.AddInstanceScene(nodeData1.Instance, sceneFile);
                                }
                            }

                            weakFileLoadCompeleted.Raise(this, fileArg);

                            // Result is true once the file scene has built, even when its node had
                            // no instance.
                            fileOpenArg.Result = true;

                            // When pages exist, completion waits for the last LoadPageScene step,
                            // which starts at index 0, page number 1. With no pages the flag stays
                            // true and the open completes right after this handler.
                            if (dicPageScenes.Count > 0)
                            {
                                canInvokeFileOpen = false;
                                if (openFileInfo.TaskState)
                                {
                                    Task.CreateTask(LoadPageScene(fileInstance, fileGameObject, dicPageScenes, openFileInfo, fileOpenArg, 0), true);
                                }
                                else
                                {
                                    // The request was cancelled between the file build and the
                                    // pages, so no page is started and StopLoad cleans the request
                                    // up.
                                    StopLoad(openFileInfo);
                                }
                            }
                        }
                        else
                        {
                            // A failed build reports FileLoadCompeleted with Result false, then
                            // completes the open with Result false.
                            LogHelper.LogError(string.Format("LoadFileScene file Build fail"));
                            weakFileLoadCompeleted.Raise(this, fileArg);

                            fileOpenArg.FileInstance = fileArg.FileInstance;
                        }
                    }
                    catch (System.Exception e)
                    {
                        LogHelper.LogError(e);
                    }

                    if (canInvokeFileOpen)
                    {
                        InvokeFileOpenCompeleted(fileOpenArg);
                    }
                };

                fileScene.Mode = LoadMode.Default;
            }
            catch (System.Exception e)
            {
                // If attaching the handler or setting the mode throws, the open ends at once with
                // Result false.
                LogHelper.LogError(e);
                InvokeFileOpenCompeleted(fileOpenArg);
            }
        }

        /// <summary>
        /// 加载页面场景
        /// </summary>
        /// <param name="dicPageScenes"></param>
        /// <returns></returns>
        IEnumerator LoadPageScene(BaseInstance fileInstance, GameObject fileSceneNodeGameObject, Dictionary<int, Scene> dicPageScenes, OpenFileInfo openFileInfo, FileOpenCompeletedEventArgs fileOpenArg,int loadPageIndex)
        {
            // Each call handles one page and, when that page is done, schedules the next call with
            // loadPageIndex + 1, so pages build one after another. loadPageIndex is zero-based
            // while the PageNum keys start at 1, so index 0 reads key 1.
            yield return null;
            // Stays true when the page number is missing or its scene is null; the chain then
            // moves on to the next number without waiting for a build.
            bool checkOpenCompelted = true;
            if (dicPageScenes.ContainsKey(loadPageIndex + 1))
            {
                var pageScene = dicPageScenes[loadPageIndex + 1];
                if (pageScene != null)
                {
                    checkOpenCompelted = false;
                    PageLoadStartEventArgs pageLoadStartArg = new PageLoadStartEventArgs();
                    pageLoadStartArg.FileInstance = fileInstance;
                    pageLoadStartArg.PageIndex = loadPageIndex;
                    // PageCount is the number of parsed pages, not the highest page number, and
                    // the chain visits page numbers 1 through that count. E.g. keys {1,2,3} give
                    // Count 3 and indices 0, 1 and 2; after index 2, 2 < 3 - 1 is false and the
                    // open completes.
                    pageLoadStartArg.PageCount = dicPageScenes.Count;
                    weakPageLoadStart.Raise(this, pageLoadStartArg);

                    PageLoadCompeletedEventArgs pageLoadArg = new PageLoadCompeletedEventArgs();
                    pageLoadArg.FileInstance = fileInstance;
                    pageLoadArg.PageIndex = loadPageIndex;

                    var timeSpan = Time.realtimeSinceStartup;
                    // As with the file scene, the handler is attached before Mode is set at the
                    // end, and it alone decides whether to go on to the next page or complete.
                    pageScene.LoadSceneFinishedEvent += (scenePage, pageresult) =>
                    {
                        LogHelper.Log(this.GetType().Assembly.FullName, this.GetType().Name, "LoadPageScene", string.Format("页面加载完成{0}", loadPageIndex), Time.realtimeSinceStartup - timeSpan);
                        try
                        {
                            BaseInstance pageInstance = null;
                            List<BaseInstance> listItemInstances = new List<BaseInstance>();

                            if (pageresult)
                            {
                                // The built page root is moved under the file node's GameObject,
                                // keeping its local transform.
                                pageScene.Root.RealObject.transform.SetParent(fileSceneNodeGameObject.transform, false);

                                string pageId = scenePage.Root.GetInfo("Id");
                                // The page node is found through the scene's "Id" info, which
                                // AddPage records from the node's Guid.
                                var pageGameObject = scenePage.Root.GetSceneNode(pageId).RealObject;
                                if (pageGameObject != null)
                                {
                                    var nodeData1 = pageGameObject.GetComponent<SceneNodeDataComponent>();
                                    if (nodeData1 != null && nodeData1.Instance != null)
                                    {
                                        pageInstance = nodeData1.Instance;
                                        GalnoBex.Instance.AddInstanceScene(pageInstance, scenePage);

                                        // Items are the page object's direct children that carry
                                        // an instance, and each one's local scale is reset to one.
                                        // Children without a SceneNodeDataComponent, or with a
                                        // null Instance, are left as they are.
                                        for (var i = 0; i < pageGameObject.transform.childCount; ++i)
                                        {
                                            var trans = pageGameObject.transform.GetChild(i);
                                            var itemNodeData = trans.gameObject.GetComponent<SceneNodeDataComponent>();
                                            if (itemNodeData != null && itemNodeData.Instance != null)
                                            {
                                                trans.localScale = UnityEngine.Vector3.one;
                                                listItemInstances.Add(itemNodeData.Instance);
                                            }
                                        }

                                        //page新增ItemContainer
                                        GameObject itemContainer = new GameObject();
                                        // AddItem looks the container up by this name with Find.
                                        // The identity local transform keeps items at the same
                                        // local placement relative to the page.
                                        itemContainer.name = "ItemContainer";
                                        itemContainer.transform.SetParent(pageGameObject.transform);
                                        itemContainer.transform.localPosition = Vector3.zero;
                                        itemContainer.transform.localRotation = Quaternion.Euler(Vector3.zero);
                                        itemContainer.transform.localScale = Vector3.one;

                                        // The object moved into the container is the parent of the
                                        // item instance's Root, the same object DeleteItem passes
                                        // to DeleteSceneNode. The check skips roots whose parent
                                        // is already the container.
                                        for (var i = 0; i < listItemInstances.Count; ++i)
                                        {
                                            if (listItemInstances[i].Root.transform.parent != itemContainer.transform)
                                            {
                                                listItemInstances[i].Root.transform.parent.SetParent(itemContainer.transform);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                LogHelper.LogError(string.Format("page Build fail error"));
                            }

                            // PageLoadCompeleted is raised for every page that reached this
                            // handler. Result mirrors the build flag, and PageInstance is null
                            // when the build failed or no instance was found.
                            pageLoadArg.PageInstance = pageInstance;
                            pageLoadArg.Result = pageresult;
                            weakPageLoadCompeleted.Raise(this, pageLoadArg);

                            // Items are reported together with their page instance, in one event
                            // per page.
                            if (pageInstance != null && listItemInstances.Count > 0)
                            {
                                ItemLoadCompeletedEventArgs itemLoadArg = new ItemLoadCompeletedEventArgs();
                                itemLoadArg.FileInstance = fileInstance;
                                itemLoadArg.PageInstance = pageInstance;
                                itemLoadArg.Items.AddRange(listItemInstances);

                                weakItemLoadCompeleted.Raise(this, itemLoadArg);
                            }
                        }
                        catch (System.Exception e)
                        {
                            // Exceptions are logged and swallowed so that the step below still
                            // runs and the open still completes.
                            LogHelper.LogError(e);
                        }

                        // Compares the zero-based index with Count - 1 to decide whether another
                        // page follows. E.g. with 5 pages, index 4 is the last and raises
                        // FileOpenCompeleted.
                        if (pageLoadArg.PageIndex < dicPageScenes.Count - 1)
                        {
                            if (openFileInfo.TaskState)
                            {
                                Task.CreateTask(LoadPageScene(fileInstance, fileSceneNodeGameObject, dicPageScenes, openFileInfo, fileOpenArg, loadPageIndex + 1), true);
                            }
                            else
                            {
                                // A cancel seen between pages stops the chain; StopLoad deletes
                                // every scene recorded from the package, built pages included.
                                StopLoad(openFileInfo);
                            }
                        }
                        else
                        {
                            InvokeFileOpenCompeleted(fileOpenArg);
                        }
                    };

                    pageScene.Mode = LoadMode.Default;
                }
            }

            //如果没有加载对应页面 直接调用下一个加载
            if (checkOpenCompelted)
            {
                // Same step as in the build handler, used when this page number had no scene: it
                // either schedules the next index or, at the last one, completes the open.
                if (loadPageIndex < dicPageScenes.Count - 1)
                {
                    if (openFileInfo.TaskState)
                    {
                        Task.CreateTask(LoadPageScene(fileInstance, fileSceneNodeGameObject, dicPageScenes, openFileInfo, fileOpenArg, loadPageIndex + 1), true);
                    }
                    else
                    {
                        StopLoad(openFileInfo);
                    }
                }
                else
                {
                    InvokeFileOpenCompeleted(fileOpenArg);
                }
            }
        }
        
        /// <summary>
        /// 调用打开文件完毕
        /// </summary>
        /// <param name="fileOpenArg"></param>
        void InvokeFileOpenCompeleted(FileOpenCompeletedEventArgs fileOpenArg)
        {
            // openFileSceneLoadTime stays zero from DoLoad's reset until LoadFileScene starts, so
            // a request that fails earlier in DoLoad logs only the total span.
            if (openFileSceneLoadTime > 0)
            {
                LogHelper.Log(string.Format("open file scenes load time span{0}", Time.realtimeSinceStartup - openFileSceneLoadTime));
            }
            LogHelper.Log(string.Format("open file {0} time span{1}", fileOpenArg.FilePath, Time.realtimeSinceStartup - openFileTotalTime));
            // The event is raised before the entry leaves the queue, so handlers run before the
            // next queued file is scheduled.
            weakFileOpenCompeleted.Raise(this, fileOpenArg);
            LogHelper.Log(string.Format("3DPAdapter DoLoad compelete {0}", fileOpenArg.FilePath));
            // Removal is by path, and finds the first entry that matches. A path that was never
            // queued, such as a missing file passed to Load, removes nothing.
            RemoveOpenFileInfo(fileOpenArg.FilePath);
        }

        /// <summary>
        /// 从列表移除打开文件信息
        /// </summary>
        /// <param name="filePath"></param>
        void RemoveOpenFileInfo(string filePath)
        {
            // Empty or null paths are ignored. The lookup runs under the lock, and the removal
            // itself is done by the overload below.
            if (!string.IsNullOrEmpty(filePath))
            {
                OpenFileInfo openFileInfo = null;
                lock (listOpenFiles)
                {
                    for (var i = 0; i < listOpenFiles.Count; ++i)
                    {
                        if (listOpenFiles[i].FilePath == filePath)
                        {
                            openFileInfo = listOpenFiles[i];
                            break;
                        }
                    }
                }

                if (openFileInfo != null)
                {
                    RemoveOpenFileInfo(openFileInfo);
                }
            }
        }

        /// <summary>
        /// 从列表移除打开文件信息
        /// </summary>
        /// <param name="openFileInfo"></param>
        void RemoveOpenFileInfo(OpenFileInfo openFileInfo)
        {
            // When the removed entry was current, the new queue head is read under the lock and
            // its DoLoad is scheduled after the lock is released. Removing an entry that is not
            // current just drops it, so a waiting request can be cancelled without affecting the
            // running one.
            if (openFileInfo != null)
            {
                OpenFileInfo currentOpenFile = null;
                bool isRemoveCurrentOpenInfo = false;
                if (openFileInfo == currentOpenFileInfo)
                {
                    currentOpenFileInfo = null;
                    isRemoveCurrentOpenInfo = true;
                }

                lock (listOpenFiles)
                {
                    if (listOpenFiles.Contains(openFileInfo))
                    {
                        listOpenFiles.Remove(openFileInfo);
                    }

                    //如果移除的是同时进行的最后一个打开任务,将列表第一个任务移除并开始执行
                    if (isRemoveCurrentOpenInfo && listOpenFiles.Count > 0)
                    {
                        // The head after removal is the oldest waiting request, because Load
                        // appends to the end. E.g. queue [a, b, c] with a finishing becomes [b,
                        // c], and b starts.
                        currentOpenFile = listOpenFiles[0];
                    }
                }

                if (currentOpenFile != null)
                {
                    currentOpenFileInfo = currentOpenFile;
                    Task.CreateTask(DoLoad(currentOpenFile), true);
                }
            }
        }
        
        
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="fileInstance">文件实例根节点</param>
        /// <param name="filePath">保存文件的路径</param>
        /// <param name="listPageInstances">页面实例根节点列表</param>
        public void Save(BaseInstance fileInstance, List<BaseInstance> listPageInstances, string sceneId, string filePath, object tag = null)
        {
            // Starts true, so each path that does not reach SavePackageToLocalFile ends in a
            // FileSaveCompeleted with Result false: an empty path, no file scene, or an exception.
            bool bInvokeCompelted = true;

            if (!string.IsNullOrEmpty(filePath))
            {
                List<Scene> listSceneSaves = new List<Scene>();

                // The file scene goes first in the list. Without a registered file scene nothing
                // else is gathered, the list stays empty and the save fails.
                var fileScene = GalnoBex.Instance.GetInstanceScene(fileInstance);
                if (fileScene != null)
                {
                    listSceneSaves.Add(fileScene);

                    // An optional extra scene is saved by id right after the file scene; an id
                    // with no scene is skipped.
                    if (!string.IsNullOrEmpty(sceneId)) {
                        var sceneNode = SceneManager.Instance.GetScene(sceneId);
                        if (sceneNode != null) {
                            listSceneSaves.Add(sceneNode);
                        }
                    }

                    if (listPageInstances != null && listPageInstances.Count > 0)
                    {
                        for (var i = 0; i < listPageInstances.Count; ++i)
                        {
                            var pageScene = GalnoBex.Instance.GetInstanceScene(listPageInstances[i]);
                            if (pageScene != null)
                            {
                                listSceneSaves.Add(pageScene);
                                //设置页面编码 1 2 3 4..
                                int pageNum = i + 1;
                                // Numbers follow the page's position in listPageInstances,
                                // starting at 1. This is the "PageNum" info DoLoad parses when the
                                // package is read back, and the scene keeps the new value after
                                // the save.
                                pageScene.SetInfo("PageNum", pageNum.ToString());
                            }
                        }
                    }
                }

                if (listSceneSaves.Count > 0)
                {
                    try
                    {
                        // From here the callbacks own the completion event; the catch turns the
                        // fallback back on if the call throws.
                        bInvokeCompelted = false;
                        var timeSpan = Time.realtimeSinceStartup;
                        var saveTotalTime = Time.realtimeSinceStartup;
                        // Guards both callbacks: completion is raised at most once, and progress
                        // reports after it are dropped. Both lambdas capture the same variable, so
                        // each sees the other's update.
                        var hasInvokeSaveCompeleted = false;
                        LogHelper.Log(string.Format("3DP save file start {0}", filePath));
                        SceneManager.Instance.SavePackageToLocalFile(filePath, listSceneSaves, (bool isSuccess) =>
                        {
                            if (!hasInvokeSaveCompeleted)
                            {
                                LogHelper.Log(this.GetType().Assembly.FullName, this.GetType().Name, "Save", "文件保存完成", Time.realtimeSinceStartup - saveTotalTime);
                                FileSaveCompeletedEventArgs args = new FileSaveCompeletedEventArgs();
                                args.FilePath = filePath;
                                args.FileInstance = fileInstance;
                                args.Result = isSuccess;
                                args.Tag = tag;

                                weakFileSaveCompeleted.Raise(this, args);
                                hasInvokeSaveCompeleted = true;
                            }
                           
                        }, (float progress) =>
                        {
                            if (!hasInvokeSaveCompeleted)
                            {
                                LogHelper.Log(this.GetType().Assembly.FullName, this.GetType().Name, "Save", string.Format("文件进度反馈 {0}", progress), Time.realtimeSinceStartup - timeSpan);
                                // As in DoLoad, each logged span is the time since the previous
                                // progress report.
                                timeSpan = Time.realtimeSinceStartup;
                                FileSaveProgressEventArgs args = new FileSaveProgressEventArgs();
                                args.FilePath = filePath;
                                args.FileInstance = fileInstance;
                                args.Tag = tag;
                                args.Progress = progress;

                                weakFileSaveProgress.Raise(this, args);
                            }

                        });
                    }
                    catch (System.Exception e)
                    {
                        bInvokeCompelted = true;
                        LogHelper.LogError(e);
                    }
                }
                else
                {
                    // Reached when no file scene is registered for fileInstance; the fallback
                    // below reports the failure.
                    LogHelper.LogError(string.Format("3DPAdapter save file scenes count is 0"));
                }
            }

            // The fallback event carries the same path, instance and tag as the callback's event,
            // with Result false.
            if (bInvokeCompelted)
            {
                FileSaveCompeletedEventArgs args = new FileSaveCompeletedEventArgs();
                args.FilePath = filePath;
                args.FileInstance = fileInstance;
                args.Result = false;
                args.Tag = tag;

                weakFileSaveCompeleted.Raise(this, args);
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileInstance">文件实例根节点</param>
        public void DeleteFile(BaseInstance fileInstance)
        {
            // Unregisters the instance before deleting its scene, so no pair is left pointing at a
            // deleted scene. An instance without a scene is ignored.
            var fileScene = GalnoBex.Instance.GetInstanceScene(fileInstance);
            if (fileScene != null)
            {
                GalnoBex.Instance.RemoveInstanceScene(fileInstance);
                SceneManager.Instance.DeleteScene(fileScene);
            }
        }

        /// <summary>
        /// 删除页面
        /// </summary>
        /// <param name="pageInstance">页面实例根节点</param>
        public void DeletePage(BaseInstance pageInstance)
        {
            // Same steps as DeleteFile, applied to the page's own scene.
            var pageScene = GalnoBex.Instance.GetInstanceScene(pageInstance);
            if (pageScene != null)
            {
                GalnoBex.Instance.RemoveInstanceScene(pageInstance);
                SceneManager.Instance.DeleteScene(pageScene);
            }
        }
        
        /// <summary>
        /// 删除元素
        /// </summary>
        /// <param name="pageInstance"></param>
        /// <param name="itemInstance"></param>
        public void DeleteItem(BaseInstance pageInstance, BaseInstance itemInstance)
        {
            // The node deleted is the parent of the item instance's Root, the object LoadPageScene
            // moves into ItemContainer. A page without a scene is ignored.
            var pageScene = GalnoBex.Instance.GetInstanceScene(pageInstance);
            if (pageScene != null)
            {
                pageScene.DeleteSceneNode(itemInstance.Root.transform.parent.gameObject);
            }
        }
        
        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="fileInstance">文件实例根节点</param>
        public void AddFile(BaseInstance fileInstance, InstanceCreateCallBack callBack)
        {
            // A file instance that is already registered gets no new scene and no callback.
            if (fileInstance != null)
            {
                if (!GalnoBex.Instance.ContainInstanceScene(fileInstance))
                {
                    var fileScene = SceneManager.Instance.CreateScene(false);
                    if (fileScene != null)
                    {
                        float timeSpan = Time.realtimeSinceStartup;
                        // The "Type" info is what DoLoad sorts on when the saved package is read
                        // back.
                        fileScene.SetInfo("Type", "PPTFile");
                        // Registering before the node exists lets the scene be found from the
                        // instance even if creating the node fails below.
                        GalnoBex.Instance.AddInstanceScene(fileInstance, fileScene);
                        var fileSceneNode = fileScene.CreateSceneNode("PPTFile", SceneNodeType._3DPPT, null, null, null, fileInstance);

                        LogHelper.Log(this.GetType().Assembly.FullName, this.GetType().Name, "CreateSceneNode", "文件场景节点创建完成", Time.realtimeSinceStartup - timeSpan);

                        GameObject go = null;
                        string id = string.Empty;

                        if (fileSceneNode != null && fileSceneNode.RealObject != null)
                        {
                            // "Id" stores the node Guid so LoadFileScene can find the file node
                            // again after a save and reload.
                            fileScene.SetInfo("Id", fileSceneNode.Guid);
                            go = fileSceneNode.RealObject;
                            go.name = "File" + fileSceneNode.Guid;
                            id = fileSceneNode.Guid;
                        }
                        else
                        {
                            LogHelper.LogError(string.Format("SceneNodeError type {0}", "PPTFile"));
                        }

                        // The callback runs whenever a scene was created; if creating the node
                        // failed, it gets a null GameObject and an empty id.
                        if (callBack != null)
                        {
                            callBack(go,id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 添加页面
        /// </summary>
        /// <param name="pageInstance">页面实例根节点</param>
        public void AddPage(BaseInstance fileInstance, BaseInstance pageInstance, InstanceCreateCallBack callBack)
        {
            // Both instances are required, and a page that is already registered is skipped
            // without a callback. The scene is typed "PPTPage" here, but its "PageNum" is written
            // only by Save.
            if (fileInstance != null && pageInstance != null)
            {
                if (!GalnoBex.Instance.ContainInstanceScene(pageInstance))
                {
                    var pageScene = SceneManager.Instance.CreateScene(false);
                    if (pageScene != null)
                    {
                        float timeSpan = Time.realtimeSinceStartup;
                        pageScene.SetInfo("Type", "PPTPage");
                        GalnoBex.Instance.AddInstanceScene(pageInstance, pageScene);

                        //获取文件场景 父节点一般为一个节点
                        var fileScene = GalnoBex.Instance.GetInstanceScene(fileInstance);

                        // The page root goes under the first node of the file scene's root,
                        // keeping its local transform. If the file scene has no nodes, the page
                        // stays where CreateScene put it.
                        if (fileScene != null && fileScene.Root != null)
                        {
                            if (fileScene.Root.SceneNodes != null && fileScene.Root.SceneNodes.Count > 0)
                            {
                                if (pageScene.Root != null && pageScene.Root.RealObject != null)
                                {
                                    pageScene.Root.RealObject.transform.SetParent(fileScene.Root.SceneNodes[0].RealObject.transform, false);
                                }
                            }
                        }
                        var pageSceneNode = pageScene.CreateSceneNode("PPTPage", SceneNodeType._3DPPT, null, null, null, pageInstance);

                        LogHelper.Log(this.GetType().Assembly.FullName, this.GetType().Name, "CreateSceneNode", "页面场景节点创建完成", Time.realtimeSinceStartup - timeSpan);

                        timeSpan = Time.realtimeSinceStartup;
                        GameObject go = null;
                        string id = string.Empty;

                        if (pageSceneNode != null && pageSceneNode.RealObject != null)
                        {
                            // As for files, "Id" is how LoadPageScene and AddItem find the page
                            // node later.
                            pageScene.SetInfo("Id", pageSceneNode.Guid);

                            pageSceneNode.RealObject.name = "Page" + pageSceneNode.Guid;
                            //新增ItemContainer
                            GameObject itemContainer = new GameObject();
                            // Same container layout that LoadPageScene builds for loaded pages, so
                            // AddItem treats new and loaded pages alike.
                            itemContainer.name = "ItemContainer";
                            itemContainer.transform.SetParent(pageSceneNode.RealObject.transform);
                            itemContainer.transform.localPosition = Vector3.zero;
                            itemContainer.transform.localRotation = Quaternion.Euler(Vector3.zero);
                            itemContainer.transform.localScale = Vector3.one;
   
                            go = pageSceneNode.RealObject;
                            id = pageSceneNode.Guid;
                        }
                        else
                        {
                            LogHelper.LogError(string.Format("SceneNodeError type {0}", "PPTPage"));
                        }

                        if (callBack != null)
                        {
                            callBack(go, id);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 添加元素
        /// </summary>
        /// <param name="pageInstance">页面实例根节点</param>
        /// <param name="itemInstance">元素实例根节点</param>
        public void AddItem(BaseInstance pageInstance, BaseInstance itemInstance, InstanceCreateCallBack callBack)
        {
            // Both instances are required, and the page must already have a scene from AddPage or
            // a load; otherwise nothing happens and the callback is not called.
            if (pageInstance != null && itemInstance != null)
            {
                //获取页面场景
                var pageScene = GalnoBex.Instance.GetInstanceScene(pageInstance);
                if (pageScene != null)
                {
                    bool isAddItemInstance = true;
                    // Skips an item whose Data.Id names a node in the page scene that is bound to
                    // this same instance, so adding the same instance again does nothing and calls
                    // no callback. A node with that id bound to another instance, or an item
                    // without an id, gets a new node.
                    if (itemInstance.Data != null && !string.IsNullOrEmpty(itemInstance.Data.Id))
                    {
                        //判断ItemInstance是否存在
                        var itemSceneNode = pageScene.Root.GetSceneNode(itemInstance.Data.Id);
                        if (itemSceneNode != null && itemSceneNode.RealObject != null)
                        {
                            SceneNodeDataComponent sceneNodeData = itemSceneNode.RealObject.GetComponent<SceneNodeDataComponent>();
                            if (sceneNodeData != null && sceneNodeData.Data != null)
                            {
                                isAddItemInstance = sceneNodeData.Instance != itemInstance;
                            }
                        }
                    }
                    
                    if (isAddItemInstance)
                    {
                        float timeSpan = Time.realtimeSinceStartup;
                        //创建元素场景节点
                        var itemTypeName = itemInstance.GetType().Name;
                        // The node's GameObject is named after the instance's runtime type name.
                        SceneNodeDescriptor itemSceneNode = pageScene.CreateSceneNode(itemTypeName, SceneNodeType._3DPPT, null, null, null, itemInstance);

                        LogHelper.Log(this.GetType().Assembly.FullName, this.GetType().Name, "CreateSceneNode", "元素场景节点创建完成", Time.realtimeSinceStartup - timeSpan);

                        timeSpan = Time.realtimeSinceStartup;
                        GameObject go = null;
                        string id = string.Empty;

                        if (itemSceneNode != null && itemSceneNode.RealObject != null)
                        {
                            itemSceneNode.RealObject.name = itemTypeName;
                            go = itemSceneNode.RealObject;
                            id = itemSceneNode.Guid;

                            try
                            {
                                // The item node is moved under the page's ItemContainer with an
                                // identity local transform. If the page node has no such child,
                                // Find returns null; the resulting exception is logged and the
                                // callback below still runs.
                                string pageId = pageScene.Root.GetInfo("Id");
                                var pageSceneNode = pageScene.Root.GetSceneNode(pageId);
                                if (pageSceneNode != null && pageSceneNode.RealObject != null)
                                {
                                    var trans = pageSceneNode.RealObject.transform.Find("ItemContainer");
                                    pageScene.SetHierarchy(trans.gameObject, itemSceneNode.RealObject);
                                    itemSceneNode.RealObject.transform.localPosition = Vector3.zero;
                                    itemSceneNode.RealObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
                                    itemSceneNode.RealObject.transform.localScale = Vector3.one;
                                }
                                else
                                {
                                    LogHelper.LogError(string.Format("pageSceneNode is null"));
                                }
                            }
                            catch (System.Exception e)
                            {
                                LogHelper.LogError(e);
                            }
                        }
                        else
                        {
                            LogHelper.LogError(string.Format("SceneNodeError type {0}", itemTypeName));
                        }

                        // As in AddFile and AddPage, the callback runs whenever this branch was
                        // taken, with null and empty values if creating the node failed.
                        if (callBack != null)
                        {
                            callBack(go, id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 移除节点实例中的资源集合
        /// </summary>
        /// <param name="instance"></param>
        public void RemoveRes(BaseInstance instance)
        {
            if (instance != null && instance.Root != null)
            {
                // GetComponentInParent checks the Root object first and then its ancestors, so the
                // list cleared belongs to the nearest node component at or above the instance's
                // Root.
                SceneNodeDataComponent sceneNodeData = instance.Root.GetComponentInParent<SceneNodeDataComponent>();
                if (sceneNodeData != null)
                {
                    if (sceneNodeData.DataResList != null)
                    {
                        sceneNodeData.DataResList.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// 移除节点实例中的资源ID
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="resId"></param>
        public void RemoveRes(BaseInstance instance,string resId)
        {
            // Removing an id that is not listed does nothing; the Contains check only avoids
            // calling Remove for it.
            if (instance != null && instance.Root != null && !string.IsNullOrEmpty(resId))
            {
                SceneNodeDataComponent sceneNodeData = instance.Root.GetComponentInParent<SceneNodeDataComponent>();
                if (sceneNodeData != null)
                {
                    if (sceneNodeData.DataResList != null)
                    {
                        if (sceneNodeData.DataResList.Contains(resId))
                        {
                            sceneNodeData.DataResList.Remove(resId);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 添加节点实例中的资源IＤ
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="resId"></param>
        public void AddRes(BaseInstance instance, string resId)
        {
            if (instance != null && instance.Root != null && !string.IsNullOrEmpty(resId))
            {
                // Adds each id at most once, so repeated AddRes calls with the same id leave one
                // entry. A node component without a list is left unchanged.
                SceneNodeDataComponent sceneNodeData = GetSceneNodeDataComponent(instance.Root.transform);
                if (sceneNodeData != null)
                {
                    if (sceneNodeData.DataResList != null)
                    {
                        if (!sceneNodeData.DataResList.Contains(resId))
                        {
                            sceneNodeData.DataResList.Add(resId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取场景数据组件
        /// </summary>
        /// <param name="transInstance"></param>
        /// <returns></returns>
        SceneNodeDataComponent GetSceneNodeDataComponent(Transform transInstance)
        {
            // Walks from the given transform up through its parents and returns the first
            // SceneNodeDataComponent found, or null once it passes the root. E.g. if a Root has no
            // such component, its parent is checked next, then that object's parent, and so on.
            SceneNodeDataComponent sceneNodeDataComponent = null;

            if (transInstance != null)
            {
                sceneNodeDataComponent = transInstance.GetComponent<SceneNodeDataComponent>();

                if (sceneNodeDataComponent == null && transInstance.parent != null)
                {
                    sceneNodeDataComponent = GetSceneNodeDataComponent(transInstance.parent);
                }
            }

            return sceneNodeDataComponent;
        }
    }
}
