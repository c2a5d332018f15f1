/*
 * Shows a VideoPlayer's frames in a RawImage on the same object. SetUrl starts playback from a URL
 * or, given null, stops and restores the texture the image had at Awake. Update copies the
 * player's texture into the image while it plays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Video;


namespace EltaTix
{
    public class VideoPlayerWarp: UIBehaviour
    {
        private RawImage _rawImage;
        private Texture _defaultTexture;
        private VideoPlayer _videoPlayer;

        protected override void Awake()
        {
            _rawImage = GetComponent<RawImage>();
            _videoPlayer = GetComponent<VideoPlayer>();
            _defaultTexture = _rawImage.texture;

        }

        public void SetUrl(string url)
        {
            if (url != null)
            {
                _videoPlayer.url = url;
                _videoPlayer.Play();
            }
            else
            {
                _videoPlayer.Stop();
                _rawImage.texture = _defaultTexture;
            }
        }

        protected void Update()
        {
            if (_videoPlayer.isPlaying)
            {
                // Copied each frame while playing, so the image shows the player's current
                // texture.
                _rawImage.texture = _videoPlayer.texture;
            }
        }
    }
}
