// Stands in for Camera Path Animator's CameraPathEventList: the events along a path.
public class CameraPathEventList : CameraPathPointList<CameraPathEvent>
{
}
