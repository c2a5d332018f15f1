/*
 * Holds one mouse event as a plain value: its type, key, target object, movement delta, begin and
 * end flags, positions and click time.
 */
using UnityEngine;

namespace PriviZo.MediaComponent
{
    public struct MouseResonseInfo
    {
        public EMouseEvent eventtype;
        public EMouseKey mousekey;
        public GameObject objTarget;
        public Vector2 delta;
        public bool isEventBegin;
        public bool isEventEnd;
        public Vector3 worldPosition;
        public Vector2 upPosition;
        public float clickTime;
        public Vector2 curPostion;
    }
}
