// Stands in for FreeImage.NET's FreeImageAPI.FREE_IMAGE_LOAD_FLAGS: FreeImage's load options (2 for a GIF: play
// the animation into full frames).
namespace FreeImageAPI
{
    public enum FREE_IMAGE_LOAD_FLAGS
    {
        DEFAULT = 0,
        GIF_PLAYBACK = 2
    }
}
