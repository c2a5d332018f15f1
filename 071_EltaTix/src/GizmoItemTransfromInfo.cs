/*
 * Component holding position, rotation and scale vectors plus width and height; NonSerialized
 * keeps them out of Unity's saved data.
 */
using UnityEngine;

namespace EltaTix
{
    class GizmoItemTransfromInfo : MonoBehaviour
    {
        [System.NonSerialized]
        public Vector3 position;
        [System.NonSerialized]
        public Vector3 rotation;
        [System.NonSerialized]
        public Vector3 scale;

        [System.NonSerialized]
        public float width;
        [System.NonSerialized]
        public float height;
    }
}
