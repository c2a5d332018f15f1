// Stands in for the UniGif library's texture player as copied into GifPlugin.CSharp: the decoded frames and the callbacks; plays them in turn on its component's
// object (a RawImage, else the renderer's material), each for its delay.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GifPlugin.CSharp
{
    public class UniGifTexture
    {
        private readonly UniGifComponent owner;
        private Coroutine playing;

        public List<UniGif.GifTexture> GifTexList = new List<UniGif.GifTexture>();

        /// <summary>Called with each frame as it is decoded.</summary>
        public Action<UniGif.GifTexture> OnGifFrameCallback;

        public UniGif.OnGifPlayReady OnGifPlayCallback;

        internal bool loop = true;

        internal UniGifTexture(UniGifComponent owner)
        {
            this.owner = owner;
        }

        /// <summary>Plays GifTexList from its first frame.</summary>
        public void Play()
        {
            Stop();
            if (GifTexList != null && GifTexList.Count > 0)
            {
                if (OnGifPlayCallback != null)
                {
                    OnGifPlayCallback();
                }
                playing = owner.StartCoroutine(Frames());
            }
        }

        internal void Stop()
        {
            if (playing != null)
            {
                owner.StopCoroutine(playing);
                playing = null;
            }
        }

        private IEnumerator Frames()
        {
            do
            {
                for (int i = 0; GifTexList != null && i < GifTexList.Count; i++)
                {
                    Show(GifTexList[i].texture);
                    yield return new WaitForSeconds(GifTexList[i].delaySec);
                }
            }
            while (loop && GifTexList != null && GifTexList.Count > 0);
            playing = null;
        }

        private void Show(Texture2D texture)
        {
            RawImage image = owner.GetComponent<RawImage>();
            if (image != null)
            {
                image.texture = texture;
                return;
            }
            Renderer renderer = owner.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.material.mainTexture = texture;
            }
        }
    }
}
