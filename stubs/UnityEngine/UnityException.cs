// Stands in for Unity's UnityEngine.UnityException: the error Unity's own calls throw (e.g. a texture given too little raw data).
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
