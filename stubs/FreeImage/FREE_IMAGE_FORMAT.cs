// Stands in for FreeImage.NET's FreeImageAPI.FREE_IMAGE_FORMAT: FreeImage's file formats (-1 is unknown).
namespace FreeImageAPI
{
    public enum FREE_IMAGE_FORMAT
    {
        FIF_UNKNOWN = -1,
        FIF_GIF = 25
    }
}
