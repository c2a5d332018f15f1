/*
 * Calls methods on the Android current activity of the UnityPlayer class to open a file browser
 * and to send general messages. OpenBrowser and OpenBrowserMulit first store the caller's callback
 * in the shared AndroidEvent.OnBrowserAction, replacing any earlier one, and then invoke a Java
 * method. AndroidReceiver.ResponseBrowser later passes non-empty replies to whatever callback is
 * stored there. Each call looks up the activity afresh and disposes the Java wrappers when done.
 */
using System;
using UnityEngine;

namespace EltaTix
{
    class AndroidSender
    {
        const string _javaClass = "com.unity3d.player.UnityPlayer";
        const string _activity = "currentActivity";

        public static void OpenBrowser(string fileType, Action<string> callback)
        {
            AndroidEvent.OnBrowserAction = callback;
            SendMsg("ExchangeBrowser", fileType);
        }

        /// <summary>
        /// With null input, the warning is logged and the stored callback stays unchanged.
        /// </summary>
        public static void OpenBrowserMulit(string[] mimeTypes, Action<string> callback)
        {
            if (null == mimeTypes)
            {
                LogHelper.Log("AndroidSender.OpenBrowserMulit mimeTypes is null.", LogHelper.LogType.Warning);
                return;
            }
            AndroidEvent.OnBrowserAction = callback;

            // The string array goes through raw JNI as a single object argument to
            // ExchangeBrowserMulti.
            var jArray = AndroidJNIHelper.ConvertToJNIArray(mimeTypes);
            jvalue[] jv = new jvalue[1];
            jv[0].l = jArray;

            using (AndroidJavaClass playerClass = new AndroidJavaClass(_javaClass))
            {
                using (AndroidJavaObject currentActivity = playerClass.GetStatic<AndroidJavaObject>(_activity))
                {
                    IntPtr methodID = AndroidJNIHelper.GetMethodID(currentActivity.GetRawClass(), "ExchangeBrowserMulti");
                    AndroidJNI.CallVoidMethod(currentActivity.GetRawObject(), methodID, jv);
                }
            }
        }

        public static void SendMsg(string methodName, params object[] args)
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass(_javaClass))
            {
                using (AndroidJavaObject currentActivity = playerClass.GetStatic<AndroidJavaObject>(_activity))
                {
                    currentActivity.Call(methodName, args);
                }
            }
        }

        /// <summary>
        /// Does the same lookup as the void overload, but returns the Java result converted to
        /// ReturnType.
        /// </summary>
        public static ReturnType SendMsg<ReturnType>(string methodName, params object[] args)
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass(_javaClass))
            {
                using (AndroidJavaObject currentActivity = playerClass.GetStatic<AndroidJavaObject>(_activity))
                {
                    return currentActivity.Call<ReturnType>(methodName, args);
                }
            }
        }
    }
}
