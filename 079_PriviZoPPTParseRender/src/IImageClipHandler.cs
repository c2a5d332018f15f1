namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Image clipping handler
    /// </summary>
    public interface IImageClipHandler
    {
        /// <summary>
        /// Crop by rectangle
        /// </summary>
        /// <param name="oriBitmap">source map</param>
        /// <param name="clipShape">Clipping parameters</param>
        /// <returns></returns>
        PImage ClipImageByRect(PImage oriBitmap, RectClipParam clipShape);

        /// <summary>
        /// Cropping handled by path
        /// </summary>
        /// <param name="oriBitmap"></param>
        /// <param name="clipShape"></param>
        /// <returns></returns>
        PImage ClipImageByPath(PImage oriBitmap, PathClipParam clipShape);
    }
}
