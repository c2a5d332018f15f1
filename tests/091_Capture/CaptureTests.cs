/*
 * Runs the auto capture rule on a sphere and steps the player loop until its completion callback
 * fires. It then checks the thumbnail, preview and GIF files it wrote under a fresh temp folder.
 */
using System.IO;
using Capture;
using UnityEngine;
using Xunit;

namespace Tests.Capture
{
    public class CaptureTests
    {
        [Fact]
        public void DoSaveWritesThumbnailsPreviewsAndTheGifThenReports()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            GameObject model = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            CaptureRuleAuto rule = new CaptureRuleAuto();
            bool over = false;

            rule.DoSave(root, model.transform, "cube", () => over = true);
            // Capture spans several frames. Capping the wait at 600 frames makes a missing
            // callback fail the assert instead of hanging the test.
            for (int i = 0; i < 600 && !over; i++)
            {
                PlayerLoopHost.RunFrame();
            }

            Assert.True(over);
            Assert.True(File.Exists(root + "/Thumb_Size0/Thumb_Size0_cube.png"));
            Assert.True(File.Exists(root + "/Preview_Camera2_Size3/Preview_Camera2_Size3_cube.png"));
            byte[] gif = File.ReadAllBytes(root + "/GIF/gif_cube.gif");
            // A GIF starts with the GIF89a signature and ends with the 0x3B trailer byte, so a
            // truncated file fails here.
            Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(gif, 0, 6));
            Assert.Equal(0x3B, gif[gif.Length - 1]);
            // The model object is still alive after the save.
            Assert.True(model != null);
        }
    }
}
