// Stands in for the UniGif library's UniGif class as copied into GifPlugin.CSharp: the decoded frame type and the play-ready callback, and the decoding of a GIF file
// into frames (through FreeImage, composited as they play).
using System.Collections.Generic;
using System.Text;
using FreeImageAPI;
using UnityEngine;

namespace GifPlugin.CSharp
{
    public static class UniGif
    {
        /// <summary>Called when the frames are ready and playing starts.</summary>
        public delegate void OnGifPlayReady();

        /// <summary>One frame: its texture and how long it shows.</summary>
        public class GifTexture
        {
            internal Texture2D texture;
            internal float delaySec;
        }

        // FreeImage's GIF_PLAYBACK: every page as the full 32-bit picture it shows.
        private const FREE_IMAGE_LOAD_FLAGS Playback = (FREE_IMAGE_LOAD_FLAGS)2;

        /// <summary>The frames of the GIF file, or an empty list when it cannot be read.</summary>
        internal static unsafe List<GifTexture> Decode(string path)
        {
            List<GifTexture> frames = new List<GifTexture>();
            FREE_IMAGE_FORMAT format = FreeImage.GetFileType(new StringBuilder(path), 0);
            if (format == (FREE_IMAGE_FORMAT)(-1) || !FreeImage.FIFSupportsReading(format))
            {
                Debug.LogError("UniGif: can't read " + path);
                return frames;
            }
            FIMULTIBITMAP pages = FreeImage.OpenMultiBitmapU(format, new StringBuilder(path), false, true, false, Playback);
            if (pages.IsNull)
            {
                return frames;
            }
            int count = FreeImage.GetPageCount(pages);
            for (int i = 0; i < count; i++)
            {
                FIBITMAP page = FreeImage.LockPage(pages, i);
                int width = (int)FreeImage.GetWidth(page);
                int height = (int)FreeImage.GetHeight(page);
                int pitch = (int)FreeImage.GetPitch(page);
                byte* bits = (byte*)FreeImage.GetBits(page);
                Color32[] pixels = new Color32[width * height];
                for (int y = 0; y < height; y++)
                {
                    byte* row = bits + y * pitch;
                    for (int x = 0; x < width; x++)
                    {
                        pixels[y * width + x] = new Color32(row[x * 4 + 2], row[x * 4 + 1], row[x * 4], row[x * 4 + 3]);
                    }
                }
                GifTexture frame = new GifTexture { texture = new Texture2D(width, height, TextureFormat.RGBA32, false), delaySec = 0.1f };
                frame.texture.SetPixels32(pixels);
                frame.texture.Apply();
                FITAG tag;
                if (FreeImage.GetMetadata(FREE_IMAGE_MDMODEL.FIMD_ANIMATION, page, "FrameTime", out tag))
                {
                    int ms = *(int*)FreeImage.GetTagValue(tag);
                    frame.delaySec = ms > 0 ? ms / 1000f : 0.1f;
                }
                FreeImage.UnlockPage(pages, page, false);
                frames.Add(frame);
            }
            FreeImage.CloseMultiBitmapEx(ref pages);
            return frames;
        }
    }
}
