using System;
using System.IO;
using UnityEngine;

namespace GarreLor
{
    //
    // Only supports true colour .tga without RLE encoding.
    //
    internal static class TGALoader
    {
        /// <summary>
        /// 从文件加载tga图片
        /// </summary>
        public static Texture2D LoadTGA(String fileName)
        {
            // The file stream is disposed after decoding. LoadTGA(Stream) also disposes it through
            // its BinaryReader.
            using (Stream imageStreamSource = File.OpenRead(fileName))
            {
                return LoadTGA(imageStreamSource);
            }
        }

        /// <summary>
        /// 将内存数据转换为流
        /// </summary>
        /// <param name="bytes">内存数据</param>
        public static Stream BytesToStream(byte[] bytes)
        {
            Stream streamSource = new MemoryStream(bytes);
            return streamSource;
        }

        /// <summary>
        /// 从内存加载tga图片
        /// </summary>
        /// <param name="bytes">内存数据</param>
        public static Texture2D LoadTGA(byte[] bytes)
        {

            Stream stream = BytesToStream(bytes);
            // The stream is disposed by LoadTGA(Stream) when its BinaryReader is disposed.
            return LoadTGA(stream);
        }

        public static Texture2D LoadTGA(System.IO.Stream TGAStream)
        {

            using (BinaryReader r = new BinaryReader(TGAStream))
            {
                // Skip some header info we don't care about.
                // Even if we did care, we have to move the stream seek point to the beginning,
                // as the previous method in the workflow left it at the end.
                r.BaseStream.Seek(12, SeekOrigin.Begin);

                // This is read as a signed short, so widths or heights above 32767 come out
                // negative.
                short width = r.ReadInt16();
                short height = r.ReadInt16();
                int bitDepth = r.ReadByte();

                // Skip a byte of header information we don't care about.
                r.BaseStream.Seek(1, SeekOrigin.Current);

                Texture2D tex = new Texture2D(width, height);
                // For example, 256x128 gives 32768 pixels, which needs 131072 data bytes at 32
                // bits. A shorter stream throws EndOfStreamException.
                var pulledColors = new Color32[width * height];
                
                if (bitDepth == 32)
                {
                    for (int i = 0; i < width * height; i++)
                    {
                        byte red = r.ReadByte();
                        byte green = r.ReadByte();
                        byte blue = r.ReadByte();
                        byte alpha = r.ReadByte();

                        // Pixel bytes are stored in B,G,R,A order, so the first byte read goes to
                        // Color32's blue channel and the third to red.
                        pulledColors[i] = new Color32(blue, green, red, alpha);
                    }
                }
                else if (bitDepth == 24)
                {
                    for (int i = 0; i < width * height; i++)
                    {
                        byte red = r.ReadByte();
                        byte green = r.ReadByte();
                        byte blue = r.ReadByte();

                        // 24-bit pixels have no alpha, so they are made fully opaque.
                        pulledColors[i] = new Color32(blue, green, red, 255);
                    }
                }
                else
                {
                    // The image type byte is never checked. Any depth other than 24 or 32 throws
                    // here.
                    throw new Exception("TGA texture had non 32/24 bit depth.");
                }

                // Pixels are written in file order starting at the bottom row. The descriptor's
                // origin flag is skipped, so top-left-origin files come out flipped.
                tex.SetPixels32(pulledColors);
                tex.Apply();

                return tex;
            }

        }

    }
}
