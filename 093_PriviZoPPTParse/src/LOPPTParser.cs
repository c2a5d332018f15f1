/*
 * Runs a slide-file parse through LoSdkApi. The constructor records the directories it is given
 * and creates the result and log directories when they are missing. Initialize loads and starts
 * the SDK once. ParseStart normalizes the path, builds the file record through FileCreator, hands
 * it to ParseClient and creates a task whose messages go to ParseClient's listener. A ParseStart
 * made before the init callback reports success is cached and replayed from that callback.
 * ParseCancel and ParseRetry stop the task through Clear and raise events about the last file, and
 * DoRelease shuts the SDK down.
 */
using System;
using System.IO;
using UnityEngine;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    #region
    public class LOPPTParser : IPPTParser
    {
        /// <summary>
        /// When non-empty, Initialize starts the SDK through Initsdk instead of Init and skips
        /// SetLogDirectory; it is passed by ref, so Initsdk can replace its value.
        /// </summary>
        private string _jsondata;

        /// <summary>
        /// Record built for the last started file; ParseCancel and ParseRetry read it to fill their
        /// event arguments.
        /// </summary>
        private SlideFileData _fileData;
        /// <summary>
        /// Id of the running task, or null when none runs; Clear stops it and nulls it, so a second
        /// Clear makes no further StopParseTask call.
        /// </summary>
        private string _parseTaskGuid;
        /// <summary>
        /// Set only from the init callback's result, so it stays false until the SDK reports
        /// success, and a false result clears it again.
        /// </summary>
        private bool _initDone;
        /// <summary>
        /// Both delegates are kept in fields, so the objects handed to LoSdkApi stay referenced by
        /// this parser.
        /// </summary>
        private LoSdkApi.MessageDelegate MessageCallback;
        private LoSdkApi.InitCallbackDelegate InitCallback;

        /// <summary>
        /// A single slot: a second ParseStart before init completes replaces the first request
        /// instead of queueing it.
        /// </summary>
        private ParseTaskParam _cacheTask;

        public IFileCreator FileCreator { get; set; }
        public IParseClient ParseClient { get; set; }
        public event EventHandler<ParseStartEventArgs> OnParseStartEvent;
        public event EventHandler<ParseCancalArgs> OnParseCancelEvent;
        public event EventHandler<ParseRetryArgs> OnParseRetryEvent;
        private string _pptEditorDir = string.Empty;
        private string _parseResSaveDir = string.Empty;
        private string _ppExeDir = string.Empty;
        private string _logDir = string.Empty;

        /// <summary>
        /// Each argument is checked on its own and a bad value leaves its field empty instead of
        /// stopping construction; only the creation of parseResSaveDir is inside a try that logs
        /// failures.
        /// </summary>
        public LOPPTParser(string jsondata, string pptEditorDir, string parseResSaveDir, string ppPath, string logDir=null)
        {

            if (!string.IsNullOrEmpty(jsondata))
            {
                _jsondata = jsondata;
            }
                
            // The editor directory is never created here; a missing one is only logged.
            if (!string.IsNullOrEmpty(pptEditorDir) && Directory.Exists(pptEditorDir))
            {
                _pptEditorDir = pptEditorDir;
            }
            else
            {
                PLog.LogError($"## Uni Error ## Cls:{this.GetType().Name} Func:{nameof(LOPPTParser)} Info:PPTEditorDir not exists");
            }
            
            try
            {
                if (!string.IsNullOrEmpty(parseResSaveDir))
                {
                    if (!Directory.Exists(parseResSaveDir))
                        Directory.CreateDirectory(parseResSaveDir);
                    _parseResSaveDir = parseResSaveDir;
                }
                else
                {
                    PLog.LogError($"## Uni Error ## Cls:{this.GetType().Name} Func:{nameof(LOPPTParser)} Info:ParseResSaveDir is empty");
                }
            }
            catch(Exception e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} ParseResSaveDir:{2} Info:{3}", this.GetType().Name, nameof(LOPPTParser), parseResSaveDir, e);
            }

            if(!string.IsNullOrEmpty(logDir))
            {
                //解析每次开始检查目录
                if(!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }
                _logDir = logDir;
            }

            if (!string.IsNullOrEmpty(ppPath))
            {
                _ppExeDir = ppPath;
            }
        }

        /// <summary>
        /// The _initDone guard makes calls after a successful init do nothing. A call made while
        /// init is still pending, or after a false result, runs the whole sequence again. Load runs
        /// first, then the exe path and log settings, then Init or Initsdk with the callback.
        /// </summary>
        public void Initialize()
        {
            if (!_initDone)
            {
                LoSdkApi.Load();

                if (!string.IsNullOrEmpty(_ppExeDir))
                {
                    LoSdkApi.SetPPExePath(_ppExeDir);
                }

                if (!string.IsNullOrEmpty(_logDir) && string.IsNullOrEmpty(_jsondata))
                {
                    LoSdkApi.SetLogDirectory(_logDir);
                }

                // On success the cached request is replayed and then dropped, so it runs once; a
                // false result leaves it cached for a later successful init.
                InitCallback = (result) =>
                {
                    PLog.LogFormat("<color=yellow>## Uni Log ## Cls:{0} Func:{1} Info:Result {2}</color>", GetType().Name, nameof(Initialize), result);
                    _initDone = result;
                    if (_initDone && _cacheTask != null)
                    {
                        ParseStart(_cacheTask.filePath, _cacheTask.pageIndex);
                        _cacheTask = null;
                    }
                };

                if (string.IsNullOrEmpty(_jsondata))
                {
                    LoSdkApi.Init(_pptEditorDir, InitCallback);
                }
                else
                {
                    LoSdkApi.Initsdk(ref _jsondata, InitCallback);
                }

                // If ParseClient is not set yet, MessageCallback stays null and every later
                // CreateParseTask gets a null callback.
                if (ParseClient != null)
                {
                    MessageCallback = ParseClient.OnParseMessageListener;
                }
            }
        }

        /// <summary>
        /// parsePageIndex -1 selects the whole file. The task receives parsePageIndex + 1, so -1 is
        /// sent as 0 and index 2 as 3.
        /// </summary>
        public void ParseStart(string filePath, int parsePageIndex = -1)
        {
            if (!_initDone)
            {
                _cacheTask = new ParseTaskParam() { filePath = filePath, pageIndex = parsePageIndex };
                PLog.LogFormat("## Uni Log ## Cls:{0} Func:{1} Info:Uninitliazed. Cache task", nameof(LOPPTParser), nameof(ParseStart));
                return;
            }

            try
            {
                // Stops any earlier task and resets the client before the new job starts.
                Clear();

                if (!string.IsNullOrEmpty(filePath))
                {
                    // Converts the path to backslashes and collapses doubled separators, keeping a
                    // leading network-share prefix. For example, "C:/a//b.pptx" becomes "C:\a\b.pptx".
                    bool isSharePath = filePath.StartsWith(@"\\") || filePath.StartsWith("//");
                    filePath = filePath.Replace("/", @"\").Replace(@"\\", @"\");
                    // For example "//srv/a.pptx" has collapsed to "\srv\a.pptx" above and gets its
                    // second leading backslash back here.
                    if (isSharePath)
                    {
                        filePath = @"\" + filePath;
                    }
                    if (File.Exists(filePath))
                    {
                        _fileData = FileCreator?.CreateFile(filePath, parsePageIndex);
                        // Without a ParseClient the file record is still built, but no start event
                        // is raised and no task is created.
                        if (ParseClient != null)
                        {
                            ParseClient.CurFileData = _fileData;
                            if (!Directory.Exists(_parseResSaveDir))
                            {
                                Directory.CreateDirectory(_parseResSaveDir);
                            }

                            // A path with curly double quotes is copied into the result directory
                            // with those quotes removed from the name, and the copy is parsed; the
                            // copy overwrites an earlier one of the same name. The events still
                            // carry the path stored in _fileData.
                            if (filePath.Contains("“") || filePath.Contains("”"))
                            {
                                var fileName = Path.GetFileName(filePath);
                                fileName = fileName.Replace("“", string.Empty).Replace("”", string.Empty);
                                var newPath = Path.Combine(_parseResSaveDir, fileName);
                                File.Copy(filePath, newPath, true);
                                filePath = newPath;
                            }

                            ParseStartEventArgs startEventArgs = new ParseStartEventArgs
                            {
                                FileName = _fileData.fileName,
                                FilePath = _fileData.filePath
                            };
                            // The start event fires before the task exists, so its handlers run
                            // before any parse message can arrive.
                            OnParseStartEvent?.Invoke(this, startEventArgs);
                            _parseTaskGuid = LoSdkApi.CreateParseTask(filePath, _parseResSaveDir, 1, parsePageIndex + 1, MessageCallback);
                        }
                    }
                    else
                    {
                        PLog.LogError($"## Uni Error ## Cls:{this.GetType().Name} Func:{nameof(ParseStart)} Info:Filepath not exists:" + filePath);
                    }
                }
                else
                {
                    PLog.LogError($"## Uni Error ## Cls:{this.GetType().Name} Func:{nameof(ParseStart)} Info:Filepath is null or empty");
                }
            }
            catch (Exception e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} Info:{2}", this.GetType().Name, nameof(ParseStart), e);
            }
      
        }

        public void ParseCancel()
        {
            if (!_initDone)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} Info:Uninitliazed", this.GetType().Name, nameof(ParseCancel));
                return;
            }

            try
            {
                // The task stops before the cancel event is raised; IsParseSinglePage is true for
                // any page index other than -1.
                Clear();
                ParseCancalArgs args = new ParseCancalArgs
                {
                    IsParseSinglePage = !(_fileData.parsePageIndex == -1),
                    PageNum = _fileData.pageNum
                };
                OnParseCancelEvent?.Invoke(this, args);
            }
            catch (Exception e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} Info:{2}", this.GetType().Name, nameof(ParseCancel), e);
            }
        }

        /// <summary>
        /// ParseStart is not called again here. ParseCancel runs first and raises its own event,
        /// then the retry event carries the last path and page index. ParseCancel catches its own
        /// exceptions, so they never reach this catch.
        /// </summary>
        public void ParseRetry()
        {
            if (!_initDone)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} Info:Uninitliazed", this.GetType().Name, nameof(ParseRetry));
                return;
            }

            try
            {
                ParseCancel();
                ParseRetryArgs args = new ParseRetryArgs
                {
                    FilePath = _fileData.filePath,
                    ParsePageIndex = _fileData.parsePageIndex
                };
                OnParseRetryEvent?.Invoke(this, args);
            }
            catch (Exception e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} Info:{2}", this.GetType().Name, nameof(ParseRetry), e);
            }
        }

        /// <summary>
        /// ParseClient must be set before this runs.
        /// </summary>
        public void Clear()
        {
            if (_parseTaskGuid != null)
            {
                LoSdkApi.StopParseTask(_parseTaskGuid);
                _parseTaskGuid = null;
            }
            ParseClient.Clear();
        }

        /// <summary>
        /// UnInit runs before UnLoad. _initDone is not reset.
        /// </summary>
        public void DoRelease()
        {
            try
            {
                LoSdkApi.UnInit();
                LoSdkApi.UnLoad();
            }
            catch (Exception e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} Info:{2}", this.GetType().Name, nameof(DoRelease), e);
            }
        }

        /// <summary>
        /// Holds the one deferred request that the init callback replays.
        /// </summary>
        private class ParseTaskParam
        {
            public string filePath;
            public int pageIndex;
        }
    }
    #endregion
}
