// Stands in for Unity's UnityEngine.jvalue: one argument of a raw JNI call (only reached on Android, which this player is not).
using System;

namespace UnityEngine
{
    public struct jvalue
    {
        public IntPtr l;
    }
}
