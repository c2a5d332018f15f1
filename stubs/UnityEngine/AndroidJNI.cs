// Stands in for Unity's UnityEngine.AndroidJNI: raw JNI calls (throw off Android, see AndroidJavaObject).
using System;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name)
        {
            throw AndroidJavaObject.NotAndroid();
        }

        public static IntPtr NewByteArray(int size)
        {
            throw AndroidJavaObject.NotAndroid();
        }

        public static byte[] FromByteArray(IntPtr array)
        {
            throw AndroidJavaObject.NotAndroid();
        }

        public static void DeleteLocalRef(IntPtr obj)
        {
            throw AndroidJavaObject.NotAndroid();
        }

        public static int CallIntMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            throw AndroidJavaObject.NotAndroid();
        }

        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            throw AndroidJavaObject.NotAndroid();
        }
    }
}
