/*
 * Decodes encoded image bytes through the native library wrapped by IlInterop into an uncompressed
 * RGBA32 Unity texture, then compresses it. Returns false when loading fails or anything throws.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    internal static class IlLoader
    {
        static public bool LoadTexture2DFromByteArray(byte[] bytes, int length, out Texture2D texture2D)
        {
            texture2D = null;
            bool toret = false;
            try
            {
                IlInterop.ilInit();
                // A lower-left origin makes the rows bottom-up, which is the row order
                // LoadRawTextureData expects.
                IlInterop.ilEnable(IlInterop.IL_ORIGIN_SET);
                IlInterop.ilOriginFunc(IlInterop.IL_ORIGIN_LOWER_LEFT);

                int imgId;//创建一个图像
                imgId = IlInterop.ilGenImage();//产生一个图像ID

                IlInterop.ilBindImage(imgId);//激活一个图像

                if (true == IlInterop.ilLoadL(IlInterop.IL_TYPE_UNKNOWN, bytes, length))//加载图像
                {
                    // Converting to RGBA with one byte per channel makes the native buffer exactly
                    // width * height * 4 bytes, the size copied below.
                    IlInterop.ilConvertImage(IlInterop.IL_RGBA, IlInterop.IL_UNSIGNED_BYTE);

                    int width = IlInterop.ilGetInteger(IlInterop.IL_IMAGE_WIDTH);
                    int height = IlInterop.ilGetInteger(IlInterop.IL_IMAGE_HEIGHT);

                    int length2 = width * height * 4;
                    IntPtr ptr = IlInterop.ilGetData();

                    byte[] btTmp = new byte[length2];
                    Marshal.Copy(ptr, btTmp, 0, length2);

                    texture2D = new Texture2D(width, height, TextureFormat.RGBA32, false);
                    texture2D.LoadRawTextureData(btTmp);
                    texture2D.Compress(true);
                    texture2D.Apply();
                    toret = true;
                }

                // The native image is deleted whether or not the load succeeded. An exception
                // skips this call, and the catch below swallows every exception.
                IlInterop.ilDeleteImages(1, ref imgId); ;
            }
            catch
            {

            }
            return toret;
        }
    }
}
