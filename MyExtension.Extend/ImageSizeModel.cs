using GarreLor;

namespace MyExtension.Extend
{
    /// <summary>
    /// The size part of a preview image's address on the content server.
    /// </summary>
    public static class ImageSizeModel
    {
        /// <summary>
        /// "&amp;size=80" for ImageSize.Size80 and so on; "" for None (the image as uploaded).
        /// </summary>
        public static string GetImageSize(ImageSize size)
        {
            return size == ImageSize.None ? "" : "&size=" + size.ToString().Substring("Size".Length);
        }
    }
}
