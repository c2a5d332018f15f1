using System.Collections.Generic;
using GifPlugin.CSharp;

namespace ImageBgComponent
{
    /// <summary>
    /// One GIF resource shared by the players that show it: decoded once from ResPath, its frames kept
    /// in UniGifTexList for later plays; RefCount is how many other users still hold it.
    /// </summary>
    public class GifAsset
    {
        public string ResPath;

        public bool HasStartPlay;

        public int RefCount;

        public List<UniGif.GifTexture> UniGifTexList = new List<UniGif.GifTexture>();

        /// <summary>
        /// Keeps each frame as it is decoded.
        /// </summary>
        public void OnGifFrameReady(UniGif.GifTexture frame)
        {
            UniGifTexList.Add(frame);
        }
    }
}
