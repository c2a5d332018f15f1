/*
 * Names the pixel layouts for video textures: 24-bit RGB or 32-bit RGBA.
 */
namespace SmashPlayer.Src.Core.Video
{
    public enum VideoTextureFormat
    {
        RGB24,
        RGBA32
    }
}
