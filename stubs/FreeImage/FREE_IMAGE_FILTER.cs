// Stands in for FreeImage.NET's FreeImageAPI.FREE_IMAGE_FILTER: FreeImage's rescaling filters.
namespace FreeImageAPI
{
    public enum FREE_IMAGE_FILTER
    {
        FILTER_BOX = 0,
        FILTER_BICUBIC = 1
    }
}
