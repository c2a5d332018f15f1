// Stands in for Camera Path Animator's CameraPathOrientation: the rotation the animated object has at a point.
using UnityEngine;

public class CameraPathOrientation
{
    internal float percent;

    public Quaternion rotation = Quaternion.identity;
}
