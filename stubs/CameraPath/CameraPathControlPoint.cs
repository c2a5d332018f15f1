// Stands in for Camera Path Animator's CameraPathControlPoint: a point the path passes through, with its Bezier
// handles (the backward handle mirrors the forward one unless the handles are split).
using UnityEngine;

public class CameraPathControlPoint
{
    internal Transform pathTransform;
    internal Vector3 localPosition;
    private Vector3 backward;

    public bool splitControlPoints;
    public Vector3 forwardControlPointLocal;

    public Vector3 worldPosition
    {
        get { return pathTransform == null ? localPosition : pathTransform.TransformPoint(localPosition); }
        set { localPosition = pathTransform == null ? value : pathTransform.InverseTransformPoint(value); }
    }

    public Vector3 backwardControlPointLocal
    {
        get { return splitControlPoints ? backward : -forwardControlPointLocal; }
        set { backward = value; }
    }
}
