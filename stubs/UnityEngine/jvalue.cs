// Stands in for Unity's UnityEngine.jvalue: one argument of a raw JNI call (an object's reference, see AndroidJNI).
using System;

namespace UnityEngine
{
    public struct jvalue
    {
        public IntPtr l;
    }
}
