// Stands in for Unity's UnityEngine.Scripting.PreserveAttribute: the files that import UnityEngine.Scripting mark nothing with it.
using System;

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : Attribute
    {
    }
}
