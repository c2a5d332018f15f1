namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Picture editor
    /// </summary>
    public interface IImageColorEditor
    {
        /// <summary>
        /// Add pixel effect
        /// </summary>
        /// <param name="pImage">raw data</param>
        /// <param name="effect">Pixel Effects</param>
        /// <returns></returns>
        void AddEffect(PImage pImage, PImageEffect effect);


        /// <summary>
        /// to transparency
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="color"></param>
        void MakeTransparent(PImage pImage, UnityEngine.Color32 color, PImageFormat format);


        /// <summary>
        /// Make the picture transparent
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="transparency"></param>
        void TransparentImage(PImage pImage, float transparency);


        /// <summary>
        /// These editors change the given image and return nothing.
        /// </summary>
        void AddWaterMark(PImage pImage);


        void AddMono(PImage pImage, float threshold);

        void AddGrayscale(PImage pImage);

        void AddLuminanceAndContrast(PImage pImage, float luminance, float contrast);

        void AddLuminance(PImage pImage, float luminance);

        void AddCustomEffect(PImage pImage, UnityEngine.Color32 baseColor, UnityEngine.Color32 TransColor);


    }
}
