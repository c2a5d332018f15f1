// Stands in for the native video recorder plug-in (global VideoRecorder) that records what cameras render to a video file:
// plain, as nothing is rendered here: it keeps the recording state the editor sets (file, cameras, size, rate, pause) and
// writes no video.
using System.Collections.Generic;
using UnityEngine;

public static class VideoRecorder
{
    public static bool useLinearColorSpace;

    // Recording (paused or not) from StartRecord to StopRecord, into s_FilePath.
    private static bool s_Recording;
    private static bool s_Paused;
    private static string s_FilePath;

    public static void StartRecord(string filePath, List<Camera> cameras, Vector2Int resolution, int fps, long bitRate)
    {
        s_FilePath = filePath;
        s_Recording = true;
        s_Paused = false;
    }

    public static void Pause()
    {
        s_Paused = s_Recording;
    }

    public static void Continue()
    {
        s_Paused = false;
    }

    public static void StopRecord()
    {
        s_Recording = false;
        s_Paused = false;
    }
}
