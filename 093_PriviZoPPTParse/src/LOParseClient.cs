/*
 * Turns JSON messages from the parse task into events. OnParseMessageListener parses each message
 * and drops any that lack msg_serial_number or cmd_id or whose serial number was already seen. It
 * then dispatches by cmd_id to page-count, per-page fodp output, progress and error handlers. Each
 * fodp page goes to a new LOSlideDataFactory whose completion callback raises the page event and,
 * when the whole file is parsed, counts finished pages and reports completion after the last one.
 * Handling starts switched off, is switched on by Clear and is switched off by a fatal error, so
 * callers must call Clear before a job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using LitJson;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    #region
    public class LOParseClient : IParseClient
    {
        /// <summary>
        /// Values are read from cmd_id. Codes from 1000 report progress and output; 1800–1815
        /// report errors. 1812 has no member, so a message with that code falls to ProcessMsg's
        /// default and does nothing.
        /// </summary>
        public enum LO_CMD
        {
            SPARSE_START = 1000,
            SPARSE_PAGENUM = 1001,
            SPARSE_FODP_PAGEPATH = 1997,                // 单页 PPT (fodp) 文件生成完毕，结果输出
            SPARSE_PROGRESS_CHANGE = 1998,              // 解析进度发生变化，value取值[0-1]
            SPARSE_END = 1999,
            SPARSE_ERR_FILENAME_ILLEGAL_CHAR = 1800,    // 文件名含有非法字符
            SPARSE_ERR_FILENAME_NOT_EXIST = 1801,	    // 文件不存在
            SPARSE_ERR_DIRECTORY_NOT_EXIST = 1802,	    // 指定路径目录不存在
            SPARSE_ERR_DIRECT_DRIVE = 1803,		        // 文件存在在根目录下(SPARSEKAMI 暂时未支持该情况的处理)
            SPARSE_ERR_UNZIP_PPTX = 1804,		        // 解压pptx失败，解压库接口没有反馈具体错误，技术解析工具暂无法捕捉反馈
            SPARSE_ERR_FODP = 1805,		                // fodp 生成失败
            SPARSE_ERR_FODP_TEMP = 1806,		        // ppt 转 ppttemp 成功，但是 ppttmp 转 fodp 失败
            SPARSE_ERR_BACKGROUND_PNG = 1807,	        // 背景 PNG 生成失败
            SPARSE_ERR_SVM_PNG = 1808,		            // SVM PNG 生成失败
            SPARSE_ERR_FILE_SIGNATURE = 1809,	        // 文件非正常 PPT 文件
            SPARSE_ERR_FILE_BROKEN = 1810,		        // 文件损坏
            SPARSE_ERR_TIMEOUT = 1811,		            // 等待解析进程解析结束超时
            SPARSE_ERR_TEMPDIR = 1813,			        // 临时目录没有清除干净
            SPARSE_ERR_SMART_PNG = 1814,                // SmartArt PNG 生成失败
            SPARSE_ERR_SHAPE_PNG = 1815,                // 形状 PNG 生成失败
        }

        /// <summary>
        /// Progress is forwarded only after SPARSE_START, until Clear runs or a zero page count
        /// arrives.
        /// </summary>
        private bool _progressChangeFlag = false;
        /// <summary>
        /// 是否处理LO解析器返回的消息
        /// </summary>
        private bool _processLOMsgFlag = false;
        /// <summary>
        /// Also read by the page-completion callbacks after the job that set it.
        /// </summary>
        private SlideFileData _curFileData;
		/// <summary>
        /// 每一页已解析消息的计数器
        /// </summary>
		private int _pgParsedMsgCounter = 0;
        /// <summary>
        /// Write-only: the parser sets it, and page counts and page data are written into the
        /// record it names.
        /// </summary>
        public SlideFileData CurFileData { set => _curFileData = value; }
        /// <summary>
        /// 获得解析器返回的Json消息事件
        /// </summary>
        public event Action<int> OnGetMessageEvent;
        public event EventHandler<ParseProgressChangedEventArgs> OnParseProgressChangeEvent;
        public event EventHandler<ParsePageCompeletedEventArgs> OnParsePageCompletedEvent;
        public event EventHandler<ParseCompeletedEventArgs> OnParseCompletedEvent;
        public event EventHandler<GetPageNumArgs> OnGetPageNumEvent;
        public event Action<int, Vector2> OnPagePPTRectChangeEvent;
        private string _pptEditorDir = string.Empty;
        private string _parseResSaveDir = string.Empty;
        /// <summary>
        /// Serial numbers accepted since the last Clear; it grows by one per accepted message and
        /// is searched linearly.
        /// </summary>
        private List<int> _msgIdList = new List<int>();
        /// <summary>
        /// Kept so Clear can dispose every factory; additions happen under a lock on the list.
        /// </summary>
        private List<LOSlideDataFactory> _loSlideDataFactoryList = new List<LOSlideDataFactory>();
        private string _loVersion = string.Empty; 
        /// <summary>
        /// Unlike LOPPTParser, this constructor never creates parseResSaveDir; the directory must
        /// already exist, or the field stays empty and factories get an empty result directory.
        /// </summary>
        public LOParseClient(string pptEditorDir, string parseResSaveDir, string LOVersion)
        {
            if (!string.IsNullOrEmpty(pptEditorDir) && Directory.Exists(pptEditorDir))
            {
                _pptEditorDir = pptEditorDir;
            }
            else
            {
                PLog.LogError($"## Uni Error ## Cls:{this.GetType().Name} Func:{nameof(LOParseClient)} Info:PPTEditorDir not exists");
            }

            if (!string.IsNullOrEmpty(parseResSaveDir) && Directory.Exists(parseResSaveDir))
            {
                _parseResSaveDir = parseResSaveDir;
            }
            else
            {
                PLog.LogError($"## Uni Error ## Cls:{this.GetType().Name} Func:{nameof(LOParseClient)} Info:ParseResSaveDir not exists");
            }

            if(!string.IsNullOrEmpty(LOVersion))
            {
                _loVersion = LOVersion;
                // The interpolated string turns {{0}} into a literal {0}, which LogFormat then
                // fills with LOVersion.
                PLog.LogFormat($"## Uni Log ## Cls:{this.GetType().Name} Func:{nameof(LOParseClient)} Info:LOVersion {{0}}", LOVersion);
            }
        }

        /// <summary>
        /// LO解析器返回的消息处理
        /// </summary>
        /// <param name="msg"></param>
        public void OnParseMessageListener(string msg)
        {
            // Any exception from JSON parsing, key lookup or a handler is logged with the raw
            // message and swallowed, so one bad message does not stop later ones.
            try
            {
                PLog.LogFormat("<color=yellow>## Uni LOParse Log ## 接收IPCServer parseJsonCmd消息: {0}</color>", msg);
                JsonData jsonData = JsonMapper.ToObject(msg);

                // FilterMessage runs first, so CheckRepeat only reads msg_serial_number when it is
                // present, and a filtered message never records an id. OnGetMessageEvent fires for
                // every new message, even while ProcessMsg is ignoring them.
                if (FilterMessage(jsonData) && !CheckRepeat(jsonData))
                {
                    LO_CMD cmd = (LO_CMD)(jsonData["cmd_id"].AsInt());
                    OnGetMessageEvent?.Invoke((int)cmd);
                    ProcessMsg(cmd, jsonData);
                }
            }
            catch (Exception e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:{0} Func:OnListenerIPCServer Message:{1} Info:{2}", this.GetType().Name, msg, e);
            }
        }

        /// <summary>
        /// Besides resetting state, this switches message handling on. It runs before each task
        /// through the parser's Clear and again after a successful completion. It disposes every
        /// factory, including the one whose callback reported completion.
        /// </summary>
        public void Clear()
        {
            _processLOMsgFlag = true;
            _progressChangeFlag = false;
            _pgParsedMsgCounter = 0;
            _msgIdList.Clear();
            if (_loSlideDataFactoryList != null)
            {
                for(int i=0; i<_loSlideDataFactoryList.Count; i++)
                {
                    _loSlideDataFactoryList[i]?.Dispose();
                }
                _loSlideDataFactoryList.Clear();
            }
        }

        /// <summary>
        /// SPARSE_END does nothing; completion is decided from the page count and the finished-page
        /// counter instead.
        /// </summary>
        private void ProcessMsg(LO_CMD locmd, JsonData jsonMsgData)
        {
            if (!_processLOMsgFlag)
                return;

            switch (locmd)
            {
                case LO_CMD.SPARSE_END:
                    break;
                case LO_CMD.SPARSE_START:
                    _progressChangeFlag = true;
                    break;
                case LO_CMD.SPARSE_PAGENUM:
                    ParsePageNumMsg(jsonMsgData);
                    break;
                case LO_CMD.SPARSE_FODP_PAGEPATH:
                    ParseFodpContentMsg(jsonMsgData);
                    break;
                case LO_CMD.SPARSE_PROGRESS_CHANGE:
                    ParseProgressChangeMsg(jsonMsgData);
                    break;
                case LO_CMD.SPARSE_ERR_FILENAME_ILLEGAL_CHAR:
                case LO_CMD.SPARSE_ERR_FILENAME_NOT_EXIST:
                case LO_CMD.SPARSE_ERR_DIRECTORY_NOT_EXIST:
                case LO_CMD.SPARSE_ERR_DIRECT_DRIVE:
                case LO_CMD.SPARSE_ERR_UNZIP_PPTX:
                case LO_CMD.SPARSE_ERR_FODP:
                case LO_CMD.SPARSE_ERR_FODP_TEMP:
                case LO_CMD.SPARSE_ERR_BACKGROUND_PNG:
                case LO_CMD.SPARSE_ERR_SVM_PNG:
                case LO_CMD.SPARSE_ERR_FILE_SIGNATURE:
                case LO_CMD.SPARSE_ERR_FILE_BROKEN:
                case LO_CMD.SPARSE_ERR_TIMEOUT:
                case LO_CMD.SPARSE_ERR_TEMPDIR:
                case LO_CMD.SPARSE_ERR_SMART_PNG:
                case LO_CMD.SPARSE_ERR_SHAPE_PNG:
                    ParseErrorMsg(locmd);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 消息ID查重
        /// </summary>
        /// <param name="jsonMsgData"></param>
        /// <returns>true: 重复消息; false: 不重复消息</returns>
        private bool CheckRepeat(JsonData jsonMsgData)
        {
            // For example, once serial 7 is accepted, any later message numbered 7 is treated as a
            // duplicate until Clear empties the list.
            int msgId = jsonMsgData["msg_serial_number"].AsInt();
            if (_msgIdList.Contains(msgId))
                return true;

            _msgIdList.Add(msgId);
            return false;
        }

        /// <summary>
        /// Adds jitter of up to delta percent. For center 0.5 and delta 3: cent 50, range 47 to 53,
        /// and Next excludes the upper bound, so the result is 0.47 to 0.52. For center 1.0 the
        /// range is 97 to 100, giving at most 0.99.
        /// </summary>
        private float GetRandomProgress(float center, int delta)
        {
            var random = new System.Random();
            int cent = (int)(center * 100f);

            int minLim = (cent - delta) < 0 ? 0 : (cent - delta);
            int maxLim = (cent + delta) > 100 ? 100 : (cent + delta);
            return random.Next(minLim, maxLim) * 0.01f;
        }

        /// <summary>
        /// 触发解析完成
        /// </summary>
        private void InvokeParseCompleted(bool success, string description, int errorCode = 0)
        {
            // A failure switches handling off, so later messages from the failed job are dropped
            // until the next Clear; a success leaves it on.
            if (!success)
            {
                _processLOMsgFlag = false;
            }

            string filePath = string.Empty;
            if(_curFileData != null)
            {
                filePath = _curFileData.filePath;
            }

            ParseCompeletedEventArgs tempArgs = new ParseCompeletedEventArgs
            {
                FilePath = filePath,
                Result = success,
                ResultDesc = description,
                ErrorCode = errorCode
            };
            OnParseCompletedEvent?.Invoke(this, tempArgs);
        }

        /// <summary>
        /// Clear runs after the event, so the seen ids and factories are dropped only once the
        /// handlers have run.
        /// </summary>
        private void ParseCompletedSuccess()
        {
            InvokeParseCompleted(true, string.Empty, 0);
            PLog.Log("## Uni LOParse Log ## 全部解析完成");
            Clear();
        }

        private void OnPagePPTRectChange(int pageIndex, Vector2 rect)
        {
            OnPagePPTRectChangeEvent?.Invoke(pageIndex, rect);
        }

        /// <summary>
        /// Polls PPTParseUtils.IsFileInUse with a 1 ms sleep between checks and throws after 5000
        /// checks; timer granularity can stretch the wait well past 5 seconds.
        /// </summary>
        private void WaitForUnlock(string filePath)
        {
            const int RETRY_INTERVAL = 1;
            const int RETRY_MAX_TIME = 5000;
            int retry_time = 0;
            while (PPTParseUtils.IsFileInUse(filePath))
            {
                Thread.Sleep(RETRY_INTERVAL);
                if(++retry_time >= RETRY_MAX_TIME)
                {
                    throw new Exception(string.Format("FilePath:{0} Info:Wait file unlock timeout", filePath));
                }
            }
        }

        /// <summary>
        /// 是否是本程序发出的IPC指令
        /// </summary>
        private bool FilterMessage(JsonData jsonData)
        {
            // Only checks that both keys are present; their values are not checked here.
            bool filterFlag = false;
            if (jsonData != null)
            {
                if (jsonData.ContainsKey("msg_serial_number") && jsonData.ContainsKey("cmd_id"))
                    filterFlag = true;
            }
            return filterFlag;
        }

        private void ParsePageNumMsg(JsonData jsonMsgData)
        {
            // pgnum is parsed with int.Parse, so text that is not an integer throws and the
            // listener logs it.
            int pageNum = int.Parse(jsonMsgData["pgnum"].AsString());
            string sceneId = string.Empty;

            if(jsonMsgData.ContainsKey("scene"))
            {
                sceneId = jsonMsgData["scene"].AsString();
            }

            if(_curFileData != null)
            {
                _curFileData.pageNum = pageNum;
                bool isParseSinglePage = false;
                int pgNum = 0;
                // A whole-file parse reports the page count. A single-page parse reports the
                // requested index instead, while pageNum still stores the count. For example, 10
                // pages with parsePageIndex 3 gives PageNum 3 and IsParseSinglePage true.
                if (_curFileData.parsePageIndex == -1)
                {
                    isParseSinglePage = false;
                    pgNum = pageNum;
                }
                else
                {
                    isParseSinglePage = true;
                    pgNum = _curFileData.parsePageIndex;
                }

                GetPageNumArgs args = new GetPageNumArgs()
                {
                    PageNum = pgNum,
                    IsParseSinglePage = isParseSinglePage,
                    sceneId = sceneId
                };
                OnGetPageNumEvent?.Invoke(this, args);
                // With zero pages no fodp messages will follow, so progress stops and success is
                // reported at once.
                if (pageNum == 0)
                {
                    _progressChangeFlag = false;
                    ParseCompletedSuccess();
                }
            }
        }

        private void ParseProgressChangeMsg(JsonData jsonMsgData)
        {
            // Needs SPARSE_START to have been seen and at least one subscriber.
            if (_progressChangeFlag && OnParseProgressChangeEvent != null)
            {
                float progress = jsonMsgData["progress"].AsFloat();
                string filePath = string.Empty;
                if(_curFileData != null)
                {
                    filePath = _curFileData.filePath;
                }

                // The jitter is applied before scaling by 0.98. Reported progress 0.5 becomes
                // about 0.46–0.51, no report exceeds about 0.97, and reports can go down between
                // messages.
                ParseProgressChangedEventArgs args = new ParseProgressChangedEventArgs
                {
                    Progress = GetRandomProgress(progress, 3) * 0.98f,
                    ProgressDesc = string.Empty,
                    FilePath = filePath
                };
                OnParseProgressChangeEvent(this, args);
            }
        }

        private void ParseFodpContentMsg(JsonData jsonMsgData)
        {
            // page_index is parsed as an integer. In single-page mode, pages other than the
            // requested one get no factory.
            int pageIndex = int.Parse(jsonMsgData["page_index"].AsString());
            string fodpFile = jsonMsgData["fodp_file"].AsString();
            if(_curFileData != null)
            {
                if (_curFileData.parsePageIndex == -1 || pageIndex == _curFileData.parsePageIndex)
                {
                    // The factory receives the directory that holds the fodp file, not the file
                    // itself.
                    LOSlideDataFactory factory = new LOSlideDataFactory(pageIndex, _parseResSaveDir, Path.GetDirectoryName(fodpFile), _loVersion);
                    factory.CurFileData = _curFileData;
                    factory.OnPagePPTRectChangeEvent += OnPagePPTRectChange;
                    if (_loSlideDataFactoryList != null)
                    {
                        lock (_loSlideDataFactoryList)
                        {
                            _loSlideDataFactoryList.Add(factory);
                        }
                    }

                    factory.ParseFodp(fodpFile, () =>
                    {
                        // Pages are parsed on threads of their own: the page table they are added to and the count
                        // of pages done are read and changed under the table's lock.
                        lock (_curFileData.filePageDic)
                        {
                            SlidePageData pageData;
                            // The page event fires only if the factory stored this page in
                            // filePageDic; the counter below advances either way.
                            if (_curFileData.filePageDic.TryGetValue(pageIndex, out pageData))
                            {
                                ParsePageCompeletedEventArgs args = new ParsePageCompeletedEventArgs
                                {
                                    FilePath = _curFileData.filePath,
                                    IsParseSinglePage = !(_curFileData.parsePageIndex == -1),
                                    PageIndex = pageIndex,
                                    SlidePageData = pageData
                                };

                                OnParsePageCompletedEvent?.Invoke(this, args);
                            }

                            // The counter is compared before it is incremented. With pageNum 3 the
                            // callbacks see 0, 1 and 2, and the third (2 >= 2) completes the job.
                            // In single-page mode this is always false, so completion is never
                            // raised from here.
                            bool allParseCompleted = _curFileData.parsePageIndex == -1 && (_pgParsedMsgCounter >= (_curFileData.pageNum - 1));
                            _pgParsedMsgCounter++;
                            if (allParseCompleted)
                            {
                                _pgParsedMsgCounter = 0;
                                ParseCompletedSuccess();
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// The PNG-generation errors (background, SVM, SmartArt, shape) are only logged, and the
        /// job goes on. Every other listed code ends the job as failed, with the cmd id as the
        /// error code, for example 1810.
        /// </summary>
        private void ParseErrorMsg(LO_CMD locmd)
        {
            string failDesc = string.Empty;
            bool isMsgError = true;
            switch (locmd)
            {
                case LO_CMD.SPARSE_ERR_FILENAME_ILLEGAL_CHAR:
                    failDesc = "解析器异常 - 文件名字含不支持符号";
                    break;
                case LO_CMD.SPARSE_ERR_FILENAME_NOT_EXIST:
                    failDesc = "解析器异常 - 文件不存在";
                    break;
                case LO_CMD.SPARSE_ERR_DIRECTORY_NOT_EXIST:
                    failDesc = "解析器异常 - 指定目录不存在";
                    break;
                case LO_CMD.SPARSE_ERR_DIRECT_DRIVE:
                    failDesc = "解析器异常 - 把文档放在根目录下面是不支持的";
                    break;
                case LO_CMD.SPARSE_ERR_UNZIP_PPTX:
                    failDesc = "解析器异常 - 解压 pptx 失败";
                    break;
                case LO_CMD.SPARSE_ERR_FODP:
                    failDesc = "解析器异常 - fodp 生成失败";
                    break;
                case LO_CMD.SPARSE_ERR_FODP_TEMP:
                    failDesc = "解析器异常 - 临时 fodp 文件生成失败";
                    break;
                case LO_CMD.SPARSE_ERR_BACKGROUND_PNG:
                    failDesc = "解析器异常 - 背景 PNG 文件生成失败";
                    isMsgError = false;
                    break;
                case LO_CMD.SPARSE_ERR_SVM_PNG:
                    failDesc = "解析器异常 - SVM PNG 文件生成失败";
                    isMsgError = false;
                    break;
                case LO_CMD.SPARSE_ERR_FILE_SIGNATURE:
                    failDesc = "解析器异常 - 文件格式不是 ppt/pptx";
                    break;
                case LO_CMD.SPARSE_ERR_FILE_BROKEN:
                    failDesc = "解析器异常 - 文件损坏";
                    break;
                case LO_CMD.SPARSE_ERR_TIMEOUT:
                    failDesc = "解析器异常 - 等待文件超时";
                    break;
                case LO_CMD.SPARSE_ERR_TEMPDIR:
                    failDesc = "解析器异常 - 临时目录未清理干净";
                    break;
                case LO_CMD.SPARSE_ERR_SMART_PNG:
                    failDesc = "解析器异常 - SMARTART PNG 文件生成失败";
                    isMsgError = false;
                    break;
                case LO_CMD.SPARSE_ERR_SHAPE_PNG:
                    failDesc = "解析器异常 - 形状 PNG 文件生成失败";
                    isMsgError = false;
                    break;
                default:
                    break;
            }
            PLog.LogErrorFormat("## Uni Error ## Cls:{0} Func:ParseErrorMsg Info:{1}", GetType().Name, failDesc);
            
            if (isMsgError)
                InvokeParseCompleted(false, failDesc, (int)locmd);
        }
    }
    #endregion
}
