using System.IO;
using UnityEngine;

namespace PriviZo.MediaComponent
{
    /// <summary>
    /// A video frame kept as a file: its raw RGBA32 pixels, bottom row first.
    /// </summary>
    public class FileUtil
    {
        /// <summary>
        /// Writes the texture's pixels to folder/guid/fileName (rows turned over when flip is set)
        /// and gives back that path.
        /// </summary>
        public static string SaveTextureToFolder(Texture tex, string folder, string guid, string fileName, bool flip)
        {
            RenderTexture rt = RenderTexture.GetTemporary(tex.width, tex.height);
            Graphics.Blit(tex, rt);
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = rt;
            Texture2D frame = new Texture2D(tex.width, tex.height, TextureFormat.RGBA32, false);
            frame.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
            frame.Apply();
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(rt);

            Color32[] pixels = frame.GetPixels32();
            Object.Destroy(frame);
            if (flip)
            {
                pixels = FlipRows(pixels, tex.width, tex.height);
            }
            byte[] data = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                data[i * 4] = pixels[i].r;
                data[i * 4 + 1] = pixels[i].g;
                data[i * 4 + 2] = pixels[i].b;
                data[i * 4 + 3] = pixels[i].a;
            }
            string dir = Path.Combine(folder, guid);
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, fileName);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>
        /// The frame written by SaveTextureToFolder as a texture of that size (rows turned back over
        /// when flip is set); null when the file is missing.
        /// </summary>
        public static Texture2D LoadTexFromFolder(string path, int width, int height, bool flip)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            byte[] data = File.ReadAllBytes(path);
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
            tex.LoadRawTextureData(data);
            if (flip)
            {
                tex.SetPixels32(FlipRows(tex.GetPixels32(), width, height));
            }
            tex.Apply();
            return tex;
        }

        private static Color32[] FlipRows(Color32[] pixels, int width, int height)
        {
            Color32[] flipped = new Color32[pixels.Length];
            for (int y = 0; y < height; y++)
            {
                System.Array.Copy(pixels, y * width, flipped, (height - 1 - y) * width, width);
            }
            return flipped;
        }
    }
}
