/*
 * Runtime helpers. One decides whether a delegate can still be called, one renders the current
 * call stack as text, and two create and check GUID strings. One more spots Unity objects that are
 * destroyed but still referenced.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Diagnostics;

namespace FrameworkCore
{
    public static class VLFunc
    {
        /// <summary>
        /// True for a null delegate, and for an instance method whose target is null or a destroyed
        /// Unity object; static methods count as callable. For a multicast delegate, Method and
        /// Target describe its last entry only.
        /// </summary>
        public static bool IsDelegateEmpty(Delegate pDelegate)
        {
            if (pDelegate == null || pDelegate.Method == null)
            {
                return true;
            }

            bool isDebuggerDestroy = false;
            if (IsObjectDestroyedWaitGC(pDelegate.Target))
            {
                isDebuggerDestroy = true;
            }

            if (pDelegate.Method.IsStatic == false && (pDelegate.Target == null || isDebuggerDestroy))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取错误栈信息
        /// </summary>
        /// <param name="skipFrame">需要跳过去的栈帧深度</param>
        public static string GetStackTrace(int skipFrame = 0 , int nDepth = 0)
        {
            // skipFrame counts from this method, so 0 includes GetStackTrace itself; an nDepth of
            // 0 or more than the frame count prints all frames. Each line reads like "Void
            // Game.Player:Move(Single)(at Assets/Player.cs:42)".
            string sError = string.Empty;
            try
            {
                // 获取错误调用栈
                StackFrame[] frames = new StackTrace(skipFrame, true).GetFrames();

                if (frames == null) { return ""; }

                if (nDepth <= 0 || nDepth > frames.Length)//如果参数异常 则全部打印函数堆栈
                {
                    nDepth = frames.Length;
                }

                for (int a = 0; a < nDepth; a++)
                {
                    StackFrame oFram = frames[a];
                    if (oFram == null)
                        continue;

                    MethodBase mi = oFram.GetMethod();
                    if (mi == null)
                        continue;

                    //如果这个方法是从一个明确类型里调用，优化有些难打印，特别是lamada表达式（这里不需要输出参数）
                    string strReturnType = "";
                    string strLine = mi.ToString();
                    MethodInfo method = mi as MethodInfo;
                    if (method != null && method.ReturnType != null)
                    {
                        strReturnType = method.ReturnType.Name;
                    }
                    else
                    {
                        // Constructors are not MethodInfo, so the return type is the text before
                        // the first space of the signature, for example "Void" from "Void
                        // .ctor()".
                        int rIndex = strLine.IndexOf(' ');
                        if (rIndex > 0)
                        {
                            strReturnType = strLine.Substring(0, rIndex);
                        }
                    }

                    string typeFullName = "";
                    if (mi.DeclaringType != null)
                    {
                        typeFullName = mi.DeclaringType.FullName;
                    }
                    else if (mi.ReflectedType != null)
                    {
                        typeFullName = mi.ReflectedType.FullName;
                    }

                    string miName = mi.Name;
                    // Taking the signature from the method name onward keeps the parameter list,
                    // turning "Void Move(Single)" into "Move(Single)".
                    int lIndex = strLine.IndexOf(miName);
                    if (lIndex >= 0)
                    {
                        miName = strLine.Substring(lIndex, strLine.Length - lIndex);
                    }

                    //将win风格转换成unix风格给vscode跳转使用
                    string fileName = oFram.GetFileName();
                    if (fileName == null)
                    {
                        fileName = "";
                    }
                    fileName = fileName.Replace('\\', '/');

                    sError += string.Format("{0} {1}:{2}(at {3}:{4})\n", strReturnType, typeFullName, miName, fileName, oFram.GetFileLineNumber());
                }
                return sError;
            }
            catch (System.Exception err)
            {
                // On an exception the lines built so far are returned after logging.
                UnityEngine.Debug.LogError(err.ToString());
                return sError;
            }
        }

        /// <summary>
        /// GUID生成函数
        /// </summary>
        public static string GetGUID()
        {
            // Guid.ToString gives the 36-character lowercase hyphenated form that IsGuid accepts.
            Guid myGuid = Guid.NewGuid();
            string strGuid = myGuid.ToString();
            return strGuid;
        }

        /// <summary>
        /// 检查是否为GUID
        /// </summary>
        public static bool IsGuid(string str)
        {
            // Accepts only the 8-4-4-4-12 hyphenated form, in either letter case; braces or a
            // missing hyphen fail, and a null string throws.
            return Regex.Match(str, @"^[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}$", RegexOptions.IgnoreCase).Success;
        }

        public static bool IsObjectDestroyedWaitGC<T>(T objTarget)
        {
            //objTarget为空引用
            if (objTarget == null)
            {
                return false;
            }

            //不是UnityEngine.Object的子类
            if (!(objTarget is UnityEngine.Object))
            {
                return false;
            }
            // A Unity object counts as destroyed when its ToString returns the text "null"; null
            // references and non-Unity objects give false.
            return objTarget.ToString() == "null";
        }

    }
}
