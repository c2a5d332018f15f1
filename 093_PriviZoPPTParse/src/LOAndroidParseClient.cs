/*
 * Turns text messages from the parse watcher into parse events for one file. "PAGENUM_n" stores
 * the page count on the current SlideFileData and raises OnGetPageNumEvent. "FODP_i_path" creates
 * an LOSlideDataFactory for page i, parses the file, raises OnParsePageCompletedEvent if page data
 * was stored, and raises OnParseCompletedEvent after the last page, or after the single requested
 * page. CurFileData must be set before messages arrive; otherwise both handlers return without
 * effect. Clear disposes the factories.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// 解析器 - Android
    /// </summary>
    public class LOAndroidParseClient : IParseClient
    {
        /// <summary>
        /// Write-only from outside; the parser sets it once per run.
        /// </summary>
        private SlideFileData _curFileData;

        public SlideFileData CurFileData
        {
            set { _curFileData = value; }
        }

        private string _tempDir;
        public event EventHandler<GetPageNumArgs> OnGetPageNumEvent;
        public event EventHandler<ParsePageCompeletedEventArgs> OnParsePageCompletedEvent;
        public event EventHandler<ParseProgressChangedEventArgs> OnParseProgressChangeEvent;
        public event EventHandler<ParseCompeletedEventArgs> OnParseCompletedEvent;
        public event Action<int, Vector2> OnPagePPTRectChangeEvent;
        public event Action<int> OnGetMessageEvent;

        public LOAndroidParseClient(string tempDir)
        {
            _tempDir = tempDir;
        }

        /// <summary>
        /// 消息监听
        /// PAGENUM_页数
        /// FODP_id_文件路径
        /// </summary>
        public void OnParseMessageListener(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                // Only the first segment picks the handler; for example,
                // "FODP_3_C:\t\lo3.embed.fodp" gives "FODP". Unknown prefixes are ignored.
                var args = msg.Split('_');
                if (args != null && args.Length > 0)
                {
                    switch (args[0])
                    {
                        case "PAGENUM":
                            ParsePageNum(msg);
                            break;
                        case "FODP":
                            ParseFodp(msg);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 解析页数信息
        /// </summary>
        private void ParsePageNum(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            // For example, "PAGENUM_12" gives content[1] = "12", so pageNum is 12; a non-numeric
            // value returns without an event.
            string[] content = msg.Split('_');
            if (content == null || content.Length <= 1)
            {
                return;
            }

            string numStr = content[1];

            int pageNum = -1;
            if (!int.TryParse(numStr, out pageNum))
            {
                return;
            }

            if (_curFileData == null)
            {
                return;
            }
            _curFileData.pageNum = pageNum;
            bool isParseSinglePage = false;
            int parsePageNum = 0; //指定需要解析的页数
            // -1 means every page is parsed. Otherwise PageNum carries the requested index, not a
            // count; for example, parsePageIndex 4 gives PageNum 4 and IsParseSinglePage true.
            if (_curFileData.parsePageIndex == -1)
            {
                isParseSinglePage = false;
                parsePageNum = pageNum;
            }
            else
            {
                isParseSinglePage = true;
                parsePageNum = _curFileData.parsePageIndex;
            }
            var args = new GetPageNumArgs
            {
                PageNum = parsePageNum,
                IsParseSinglePage = isParseSinglePage,
            };
            OnGetPageNumEvent?.Invoke(this, args);
            // With zero pages no FODP messages follow, so completion has to be raised here.
            if (pageNum == 0)
            {
                ParseCompletedSuccess();
            }
        }

        /// <summary>
        /// 解析fodp文件
        /// </summary>
        private void ParseFodp(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            // A limit of 3 keeps underscores inside the path; for example,
            // "FODP_2_C:\a_b\lo2.embed.fodp" splits into "FODP", "2" and "C:\a_b\lo2.embed.fodp".
            string[] content = msg.Split(new[] { '_' }, 3);
            if (content == null || content.Length <= 2)
            {
                return;
            }

            string pageIndexStr = content[1];
            string fodpPath = content[2];

            int pageIndex = -1;
            if (!int.TryParse(pageIndexStr, out pageIndex))
            {
                return;
            }
            if (_curFileData == null)
            {
                return;
            }

            // In single-page mode, files for other pages are skipped.
            if (_curFileData.parsePageIndex != -1 && pageIndex != _curFileData.parsePageIndex)
            {
                return;
            }

            // One factory per page; it is kept in the list so Clear can dispose it.
            var fodpFactory = new LOSlideDataFactory(pageIndex, _tempDir, string.Empty, string.Empty);
            fodpFactory.CurFileData = _curFileData;
            fodpFactory.OnPagePPTRectChangeEvent += OnPagePPTRectChange;
            if (_loSlideDataFactoryList != null)
            {
                // Adds arrive from watcher callbacks, which run on a pool thread.
                lock (_loSlideDataFactoryList)
                {
                    _loSlideDataFactoryList.Add(fodpFactory);
                }
            }

            // The completion callback reports the page only if the factory stored data in
            // filePageDic under pageIndex.
            fodpFactory.ParseFodp(fodpPath, () =>
            {
                SlidePageData pageData = null;
                if (_curFileData.filePageDic.TryGetValue(pageIndex, out pageData))
                {
                    var pageCompeletedArgs = new ParsePageCompeletedEventArgs
                    {
                        FilePath = _curFileData.filePath,
                        IsParseSinglePage = _curFileData.parsePageIndex != -1,
                        PageIndex = pageIndex,
                        SlidePageData = pageData
                    };
                    OnParsePageCompletedEvent?.Invoke(this, pageCompeletedArgs);
                }

                bool isSinglePage = _curFileData.parsePageIndex > -1 && pageIndex == _curFileData.parsePageIndex;
                // In full mode, completion fires when the page with index pageNum-1 finishes; for
                // example, pageNum 5 triggers on page 4. Other pages do not trigger it.
                bool isNotSinglePage = _curFileData.parsePageIndex == -1 && pageIndex >= _curFileData.pageNum - 1;
                if (isSinglePage || isNotSinglePage)
                {
                    ParseCompletedSuccess();
                }
            });
        }

        private List<LOSlideDataFactory> _loSlideDataFactoryList = new List<LOSlideDataFactory>();

        /// <summary>
        /// Disposes every factory and empties the list; _curFileData is left as it is.
        /// </summary>
        public void Clear()
        {
            if (_loSlideDataFactoryList != null)
            {
                for (int i = 0; i < _loSlideDataFactoryList.Count; i++)
                {
                    _loSlideDataFactoryList[i].Dispose();
                }
                _loSlideDataFactoryList.Clear();
            }
        }


        private void ParseCompletedSuccess()
        {
            InvokeParseCompleted(true, string.Empty);
            PLog.Log($"## Uni LOParse Log ## 全部解析完成");
        }

        /// <summary>
        /// FilePath is empty when no file data has been set.
        /// </summary>
        private void InvokeParseCompleted(bool success, string description, int errorCode = 0)
        {
            string filePath = string.Empty;
            if (_curFileData != null)
            {
                filePath = _curFileData.filePath;
            }

            var args = new ParseCompeletedEventArgs
            {
                FilePath = filePath,
                Result = success,
                ResultDesc = description,
                ErrorCode = errorCode
            };
            OnParseCompletedEvent?.Invoke(this, args);
        }


        /// <summary>
        /// Passes each factory's page rect change on to subscribers, unchanged.
        /// </summary>
        private void OnPagePPTRectChange(int pageIndex, Vector2 rect)
        {
            OnPagePPTRectChangeEvent?.Invoke(pageIndex, rect);
        }
    }
}
