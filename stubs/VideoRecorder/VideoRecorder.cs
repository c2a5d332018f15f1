// Stands in for the native video recorder plug-in (global VideoRecorder) that records what cameras render to a video file:
// the frames are handed to Debian's ffmpeg (raw RGB on its standard input, encoded to the file asked for) at the rate asked
// for, one for each 1/fps second of the frame loop's unscaled time while recording and not paused. Nothing is rendered
// here, so a frame is the first camera's background colour (the plain renderer's picture).
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class VideoRecorder
{
    public static bool useLinearColorSpace;

    private static Process s_Encoder;
    private static Stream s_Frames;
    private static List<Camera> s_Cameras;
    private static byte[] s_Frame;
    private static int s_Fps;
    private static bool s_Paused;
    private static float s_RecordedTime;
    private static int s_FrameCount;
    private static GameObject s_Pump;

    public static void StartRecord(string filePath, List<Camera> cameras, Vector2Int resolution, int fps, long bitRate)
    {
        StopRecord();
        int width = resolution.x / 2 * 2;
        int height = resolution.y / 2 * 2;
        s_Fps = fps > 0 ? fps : 30;
        s_Cameras = cameras;
        s_Frame = new byte[width * height * 3];
        s_Paused = false;
        s_RecordedTime = 0f;
        s_FrameCount = 0;
        string arguments = string.Format(CultureInfo.InvariantCulture,
            "-y -hide_banner -loglevel error -f rawvideo -pix_fmt rgb24 -s {0}x{1} -r {2} -i - -c:v mpeg4 -b:v {3}k -pix_fmt yuv420p \"{4}\"",
            width, height, s_Fps, bitRate > 0 ? bitRate : 4000, filePath);
        s_Encoder = Process.Start(new ProcessStartInfo("ffmpeg", arguments)
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            CreateNoWindow = true,
        });
        s_Frames = s_Encoder.StandardInput.BaseStream;
        s_Pump = new GameObject("VideoRecorder");
        s_Pump.hideFlags = HideFlags.HideAndDontSave;
        Object.DontDestroyOnLoad(s_Pump);
        s_Pump.AddComponent<VideoRecorderFrames>();
    }

    public static void Pause()
    {
        s_Paused = s_Encoder != null;
    }

    public static void Continue()
    {
        s_Paused = false;
    }

    /// <summary>Ends the file: the encoder gets the end of its input and finishes writing it.</summary>
    public static void StopRecord()
    {
        if (s_Encoder == null)
        {
            return;
        }
        Object.Destroy(s_Pump);
        s_Frames.Close();
        s_Encoder.WaitForExit();
        s_Encoder.Dispose();
        s_Encoder = null;
        s_Paused = false;
    }

    /// <summary>The frames due by the time recorded so far (at least the first one).</summary>
    internal static void Record(float unscaledDeltaTime)
    {
        if (s_Encoder == null || s_Paused)
        {
            return;
        }
        s_RecordedTime += unscaledDeltaTime;
        int due = Mathf.Max(1, Mathf.FloorToInt(s_RecordedTime * s_Fps));
        if (s_FrameCount >= due)
        {
            return;
        }
        Color background = s_Cameras != null && s_Cameras.Count > 0 && s_Cameras[0] != null ? s_Cameras[0].backgroundColor : Color.black;
        byte r = (byte)(Mathf.Clamp01(background.r) * 255f);
        byte g = (byte)(Mathf.Clamp01(background.g) * 255f);
        byte b = (byte)(Mathf.Clamp01(background.b) * 255f);
        for (int i = 0; i < s_Frame.Length; i += 3)
        {
            s_Frame[i] = r;
            s_Frame[i + 1] = g;
            s_Frame[i + 2] = b;
        }
        for (; s_FrameCount < due; s_FrameCount++)
        {
            s_Frames.Write(s_Frame, 0, s_Frame.Length);
        }
    }
}
