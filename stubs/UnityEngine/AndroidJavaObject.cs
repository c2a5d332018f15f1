// Stands in for Unity's UnityEngine.AndroidJavaObject: a Java object reached through JNI. The Linux player has no Java VM, so, as in
// Unity outside Android, using one throws; the scripts reach it only behind their Android checks.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject()
        {
            throw NotAndroid();
        }

        public void Call(string methodName, params object[] args)
        {
            throw NotAndroid();
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            throw NotAndroid();
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            throw NotAndroid();
        }

        public IntPtr GetRawObject()
        {
            throw NotAndroid();
        }

        public IntPtr GetRawClass()
        {
            throw NotAndroid();
        }

        public void Dispose()
        {
        }

        internal static Exception NotAndroid()
        {
            return new PlatformNotSupportedException("AndroidJavaObject is only available on Android.");
        }
    }
}
