/*
 * Holds reflection and diagnostics helpers used by the logging code. They can tell whether a
 * delegate no longer has a live target, resolve a type by full name across every loaded assembly,
 * and build a delegate for a static method named as "Class.Method". They can also format the
 * current call stack as text lines. Failures are logged to the Unity console and return null or a
 * partial result rather than throwing.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Diagnostics;

namespace DaldeTro.Common
{
    public static class Func
    {
        /// <summary>
        /// Only UnityEngine.Object instances can qualify; a destroyed Unity object whose managed
        /// shell still exists reports its string form as "null".
        /// </summary>
        public static bool IsObjectDestroyedWaitGC<T>(T objTarget)
        {
            if (null == objTarget || !(objTarget is UnityEngine.Object))
            {
                return false;
            }

            return objTarget.ToString() == "null";
        }

        public static bool IsDelegateEmpty(Delegate pDelegate)
        {
            if (null == pDelegate || null == pDelegate.Method)
            {
                return true;
            }

            // A delegate bound to a destroyed Unity object, such as a callback on a destroyed
            // component, counts as empty just like one with no target.
            bool isDestroy = false;
            if (IsObjectDestroyedWaitGC(pDelegate.Target))
            {
                isDestroy = true;
            }

            // 静态方法不需要判断target，非静态方法必须要有target
            if (!pDelegate.Method.IsStatic && (null == pDelegate.Target || isDestroy))
            {
                return true;
            }
            return false;
        }

        public static Type GetTypeFromAssembly(string fullName)
        {
            Type type = null;
            // Assemblies are searched in the order the AppDomain lists them, and the first match
            // wins.
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = asm.GetType(fullName);
                if (null != type)
                {
                    return type;
                }
            }
            return type;
        }

        public static Delegate CreateDelegate(string strDelegateFullName)
        {
            // 反射生成delegate
            int posNameSplit = strDelegateFullName.LastIndexOf('.');
            // Splits on the last dot, e.g. "Game.Tools.Run" gives class "Game.Tools" and method
            // "Run".
            string strClassName = strDelegateFullName.Substring(0, posNameSplit);
            int curTagLength = ".".Length;
            string strFuncName = strDelegateFullName.Substring(strClassName.Length + curTagLength, strDelegateFullName.Length - strClassName.Length - curTagLength);

            // Type.GetType without an assembly-qualified name only searches the calling assembly
            // and mscorlib, hence the fallback to every loaded assembly.
            var tClass = Type.GetType(strClassName);
            if (null == tClass)
            {
                tClass = GetTypeFromAssembly(strClassName);
            }
            if (null == tClass)
            {
                UnityEngine.Debug.LogErrorFormat("CreateDelegate fail: strClassName={0}", strClassName);
                return null;
            }

            // Only static methods are looked up, public or not, so the delegate needs no target.
            var tMethod = tClass.GetMethod(strFuncName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (null == tMethod)
            {
                UnityEngine.Debug.LogErrorFormat("CreateDelegate fail when GetMethod:{0}", strDelegateFullName);
                return null;
            }

            Delegate result;
            if (tMethod.ReturnType == typeof(void))
            {
                // The delegate type comes from the signature: void F(int, string) maps to
                // Action<int, string>, and bool G(int) maps to Func<int, bool> with the return
                // type appended last.
                result = Delegate.CreateDelegate(Expression.GetActionType(tMethod.GetParameters().Select(p => p.ParameterType).ToArray()), tMethod);
            }
            else
            {
                result = Delegate.CreateDelegate(Expression.GetFuncType(tMethod.GetParameters().Select(p => p.ParameterType).Concat(new[] { tMethod.ReturnType }).ToArray()), tMethod);
            }
            if (null == result)
            {
                UnityEngine.Debug.LogErrorFormat("CreateDelegate fail when CreateDelegate: {0}", strDelegateFullName);
                return null;
            }
            return result;
        }

        /// <summary>
        /// 获取函数调用堆栈信息。(release版没有调用堆栈信息)
        /// </summary>
        public static string GetStackTrace(int skipFrame = 0, int nDepth = 0)
        {
            string stackTrace = string.Empty;
            try
            {
                // With skipFrame 0 the first frame is GetStackTrace itself; true asks for file and
                // line info when symbols exist.
                StackTrace tTrace = new StackTrace(skipFrame, true);
                StackFrame[] frameArray = tTrace.GetFrames();
                if (null == frameArray)
                {
                    return "";
                }

                // A depth of zero, a negative depth or a depth past the end means all frames, e.g.
                // nDepth 50 with 12 frames becomes 12.
                if (nDepth <= 0 || nDepth > frameArray.Length)
                {
                    nDepth = frameArray.Length;
                }

                for (int i = 0; i < nDepth; i++)
                {
                    StackFrame frame = frameArray[i];
                    if (null == frame)
                    {
                        continue;
                    }
                    MethodBase method = frame.GetMethod();
                    if (null == method)
                    {
                        continue;
                    }
                    string retType = "";
                    string fullName = method.ToString();
                    MethodInfo infoMethod = method as MethodInfo;
                    if (null != infoMethod && null != infoMethod.ReturnType)
                    {
                        retType = infoMethod.ReturnType.Name;
                    }
                    else
                    {
                        // Constructors are not MethodInfo, so the return type is taken from the
                        // text before the first space of their ToString form.
                        int posType = fullName.IndexOf(' ');
                        if (posType > 0)
                        {
                            retType = fullName.Substring(0, posType);
                        }
                    }

                    string fullClzName = "";
                    if (null != method.DeclaringType)
                    {
                        fullClzName = method.DeclaringType.FullName;
                    }
                    else if (null != method.ReflectedType)
                    {
                        fullClzName = method.ReflectedType.FullName;
                    }
                    string funName = method.Name;
                    // Keeps the name and parameter list from the signature text, e.g. "Void
                    // Run(Int32)" gives "Run(Int32)".
                    int nPos = fullName.IndexOf(funName);
                    if (nPos >= 0)
                    {
                        funName = fullName.Substring(nPos, fullName.Length - nPos);
                    }

                    string strFileName = frame.GetFileName() ?? "";
                    strFileName = strFileName.Replace('\\', '/');
                    // Produces lines like "Void Game.Player:Run(Int32)(at Assets/Player.cs:42)";
                    // without symbols the file is empty and the line is 0.
                    stackTrace += string.Format("{0} {1}:{2}(at {3}:{4})\n", retType, fullClzName, funName, strFileName, frame.GetFileLineNumber());
                }
                return stackTrace;
            }
            catch(System.Exception exception)
            {
                UnityEngine.Debug.LogError(exception.ToString());
                // Returns whatever frames were formatted before the exception.
                return stackTrace;
            }
        }
    }
}
