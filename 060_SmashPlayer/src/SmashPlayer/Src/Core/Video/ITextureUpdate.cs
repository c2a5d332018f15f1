using UnityEngine;

namespace SmashPlayer.Src.Core.Video
{
    /// <summary>
    /// Given the texture that played frames are written to.
    /// </summary>
    public interface ITextureUpdate
    {
        void TextureUpdate(Texture2D texture);
    }
}
