/*
 * Exercises GifPlayerComponent with a shared GifAsset. The first backdrop decodes a two-frame GIF
 * over several frames into the asset's texture list. A second backdrop reuses that same list at
 * once. DestroyGif frees the frames only once the asset's RefCount is zero.
 */
using System.Collections.Generic;
using System.IO;
using ImageBgComponent;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.ImageBg
{
    public class GifPlayerComponentTests
    {
        [Fact]
        public void GifIsDecodedOnceIntoItsSharedAssetPlayedByEveryBackdropAndReleasedWhenUnused()
        {
            // A random temp name keeps runs apart. The GIF holds two 2×2 frames, all red and then
            // all blue, so each frame yields a distinct texture.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".gif");
            var frames = new List<Color32[]>();
            foreach (Color32 c in new[] { new Color32(255, 0, 0, 255), new Color32(0, 0, 255, 255) })
            {
                frames.Add(new[] { c, c, c, c });
            }
            File.WriteAllBytes(file, global::Capture.uGif.GIFEncoder.Encode(frames, 2, 2, 5));
            var first = new GameObject("Backdrop", typeof(RawImage));
            var second = new GameObject("Backdrop2", typeof(RawImage));
            try
            {
                var asset = new GifAsset { ResPath = file };
                int ready = 0;

                // HasStartPlay is already set when PlayGif returns, before decoding ends. The loop
                // gives decoding up to 100 frames to call back.
                first.AddComponent<GifPlayerComponent>().PlayGif(asset, () => ready++);
                Assert.True(asset.HasStartPlay);
                for (int i = 0; i < 100 && ready == 0; i++)
                {
                    PlayerLoopHost.RunFrame();
                }

                Assert.Equal(1, ready);
                Assert.Equal(2, asset.UniGifTexList.Count);
                // A later backdrop plays the frames the first one decoded, at once.
                second.AddComponent<GifPlayerComponent>().PlayGif(asset, () => ready++);
                Assert.Equal(2, ready);
                // This asserts the same instance, not an equal copy: the second player's
                // UniGifComponent holds the asset's own list.
                Assert.Same(asset.UniGifTexList, second.GetComponent<global::GifPlugin.CSharp.UniGifComponent>().UniGifTex.GifTexList);
                var shown = new HashSet<Texture>();
                // Sleeping between frames lets real time pass so the player can advance. Two
                // distinct textures on the RawImage show that both frames were displayed.
                for (int i = 0; i < 100 && shown.Count < 2; i++)
                {
                    PlayerLoopHost.RunFrame();
                    System.Threading.Thread.Sleep(5);
                    shown.Add(second.GetComponent<RawImage>().texture);
                }
                Assert.Equal(2, shown.Count);

                // Still held by another user: the shared frames stay.
                asset.RefCount = 1;
                // The test sets RefCount itself. At 1, DestroyGif leaves the two shared textures
                // in place.
                first.GetComponent<GifPlayerComponent>().DestroyGif();
                Assert.Equal(2, asset.UniGifTexList.Count);
                // With RefCount at zero, the next DestroyGif empties the shared list.
                asset.RefCount = 0;
                second.GetComponent<GifPlayerComponent>().DestroyGif();
                Assert.Empty(asset.UniGifTexList);
            }
            finally
            {
                Object.DestroyImmediate(first);
                Object.DestroyImmediate(second);
                File.Delete(file);
            }
        }
    }
}
