/*
 * Records camera frames on a coroutine, then encodes them all at once and writes the file. Begin
 * only starts the coroutine. Record renders the camera into a temporary render texture for each
 * frame, reads the pixels back and keeps them in memory. After the last frame it hands all of
 * them, with one size and one delay, to GIFEncoder.Encode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Capture.uGif
{
    /// <summary>
    /// Records what its camera sees, frameRate frames a second for captureTime seconds, and writes them as an animated
    /// GIF to gifSavePath.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CaptureToGIF : MonoBehaviour
    {
        public float frameRate = 15;
        public float captureTime = 2;
        public string gifSavePath;

        /// <summary>start runs as recording begins, done once the file is written.</summary>
        public void Begin(Action start, Action done)
        {
            StartCoroutine(Record(start, done));
        }

        private IEnumerator Record(Action start, Action done)
        {
            Camera cam = GetComponent<Camera>();
            // 2 seconds at 15 fps gives 30 frames; a product that rounds to 0 still records one
            // frame.
            int count = Mathf.Max(1, Mathf.RoundToInt(captureTime * frameRate));
            List<Color32[]> frames = new List<Color32[]>();
            // The size is read once, so every frame matches the single width and height the
            // encoder is given.
            int width = cam.pixelWidth;
            int height = cam.pixelHeight;
            if (start != null)
            {
                start();
            }
            for (int i = 0; i < count; i++)
            {
                // Waiting first and then for the frame's end puts at least 1/frameRate between
                // captures and reads only after the scene has rendered.
                yield return new WaitForSeconds(1f / frameRate);
                yield return new WaitForEndOfFrame();
                RenderTexture rt = RenderTexture.GetTemporary(width, height, 24);
                cam.targetTexture = rt;
                cam.Render();
                RenderTexture.active = rt;
                Texture2D frame = new Texture2D(width, height, TextureFormat.RGB24, false);
                frame.ReadPixels(new Rect(0, 0, width, height), 0, 0);
                // The camera and the active target are reset before the texture is released, so
                // neither keeps pointing at a released texture.
                cam.targetTexture = null;
                RenderTexture.active = null;
                RenderTexture.ReleaseTemporary(rt);
                frames.Add(frame.GetPixels32());
                Destroy(frame);
            }
            string dir = Path.GetDirectoryName(gifSavePath);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // The delay is in hundredths of a second: 15 fps gives round(6.67) = 7, so playback
            // runs at about 14.3 fps.
            File.WriteAllBytes(gifSavePath, GIFEncoder.Encode(frames, width, height, Mathf.RoundToInt(100f / frameRate)));
            if (done != null)
            {
                done();
            }
        }
    }
}
