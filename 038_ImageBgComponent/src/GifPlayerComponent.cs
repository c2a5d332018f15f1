/*
 * Plays a GIF asset on this object's UniGifComponent, adding that component on first use. The
 * first play of an asset starts playback from its resource path and sets the asset's
 * OnGifFrameReady as the frame callback. Later plays reuse the frame list the asset already holds.
 * DestroyGif stops playback and releases that list when the asset's reference count is zero.
 */
using UnityEngine;
using GifPlugin.CSharp;

namespace ImageBgComponent
{

    public class GifPlayerComponent : MonoBehaviour
    {
        private GifAsset _gifAsset;
        private UniGifComponent _uniGifCompl;

        void OnEnable()
        {
            if (_uniGifCompl != null)
            {
            }
        }

        void OnDisable()
        {
            if (_uniGifCompl != null)
            {
            }
        }

        void OnDestroy()
        {
            DestroyGif();
        }

        public void PlayGif(GifAsset gifAsset, UniGif.OnGifPlayReady callback = null)
        {
            _gifAsset = gifAsset;
            if (_uniGifCompl == null)
            {
                _uniGifCompl = gameObject.GetComponent<UniGifComponent>();
                if (_uniGifCompl == null)
                {
                    _uniGifCompl = gameObject.AddComponent<UniGifComponent>();
                }
            }
            // HasStartPlay lives on the asset, so if another component already started it, this
            // one takes the reuse branch.
            if (!_gifAsset.HasStartPlay)
            {
                _gifAsset.HasStartPlay = true;
                _uniGifCompl.UniGifTex.OnGifFrameCallback = _gifAsset.OnGifFrameReady;
                _uniGifCompl.Play(_gifAsset.ResPath, true);
                _uniGifCompl.UniGifTex.OnGifPlayCallback = callback;

            }
            else
            {
                _uniGifCompl.UniGifTex.GifTexList = _gifAsset.UniGifTexList;
                _uniGifCompl.UniGifTex.OnGifPlayCallback = callback;
                _uniGifCompl.UniGifTex.Play();
            }
        }


        public void DestroyGif()
        {
            if (_uniGifCompl != null)
            {
                _uniGifCompl.Stop();
            }
            if (_gifAsset != null)
            {
                // Frames are cleared only when no references remain, so other players still using
                // the same asset keep their textures.
                if (_gifAsset.RefCount == 0)
                {
                    if (_uniGifCompl.UniGifTex != null)
                    {
                        _uniGifCompl.UniGifTex.GifTexList.Clear();
                        _uniGifCompl.UniGifTex.GifTexList = null;
                        _uniGifCompl.UniGifTex.OnGifFrameCallback = null;
                    }

                }
                _gifAsset = null;
            }
        }

    }

}
