/*
 * Calls methods on the current Android activity through Unity's Java wrappers. Each call fetches
 * UnityPlayer's currentActivity and invokes a named Java method with the given arguments, and the
 * generic form returns the Java result. Browser requests first store the callback in
 * AndroidEvent.OnBrowserAction, which AndroidReceiver invokes when the result arrives. A new
 * request therefore replaces any callback still pending.
 */
using UnityEngine;
using System;

namespace ValsaRo
{
    /// <summary>
    /// 游戏内通过java请求native服务
    /// </summary>
    internal class AndroidSender
    {
        /// <summary>
        /// Java类名
        /// </summary>
        private const string _javaClass = "com.unity3d.player.UnityPlayer";

        /// <summary>
        /// Activity的静态域
        /// </summary>
        private const string _activity = "currentActivity";

        /// <summary>
        /// 打开浏览器
        /// </summary>
        public static void OpenBrowser(string fileType, Action<string> callback)
        {
            // The callback is stored before the Java call so it is in place when the receiver gets
            // the result.
            AndroidEvent.OnBrowserAction = callback;
            SendMsg("ExchangeBrowser", fileType);
        }
        /// <summary>
        /// 打开浏览器，可以选择多种文件
        /// </summary>
        public static void OpenBrowserMulit(string[] mimeTypes, Action<string> callback)
        {
            // A null type list returns without changing the stored callback or calling Java.
            if (mimeTypes == null)
            {
                LogHelper.Log("AndroidSender.OpenBrowserMulit mimeTypes is null.", LogHelper.LogType.Warning);
                return;
            }
            AndroidEvent.OnBrowserAction = callback;
            // The string array becomes a Java array reference, passed as the single raw JNI
            // argument because this path uses CallVoidMethod instead of Call.
            IntPtr parameters = AndroidJNIHelper.ConvertToJNIArray(mimeTypes);
            jvalue[] param = new jvalue[1];
            param[0].l = parameters;
            using (AndroidJavaClass nativeJava = new AndroidJavaClass(_javaClass))
            {
                //获取Java侧 Activity句柄
                using (AndroidJavaObject currentActivity = nativeJava.GetStatic<AndroidJavaObject>(_activity))
                {
                    //获得Java侧 ExchangeBrowserMulti方法句柄
                    IntPtr stateioMethod = AndroidJNIHelper.GetMethodID(currentActivity.GetRawClass(), "ExchangeBrowserMulti");
                    // Invokes ExchangeBrowserMulti on the activity with the array as its only
                    // argument.
                    AndroidJNI.CallVoidMethod(currentActivity.GetRawObject(), stateioMethod, param);
                }
            }
        }
        public static bool DeleteFile(string filePath)
        {
            // Returns the Java method's boolean result directly.
            return SendMsg<bool>("ExchangeDeleteFile", filePath);
        }
        public static void CreateShortcut(string filePath)
        {
            SendMsg("ExchangeCreateShortcut", filePath);
        }
        public static void CopyAssetFile(string path, string destinationPath)
        {
            SendMsg("CopyAssetFile", path, destinationPath);
        }
        /// <summary>
        /// 向Java端发消息
        /// </summary>
        /// <param name="methodName">Java端的方法名</param>
        /// <param name="args">发送参数</param>
        public static void SendMsg(string methodName, params object[] args)
        {
            using (AndroidJavaClass nativeJava = new AndroidJavaClass(_javaClass))
            {
                //获取Java侧 Activity句柄
                using (AndroidJavaObject currentActivity = nativeJava.GetStatic<AndroidJavaObject>(_activity))
                {
                    // Both wrappers are disposed after each call, so every message looks up the
                    // activity again.
                    currentActivity.Call(methodName, args);
                }
            }
        }

        public static ReturnType SendMsg<ReturnType>(string methodName, params object[] args)
        {
            using (AndroidJavaClass nativeJava = new AndroidJavaClass(_javaClass))
            {
                //获取Java侧 Activity句柄
                using (AndroidJavaObject currentActivity = nativeJava.GetStatic<AndroidJavaObject>(_activity))
                {
                    return currentActivity.Call<ReturnType>(methodName, args);
                }
            }

        }
    }
}
