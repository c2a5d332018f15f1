// Stands in for FreeImage.NET's FreeImageAPI.FREE_IMAGE_MDMODEL: FreeImage's metadata models.
namespace FreeImageAPI
{
    public enum FREE_IMAGE_MDMODEL
    {
        FIMD_ANIMATION = 10
    }
}
