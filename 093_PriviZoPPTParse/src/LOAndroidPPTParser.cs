/*
 * Drives one parse run through LOJavaApi and watches the disk for its output files. Initialize
 * sets up LOJavaApi and replays a ParseStart that came in before it. ParseStart clears the
 * previous run, builds SlideFileData with FileCreator, hands it to ParseClient, raises
 * OnParseStartEvent and starts the asynchronous parse. Detect then waits for the LoPageNum file
 * and sends "PAGENUM_n", then waits for each page's .fodp file and sends "FODP_i_path" to
 * ParseClient. Clear stops the watcher and deletes LoPageNum and the .fodp files from the temp
 * directory.
 */
using System;
using System.IO;
using UnityEngine;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    public class LOAndroidPPTParser : IPPTParser
    {
        private string _tempDir;

        public IFileCreator FileCreator { get; set; }
        public IParseClient ParseClient { get; set; }

        private SlideFileData _fileData;

        /// <summary>
        /// Stays false until Initialize has run; ParseStart calls made before that are held in
        /// _cacheTaskParam.
        /// </summary>
        private bool _initDone;

        public LOAndroidPPTParser(string tempPath)
        {
            _tempDir = tempPath;
        }

        public event EventHandler<ParseStartEventArgs> OnParseStartEvent;
        public event EventHandler<ParseCancalArgs> OnParseCancelEvent;
        public event EventHandler<ParseRetryArgs> OnParseRetryEvent;

        /// <summary>
        /// Holds one pending request, so of several calls made before Initialize only the last
        /// survives.
        /// </summary>
        private ParseTaskParam _cacheTaskParam = null;

        public void Initialize()
        {
            LOJavaApi.Initialize(Application.temporaryCachePath);
            _initDone = true;
            // Replays the held request now that LOJavaApi is ready, then drops it.
            if (_cacheTaskParam != null)
            {
                ParseStart(_cacheTaskParam.filePath, _cacheTaskParam.pageIndex);
                _cacheTaskParam = null;
            }
        }

        public void ParseStart(string filePath, int parsePageIndex = -1)
        {
            if (!_initDone)
            {
                _cacheTaskParam = new ParseTaskParam()
                {
                    filePath = filePath,
                    pageIndex = parsePageIndex
                };
                return;
            }

            // Clearing first stops the previous watcher and discards the previous client state and
            // temp files before the new run writes its own files.
            Clear();
            if (!string.IsNullOrEmpty(filePath))
            {
                if (File.Exists(filePath))
                {
                    // With no FileCreator set, this leaves _fileData null.
                    _fileData = FileCreator?.CreateFile(filePath, parsePageIndex);
                    if (ParseClient != null)
                    {
                        ParseClient.CurFileData = _fileData;
                    }
                }
            }


            if (_fileData != null)
            {
                var args = new ParseStartEventArgs
                {
                    FileName = _fileData.fileName,
                    FilePath = _fileData.filePath
                };
                OnParseStartEvent?.Invoke(this, args);

                // The parse runs asynchronously, and Detect is started afterwards. Because
                // FileDetecter polls, it still finds files that appeared before their task was
                // registered.
                LOJavaApi.AsyncParseAndRunScript(filePath);
                Detect();
            }
        }

        public void ParseRetry()
        {
        }

        public void ParseCancel()
        {
        }

        public void Clear()
        {
            ParseClient?.Clear();
            // Stopping ends the polling loop; callbacks still registered on the dropped instance
            // never run.
            _fileDetecter?.StopTask();
            _fileDetecter = null;
            DeleteTempFile();
        }

        public void DoRelease()
        {
            Clear();
        }

        private FileDetecter _fileDetecter; //文件监听起
        private void Detect()
        {
            //执行解析后会生成pageNum 和 fodp文件
            _fileDetecter = new FileDetecter();
            _fileDetecter.RunTask();

            // The page-count file is looked for under Unity's temporary cache path, the same path
            // given to LOJavaApi.Initialize.
            string pageNumPath = $"{Application.temporaryCachePath}\\LoPageNum";
            _fileDetecter.CreateTask(pageNumPath, () =>
            {
                // Runs on FileDetecter's pool thread once the file exists; the page count comes
                // from PageNumReader.Read.
                PageNumReader.Read(pageNumPath, (pageNum) =>
                {
                    ParseClient?.OnParseMessageListener($"PAGENUM_{pageNum}");
                    for (int i = 0; i < pageNum; i++)
                    {
                        // For example, page 0 maps to "<_tempDir>\lo0.embed.fodp".
                        string fodpPath = $"{_tempDir}\\lo{i}.embed.fodp";

                        // The C# for-loop variable is shared across iterations, so each callback
                        // needs its own copy to report its own index.
                        int tempIndex = i;
                        // Pages are queued in index order, and FileDetecter checks only its head,
                        // so page i is reported only after pages 0..i-1 have been found.
                        _fileDetecter.CreateTask(
                            fodpPath, () =>
                            {
                                ParseClient?.OnParseMessageListener($"FODP_{tempIndex}_{fodpPath}");
                            });
                    }
                });
            });
        }

        private void DeleteTempFile()
        {
            try
            {
                if (!string.IsNullOrEmpty(_tempDir))
                {
                    if (Directory.Exists(_tempDir))
                    {
                        // Any IO exception in this cleanup is caught and logged, not rethrown.
                        var pageNumPath = $"{_tempDir}\\LoPageNum";
                        if (File.Exists(pageNumPath))
                        {
                            File.Delete(pageNumPath);
                        }

                        // Matches .fodp files in the top level of _tempDir only.
                        var fodpFiles = Directory.GetFiles(_tempDir, "*.fodp");
                        if (fodpFiles != null)
                        {
                            for (int i = 0; i < fodpFiles.Length; i++)
                            {
                                var fodpFilePath = fodpFiles[i];
                                if (!string.IsNullOrEmpty(fodpFilePath))
                                {
                                    if (File.Exists(fodpFilePath))
                                    {
                                        File.Delete(fodpFilePath);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                PLog.LogErrorFormat(
                    "<Dev> ## Uni Error ## Cls:LOAndroidPPTParser Func:DeleteTempFile Info:{0}", e);
            }
        }

        /// <summary>
        /// Holds the arguments of a ParseStart call made before Initialize.
        /// </summary>
        private class ParseTaskParam
        {
            public string filePath;
            public int pageIndex;
        }
    }
}
