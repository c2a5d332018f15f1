// Stands in for Unity's UnityEngine.AndroidJavaObject: a Java object reached through JNI. The Linux player has no Java VM:
// the one Java object reached is the host activity (UnityPlayer's currentActivity, stood in for by UnityPlayerActivity),
// whose methods are called by name; any other use throws, as in Unity outside Android.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // The stand-in of the Java object (for a class, its type).
        private readonly object javaObject;
        private GCHandle rawObject;
        private GCHandle rawClass;

        internal AndroidJavaObject(object javaObject)
        {
            if (javaObject == null)
            {
                throw NotAndroid();
            }
            this.javaObject = javaObject;
        }

        public void Call(string methodName, params object[] args)
        {
            MethodInfo method = javaObject.GetType().GetMethod(methodName);
            if (method == null)
            {
                throw NotAndroid();
            }
            method.Invoke(javaObject, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            throw NotAndroid();
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (ReferenceEquals(javaObject, typeof(UnityPlayerActivity)) && fieldName == "currentActivity")
            {
                return (FieldType)(object)new AndroidJavaObject(UnityPlayerActivity.currentActivity);
            }
            throw NotAndroid();
        }

        /// <summary>The JNI reference: a handle to the Java object, valid until this is disposed.</summary>
        public IntPtr GetRawObject()
        {
            if (!rawObject.IsAllocated)
            {
                rawObject = GCHandle.Alloc(javaObject);
            }
            return GCHandle.ToIntPtr(rawObject);
        }

        /// <summary>The JNI reference of the object's class: a handle to its type, valid until this is disposed.</summary>
        public IntPtr GetRawClass()
        {
            if (!rawClass.IsAllocated)
            {
                rawClass = GCHandle.Alloc(javaObject.GetType());
            }
            return GCHandle.ToIntPtr(rawClass);
        }

        public void Dispose()
        {
            if (rawObject.IsAllocated)
            {
                rawObject.Free();
            }
            if (rawClass.IsAllocated)
            {
                rawClass.Free();
            }
        }

        internal static Exception NotAndroid()
        {
            return new PlatformNotSupportedException("AndroidJavaObject is only available on Android.");
        }
    }
}
