// Stands in for Unity's UnityEngine.AndroidJNIHelper: JNI lookups and conversions. A method ID is a handle to the method of
// the host activity's stand-in (a class from AndroidJavaObject.GetRawClass), an array a handle to the array; see AndroidJavaObject.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature = "")
        {
            MethodInfo method = ((Type)GCHandle.FromIntPtr(javaClass).Target).GetMethod(methodName);
            if (method == null)
            {
                throw AndroidJavaObject.NotAndroid();
            }
            return GCHandle.ToIntPtr(GCHandle.Alloc(method));
        }

        public static IntPtr ConvertToJNIArray(Array array)
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(array));
        }
    }
}
