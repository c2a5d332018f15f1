/*
 * Converts CMYK bitmaps into 32-bit ARGB bitmaps one pixel at a time, using the ICC profile
 * embedded in the image as the source profile of a ColorTransformHelper. Non-bitmap images, RGB
 * images and any image whose conversion throws come back unchanged. On success a new image is
 * returned, and the input is disposed when dispose is true.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using UnityEngine;

namespace PriviZo.PPTParseRender
{
    //使用GDI实现颜色空间转换
    internal class GDIImageColorConverter : IColorSpaceHandler
    {
        //颜色空间转换
        public PImage CMYK2RGB(PImage pImage, bool dispose = true)
        {

            if (pImage == null || !pImage.IsBitmap)
            {
                return pImage;
            }

            if (GetColorSpace(pImage) != ColorSpaceType.CMYK)
            {
                return pImage;
            }
            try
            {
                Bitmap source = pImage.GdiImage as Bitmap;
                int width = source.Width;
                int height = source.Height;
                Rectangle rect = new Rectangle(0, 0, width, height);


                Bitmap destImage = new Bitmap(width, height);

                BitmapData destData = destImage.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

                // The value bytes of property item 34675 become the profile data for Init. If the
                // image lacks this item, GetPropertyItem throws and the catch returns the original
                // image.
                PropertyItem item = source.GetPropertyItem(34675);
                byte[] profileBuffer = item.Value;

                ColorTransformHelper iccCMM = new ColorTransformHelper();
                iccCMM.Init(profileBuffer);
                BitmapData sourceData = source.LockBits(rect, ImageLockMode.ReadOnly, source.PixelFormat);
                unsafe
                {
                    byte* pdest1 = (byte*)destData.Scan0;
                    byte* psrc1 = (byte*)sourceData.Scan0;
                    MCMYKColor cmykColor = new MCMYKColor();
                    // Walks width*height pixels, advancing both pointers four bytes per pixel.
                    for (int i = 0, length = width * height; i < length; i++)
                    {
                        byte cValue = *psrc1;  // C
                        byte mValue = *(psrc1 + 1);  // M
                        byte yValue = *(psrc1 + 2);  // Y
                        byte kValue = *(psrc1 + 3);  // K
                        psrc1 += 4;

                        // Multiplying by 257 widens 8-bit values to the 16-bit range exactly: 0
                        // becomes 0, 128 becomes 32896 and 255 becomes 65535.
                        cmykColor.cyan = (ushort)(cValue * 257);
                        cmykColor.magenta = (ushort)(mValue * 257);
                        cmykColor.yellow = (ushort)(yValue * 257);
                        cmykColor.black = (ushort)(kValue * 257);
                        MRGBColor rgb;  // RGB  
                        iccCMM.TranslateColor(cmykColor, out rgb);



                        // Dividing by 257 reverses the widening, so 32896 becomes 128. Output
                        // bytes are written in B, G, R, A order with alpha fixed at 255, fully
                        // opaque.
                        byte red = (byte)(rgb.red / 257);
                        byte green = (byte)(rgb.green / 257);
                        byte blue = (byte)(rgb.blue / 257);
                        *pdest1 = blue;
                        *(pdest1 + 1) = green;
                        *(pdest1 + 2) = red;
                        *(pdest1 + 3) = 255;
                        pdest1 += 4;

                    }
                }
                source.UnlockBits(sourceData);
                destImage.UnlockBits(destData);
                if (dispose)
                {
                    pImage.Dispose();
                }
                // The source bitmap is disposed before the new image is wrapped, but only when
                // dispose is true.
                return PImage.FromGDIImage(destImage);
            }
            catch (Exception ex)
            {
                PLog.LogErrorFormat("## Uni Log ## Cls:ImageEditHandler Func:CMYKToRGB Info:{0}",ex);
                return pImage;
            }

        }

        public ColorSpaceType GetColorSpace(PImage pImage)
        {
            Image img = pImage.GdiImage;
            return img.IsCMYKColorSpace() ? ColorSpaceType.CMYK : ColorSpaceType.RGB;
        }
    }
}
