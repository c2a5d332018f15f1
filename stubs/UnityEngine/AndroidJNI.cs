// Stands in for Unity's UnityEngine.AndroidJNI: raw JNI calls. A void method of the host activity's stand-in is called through
// the handles AndroidJavaObject and AndroidJNIHelper give; the other calls throw off Android, see AndroidJavaObject.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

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
            object[] values = Array.ConvertAll(args, arg => GCHandle.FromIntPtr(arg.l).Target);
            ((MethodInfo)GCHandle.FromIntPtr(methodID).Target).Invoke(GCHandle.FromIntPtr(obj).Target, values);
        }
    }
}
