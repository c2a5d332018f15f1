/*
 * Static registry that exposes the renderer's image, colour and shape services through interfaces,
 * each backed here by a GDI+ implementation.
 */
using UnityEngine;
namespace PriviZo.PPTParseRender
{
    public class PImageAdapter
    {
        /// <summary>
        /// The static constructor runs once, before the class is first used, and fills all seven
        /// properties. Their setters are private, so code outside this class cannot replace them.
        /// </summary>
        static PImageAdapter()
        {
            ColorSpaceHandler = new GDIImageColorConverter();
            ImageColorEditor = new GDIImageColorEditor();
            ImageFormatHandler = new GDIImageFormatConverter();
            ImageClipHandler = new GDIImageClipHandler();
            ImageFillHandler = new GDIImageFillHandler();
            ShapeDrawer = new GDIShapeDrawer();
            ImageEffectHandler = new GDIImageEffectHandler();
        }

        public static IColorSpaceHandler ColorSpaceHandler { get; private set; }

        public static IImageColorEditor ImageColorEditor { get; private set; }

        public static IImageFormatHandler ImageFormatHandler { get; private set; }

        public static IImageClipHandler ImageClipHandler { get; private set; }

        public static IFillHandler ImageFillHandler { get; private set; }

        public static IShapeDrawer ShapeDrawer { get; private set; }

        public static IImageEffectHandler ImageEffectHandler { get; private set; }
    }
}
