// Stands in for Camera Path Animator's CameraPathOrientationList: the orientations along a path.
public class CameraPathOrientationList : CameraPathPointList<CameraPathOrientation>
{
}
