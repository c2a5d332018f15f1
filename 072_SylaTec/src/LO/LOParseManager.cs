/*
 * Coordinates opening, importing and saving presentation files through a shared parse module. A
 * lazily created singleton queues parse requests, runs the request at the head of the queue, and
 * reacts to callbacks from the platform-specific parser and client. Those callbacks are mostly
 * passed to the main thread through Loom.QueueOnMainThread. There, pages are inserted into the
 * FileManager file, recorded in an index-to-page-id map and a parsing-page list, converted once
 * their slide data arrives, and announced through the class's events. The queue advances only from
 * the completion callback or StopParse, so one request is parsed at a time. Saving gathers page
 * data and thumbnails on the calling thread, then hands packing and the save request to a
 * thread-pool worker and LOSaveFactory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using ND3DPPTCommon;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTParse;
using PriviZo.PPTSceneModule;
using UnityEngine;
using LitJson;

namespace SylaTec.LO
{
    /// <summary>
    /// The constructor is private, so the only instance is the one returned by Instance, and every
    /// member below is shared process-wide.
    /// </summary>
    public class LOParseManager
    {
        private static LOParseManager _instance;

        private static readonly object _locker = new object();

        /// <summary>
        /// Handle to the task created by DoParse; DoRelease stops it and drops the reference.
        /// </summary>
        private ND3DPPTCommon.Task _parseTask;

        public static LOParseManager Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new LOParseManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Mirrors _initDone, so it stays false in the editor and before Initialize has run outside
        /// it.
        /// </summary>
        public bool IsEnable
        {
            get { return _initDone; }
        }

        /// <summary>
        /// Pending requests in arrival order; entry 0 is the one being parsed or about to be, and
        /// entries leave only through OnParseCompeleted or StopParse.
        /// </summary>
        private List<LOParseInfo> listParseInfos = new List<LOParseInfo>();

        /// <summary>
        /// Request whose parser callbacks are being handled; most callbacks copy it into a local
        /// before queueing main-thread work, so that work sees the request that was current when
        /// the callback fired.
        /// </summary>
        private LOParseInfo currentParseInfo = null;

        /// <summary>
        /// Ids of pages inserted for parsing but not yet converted; every access locks the list
        /// itself, because it is written on the main thread and read through CheckPageParsing.
        /// </summary>
        private List<string> listParsingPage = new List<string>();

        /// <summary>
        /// Page size reported first in the current parse; it is reset to zero when a parse starts
        /// and in ClearData.
        /// </summary>
        private Vector2 _pptRect = Vector2.zero;

        /// <summary>
        /// Maps the parser's page index to the inserted page id; it is written by main-thread work
        /// and read on the parser callback thread, hence the locks around every access.
        /// </summary>
        private Dictionary<int, string> _pageIndexIdDic = new Dictionary<int, string>();

        private Dictionary<string, Dictionary<int, string>> dicRenderPageInfo = new Dictionary<string, Dictionary<int, string>>();

        /// <summary>
        /// Started at each parse start so OnGetMessage can log the seconds elapsed since then.
        /// </summary>
        private Stopwatch _logTimer = new Stopwatch();

        private readonly string ModuleName = "ParseModule";

        private readonly string ClassName = "LOParseManager";

        /// <summary>
        /// Set once Init has completed; gates StartParse and SaveStart and the clean-up in
        /// DoRelease.
        /// </summary>
        private bool _initDone = false;

        private LOParseManager()
        {
        }

        /// <summary>
        /// The parent folder of this path holds the Log and lo_cache folders built in
        /// InitParseModule.
        /// </summary>
        internal string TempDirectory { get; private set; }

        public string LOCoreVersion { get; set; }

        public bool saveThemeFlag { get; set; }

        public event Action OnParseCancelEvent;

        /// <summary>
        /// Raised on the main thread once for each page inserted for parsing, with that page's id.
        /// </summary>
        public event Action<string> OnParsePageInsertCompletedEvent;

        /// <summary>
        /// Raised after a batch of pages is inserted; it is also raised when the queued work finds
        /// no current request.
        /// </summary>
        public event EventHandler OnParsePagesInsertCompletedEvent;

        /// <summary>
        /// Raised with the file id and page id after a page's converted model is complete.
        /// </summary>
        public event Action<string, string> OnParsePageCompletedEvent;

        public event EventHandler<ParseCompeletedEventArgs> OnParseCompletedEvent;

        public event EventHandler OnFileBrokenEvent;

        /// <summary>
        /// Raised after multi-page insertion with the file and the number of pages reported by the
        /// parser.
        /// </summary>
        public event Action<FileInstance, int> OnParsePageNumberCompletedEvent;

        public event Action OnGenerateThumbnailStart;

        public event Action OnGenerateThumbnailEnd;

        /// <summary>
        /// Stores the temp directory; one-time initialization runs only outside the editor, so in
        /// the editor the manager stays disabled.
        /// </summary>
        public void Initialize(string tempDirectory)
        {
            TempDirectory = tempDirectory;
            if (!Application.isEditor)
            {
                Init();
            }
        }

        /// <summary>
        /// Repeated calls do nothing once _initDone is set; the flag is set only after both
        /// initializations return, so if either throws, a later call tries again.
        /// </summary>
        private void Init()
        {
            if (!_initDone)
            {
                InitParseModule();
                LORenderManager.Instance.Init();
                _initDone = true;
            }
        }

        /// <summary>
        /// Chooses parser and client implementations by platform. Android gets only a parser and
        /// client built on the temporary cache path, with no saver. Other platforms get paths and a
        /// JSON config built from the application's data folder.
        /// </summary>
        private void InitParseModule()
        {
            IPPTParser parser = null;
            IParseClient client = null;
            IPPTSaver saver = null;

            if (Application.platform == RuntimePlatform.Android)
            {
                parser = new LOAndroidPPTParser(Application.temporaryCachePath);
                client = new LOAndroidParseClient(Application.temporaryCachePath);
            }
            else
            {
                string launcherPath;
                if (Application.isEditor)
                {
                    // In the editor the launcher folder sits in a Launcher directory above the
                    // data folder; in a player build it is the data folder's parent. Forward
                    // slashes are replaced so every path uses backslashes.
                    launcherPath = string.Format("{0}\\..\\Launcher\\", Application.dataPath).Replace("/", "\\");
                }
                else
                {
                    launcherPath = string.Format("{0}\\..\\", Application.dataPath).Replace("/", "\\");
                }

                string editorPath = Application.dataPath + "\\..\\LO\\PPTEditor";
                if (Application.isEditor)
                {
                    editorPath = Application.dataPath + "\\..\\LO64\\PPTEditor";
                }

                // The version string is read from the launcher folder; when it equals the one
                // value checked here, the editor path points one level deeper, into a program
                // subfolder.
                LOCoreVersion = ProfileReadUtil.GetLOCoreVersion(launcherPath);
                if (!string.IsNullOrEmpty(LOCoreVersion) && LOCoreVersion == "63")
                {
                    editorPath = Application.dataPath + "\\..\\LO\\PPTEditor\\program";
                    if (Application.isEditor)
                    {
                        editorPath = Application.dataPath + "\\..\\LO64\\PPTEditor\\program";
                    }
                }

                // Path.GetDirectoryName gives the parent of TempDirectory, so a temp directory of
                // C:\App\Temp puts logs in C:\App\Log. If TempDirectory ends in a separator, the
                // "parent" is TempDirectory itself.
                string logPath = string.Format("{0}\\Log", Path.GetDirectoryName(TempDirectory));
                string pluginPath = string.Format("{0}\\ThirdPlugins\\PPTParse\\pp\\", Application.streamingAssetsPath);

                // The editor and player configurations differ only in lo_sdk_path; every directory
                // value ends in a backslash.
                JsonData config = new JsonData();
                if (Application.isEditor)
                {
                    config["log_path"] = logPath.Replace("/", "\\") + "\\";
                    config["ppteditor_path"] = string.Format("{0}\\", editorPath.Replace("/", "\\"));
                    config["lo_exe_path"] = string.Format("{0}\\", editorPath.Replace("/", "\\"));
                    config["lo_sdk_path"] = string.Format("{0}\\Plugins\\ThirdPlugins\\PPTParse\\x86_64\\", Application.dataPath).Replace("/", "\\");
                    config["lancher_exe_path"] = launcherPath;
                    config["cache_dir"] = string.Format("{0}\\lo_cache\\", Path.GetDirectoryName(TempDirectory)).Replace("/", "\\");
                }
                else
                {
                    config["log_path"] = logPath.Replace("/", "\\") + "\\";
                    config["ppteditor_path"] = string.Format("{0}\\", editorPath.Replace("/", "\\"));
                    config["lo_exe_path"] = string.Format("{0}\\", editorPath.Replace("/", "\\"));
                    config["lo_sdk_path"] = string.Format("{0}\\..\\YanYi_Data\\Plugins\\", Application.dataPath).Replace("/", "\\");
                    config["lancher_exe_path"] = launcherPath;
                    config["cache_dir"] = string.Format("{0}\\lo_cache\\", Path.GetDirectoryName(TempDirectory)).Replace("/", "\\");
                }

                // The parser receives the config as a JSON string, and the client receives the
                // editor path, temp directory and core version. A saver is created only on this
                // branch.
                parser = new LOPPTParser(config.ToJson(), editorPath, TempDirectory, pluginPath, logPath);
                client = new LOParseClient(editorPath, TempDirectory, LOCoreVersion);
                saver = GenerateSaver();
            }

            // These handlers run on whatever thread the client raises them on, which is why most
            // of them queue their work to the main thread.
            if (client != null)
            {
                client.OnGetMessageEvent += OnGetMessage;
                client.OnGetPageNumEvent += OnGetPageNum;
                client.OnParseCompletedEvent += OnParseCompeleted;
                client.OnParsePageCompletedEvent += OnParsePageCompeleted;
                client.OnPagePPTRectChangeEvent += OnPagePPTRectChange;
            }

            if (parser != null)
            {
                parser.OnParseCancelEvent += OnParseCancel;
                parser.OnParseRetryEvent += OnParseRetry;
                parser.OnParseStartEvent += OnParseStart;
                // The parser is given its file creator and the client it reports through.
                parser.FileCreator = new LOFileCreator();
                parser.ParseClient = client;
            }

            // On Android the saver handed to the module is null.
            PPTParseModule.Instance.Initialize(parser, saver);
        }

        /// <summary>
        /// With focus set, the module and render SDK are also released. When initialized, the
        /// module state, page map, render task and parse task are cleared as well. Both queues are
        /// emptied in every case, and any exception is logged rather than rethrown.
        /// </summary>
        public void DoRelease(bool focus = false)
        {
            try
            {
                if (focus)
                {
                    PPTParseModule.Instance.DoRelease();
                    LORenderManager.Instance.ReleaseRenderSdk();
                }

                if (_initDone)
                {
                    PPTParseModule.Instance.Clear();
                    ClearData();
                    LORenderManager.Instance.StopRenderTask();
                    _parseTask?.Stop();
                    _parseTask = null;
                }

                listParsingPage.Clear();
                listParseInfos.Clear();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, "");
            }
        }

        private void OnParseStart(object sender, ParseStartEventArgs obj)
        {
            // Restarting here makes the seconds logged by OnGetMessage relative to the start of
            // this parse.
            if (_logTimer != null)
            {
                _logTimer.Reset();
                _logTimer.Start();
            }

            _pptRect = Vector2.zero;
        }

        /// <summary>
        /// Removes the pages that were inserted for the cancelled parse. For a multi-page parse,
        /// indexes run from prevPageIndex+PageNum down to prevPageIndex+1. For example,
        /// prevPageIndex 2 and PageNum 3 give 5, 4, 3. A single-page parse removes only
        /// prevPageIndex+1.
        /// </summary>
        private void OnParseCancel(object sender, ParseCancalArgs args)
        {
            try
            {
                LOParseInfo parseInfo = currentParseInfo;
                Loom.QueueOnMainThread(() =>
                {
                    if (parseInfo == null)
                        return;

                    FileInstance file = FileManager.Instance.GetFileById(parseInfo.fileId);
                    if (!args.IsParseSinglePage)
                    {
                        List<int> pageIndexes = new List<int>();
                        for (int i = 0; i < args.PageNum; i++)
                        {
                            pageIndexes.Add(parseInfo.prevPageIndex + args.PageNum - i);
                        }

                        FileManager.Instance.RemovePage(file, pageIndexes);
                    }
                    else
                    {
                        FileManager.Instance.RemovePage(file, new List<int> { parseInfo.prevPageIndex + 1 });
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, string.Format("## Uni Error ## Cls:LOParseManager Func:OnParseCancel PageNum:{0}", args.PageNum));
            }

            // Raised on the calling thread without waiting for the queued page removal to run.
            OnParseCancelEvent?.Invoke();
        }

        private void OnParseRetry(object sender, ParseRetryArgs args)
        {
            // Enqueues a new request for the same path and import mode, starting at the given
            // page; it starts at once only if it becomes the only queued entry.
            StartParse(args.FilePath, currentParseInfo.isImportPPT, args.ParsePageIndex);
        }

        /// <summary>
        /// On the main thread, a broken-file error code raises OnFileBrokenEvent, and the finished
        /// request is dropped from the queue. A failed result is reported as a failed open or
        /// import; a successful result is not reported from here. The general completion event is
        /// then raised, and the next queued request, if any, is started.
        /// </summary>
        private void OnParseCompeleted(object sender, ParseCompeletedEventArgs obj)
        {
            try
            {
                LOParseInfo parseInfo = currentParseInfo;
                Loom.QueueOnMainThread(() =>
                {
                    if (obj.ErrorCode == (int)LOParseClient.LO_CMD.SPARSE_ERR_FILE_BROKEN)
                    {
                        OnFileBrokenEvent?.Invoke(this, EventArgs.Empty);
                    }

                    if (parseInfo != null)
                    {
                        listParseInfos.Remove(parseInfo);
                        if (!obj.Result)
                        {
                            InvokeFileOpenCompleted(parseInfo.fileId, obj.FilePath, parseInfo.isImportPPT, false);
                        }
                    }

                    OnParseCompletedEvent?.Invoke(this, obj);
                    if (listParseInfos.Count > 0)
                    {
                        DoParse(listParseInfos[0]);
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, "");
            }
        }

        /// <summary>
        /// Applies the reported size to the page mapped for this index. _pptRect keeps the first
        /// non-zero size reported since the last reset.
        /// </summary>
        private void OnPagePPTRectChange(int pageIndex, Vector2 pptRect)
        {
            LOParseInfo parseInfo = currentParseInfo;
            Loom.QueueOnMainThread(() =>
            {
                if (parseInfo == null)
                    return;

                PageInstance page = FileManager.Instance.GetPage(FileManager.Instance.GetFileById(parseInfo.fileId), TryGetPageId(pageIndex));
                if (page != null && page.Data != null)
                {
                    page.Data.Width = pptRect.x;
                    page.Data.Height = pptRect.y;
                }

                if (_pptRect == Vector2.zero)
                {
                    _pptRect = pptRect;
                }
            });
        }

        /// <summary>
        /// Reacts to the parser's page count. It loads the scene named in the arguments, then
        /// inserts pages. Multi-page parses insert PageNum pages, and a zero count for a freshly
        /// opened empty file finishes the open at once. Single-page parses insert one page.
        /// </summary>
        private void OnGetPageNum(object sender, GetPageNumArgs args)
        {
            try
            {
                if (!string.IsNullOrEmpty(args.sceneId))
                {
                    Loom.QueueOnMainThread(() => { SceneDataManager.Instance.LoadSceneByGuid(args.sceneId); });
                }
                else
                {
                    LogHelper.Log("## Uni Info ## Cls:LOParseManager Func:OnGetPageNum Info:SceneId is Empty", LogHelper.LogType.Info);
                }

                if (!args.IsParseSinglePage)
                {
                    if (args.PageNum == 0)
                    {
                        // A new file that ends up with no pages has its current page set to -1 and
                        // its open reported as successful; imports with a zero count do nothing
                        // here.
                        if (!currentParseInfo.isImportPPT)
                        {
                            FileInstance file = FileManager.Instance.GetFileById(currentParseInfo.fileId);
                            if (file != null && file.PageCount == 0)
                            {
                                Loom.QueueOnMainThread(() =>
                                {
                                    FileManager.Instance.SwitchCurrentPage(file, -1);
                                    FileManager.Instance.InvokeFileOpenCompeleted(file, currentParseInfo.filePath, true);
                                });
                            }
                        }
                    }
                    else
                    {
                        LOParseInfo parseInfo = currentParseInfo;
                        Loom.QueueOnMainThread(() =>
                        {
                            if (parseInfo == null)
                            {
                                OnParsePagesInsertCompletedEvent?.Invoke(this, EventArgs.Empty);
                                LogHelper.Log("## Uni Error ## Cls:LOParseManager Func:OnGetPageNum Info:CurrentParseInfo is null", LogHelper.LogType.Error);
                                return;
                            }

                            FileInstance file = FileManager.Instance.GetFileById(parseInfo.fileId);
                            if (file == null)
                                return;

                            List<string> pageIds = new List<string>();
                            // New pages go right after prevPageIndex and are keyed by their
                            // position in this parse. For example, prevPageIndex 2 and PageNum 3
                            // insert at 3, 4 and 5, mapped from 0, 1 and 2.
                            for (int i = 0; i < args.PageNum; i++)
                            {
                                FileManager.Instance.InsertPage(file, parseInfo.prevPageIndex + i + 1);
                                PageInstance page = FileManager.Instance.GetPage(file, parseInfo.prevPageIndex + i + 1);
                                if (page != null)
                                {
                                    pageIds.Add(page.PageID);
                                    lock (_pageIndexIdDic)
                                    {
                                        _pageIndexIdDic[i] = page.PageID;
                                    }

                                    lock (listParsingPage)
                                    {
                                        // The contains check keeps an id from being listed twice
                                        // when the same page is inserted again.
                                        if (!listParsingPage.Contains(page.PageID))
                                        {
                                            listParsingPage.Add(page.PageID);
                                        }
                                    }

                                    OnParsePageInsertCompletedEvent?.Invoke(page.PageID);
                                }
                            }

                            // The progress tracker learns every new page id before the view moves
                            // to the first inserted page and listeners are told.
                            LOOpenFileProgressManager.GetInstance(parseInfo.fileId).InitPages(pageIds);
                            TurnToFristPage(parseInfo);
                            OnParsePagesInsertCompletedEvent?.Invoke(this, EventArgs.Empty);
                            OnParsePageNumberCompletedEvent?.Invoke(file, args.PageNum);
                        });
                    }
                }
                else
                {
                    LOParseInfo parseInfo = currentParseInfo;
                    Loom.QueueOnMainThread(() =>
                    {
                        if (parseInfo == null)
                        {
                            OnParsePagesInsertCompletedEvent?.Invoke(this, EventArgs.Empty);
                            LogHelper.Log("## Uni Error ## Cls:LOParseManager Func:OnGetPageNum Info:CurrentParseInfo is null", LogHelper.LogType.Error);
                            return;
                        }

                        FileInstance file = FileManager.Instance.GetFileById(parseInfo.fileId);
                        // Single-page mode inserts one page after prevPageIndex but keys the map
                        // with args.PageNum.
                        FileManager.Instance.InsertPage(file, parseInfo.prevPageIndex + 1);
                        PageInstance page = FileManager.Instance.GetPage(file, parseInfo.prevPageIndex + 1);
                        if (page != null)
                        {
                            LOOpenFileProgressManager.GetInstance(parseInfo.fileId).InitPages(new List<string> { page.PageID });
                            lock (_pageIndexIdDic)
                            {
                                _pageIndexIdDic[args.PageNum] = page.PageID;
                            }

                            lock (listParsingPage)
                            {
                                if (!listParsingPage.Contains(page.PageID))
                                {
                                    listParsingPage.Add(page.PageID);
                                }
                            }

                            OnParsePageInsertCompletedEvent?.Invoke(page.PageID);
                        }

                        TurnToFristPage(parseInfo);
                        OnParsePagesInsertCompletedEvent?.Invoke(this, EventArgs.Empty);
                    });
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, "## Uni Error ## Cls:LOParseManager Func:OnGetPageNum");
            }
        }

        /// <summary>
        /// Runs on the parser's callback thread. The page id may not be mapped yet, because
        /// OnGetPageNum's insertion runs later on the main thread, so this polls every 10 ms. After
        /// 10000 ms, about 1000 attempts, it logs and gives up.
        /// </summary>
        private void OnParsePageCompeleted(object sender, ParsePageCompeletedEventArgs args)
        {
            if (args == null)
                return;

            float waited = 0f;
            string pageId = TryGetPageId(args.PageIndex);
            while (string.IsNullOrEmpty(pageId))
            {
                Thread.Sleep(10);
                pageId = TryGetPageId(args.PageIndex);
                waited += 10f;
                if (waited >= 10000f)
                {
                    LogHelper.Log(string.Format("## Uni Error ## Cls:LOParseManager Func:OnParsePageCompeleted PageIndex:{0} Info:Wait for inserting page timeout", args.PageIndex), LogHelper.LogType.Error);
                    return;
                }
            }

            Loom.QueueOnMainThread(() =>
            {
                try
                {
                    // Reads currentParseInfo when the queued work runs, not when the callback
                    // fired; if the request was stopped in between, nothing is converted.
                    if (currentParseInfo == null)
                    {
                        return;
                    }

                    LOOpenFileProgressManager.GetInstance(currentParseInfo.fileId).ParseMgr.ParseComplete(pageId);
                    FileInstance file = FileManager.Instance.GetFileById(currentParseInfo.fileId);
                    PageInstance page = FileManager.Instance.GetPage(file, pageId);
                    int pageIndex = FileManager.Instance.GetPageIndex(file, page);
                    // Conversion starts only when the page was found and slide data came with the
                    // callback; otherwise ConvertModelCompeleted is not reached from here for this
                    // page.
                    if (page != null && args.SlidePageData != null)
                    {
                        LOConvertManager.ConvertModel model = new LOConvertManager.ConvertModel
                        {
                            file = file,
                            page = page,
                            pageIndex = args.PageIndex,
                            prevPageIndex = currentParseInfo.prevPageIndex,
                            filePath = args.FilePath,
                            pageData = args.SlidePageData
                        };
                        LOConvertManager convertManager = new LOConvertManager(model);
                        convertManager.DoConvert();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log(string.Format("## Uni Error ## Cls:LOParseManager Func:OnParsePageCompeleted PageIndex:{0} Info:{1}", args.PageIndex, e), LogHelper.LogType.Error);
                }
            });
        }

        /// <summary>
        /// Completion hook for a converted page; on the main thread it removes the page from the
        /// parsing list, then tells listeners and FileManager that the page is ready.
        /// </summary>
        public void ConvertModelCompeleted(FileInstance file, PageInstance page, int pageIndex)
        {
            Loom.QueueOnMainThread(() =>
            {
                try
                {
                    lock (listParsingPage)
                    {
                        if (listParsingPage.Contains(page.Data.Id))
                        {
                            listParsingPage.Remove(page.Data.Id);
                        }
                    }

                    OnParsePageCompletedEvent?.Invoke(file.Data.Id, page.Data.Id);
                    FileManager.Instance.InvokeFileOpenPagePrepared(FileManager.Instance.GetFileById(file.Data.Id), page, pageIndex);
                }
                catch (Exception)
                {
                    OnParsePageCompletedEvent?.Invoke(file.Data.Id, page.Data.Id);
                    FileManager.Instance.InvokeFileOpenPagePrepared(FileManager.Instance.GetFileById(file.Data.Id), page, pageIndex);
                }
            });
        }

        /// <summary>
        /// Clears only the index map and the page size; listParsingPage is not touched.
        /// </summary>
        private void ClearData()
        {
            lock (_pageIndexIdDic)
            {
                _pageIndexIdDic.Clear();
            }

            _pptRect = Vector2.zero;
        }

        /// <summary>
        /// Returns null for an index that was never mapped, because TryGetValue sets the out value
        /// to null on a miss; callers test with IsNullOrEmpty.
        /// </summary>
        public string TryGetPageId(int pageIndex)
        {
            string pageId = string.Empty;
            lock (_pageIndexIdDic)
            {
                _pageIndexIdDic.TryGetValue(pageIndex, out pageId);
            }

            return pageId;
        }

        /// <summary>
        /// Builds a request and appends it to the queue. An import with no open file creates one
        /// and starts new pages at its current index, through prevPageIndex = CurrentPageIndex - 1.
        /// An import into the open file places pages after its current page; for example, a current
        /// page of 4 gives new pages from 5. An open creates, names and selects a new file. This
        /// FileManager work happens on the caller's thread for every request, including ones that
        /// wait in the queue.
        /// </summary>
        private void PrepareParse(string filePath, bool isImportPPT, int pageIndex)
        {
            LOParseInfo parseInfo = new LOParseInfo();
            parseInfo.isImportPPT = isImportPPT;
            parseInfo.pageIndex = pageIndex;
            parseInfo.filePath = filePath;

            if (isImportPPT)
            {
                if (FileManager.Instance.CurrentFile == null)
                {
                    FileManager.Instance.Create(true);
                    parseInfo.fileId = FileManager.Instance.CurrentFile.fileData.Id;
                    FileManager.Instance.InvokeFileImportStart(FileManager.Instance.GetFileById(parseInfo.fileId), filePath);
                    parseInfo.prevPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex - 1;
                }
                else
                {
                    parseInfo.fileId = FileManager.Instance.CurrentFile.fileData.Id;
                    FileManager.Instance.InvokeFileImportStart(FileManager.Instance.GetFileById(parseInfo.fileId), filePath);
                    parseInfo.prevPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
                }
            }
            else
            {
                FileInstance file = FileManager.Instance.AddNewFile();
                parseInfo.fileId = file.fileData.Id;
                file.FileName = Path.GetFileNameWithoutExtension(filePath);
                file.FilePath = filePath;
                FileManager.Instance.InvokeFileOpenStart(file, filePath);
                FileManager.Instance.SwitchCurrentFile(file);
                parseInfo.prevPageIndex = file.CurrentPageIndex;
            }

            listParseInfos.Add(parseInfo);
        }

        private void TurnToFristPage(LOParseInfo parseInfo)
        {
            if (parseInfo == null)
                return;

            // Selects the first page this request inserted, at prevPageIndex + 1.
            FileManager.Instance.SwitchCurrentPage(FileManager.Instance.GetFileById(parseInfo.fileId), parseInfo.prevPageIndex + 1);
        }

        /// <summary>
        /// Maps the parser's numeric message code to log text. An unlisted code is logged with
        /// empty text. Elapsed milliseconds are multiplied by 0.001, so 2500 ms is logged as 2.5.
        /// </summary>
        private void OnGetMessage(int locmd)
        {
            string message = string.Empty;
            switch (locmd)
            {
                case 1000:
                    message = "解析启动消息";
                    break;
                case 1001:
                    message = "page页数消息";
                    break;
                case 1997:
                    message = "页FODP文件消息";
                    break;
                case 1998:
                    message = "解析进度反馈消息";
                    break;
                case 1999:
                    message = "解析停止消息";
                    break;
                case 1800:
                    message = "文件名字含不支持符号";
                    break;
                case 1801:
                    message = "文件不存在";
                    break;
                case 1802:
                    message = "指定目录不存在";
                    break;
                case 1803:
                    message = "把文档放在根目录下面是不支持的";
                    break;
                case 1804:
                    message = "解压 pptx 失败";
                    break;
                case 1805:
                    message = "fodp 生成失败";
                    break;
                case 1806:
                    message = "临时 fodp 文件生成失败";
                    break;
                case 1807:
                    message = "背景 PNG 文件生成失败";
                    break;
                case 1808:
                    message = "SVM PNG 文件生成失败";
                    break;
                case 1809:
                    message = "文件格式不是 ppt/pptx";
                    break;
                case 1810:
                    message = "文件损坏";
                    break;
                case 1811:
                    message = "等待文件超时";
                    break;
                case 1813:
                    message = "临时目录未清理干净";
                    break;
                case 1814:
                    message = "SMARTART PNG 文件生成失败";
                    break;
                case 1815:
                    message = "形状 PNG 文件生成失败";
                    break;
            }

            if (_logTimer != null)
            {
                LogHelper.Log(ModuleName, ClassName, "GetMessage", string.Format("解析器返回:{0}/s", message), _logTimer.ElapsedMilliseconds * 0.001f, LogHelper.LogType.Info);
            }
        }

        /// <summary>
        /// Does nothing when the id no longer resolves to a file. Otherwise, on the main thread, it
        /// attaches the default start and end animations, then reports an import or open result.
        /// </summary>
        private void InvokeFileOpenCompleted(string fileId, string filePath, bool isImportPPT, bool result)
        {
            FileInstance fileInstance = FileManager.Instance.GetFileById(fileId);
            if (fileInstance != null)
            {
                Loom.QueueOnMainThread(() =>
                {
                    SetDataForNewFiles(fileInstance);
                    if (isImportPPT)
                    {
                        FileManager.Instance.InvokeFileImportCompeleted(fileInstance, filePath, result);
                    }
                    else
                    {
                        FileManager.Instance.InvokeFileOpenCompeleted(fileInstance, filePath, result);
                    }
                });
            }
        }

        /// <summary>
        /// Adds one opening animation (index 0, isHead true) and one closing animation (index -1,
        /// isHead false), each with a video and a cover image from streaming assets.
        /// </summary>
        public void SetDataForNewFiles(FileInstance file)
        {
            PageAnimation beginAnimation = new PageAnimation();
            beginAnimation.guid = Application.streamingAssetsPath + "/Config/PageAnimation/RecResources/ResourcesID3/长乐开场.mp4";
            beginAnimation.cover = Application.streamingAssetsPath + "/Config/PageAnimation/RecResources/ResourcesID3/长乐开场.png";
            beginAnimation.name = "乐高";
            beginAnimation.index = 0;
            beginAnimation.isHead = true;
            FileManager.Instance.AddBeginPageAnimation(file, beginAnimation);

            PageAnimation endAnimation = new PageAnimation();
            endAnimation.guid = Application.streamingAssetsPath + "/Config/PageAnimation/RecResources/ResourcesID3/长乐结尾.mp4";
            endAnimation.cover = Application.streamingAssetsPath + "/Config/PageAnimation/RecResources/ResourcesID3/长乐结尾.png";
            endAnimation.name = "乐高";
            endAnimation.index = -1;
            endAnimation.isHead = false;
            FileManager.Instance.AddEndPageAnimation(file, endAnimation);
        }

        /// <summary>
        /// Divides the position and size by pageDis / (pageDis + z), which enlarges them by
        /// (pageDis + z) / pageDis. For example, pageDis 10 and z 5 give a scale of about 0.667,
        /// turning width 3 into 4.5. A zero scale is skipped to avoid dividing by zero.
        /// </summary>
        private void EliminationZOffsetEffect(float pageDis, BaseInstance item)
        {
            if (item == null)
                return;

            Vector3 position = item.Data.LocalPosition;
            float width = item.Data.Width;
            float height = item.Data.Height;
            float scale = pageDis / (pageDis + position.z);
            if (scale != 0f)
            {
                position.x /= scale;
                position.y /= scale;
                width /= scale;
                height /= scale;
                item.Data.LocalPosition = position;
                item.Data.Width = width;
                item.Data.Height = height;
            }
        }

        /// <summary>
        /// Save progress reports are received but not acted on.
        /// </summary>
        private void OnPPTSaveProgressChangedEvent(float progress)
        {
        }

        /// <summary>
        /// Hands the result to the save factory instance for the file named in the arguments.
        /// </summary>
        private void OnPPTSaveCompletedEvent(LOPPTSaver.SaveCompeletedEventArgs saveCompeletedEventArgs)
        {
            LOSaveFactory.GetInstance(saveCompeletedEventArgs.fileId).SaveCompleted(saveCompeletedEventArgs);
        }

        /// <summary>
        /// Subscribes to completion and progress before returning, so no report is missed once
        /// saving starts.
        /// </summary>
        private IPPTSaver GenerateSaver()
        {
            LOPPTSaver saver = new LOPPTSaver(Application.productName);
            saver.OnCompletedEvent += OnPPTSaveCompletedEvent;
            saver.OnProgressChangedEvent += OnPPTSaveProgressChangedEvent;
            return saver;
        }

        /// <summary>
        /// Does nothing until initialized. A request is queued on every call, but parsing starts
        /// only when this request is the only queued one; a second call during a parse leaves two
        /// entries and waits for the first to finish.
        /// </summary>
        public void StartParse(string filePath, bool isImportPPT = false, int pageIndex = -1)
        {
            if (_initDone)
            {
                PrepareParse(filePath, isImportPPT, pageIndex);
                if (listParseInfos.Count == 1)
                {
                    DoParse(listParseInfos[0]);
                }
            }
        }

        /// <summary>
        /// The module and page map are cleared before the new request becomes current, so page ids
        /// from the previous parse cannot be matched by this one.
        /// </summary>
        private void DoParse(LOParseInfo parseInfo)
        {
            LOOpenFileProgressManager.GetInstance(parseInfo.fileId).InitFileInfo(parseInfo.filePath, parseInfo.isImportPPT);
            PPTParseModule.Instance.Clear();
            ClearData();
            currentParseInfo = parseInfo;
            LORenderManager.Instance.DoParse();
            // DoParseTask contains no yield, so its body, and therefore the Parse call, runs
            // immediately while this argument is evaluated; the task then receives a null
            // enumerator.
            _parseTask = ND3DPPTCommon.Task.CreateTask(Instance.DoParseTask(currentParseInfo), true);
        }

        private IEnumerator DoParseTask(LOParseInfo parseInfo)
        {
            if (parseInfo != null)
            {
                PPTParseModule.Instance.Parse(parseInfo.filePath, parseInfo.pageIndex);
            }

            return null;
        }

        /// <summary>
        /// Removes the file's request from the queue. When it was the current request, the page map
        /// and module are cleared and the next queued request is started.
        /// </summary>
        public void StopParse(FileInstance file)
        {
            LOParseInfo parseInfo = GetParseInfo(file);
            if (parseInfo != null)
            {
                listParseInfos.Remove(parseInfo);
                if (parseInfo == currentParseInfo)
                {
                    ClearData();
                    currentParseInfo = null;
                    PPTParseModule.Instance.Clear();
                    if (listParseInfos.Count > 0)
                    {
                        DoParse(listParseInfos[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first queued request whose file id resolves to this exact FileInstance, or
        /// null when the file is null or nothing matches.
        /// </summary>
        private LOParseInfo GetParseInfo(FileInstance file)
        {
            LOParseInfo parseInfo = null;
            if (file != null)
            {
                for (int i = 0; i < listParseInfos.Count; i++)
                {
                    if (FileManager.Instance.GetFileById(listParseInfos[i].fileId) == file)
                    {
                        parseInfo = listParseInfos[i];
                        break;
                    }
                }
            }

            return parseInfo;
        }

        /// <summary>
        /// Reports whether the page id is still waiting for conversion; a null or empty id gives
        /// false.
        /// </summary>
        public bool CheckPageParsing(string pageId)
        {
            bool parsing = false;
            if (!string.IsNullOrEmpty(pageId))
            {
                lock (listParsingPage)
                {
                    parsing = listParsingPage.Contains(pageId);
                }
            }

            return parsing;
        }

        /// <summary>
        /// Deserializes into the private PageData wrapper and returns its baseData as a PriviZo
        /// PageData, or null when baseData holds another type.
        /// </summary>
        public PriviZo.PPTPage.PageData ConvertStr2PageData(string nde3dstr)
        {
            PageData pageData = DataConvertUtility.ConvertJsonStringToInstance<PageData>(nde3dstr);
            return pageData.baseData as PriviZo.PPTPage.PageData;
        }

        /// <summary>
        /// Validates the request, registers a save task, and announces the save or backup start. It
        /// collects page data and thumbnails, then passes the serialized file data to
        /// SaveOdpToPPTX, which continues on a worker thread. A 0.7 progress value is reported once
        /// that hand-off is done.
        /// </summary>
        public void SaveStart(FileInstance fileIns, string filePath, bool isbackup = false)
        {
            if (!_initDone)
            {
                LogHelper.Log("## Uni Error ## Cls:LOParseManager Func:SaveStart Info:Uninitialized", LogHelper.LogType.Error);
                return;
            }

            if (string.IsNullOrEmpty(filePath))
            {
                LogHelper.Log("## Uni Error ## Cls:LOParseManager Func:SaveStart Info:Empty filepath", LogHelper.LogType.Error);
                return;
            }

            // A save already running for this file and path, or a task the factory refuses, ends
            // the call before any start event is raised.
            if (LOSaveFactory.GetInstance(fileIns.Data.Id).isSaving(fileIns, filePath))
            {
                return;
            }

            if (!LOSaveFactory.GetInstance(fileIns.Data.Id).AddSaveTask(fileIns, filePath))
            {
                return;
            }

            if (!isbackup)
            {
                FileManager.Instance.InvokeFileSaveStart(fileIns, filePath);
            }
            else
            {
                FileManager.Instance.InvokeFileBackupStart(fileIns, filePath);
            }

            try
            {
                List<PageData> pageList = new List<PageData>();
                // SyncData runs on every pass. Pages without a root or with zero x-scale are left
                // out, which also avoids dividing by zero. For example, root z 12, track point z 2
                // and scale 0.5 give a distance of 20.
                for (int i = 0; i < fileIns.PageCount; i++)
                {
                    fileIns.SyncData();
                    PageInstance page = fileIns.GetPage(i);
                    SceneTrack sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(page);
                    if (page != null && page.Root != null && page.Root.transform.localScale.x != 0f)
                    {
                        pageList.Add(new PageData
                        {
                            baseData = page.Data,
                            distance = (page.Root.transform.localPosition.z - sceneTrack.GetPPTPointPos().z) / page.Root.transform.localScale.x,
                            snapshotPath = GenerateThumbnails(page, i)
                        });
                    }
                }

                // Each thumbnail creates textures, so unused assets are unloaded once all pages
                // are captured.
                Resources.UnloadUnusedAssets();

                // An empty scene guid is logged but does not stop the save.
                string sceneGuid = PPTSceneController.Instance.GetDefaultSceneDataGuid();
                if (string.IsNullOrEmpty(sceneGuid))
                {
                    LogHelper.Log("## Uni Log ## Cls:LOParseManager Func:SaveStart Info:sceneGuid is Empty", LogHelper.LogType.Error);
                }

                FileData fileData = new FileData
                {
                    fileId = fileIns.Data.Id,
                    fileName = Path.GetFileName(filePath),
                    filePath = filePath,
                    pageCount = fileIns.PageCount,
                    pageList = pageList,
                    sceneGuid = sceneGuid,
                    isBackUp = isbackup
                };
                string serializedFileData = DataConvertUtility.ConvertInstanceToJsonString(fileData);
                LogHelper.Log(string.Format("## Uni Log ## Cls:LOParseManager Func:SaveStart FileId:{0} BackUp:{1}", fileData.fileId, isbackup), LogHelper.LogType.Info);
                SaveOdpToPPTX(fileIns, fileData, serializedFileData);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, "");
            }

            // This progress is reported whether or not the try block above ended in a logged
            // exception.
            if (!isbackup)
            {
                FileManager.Instance.InvokeFileSaveProgressChange(fileIns, filePath, 0.7f);
            }
            else
            {
                FileManager.Instance.InvokeFileBackupProgress(fileIns, filePath, 0.7f);
            }
        }

        /// <summary>
        /// Fits a 16:9 box inside the screen. A 1920x1200 screen (ratio 1.6) gives 1920x1080, and a
        /// 2560x1080 screen gives 1920x1080 as well. The snapshot is copied into a new ARGB32
        /// texture, encoded as PNG and written to a uniquely named file under the temp folder. The
        /// method returns an empty string when no snapshot is produced.
        /// </summary>
        private string GenerateThumbnails(PageInstance pageIns, int PageIndex)
        {
            float height;
            float width;
            float aspect = 16f / 9f;
            if ((float)Screen.width / Screen.height < aspect)
            {
                width = Screen.width;
                height = width / aspect;
            }
            else
            {
                height = Screen.height;
                width = height * aspect;
            }

            OnGenerateThumbnailStart?.Invoke();
            Texture2D snapshot = SnapshotHandler.SynSnapshotPageByUnmodifiedSize(pageIns, (int)width, (int)height);
            OnGenerateThumbnailEnd?.Invoke();

            string path = string.Empty;
            if (snapshot != null)
            {
                path = string.Format("{0}{1}\\{2}_page_{3}.png", Path.GetTempPath(), Application.productName, Guid.NewGuid(), PageIndex);
                string directory = Path.GetDirectoryName(path);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                Texture2D texture = new Texture2D(snapshot.width, snapshot.height, TextureFormat.ARGB32, false);
                Color[] pixels = snapshot.GetPixels();
                texture.SetPixels(pixels);
                byte[] bytes = texture.EncodeToPNG();
                File.WriteAllBytes(path, bytes);
            }

            return path;
        }

        /// <summary>
        /// Builds the JSON callback message for the save, with output path, event name, code,
        /// timestamp, file id, backup flag, odp path and the list of thumbnail paths.
        /// </summary>
        private string GenerateSaveMessage(FileData fileData, string odpFilePath, List<string> imageList, string date)
        {
            JsonData message = new JsonData();
            message["output"] = fileData.filePath;
            message["event"] = "SAVE_FILE";
            message["code"] = 1;
            message["message"] = string.Empty;
            message["date"] = date;
            message["fileId"] = fileData.fileId;
            message["isBackUp"] = fileData.isBackUp;
            message["odpPath"] = odpFilePath;

            JsonData images = new JsonData();
            for (int i = 0; i < imageList.Count; i++)
            {
                images.Add(imageList[i]);
            }

            message["image"] = images;
            return message.ToJson();
        }

        /// <summary>
        /// Temp file names are chosen on the calling thread; the remaining work runs on a
        /// thread-pool worker. The surrounding try covers only path building and queuing, not code
        /// inside the work item. An empty serialized string ends the save without queuing anything.
        /// </summary>
        private void SaveOdpToPPTX(FileInstance fileIns, FileData fileData, string serializedFileData)
        {
            try
            {
                if (string.IsNullOrEmpty(serializedFileData))
                    return;

                string serializedFilePath = string.Format("{0}{1}\\{2}.dat", Path.GetTempPath(), Application.productName, Guid.NewGuid());
                string odpFilePath = string.Format("{0}{1}\\{2}.odp", Path.GetTempPath(), Application.productName, Guid.NewGuid());
                ThreadPool.QueueUserWorkItem(state =>
                {
                    string serializedDirectory = Path.GetDirectoryName(serializedFilePath);
                    if (!Directory.Exists(serializedDirectory))
                    {
                        Directory.CreateDirectory(serializedDirectory);
                    }

                    // The serialized data exists on disk only long enough to be zipped into
                    // memory; the .dat file is deleted straight after.
                    File.WriteAllText(serializedFilePath, serializedFileData);
                    byte[] zipData = LOSaveFactory.CreateZipFile(serializedFilePath);
                    File.Delete(serializedFilePath);

                    List<string> imagePathList = new List<string>();
                    List<string> notesContent = new List<string>();
                    for (int i = 0; i < fileIns.PageCount; i++)
                    {
                        PageInstance page = fileIns.GetPage(i);
                        // Pages are matched to collected data by reference on baseData, so pages
                        // skipped in SaveStart contribute no resources, image or notes here.
                        PageData pageData = page != null ? fileData.pageList.Find(p => p.baseData == page.Data) : null;
                        if (pageData != null)
                        {
                            LOSaveFactory.ResWrite(page, pageData.snapshotPath, zipData);
                            imagePathList.Add(pageData.snapshotPath);
                            notesContent.Add(page.NoteContent);
                        }
                    }

                    string odpDirectory = Path.GetDirectoryName(odpFilePath);
                    if (!Directory.Exists(odpDirectory))
                    {
                        Directory.CreateDirectory(odpDirectory);
                    }

                    // Milliseconds since the Unix epoch as a decimal string; one second after the
                    // epoch would give "1000".
                    TimeSpan sinceEpoch = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    string date = Convert.ToInt64(sinceEpoch.TotalMilliseconds).ToString();
                    string saveMessage = GenerateSaveMessage(fileData, odpFilePath, imagePathList, date);
                    PPTParseModule.SaveInfo saveInfo = new PPTParseModule.SaveInfo
                    {
                        saveCallBackMessage = saveMessage,
                        odpFilePath = odpFilePath,
                        imagePathList = imagePathList,
                        notesContent = notesContent
                    };
                    LOSaveFactory.GetInstance(fileData.fileId).SaveFile(fileIns, saveInfo, fileData.filePath, fileData.isBackUp);
                });
            }
            catch (Exception e)
            {
                LogHelper.Log(string.Format("## Uni Error ## Cls:LOParseManager Func:saveOdp Info:{0}", e), LogHelper.LogType.Error);
            }
        }

        /// <summary>
        /// Only an existing file with a .pptx extension, compared case-insensitively, is checked.
        /// The first 1170 bytes are read and tested for the marker; read errors are logged and give
        /// false.
        /// </summary>
        public bool isEncrypt(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath) || Path.GetExtension(filePath).ToLower() != ".pptx")
            {
                return false;
            }

            bool encrypted = false;
            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    byte[] header = new byte[1170];
                    stream.Read(header, 0, 1170);
                    encrypted = FileHeaderAnalysis(header);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(string.Format("## Uni Error ## Cls:LOParseManager Func:isEncrypt Info:{0}", e), LogHelper.LogType.Error);
            }

            return encrypted;
        }

        /// <summary>
        /// UTF-16 little-endian bytes of a nine-character word, 18 bytes in all.
        /// </summary>
        private static readonly byte[] EncryptedMarker = Encoding.Unicode.GetBytes("Encrypted");

        /// <summary>
        /// Compares the bytes at offsets 1152 to 1169 with the marker; 1152 + 18 = 1170, which is
        /// exactly the size of the buffer read in isEncrypt. A null buffer gives false.
        /// </summary>
        private bool FileHeaderAnalysis(byte[] bFile)
        {
            if (bFile == null)
            {
                return false;
            }

            int offset = 1152;
            for (int i = 0; i < EncryptedMarker.Length; i++)
            {
                if (bFile[offset + i] != EncryptedMarker[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Serialized to JSON as the saved file's content; its path, id and backup flag also feed
        /// the callback message and the save call.
        /// </summary>
        private class FileData
        {
            public string fileName;
            public string filePath;
            public int pageCount;
            public string sceneGuid;
            public List<PageData> pageList;
            public string fileId;
            public bool isBackUp;
        }

        /// <summary>
        /// Inside this class the simple name PageData resolves to this nested type, which is why
        /// the page-model type is written out in full as PriviZo.PPTPage.PageData where it is
        /// meant.
        /// </summary>
        private class PageData
        {
            public BaseData baseData;
            public float distance;
            public string snapshotPath;
        }
    }
}
