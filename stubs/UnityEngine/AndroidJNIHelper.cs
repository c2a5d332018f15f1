// Stands in for Unity's UnityEngine.AndroidJNIHelper: JNI lookups and conversions (throw off Android, see AndroidJavaObject).
using System;

namespace UnityEngine
{
    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature = "")
        {
            throw AndroidJavaObject.NotAndroid();
        }

        public static IntPtr ConvertToJNIArray(Array array)
        {
            throw AndroidJavaObject.NotAndroid();
        }
    }
}
