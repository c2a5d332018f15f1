// Stands in for Unity's UnityEngine.SerializeField: marks a private field as serialized (JsonUtility and Instantiate copy it).
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute
    {
    }
}
