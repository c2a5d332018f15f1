/*
 * Holds one captured log message: its text, stack trace, log type, target log file and capture
 * time. It also holds a list of formatted output lines. It serves two roles, as the message passed
 * to callbacks and as the filter pattern in a condition. ParseLines builds the output lines once,
 * and GetLines or GetAllLine reads them back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DaldeTro
{
    public partial class LogMgr
    {
        #region 日志信息
        // 日志信息
        public class LogInfo : ICloneable
        {
            public string strLogString = string.Empty;
            public string strStackTrace = string.Empty;
            /// <summary>
            /// -1 is outside LogType's values and means no type set; as a condition it matches any
            /// type.
            /// </summary>
            public LogType eType = (LogType)(-1);
            public string strLogFile = string.Empty;

            /// <summary>
            /// Empty until ParseLines fills it; the copy made by Clone gets its own list.
            /// </summary>
            private List<string> listLines = new List<string>();
            private DateTime logTime = DateTime.Now;

            public void SetTimeNow()
            {
                logTime = DateTime.Now;
            }

            public DateTime GetLogTime()
            {
                return logTime;
            }

            public bool Equals(LogInfo other)
            {
                if (null == other)
                {
                    return false;
                }
                // no compare file name which do not add to condition
                return strLogString == other.strLogString && strStackTrace == other.strStackTrace && eType == other.eType;
            }

            public bool IsEmpty()
            {
                return string.IsNullOrEmpty(strLogString) && string.IsNullOrEmpty(strStackTrace) && (int)eType == -1;
            }

            public object Clone()
            {
                //对象的浅表副本的对象
                LogInfo pCopy = this.MemberwiseClone() as LogInfo;
                if (null == pCopy)
                {
                    return null;
                }
                //浅表副本的clone
                if (null != listLines)
                {
                    // MemberwiseClone would share the list, so the copy gets its own list and
                    // later ParseLines calls on either object stay separate.
                    pCopy.listLines = new List<string>(listLines);
                }
                pCopy.logTime = GetLogTime();
                return pCopy;
            }

            public void ParseLines()
            {
                // A fully empty info gets no lines at all.
                if (IsEmpty())
                {
                    return;
                }
                if (listLines.Count > 0)
                {
                    // 防止多次依赖解析
                    return;
                }
                listLines.Add("-------Log Begin-------");
                string strType = Enum.GetName(typeof(LogType), eType);
                string strTime = logTime.ToString("HH:mm:ss ffff");
                // The type is right-aligned in 9 characters, e.g. "===    Error at [14:03:07
                // 1234]===: msg".
                listLines.Add(string.Format("==={0,9} at [{1}]===: {2}", strType ?? "", strTime ?? "", strLogString ?? ""));
                if (string.IsNullOrEmpty(strStackTrace))
                {
                    // With no stack supplied, the current one is captured and also stored back
                    // into strStackTrace.
                    strStackTrace = Common.Func.GetStackTrace();
                    strStackTrace = strStackTrace.TrimEnd('\r', '\n');
                    // 去掉callback fun前面的调用堆栈
                    string unityCallbackFunName = "UnityEngine.Application:CallLogCallback";
                    var vec = strStackTrace.Split('\n').ToList();
                    // Drops every frame up to and including Unity's log callback dispatch, so the
                    // stack starts at the code that logged.
                    int findIndex = vec.FindIndex(s => s.Contains(unityCallbackFunName));
                    if (findIndex >= 0)
                    {
                        vec = vec.GetRange(findIndex + 1, vec.Count - findIndex - 1);
                    }
                    if (vec.Count > 0)
                    {
                        vec[0] = "===Stack===:" + vec[0];
                    }
                    listLines.AddRange(vec);
                }
                else
                {
                    listLines.Add(string.Format("===Stack===:{0}", strStackTrace.TrimEnd('\r', '\n')));
                }
                listLines.Add("------- Log End -------\n");
            }

            public List<string> GetLines()
            {
                return listLines;
            }

            public string GetAllLine(string lineSeparator = "")
            {
                StringBuilder objLog = new StringBuilder();
                foreach (var line in listLines)
                {
                    // The separator goes before the newline that AppendLine adds to each line.
                    objLog.AppendLine(line + lineSeparator);
                }
                return objLog.ToString();
            }
        }
        #endregion 日志信息
    }
}
