/*
 * Applies per-pixel colour effects to images backed by a GDI+ Bitmap, editing the pixels in place.
 * AddEffect is the entry point for built-in effects: it applies the SVG luminance first and then
 * one colour-mode step. Every other method follows one pattern: cast GdiImage to Bitmap and return
 * silently if it is not one, lock the whole bitmap as 32-bit ARGB for reading and writing, walk
 * width times height pixels four bytes at a time, then unlock. Each pixel's bytes are in blue,
 * green, red, alpha order, which is why red is read from ptr[2]. Exceptions are logged through
 * PLog and not rethrown, so callers get no signal of failure.
 */
using UnityEngine;
using System.Drawing;
using System.Drawing.Imaging;

namespace PriviZo.PPTParseRender
{

    /// <summary>
    /// GDI
    /// </summary>
    internal class GDIImageColorEditor : IImageColorEditor
    {
        /// <param name="pImage">PPTParseRender 图片</param>
        /// <param name="effect">内置效果封装</param>
        public void AddEffect(PImage pImage, PImageEffect effect)
        {
            // SVG luminance runs before the colour mode, so greyscale, for example, is computed
            // from the already adjusted pixels.
            AddLuminance(pImage, effect.svgLuminance);
            // ImageColorMode values not listed here leave the image with only the luminance step
            // applied.
            switch (effect.imageColorMode)
            {
                case ImageColorMode.GreyScale:
                    AddGrayscale(pImage);
                    break;
                case ImageColorMode.Mono25:
                    AddMono(pImage, 0.25f);
                    break;
                case ImageColorMode.Mono50:
                    AddMono(pImage, 0.50f);
                    break;
                case ImageColorMode.Mono75:
                    AddMono(pImage, 0.75f);
                    break;
                case ImageColorMode.WaterMark:
                    AddWaterMark(pImage);
                    break;
                case ImageColorMode.Standard:
                    // Only the Standard mode uses the effect's luminance and contrast fields.
                    AddLuminanceAndContrast(pImage, effect.luminance, effect.contrast);
                    break;
            }
        }


        /// <summary>
        /// 添加自定义特效
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="baseColor"></param>
        /// <param name="TransColor"></param>
        public unsafe void AddCustomEffect(PImage pImage,Color32 baseColor ,Color32 TransColor)
        {
            Bitmap bitmap = pImage.GdiImage as Bitmap;
            if (bitmap == null)
            {
                return;
            }
            try
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                // The loop treats the locked buffer as one run of width times height four-byte
                // pixels starting at Scan0.
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                byte* ptr = (byte*)(void*)(data.Scan0);
                int len = width * height;
                
                for (int i = 0; i < len; i++)
                {
                    // Gray is computed from red, green and blue, read from ptr[2], ptr[1] and
                    // ptr[0]. Each output channel is then derived from that gray and the matching
                    // channel of baseColor and TransColor, so the result depends on brightness and
                    // not on the original hue. Alpha is left as it was.
                    float gray = EffectMath.TransGray(ptr[2], ptr[1], ptr[0]);  
                    byte b = EffectMath.TransValue(gray, baseColor.b, TransColor.b);
                    ptr[0] = b;
                    byte g = EffectMath.TransValue(gray, baseColor.g, TransColor.g);
                    ptr[1] = g;
                    byte r = EffectMath.TransValue(gray, baseColor.r, TransColor.r);
                    ptr[2] = r;
                    ptr += 4;
                }
                bitmap.UnlockBits(data);
            }
            catch (System.Exception ex)
            {
                PLog.LogErrorFormat("## Uni Log ## Cls:GDIImageEffectEditor Func:{0} Info:{1}", nameof(AddCustomEffect), ex);
            }
        }

        /// <summary>
        /// 灰度特效
        /// </summary>
        /// <param name="pImage"></param>
        public unsafe void AddGrayscale(PImage pImage)
        {
            Bitmap bitmap = pImage.GdiImage as Bitmap;
            if (bitmap == null)
            {
                return;
            }
            try
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                byte* ptr = (byte*)(void*)(data.Scan0);
                int len = width * height;
                for (int i = 0; i < len; i++)
                {
                    byte b = EffectMath.TransGrayscale(ptr[2], ptr[1], ptr[0]);
                    // One grey byte is written to all three colour channels, and alpha is kept.
                    ptr[0] = ptr[1] = ptr[2] = b;
                    ptr += 4;
                }
                bitmap.UnlockBits(data);
            }
            catch (System.Exception ex)
            {
                PLog.LogErrorFormat("## Uni Log ## Cls:GDIImageEffectEditor Func:{0} Info:{1}", nameof(AddGrayscale), ex);
            }
        }

        /// <summary>
        /// luminance亮度
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="luminance"></param>
        public unsafe void AddLuminance(PImage pImage, float luminance)
        {
            // A luminance of 0 returns before the bitmap is locked, so the no-change case does no
            // pixel work.
            if (luminance == 0)
            {
                return;
            }
            Bitmap bitmap = pImage.GdiImage as Bitmap;
            if (bitmap == null)
            {
                return;
            }
            try
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                byte* ptr = (byte*)(void*)(data.Scan0);
                int len = width * height;
                for (int i = 0; i < len; i++)
                {
                    // Each colour channel is adjusted on its own with the same luminance; alpha at
                    // ptr[3] is untouched.
                    ptr[0] = EffectMath.TransLuminance(ptr[0], luminance);
                    ptr[1] = EffectMath.TransLuminance(ptr[1], luminance);
                    ptr[2] = EffectMath.TransLuminance(ptr[2], luminance);
                    ptr += 4;
                }
                bitmap.UnlockBits(data);
            }
            catch (System.Exception ex)
            {
                PLog.LogErrorFormat("## Uni Log ## Cls:GDIImageEffectEditor Func:{0} Info:{1}", nameof(AddLuminance), ex);
            }
        }

        /// <summary>
        /// 亮度+对比度
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="luminance"></param>
        /// <param name="contrast"></param>
        public unsafe void AddLuminanceAndContrast(PImage pImage, float luminance, float contrast)
        {
            // The work is skipped only when both values are 0; a non-zero value in either one
            // processes every pixel.
            if (luminance == 0 && contrast == 0)
            {
                return;
            }
            Bitmap bitmap = pImage.GdiImage as Bitmap;
            if (bitmap == null)
            {
                return;
            }
            try
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                byte* ptr = (byte*)(void*)(data.Scan0);
                int len = width * height;
                for (int i = 0; i < len; i++)
                {
                    ptr[0] = EffectMath.TransLuminanceAndContrast(ptr[0], luminance, contrast);
                    ptr[1] = EffectMath.TransLuminanceAndContrast(ptr[1], luminance, contrast);
                    ptr[2] = EffectMath.TransLuminanceAndContrast(ptr[2], luminance, contrast);
                    ptr += 4;
                }
                bitmap.UnlockBits(data);
            }
            catch (System.Exception ex)
            {
                PLog.LogErrorFormat("## Uni Log ## Cls:GDIImageEffectEditor Func:{0} Info:{1}", nameof(AddLuminanceAndContrast), ex);
            }
        }

        /// <summary>
        /// 添加二值化特效
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="threshold"></param>
        public unsafe void AddMono(PImage pImage, float threshold)
        {
            Bitmap bitmap = pImage.GdiImage as Bitmap;
            if (bitmap == null)
            {
                return;
            }
            try
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                // The 0-to-1 threshold is scaled to the byte range, so Mono50 from AddEffect
                // passes 0.5 and pixels are compared against 127.5.
                threshold *= 255;
                byte* ptr = (byte*)(void*)(data.Scan0);
                int len = width * height;
                for (int i = 0; i < len; i++)
                {
                    byte b = EffectMath.TransMono(ptr[2], ptr[1], ptr[0], threshold);
                    ptr[0] = ptr[1] = ptr[2] = b;
                    ptr += 4;
                }
                bitmap.UnlockBits(data);
            }
            catch (System.Exception ex)
            {
                PLog.LogErrorFormat("## Uni Log ## Cls:GDIImageEffectEditor Func:{0} Info:{1}", nameof(AddMono), ex);
            }
        }

        /// <summary>
        /// 添加水印特效
        /// </summary>
        /// <param name="pImage"></param>
        public unsafe void AddWaterMark(PImage pImage)
        {
            Bitmap bitmap = pImage.GdiImage as Bitmap;
            if (bitmap == null)
            {
                return;
            }
            try
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                byte* ptr = (byte*)(void*)(data.Scan0);
                int len = width * height;
                for (int i = 0; i < len; i++)
                {
                    // Each colour channel goes through TransWaterMark separately, and alpha is
                    // kept.
                    ptr[0] = EffectMath.TransWaterMark(ptr[0]);
                    ptr[1] = EffectMath.TransWaterMark(ptr[1]);
                    ptr[2] = EffectMath.TransWaterMark(ptr[2]);
                    ptr += 4;
                }
                bitmap.UnlockBits(data);
            }
            catch (System.Exception ex)
            {
                PLog.LogErrorFormat("## Uni Log ## Cls:GDIImageEffectEditor Func:{0} Info:{1}", nameof(AddWaterMark), ex);
            }
        }

        /// <summary>
        /// 将指定颜色设置为透明色
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="color"></param>
        /// <param name="format"></param>
        public unsafe void MakeTransparent(PImage pImage, Color32 color, PImageFormat format)
        {
            Bitmap bitmap = pImage.GdiImage as Bitmap;
            if (bitmap == null)
            {
                return;
            }
            try
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                byte* ptr = (byte*)(void*)(data.Scan0);
                int len = width * height;
                // For JPEG sources the summed difference over red, green and blue may be up to 18.
                // With target (200,100,50), a pixel at (205,95,54) differs by 5+5+4 = 14 and
                // becomes transparent.
                if (format == PImageFormat.Jpeg || format == PImageFormat.Jpg)
                {
                    for (int i = 0; i < len; i++)
                    {
                        // Byte operands are promoted to int, so a difference such as 10 - 200 is
                        // -190 before Abs rather than wrapping.
                        if (System.Math.Abs(ptr[2] - color.r) + System.Math.Abs(ptr[1] - color.g) + System.Math.Abs(ptr[0] - color.b) <= 18)
                        {
                            // Only alpha is cleared; the colour bytes stay as they were.
                            ptr[3] = 0;
                        }
                        ptr += 4;
                    }
                }
                else
                {
                    for (int i = 0; i < len; i++)
                    {
                        // Other formats need each channel within 1 of the target, so (201,100,50)
                        // matches (200,100,50) but (202,100,50) does not.
                        if (System.Math.Abs(ptr[2] - color.r) <= 1 && System.Math.Abs(ptr[1] - color.g) <= 1 && System.Math.Abs(ptr[0] - color.b) <= 1)
                        {
                            ptr[3] = 0;
                        }
                        ptr += 4;
                    }
                }
                bitmap.UnlockBits(data);
            }
            catch (System.Exception ex)
            {
                PLog.LogErrorFormat("## Uni Log ## Cls:GDIImageEffectEditor Func:{0} Info:{1}", nameof(MakeTransparent), ex);
            }
        }

        /// <summary>
        /// 透明度变换【通过改变alpha值,实现透明度】
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="transparency"></param>
        public unsafe void TransparentImage(PImage pImage, float transparency)
        {
            Bitmap bitmap = pImage.GdiImage as Bitmap;
            if (bitmap == null)
            {
                return;
            }
            // A transparency of 0 returns early. The CMYK check that follows refuses the change
            // and only logs an error.
            if (transparency == 0)
            {
                return;
            }

            if (GDIImageExtend.IsCMYKColorSpace(bitmap))
            {
                PLog.LogError("暂不支持cmyk设置透明度");
                return;
            }
            try
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                // Clamping to 0..1 and inverting turns transparency into the fraction of alpha
                // kept: 0.3 keeps 0.7, so alpha 200 becomes 140 after truncation. A negative value
                // clamps to 0 and leaves alpha unchanged.
                transparency = Mathf.Clamp01(transparency);
                transparency = 1 - transparency;
                byte* ptr = (byte*)(void*)(data.Scan0);
                int len = width * height;
                for (int i = 0; i < len; i++)
                {
                    ptr[3] = (byte)(transparency * ptr[3]);
                    ptr += 4;
                }
                bitmap.UnlockBits(data);
            }
            catch (System.Exception ex)
            {
                PLog.LogErrorFormat("## Uni Log ## Cls:GDIImageEffectEditor Func:{0} Info:{1}", nameof(TransparentImage), ex);
            }
        }
    }
}
