// Stands in for Camera Path Animator's CameraPathAnimator: moves an object along the path on its object, at the
// path's speeds, sends the path's events as it passes them, and reports when the animation has finished.
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
    public enum animationModes
    {
        once,
        loop,
        reverse,
        reverseLoop,
        pingPong,
        still
    }

    public delegate void AnimationFinishedEventHandler();

    public event AnimationFinishedEventHandler AnimationFinishedEvent;

    public Transform animationObject;
    public animationModes animationMode = animationModes.once;

    private bool playing;
    private bool backwards;
    private float percent;

    public void Play()
    {
        backwards = animationMode == animationModes.reverse || animationMode == animationModes.reverseLoop;
        percent = backwards ? 1f : 0f;
        playing = animationMode != animationModes.still;
        Place();
    }

    public void Stop()
    {
        playing = false;
        percent = 0f;
    }

    private void Update()
    {
        var path = GetComponent<CameraPath>();
        if (!playing || path == null || path.numberOfPoints < 2)
        {
            return;
        }
        float length = path.GetPathLength();
        float step = length > 0f ? Time.deltaTime * path.GetPathSpeed(percent) / length : 1f;
        float previous = percent;
        percent = Mathf.Clamp01(percent + (backwards ? -step : step));
        Place();
        SendEvents(path, previous, percent);
        if (backwards ? percent > 0f : percent < 1f)
        {
            return;
        }
        switch (animationMode)
        {
            case animationModes.loop:
            case animationModes.reverseLoop:
                percent = backwards ? 1f : 0f;
                break;
            case animationModes.pingPong:
                backwards = !backwards;
                break;
            default:
                playing = false;
                AnimationFinishedEvent?.Invoke();
                break;
        }
    }

    private void Place()
    {
        var path = GetComponent<CameraPath>();
        if (animationObject == null || path == null)
        {
            return;
        }
        animationObject.position = path.GetPathPosition(percent);
        animationObject.rotation = path.GetPathRotation(percent, false);
    }

    private static void SendEvents(CameraPath path, float from, float to)
    {
        float low = Mathf.Min(from, to), high = Mathf.Max(from, to);
        for (int i = 0; i < path.eventList.numberOfPoints; i++)
        {
            var pathEvent = path.eventList[i];
            bool passed = pathEvent.percent > low && pathEvent.percent <= high;
            if (passed && pathEvent.target != null && !string.IsNullOrEmpty(pathEvent.methodName))
            {
                pathEvent.target.SendMessage(pathEvent.methodName, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
