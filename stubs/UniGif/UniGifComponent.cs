// Stands in for the UniGif library's player component as copied into GifPlugin.CSharp: Play decodes a GIF file into its UniGifTex and plays it
// (on the next frame, as UniGif's decoding coroutine does).
using System.Collections;
using UnityEngine;

namespace GifPlugin.CSharp
{
    public class UniGifComponent : MonoBehaviour
    {
        private UniGifTexture uniGifTex;

        public UniGifTexture UniGifTex
        {
            get { return uniGifTex ?? (uniGifTex = new UniGifTexture(this)); }
        }

        /// <summary>Decodes the file (each frame to OnGifFrameCallback) and plays it, over and over when loop is set.</summary>
        public void Play(string path, bool loop)
        {
            StartCoroutine(DecodeAndPlay(path, loop));
        }

        private IEnumerator DecodeAndPlay(string path, bool loop)
        {
            yield return null;
            UniGifTex.loop = loop;
            UniGifTex.GifTexList = UniGif.Decode(path);
            if (UniGifTex.OnGifFrameCallback != null)
            {
                foreach (UniGif.GifTexture frame in UniGifTex.GifTexList)
                {
                    UniGifTex.OnGifFrameCallback(frame);
                }
            }
            UniGifTex.Play();
        }

        public void Stop()
        {
            UniGifTex.Stop();
        }
    }
}
