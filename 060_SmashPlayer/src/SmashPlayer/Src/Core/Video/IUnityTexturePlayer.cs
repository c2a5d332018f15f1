using UnityEngine;

namespace SmashPlayer.Src.Core.Video
{
    /// <summary>
    /// Makes the texture a video is played into.
    /// </summary>
    public interface IUnityTexturePlayer
    {
        void Init(int width, int height, TextureFormat textureFormat);
    }
}
