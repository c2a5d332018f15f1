// Stands in for Camera Path Animator's CameraPathSpeedList: the speeds along a path.
public class CameraPathSpeedList : CameraPathPointList<CameraPathSpeed>
{
}
