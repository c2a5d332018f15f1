/*
 * Collects log entries from callers into a locked queue and writes them to date-stamped files from
 * a background thread. CacheLogInfo, reached through the static MarkAsWriteFile, prepares an entry
 * on the calling thread and enqueues it. Every 500 ms the worker's Update calls DumpLogToFile.
 * That moves the queue into a list under the same lock, collapses duplicates into one entry with a
 * repeat count, and appends each entry to the default file or to a per-module file named from its
 * strLogFile. File paths are cached per prefix, and the Unity data paths are read once into
 * fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using DaldeTro.Common;
using static DaldeTro.LogMgr;

namespace ObroRex
{
    public class LogWriter
    {
        //构造函数
        public LogWriter()
        {
            // Writing is on by default. GetLogPath here fills the m_strLogPath cache before the
            // worker starts; it can run because field initializers, which read the Application
            // paths, have already run before this body.
            EnableWriteFile = true;
            //默认先调用下获取log目录，产生log目录
            GetLogPath();

            //初始化处理线程
            InitProcessThread();
        }

        //析构函数
        ~LogWriter()
        {
            // Stops the worker first so the final DumpLogToFile below does not run alongside a
            // worker dump over the same list and files.
            DestroyProcessThread();
            DumpLogToFile();

        }

        //是否启用
        public bool EnableWriteFile { get; set; }
        //默认Log路径缓存
        string m_strLogPath;
        //处理线程，负责把缓存里的log写入文件
        Thread m_threadUpdate = null;

        //初始化处理线程
        public void InitProcessThread()
        {
            // Aborts any earlier worker so at most one thread drains the cache.
            DestroyProcessThread();
            //创建线程，释放缓存数据
            m_threadUpdate = new Thread(delegate ()
            {
                // Loops for the life of the thread: each pass dumps and then sleeps, and an
                // ordinary exception is only logged so the loop keeps going.
                while (true)
                {
                    try
                    {
                        Update();
                    }
                    catch (ThreadAbortException)
                    {
                        //捕获线程结束异常，线程结束时清空线程对象，否则会继续访问会抛异常
                        m_threadUpdate = null;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.ToString());
                    }
                }
            });

            //创建线程失败
            if (m_threadUpdate == null)
            {
                Debug.Assert(false);
                return;
            }

            // A background thread does not keep the process alive at exit.
            m_threadUpdate.IsBackground = true;
            m_threadUpdate.Start();
        }
        //销毁处理线程
        public void DestroyProcessThread()
        {
            if (m_threadUpdate == null)
                return;

            m_threadUpdate.Abort();
            m_threadUpdate = null;
        }
        //获取Log路径
        public string GetLogPath(string strFileNamePrefix = "")
        {
            string strErrorName = "WrongPathLog.txt";

            // Returns the undated path, e.g. .../Log/LOG.log, or .../Log/X-LOG.log for prefix
            // "X-".
            string strPath = GetLogPathExcludeTime(strFileNamePrefix);
            if (string.IsNullOrEmpty(strPath))
            {
                Debug.Assert(false);
                // Falls back to a bare file name, which file APIs resolve against the working
                // directory.
                return strErrorName;
            }

            int nDotIndex = strPath.LastIndexOf('.');
            if (
                (nDotIndex < 0)
                || (nDotIndex >= strPath.Length)
                )
            {
                Debug.Assert(false);
                return strPath;
            }

            //产生Log文件名，增加日期
            //获取当前时间
            DateTime time_now = GetTimeNow();
            string strDate = time_now.ToString("yy-MM-dd");
            // The date goes just before the last dot, so .../Log/LOG.log becomes
            // .../Log/LOGyy-MM-dd.log. The date is taken on every call, so entries written after
            // midnight go to the new day's file.
            strPath = strPath.Insert(nDotIndex, strDate);

            return strPath;
        }
        //获取Log路径
        //默认返回的Log地址带有启动当天的时间，除非特殊情况，否则不要使用这个函数
        public string GetLogPathExcludeTime(string strFileNamePrefix = "")
        {
            //如果为空，获取默认Log路径的请求
            if (string.IsNullOrEmpty(strFileNamePrefix))
            {
                //有缓存的signal Log路径时，直接返回
                if (!string.IsNullOrEmpty(m_strLogPath))
                    return m_strLogPath;
            }
            //存在特定模块时，返回缓存数据
            else if (m_dictPath.ContainsKey(strFileNamePrefix))
            {
                // Each distinct prefix is built once and reused; the empty prefix is cached in
                // m_strLogPath instead of the dictionary.
                return m_dictPath[strFileNamePrefix];
            }

            //产生文件路径
            string strPath = GetFilePathForEnvironment(strFileNamePrefix);

            //默认Log路径，生成后缓存
            if (string.IsNullOrEmpty(strFileNamePrefix))
            {
                m_strLogPath = strPath;

                return m_strLogPath;
            }

            //特定模块Log路径，生成后加入字典
            m_dictPath[strFileNamePrefix] = strPath;
            return strPath;
        }
        //获取特定环境下的Log文件路径
        private string GetFilePathForEnvironment(string strFileNamePrefix = "")
        {
            string strFilePath = "";

            //编辑器或windows平台下把log输出到StreamingAssets
            if (
                (Application.platform == RuntimePlatform.WindowsEditor)
                || (Application.platform == RuntimePlatform.WindowsPlayer)
                )
            {
                // Windows editor and player write under StreamingAssets/UserData; every other
                // platform uses the persistent data path.
                strFilePath = streamingAssetsPath + "/UserData";
            }
            else
            {
                strFilePath = persistentDataPath;
            }

            // The prefix goes before the fixed LOG.log name, giving e.g. X-LOG.log for prefix
            // "X-".
            strFilePath = strFilePath + "/Log/" + strFileNamePrefix + "LOG" + ".log";

            return strFilePath;

        }

        //获取当前时间
        private static DateTime GetTimeNow()
        {
            return DateTime.Now;
        }

        //把缓存里的Log更新到待写入文件的Log队列里
        void UpdateDumpCache()
        {
            // Same lock as CacheLogInfo, so the queue is never read and written at once. Only this
            // handoff is locked; m_listLogCache is then used outside it.
            lock (m_objLogCacheLock)
            {
                //禁用Log写入文件时直接清log
                if (!EnableWriteFile)
                {
                    // While writing is disabled, queued entries are dropped rather than held for
                    // later.
                    m_queLogCache_MainThread.Clear();
                    return;
                }

                //如果没有cache，直接返回
                if (m_queLogCache_MainThread.Count <= 0)
                {
                    return;
                }

                //把待写入log的cache写入到待写入Log队列
                m_listLogCache.AddRange(m_queLogCache_MainThread);
                // Appending keeps queue order, so entries reach the file in the order they were
                // cached.
                m_queLogCache_MainThread.Clear();
            }
        }
        /// <summary>
        /// Returns one writer per file for the current dump. It caches the writer in the caller's
        /// dictionary under the lower-cased path, so paths differing only in case share a writer.
        /// The dictionary is created here if null, hence ref. Also creates the log directory on
        /// first use.
        /// </summary>
        StreamWriter GetStreamWriter(string strFilePath, ref Dictionary<string, StreamWriter> dictStreamWriter)
        {
            //空路径
            if (string.IsNullOrEmpty(strFilePath))
            {
                Debug.Assert(false);
                return null;
            }

            //确保文件路径存在
            string strDirectoryPath = Path.GetDirectoryName(strFilePath);
            if (!Directory.Exists(strDirectoryPath))
            {
                Directory.CreateDirectory(strDirectoryPath);
            }

            //未传入Dictionary时创建
            if (dictStreamWriter == null)
            {
                //需要的StreamWriter组合字典
                dictStreamWriter = new Dictionary<string, StreamWriter>();
            }

            //组合中存在要求的StreamWriter，直接返回缓存
            StreamWriter objFileStreamWriter;
            // A cached null entry counts as missing and is replaced by a new writer.
            if (
                dictStreamWriter.TryGetValue(strFilePath.ToLower(), out objFileStreamWriter)
                && (objFileStreamWriter != null)
                )
            {
                return objFileStreamWriter;
            }

            //不存在文件时，创建文件
            if (!File.Exists(strFilePath))
            {
                //创建文件写入Stream
                objFileStreamWriter = File.CreateText(strFilePath);
            }
            //存在文件时，追加写入
            else
            {
                //创建文件写入Stream
                objFileStreamWriter = File.AppendText(strFilePath);
            }

            //缓存写入Stream
            dictStreamWriter[strFilePath.ToLower()] = objFileStreamWriter;

            return objFileStreamWriter;
        }
        /// <summary>
        /// Equality used by Distinct. Null never equals anything, not even another null. Equal
        /// entries must hash alike, so LogInfo.Equals has to agree with the four fields combined in
        /// GetHashCode.
        /// </summary>
        class CompareLogInfo : IEqualityComparer<LogInfo>
        {
            public bool Equals(LogInfo lhs, LogInfo rhs)
            {
                if ((lhs == null) || (rhs == null))
                {
                    return false;
                }

                return lhs.Equals(rhs);
            }
            public int GetHashCode(LogInfo obj)
            {
                if (obj == null)
                {
                    return 0;
                }

                return obj.strLogString.GetHashCode() ^ obj.strStackTrace.GetHashCode() ^ obj.strLogFile.GetHashCode() ^ (int)obj.eType;
            }

        }
        /// <summary>
        /// Runs from the worker each cycle and once from the finalizer. Writers are opened per call
        /// and closed at the end, so no file stays open between cycles.
        /// </summary>
        public void DumpLogToFile()
        {
            try
            {
                //把缓存里的Log更新到m_listLogCache里
                UpdateDumpCache();

                //重复关键字，过滤重复的LogInfo
                var enumerable = m_listLogCache
                    .Distinct(new CompareLogInfo())
                    ;

                //把所有待写入文件的log按文件名分类
                Dictionary<string, StreamWriter> dictStreamWriter = new Dictionary<string, StreamWriter>();
                // Distinct keeps the first entry of each equal group, so each distinct entry is
                // written once.
                foreach (LogInfo objLogInfo in enumerable.ToList())
                {
                    List<string> list = objLogInfo.GetLines();
                    if (list == null)
                    {
                        continue;
                    }

                    // Counts matches in the full, undeduplicated list. E.g. the same error cached
                    // three times is written once, with RepeatCount:3 as its second line.
                    int nLogCount = m_listLogCache.Count(objItem =>
                    {
                        return objItem.Equals(objLogInfo);
                    });

                    if (nLogCount > 1)
                    {
                        // Index 1 puts the count after the first line, and needs GetLines to have
                        // returned at least one line.
                        list.Insert(1, "RepeatCount:" + nLogCount);
                    }


                    //获取Log路径
                    string strLogFullPath;
                    // Entries with strLogFile X go to X-LOG<date>.log; all others share
                    // LOG<date>.log.
                    if (!string.IsNullOrEmpty(objLogInfo.strLogFile))
                    {
                        //为模块生成不同的log
                        strLogFullPath = GetLogPath(objLogInfo.strLogFile + "-");
                    }
                    else
                    {
                        //普通log专用一个LOG文件
                        strLogFullPath = GetLogPath();
                    }

                    StreamWriter objStreamWriter = GetStreamWriter(strLogFullPath, ref dictStreamWriter);
                    if (objStreamWriter == null)
                    {
                        // Returns before the clear below, so m_listLogCache keeps its entries for
                        // the next pass.
                        return;
                    }

                    //遍历写入文件
                    foreach (string strLine in list)
                    {
                        objStreamWriter.WriteLine(strLine);
                    }
                }

                //清空写好的log
                m_listLogCache.Clear();

                //关闭文件Stream
                foreach (StreamWriter objFileStreamWriter in dictStreamWriter.Values)
                {
                    // Closing flushes the buffered lines to disk.
                    if (objFileStreamWriter != null)
                        objFileStreamWriter.Close();
                }

            }
            catch (Exception e)
            {
                // On failure the list is not cleared and the exception goes to the Unity log; the
                // next cycle tries again.
                Debug.LogException(e);
            }
        }

        //线程访问Log缓存时使用的锁
        object m_objLogCacheLock = new object();
        //待写入文件的Log列表
        List<LogInfo> m_listLogCache = new List<LogInfo>();
        //主线程mark不需要同时写入文件的log
        Queue<LogInfo> m_queLogCache_MainThread = new Queue<LogInfo>();

        //缓存写入机制，存在需要单独存储双log文件，格式化log文件的需求，每一个特定模块使用一个路径后缀
        Dictionary<string, string> m_dictPath = new Dictionary<string, string>();

        //Application.streamingAssetsPath只能在主线程中调用，所以用这个字段缓存
        string streamingAssetsPath = Application.streamingAssetsPath;
        //Application.persistentDataPath;只能在主线程中调用，所以用这个字段缓存
        string persistentDataPath = Application.persistentDataPath;
        static public LogWriter Instance
        {
            get
            {
                // The shared instance comes from the generic Singleton holder.
                return Singleton<LogWriter>.Instance;
            }
        }

        /// <summary>
        /// Runs on the main thread before the first scene loads. It touches Instance so the writer,
        /// with its path fields read there, can exist before any entry is cached.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void InitInstance()
        {
            LogWriter objLogWriter = LogWriter.Instance;
        }
        /// <summary>
        /// ParseLines runs on the caller's thread, so the worker only reads prepared lines through
        /// GetLines. Entries are skipped outright while writing is disabled.
        /// </summary>
        void CacheLogInfo(LogInfo objLogInfo)
        {
            //禁用后不mark log
            if (!EnableWriteFile)
                return;

            //分帧把实时log转换成Text
            objLogInfo.ParseLines();

            //把实时log放入缓存队列
            lock (m_objLogCacheLock)
            {
                m_queLogCache_MainThread.Enqueue(objLogInfo);
            }
        }

        /// <summary>
        /// Static entry point that forwards an entry to the shared instance's cache.
        /// </summary>
        static void MarkAsWriteFile(LogInfo objLogInfo)
        {
            LogWriter.Instance.CacheLogInfo(objLogInfo);
        }

        //线程更新方法
        void Update()
        {
            DumpLogToFile();

            // This pause sets how often cached entries reach disk.
            Thread.Sleep(500);
        }
        
    }
}
