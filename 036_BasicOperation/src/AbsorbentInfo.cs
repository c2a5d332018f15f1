/*
 * Unity component holding two Vector3 values that are set at runtime and kept out of
 * serialization.
 */
using UnityEngine;

namespace BasicOperation
{
    class AbsorbentInfo : MonoBehaviour
    {
        [System.NonSerialized]
        public Vector3 originAngle;
        [System.NonSerialized]
        public Vector3 absorbentAngle;
    }
}
