// Stands in for Camera Path Animator's CameraPathFOVList: the camera fields of view along a path (kept switched
// on or off; no field of view is animated).
public class CameraPathFOVList : CameraPathPointList<float>
{
}
