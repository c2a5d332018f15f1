// Stands in for the native video recorder's frame capture (see VideoRecorder): at the end of each frame it hands the recorder
// the frame loop's time.
using UnityEngine;

/// <summary>Hands the recorder the frame loop's time at the end of each frame.</summary>
internal class VideoRecorderFrames : MonoBehaviour
{
    private void LateUpdate()
    {
        VideoRecorder.Record(Time.unscaledDeltaTime);
    }
}
