/*
 * Before the first scene loads, reads a JSON array of log conditions from StreamingAssets and
 * registers each one with LogMgr. Each entry may set LogKey, StackKey, LogType, LogFile and
 * Method. Method names a static method that becomes the entry's CallBack through reflection.
 */
using UnityEngine;
using LitJson;
using System;
using System.Reflection;

namespace DaldeTro
{
    public class ReadCondition
    {
        /// <summary>
        /// Resolves to "&lt;streamingAssetsPath&gt;/Logger/LogCallBackCondition.json".
        /// </summary>
        private static readonly string ConfigPath = Application.streamingAssetsPath + "/Logger/LogCallBackCondition.json";
        // 程序自己添加触发条件到 LogMgr.Instance.AddCallBackCondition(obj);
        // Unity在Runtime之前就会打印部分Log信息 按Runtime之前的时机初始化
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void InitInstance()
        {
            InitLogCallBackCondition();
        }

        private static bool _isInit = false;
        private static void InitLogCallBackCondition()
        {
            // The flag makes a second call, such as a manual InitInstance, do nothing.
            if (_isInit)
            {
                return;
            }
            _isInit = true;
            var objJson = Common.FileHelper.LoadFileData(ConfigPath);
            // FileHelper reports failures as an empty object rather than null, so a missing or bad
            // file simply gives no entries.
            if (null == objJson)
            {
                return;
            }

            for (int i = 0; i < objJson.Count; ++i)
            {
                var objData = objJson[i];
                if (objData.IsEmpty())
                {
                    Debug.AssertFormat(false, "wrong config index:{0}", i);
                    continue;
                }
                // new info
                LogMgr.ConditionAndCallBack objNewInfo = new LogMgr.ConditionAndCallBack();
                if (objData.ContainsKey("LogKey"))
                {
                    objNewInfo.objCondition.strLogString = objData["LogKey"].AsString();
                }
                if (objData.ContainsKey("StackKey"))
                {
                    objNewInfo.objCondition.strStackTrace = objData["StackKey"].AsString();
                }
                if (objData.ContainsKey("LogType"))
                {
                    string strType = objData["LogType"].AsString();
                    // LogType is given by enum name, e.g. "Error"; an unknown name makes
                    // Enum.Parse throw, and that exception is not caught here.
                    objNewInfo.objCondition.eType = (LogType)Enum.Parse(typeof(LogType), strType);
                }
                if (objData.ContainsKey("LogFile"))
                {
                    string strLogFile = objData["LogFile"].AsString();
                    objNewInfo.objCondition.strLogFile = strLogFile;
                }
                if (objData.ContainsKey("Method"))
                {
                    // Expected as "Namespace.Class.Method", split on the last dot like
                    // Func.CreateDelegate.
                    string strDelegateFullName = objData["Method"].AsString();
                    // 反射生成delegate
                    int posNameSplit = strDelegateFullName.LastIndexOf('.');
                    string strClassName = strDelegateFullName.Substring(0, posNameSplit);
                    int nSplitTagLen = 1;
                    string strFuncName = strDelegateFullName.Substring(strClassName.Length + nSplitTagLen, strDelegateFullName.Length - strClassName.Length - nSplitTagLen);

                    // Searches every loaded assembly, since the callback's class may live in any
                    // of them.
                    Type tClass = Common.Func.GetTypeFromAssembly(strClassName);
                    if (null == tClass)
                    {
                        Debug.LogAssertionFormat("Get method fail, invalid class name:{0}", strClassName);
                        continue;
                    }
                    MethodInfo tMethod = tClass.GetMethod(strFuncName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (null == tMethod)
                    {
                        string strInfo = string.Format("Get method fail when GetMethod:{0}", strDelegateFullName);
                        Debug.Assert(false, strInfo);
                        continue;
                    }
                    // The target must be static and match CallBack's signature, void(LogInfo).
                    objNewInfo.pCallBack = Delegate.CreateDelegate(typeof(LogMgr.CallBack), tMethod) as LogMgr.CallBack;
                    if (null == objNewInfo.pCallBack)
                    {
                        string strInfo = string.Format("Get method fail when CreateDelegate:{0}", strDelegateFullName);
                        Debug.Assert(false, strInfo);
                        continue;
                    }
                }
                // 添加
                LogMgr.Instance.AddCallBackCondition(objNewInfo);
            }
        }
    }
}
