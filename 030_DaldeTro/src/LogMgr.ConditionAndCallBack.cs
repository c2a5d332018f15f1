/*
 * Pairs a LogInfo used as a match pattern with the callback to run when a log message matches.
 * Equality and emptiness checks let LogMgr reject invalid registrations and duplicates.
 */
using System;

namespace DaldeTro
{
    public partial class LogMgr
    {
        #region 日志检测条件和回调
        public delegate void CallBack(LogInfo objLogInfo);
        // 条件-响应结构体
        public class ConditionAndCallBack : ICloneable
        {
            public LogInfo objCondition = new LogInfo();
            public CallBack pCallBack;

            public bool IsEqual(ConditionAndCallBack other)
            {
                // Delegate == is true only when method and target both match; strLogFile does not
                // take part in the comparison.
                return objCondition.Equals(other.objCondition) && pCallBack == other.pCallBack;
            }

            public bool IsEmpty()
            {
                return objCondition.IsEmpty() && IsCallBackEmpty();
            }

            public bool IsCallBackEmpty()
            {
                return null == pCallBack;
            }

            public object Clone()
            {
                ConditionAndCallBack pCopy = this.MemberwiseClone() as ConditionAndCallBack;
                if (null == pCopy)
                {
                    return null;
                }
                // The condition gets its own copy, while the callback delegate is shared with the
                // original.
                pCopy.objCondition = objCondition.Clone() as LogInfo;
                return pCopy;
            }
        }
        #endregion 日志检测条件和回调
    }
}
