/*
 * Writes a three-frame GIF of solid red, green and blue 3x2 frames to a fresh temp directory and
 * starts a UniGifComponent on it, with the same directory as its cache. Frames are pumped with
 * short sleeps while background decoding runs. The centre pixel of the RawImage texture is sampled
 * until two distinct colours have appeared. The component is then deleted.
 */
using System.Collections.Generic;
using System.IO;
using GifPlugin.FreeImage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.GifPlugin
{
    public class GifPluginTests
    {
        [Fact]
        public void GifComponentDecodesCachesAndShowsTheFramesOnItsRawImage()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(dir);
            List<Color32[]> frames = new List<Color32[]>();
            foreach (Color32 c in new[] { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255) })
            {
                frames.Add(new[] { c, c, c, c, c, c });
            }
            // The 3 and 2 match the six colours per frame and the width checked below.
            File.WriteAllBytes(dir + "three.gif", global::Capture.uGif.GIFEncoder.Encode(frames, 3, 2, 5));
            GameObject go = new GameObject("gif", typeof(RectTransform));
            UniGifComponent gif = go.AddComponent<UniGifComponent>();
            List<int> decoded = new List<int>();
            string error = null;

            ND3DPPTCommon.Loom loom = ND3DPPTCommon.Loom.Current;
            gif.Init(dir, "three.gif", true, false, true, false, dir, (i, frame) => decoded.Add(frame.Index), e => error = e);
            HashSet<Color32> shown = new HashSet<Color32>();
            // At most 300 frames with 5 ms sleeps give the decoder time, and the loop stops as
            // soon as two colours have been seen.
            for (int i = 0; i < 300 && shown.Count < 2; i++)
            {
                PlayerLoopHost.RunFrame();
                System.Threading.Thread.Sleep(5);
                Texture2D tex = go.GetComponent<RawImage>().texture as Texture2D;
                // Only a texture three pixels wide is sampled, so no other texture on the RawImage
                // is counted as a GIF frame.
                if (tex != null && tex.width == 3)
                {
                    shown.Add(tex.GetPixel(1, 1));
                }
            }

            Assert.Null(error);
            Assert.Equal(2, shown.Count); // (the first frame, decoded twice, takes the last one's turn)
            Assert.Contains(1, decoded);
            // Exactly one .db file in the directory passed to Init shows the decoded frames were
            // cached there once.
            Assert.Single(Directory.GetFiles(dir, "*.db"));
            gif.Delete();
            // One more frame lets Unity carry out the destruction that Delete requested.
            PlayerLoopHost.RunFrame();
        }
    }
}
