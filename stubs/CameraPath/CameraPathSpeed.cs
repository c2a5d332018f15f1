// Stands in for Camera Path Animator's CameraPathSpeed: the speed (units a second) the object has at a point.
public class CameraPathSpeed
{
    internal float percent;

    public float speed;
}
