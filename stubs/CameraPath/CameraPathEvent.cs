// Stands in for Camera Path Animator's CameraPathEvent: a message sent to a target object when the animation passes
// a point of the path.
using UnityEngine;

public class CameraPathEvent
{
    internal float percent;
    internal string methodName;

    public GameObject target;
}
