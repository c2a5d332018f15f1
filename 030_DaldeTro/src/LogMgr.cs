/*
 * Forwards every Unity log message, from any thread, to registered callbacks whose conditions
 * match it. The single instance subscribes HandleLog to Application.logMessageReceivedThreaded
 * when it is built. Each message is wrapped in a LogInfo and tested against a snapshot of the
 * lock-guarded condition list. Callbacks bound to destroyed objects are removed after the pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldeTro
{
    public partial class LogMgr
    {
        #region 单例
        public static LogMgr Instance
        {
            get { return Common.Singleton<LogMgr>.Instance; }
        }
        #endregion 单例

        /// <summary>
        /// Read and written under m_objListLock, because HandleLog can run on any thread.
        /// </summary>
        private List<ConditionAndCallBack> m_listCallBackCondition = new List<ConditionAndCallBack>();
        private readonly object m_objListLock = new object();
        /// <summary>
        /// A per-thread guard: while HandleLog reports its own exception, the re-entrant log from
        /// that Debug.LogError on the same thread is ignored.
        /// </summary>
        [ThreadStatic]
        private static bool s_bLoggingHandleError;

        public LogMgr()
        {
            RegisterLogCallback();
        }
        ~LogMgr()
        {
            UnRegisterLogCallback();
        }

        public void RegisterLogCallback()
        {
            // Unsubscribing first means repeated calls leave exactly one subscription.
            UnRegisterLogCallback();
            Application.logMessageReceivedThreaded += HandleLog;
        }

        public void UnRegisterLogCallback()
        {
            Application.logMessageReceivedThreaded -= HandleLog;
        }

        private void HandleLog(string logString, string stackTrace, LogType type)
        {
            if (s_bLoggingHandleError)
            {
                return;
            }
            try
            {
                //check condition, call back if true
                LogInfo objLogInfo = new LogInfo();
                // Null inputs leave the fields as string.Empty, so the Contains checks in
                // CheckAndCallBack never see null.
                if (!string.IsNullOrEmpty(logString))
                {
                    objLogInfo.strLogString = logString;
                }
                if (!string.IsNullOrEmpty(stackTrace))
                {
                    objLogInfo.strStackTrace = stackTrace;
                }
                objLogInfo.eType = type;
                CheckAndCallBack(objLogInfo);
            }
            catch(System.Exception e)
            {
                // The flag is reset in finally, so a throw from LogError cannot leave logging
                // muted on this thread.
                s_bLoggingHandleError = true;
                try
                {
                    UnityEngine.Debug.LogError(e.ToString());
                }
                finally
                {
                    s_bLoggingHandleError = false;
                }
            }
        }

        public void AddCallBackCondition(ConditionAndCallBack objCondition)
        {
            // A condition without a callback is rejected with an assertion.
            if (null == objCondition || objCondition.IsCallBackEmpty() || objCondition.IsEmpty())
            {
                Debug.Assert(false);
                return;
            }

            lock (m_objListLock)
            {
                // A duplicate has the same type, log text, stack text and delegate; it is silently
                // ignored.
                bool isContains = m_listCallBackCondition.Exists(objItem => objCondition.IsEqual(objItem));
                if (isContains)
                {
                    return;
                }

                m_listCallBackCondition.Add(objCondition);
            }
        }
        public void DelCallBackCondition(ConditionAndCallBack objCondition)
        {
            if (null == objCondition || objCondition.IsEmpty())
            {
                return;
            }
            lock (m_objListLock)
            {
                // Removes every equal entry, not only the same instance, so an equivalent new
                // object can unregister a condition.
                m_listCallBackCondition.RemoveAll(objItem => objCondition.IsEqual(objItem));
            }
        }
        // 满足条件查找对象，去除无效对象，回调
        private void CheckAndCallBack(LogInfo objLogInfo)
        {
            List<ConditionAndCallBack> listDel = new List<ConditionAndCallBack>();
            List<ConditionAndCallBack> listSnapshot;
            lock (m_objListLock)
            {
                // Callbacks run on a copy outside the lock, so they can add or remove conditions
                // during the pass.
                listSnapshot = new List<ConditionAndCallBack>(m_listCallBackCondition);
            }
            for (int i = 0; i < listSnapshot.Count; ++i)
            {
                ConditionAndCallBack objBack = listSnapshot[i];
                if (objBack.IsCallBackEmpty())
                {
                    Debug.Assert(false);
                    continue;
                }
                // Type -1 matches any type; the text checks are ordinal substring tests, e.g.
                // LogKey "NullReference" matches "NullReferenceException: ...".
                LogInfo objCondition = objBack.objCondition;
                // log type
                if (objCondition.eType >= 0 && objLogInfo.eType != objCondition.eType)
                {
                    continue;
                }
                // condition log detail
                if (!string.IsNullOrEmpty(objCondition.strLogString) && !objLogInfo.strLogString.Contains(objCondition.strLogString))
                {
                    continue;
                }
                // condition stack detail
                if (!string.IsNullOrEmpty(objCondition.strStackTrace) && !objLogInfo.strStackTrace.Contains(objCondition.strStackTrace))
                {
                    continue;
                }

                if (null != objBack.pCallBack)
                {
                    // A callback whose target object was destroyed is not called but queued for
                    // removal.
                    if (Common.Func.IsDelegateEmpty(objBack.pCallBack))
                    {
                        listDel.Add(objBack);
                        continue;
                    }

                    // Without a log file the same LogInfo is handed to every matching callback;
                    // with one, each gets a copy carrying its own strLogFile.
                    LogInfo objCallbackInfo = objLogInfo;
                    if (!string.IsNullOrEmpty(objCondition.strLogFile))
                    {
                        objCallbackInfo = objLogInfo.Clone() as LogInfo;
                        if (null == objCallbackInfo)
                        {
                            continue;
                        }
                        objCallbackInfo.strLogFile = objCondition.strLogFile;
                    }
                    // An exception here leaves this loop for HandleLog's catch, so later callbacks
                    // and the queued removals are skipped for this message.
                    objBack.pCallBack(objCallbackInfo);
                }
            }
            // 回调完批量删除回调
            foreach (var objItem in listDel)
            {
                // Removal happens after the loop and takes the lock inside DelCallBackCondition.
                DelCallBackCondition(objItem);
            }
        }
    }
}
