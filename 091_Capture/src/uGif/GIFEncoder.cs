/*
 * Encodes frames as a looping GIF89a byte array in memory. Encode writes the header, a fixed
 * colour-cube palette and the loop extension once. For each frame it flips the rows, maps every
 * pixel to its nearest palette index and passes the index array to Compress. It then splits the
 * LZW output into length-prefixed sub-blocks. Every frame must hold width*height pixels.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Capture.uGif
{
    /// <summary>
    /// Writes frames (Unity's bottom-up pixel rows) as a looping GIF89a: one 6x6x6 colour cube palette, LZW-coded frames.
    /// </summary>
    public static class GIFEncoder
    {
        public static byte[] Encode(List<Color32[]> frames, int width, int height, int delayHundredths)
        {
            MemoryStream s = new MemoryStream();
            BinaryWriter w = new BinaryWriter(s);
            w.Write("GIF89a".ToCharArray());
            w.Write((ushort)width);
            w.Write((ushort)height);
            // This packed field declares a 256-entry global colour table; the background index and
            // aspect ratio are 0.
            w.Write(new byte[] { 0xF7, 0, 0 });
            for (int i = 0; i < 256; i++)
            {
                // Index c holds red c/36, green c/6%6 and blue c%6, each in steps of 51, so 215 is
                // white; indices 216 to 255 are black padding.
                int c = i < 216 ? i : 0;
                w.Write(new byte[] { (byte)(c / 36 * 51), (byte)(c / 6 % 6 * 51), (byte)(c % 6 * 51) });
            }
            w.Write(new byte[] { 0x21, 0xFF, 11 });
            w.Write("NETSCAPE2.0".ToCharArray());
            // A 3-byte sub-block with loop count 0, meaning loop forever, then the block
            // terminator.
            w.Write(new byte[] { 3, 1, 0, 0, 0 });
            foreach (Color32[] pixels in frames)
            {
                w.Write(new byte[] { 0x21, 0xF9, 4, 0 });
                w.Write((ushort)delayHundredths);
                w.Write(new byte[] { 0, 0, 0x2C, 0, 0, 0, 0 });
                w.Write((ushort)width);
                w.Write((ushort)height);
                w.Write((byte)0);
                byte[] indices = new byte[width * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Unity's row 0 is the bottom and GIF's is the top, so output row y reads
                        // source row height-1-y.
                        Color32 p = pixels[(height - 1 - y) * width + x];
                        // (v+25)/51 rounds each channel to its nearest step 0..5: r=200, g=10,
                        // b=130 gives 4, 0 and 3, so the index is 4*36+0+3 = 147.
                        indices[y * width + x] = (byte)((p.r + 25) / 51 * 36 + (p.g + 25) / 51 * 6 + (p.b + 25) / 51);
                    }
                }
                // LZW minimum code size 8, which matches Compress's clear code 256 and end code
                // 257.
                w.Write((byte)8);
                byte[] data = Compress(indices);
                // Sub-blocks hold at most 255 bytes, so 600 bytes go out as 255, 255 and 90.
                for (int i = 0; i < data.Length; i += 255)
                {
                    int n = Mathf.Min(255, data.Length - i);
                    w.Write((byte)n);
                    w.Write(data, i, n);
                }
                w.Write((byte)0);
            }
            w.Write((byte)0x3B);
            return s.ToArray();
        }

        // Variable-length LZW with 8-bit symbols: clear 256, end 257, codes up to 12 bits, a clear when the table is full.
        private static byte[] Compress(byte[] indices)
        {
            MemoryStream output = new MemoryStream();
            // Each key packs the current prefix code (below 4096) with the next byte as
            // prefix<<8|byte; the value is the code assigned to that string.
            Dictionary<int, int> table = new Dictionary<int, int>();
            int codeSize = 9;
            int next = 258;
            int bits = 0;
            int bitCount = 0;
            System.Action<int> emit = code =>
            {
                // Codes are packed least significant bit first, and whole bytes are written as
                // soon as eight bits are ready.
                bits |= code << bitCount;
                bitCount += codeSize;
                while (bitCount >= 8)
                {
                    output.WriteByte((byte)bits);
                    bits >>= 8;
                    bitCount -= 8;
                }
                // Once next passes the largest value codeSize bits can hold, later codes are one
                // bit wider, up to 12.
                if (next > (1 << codeSize) - 1 && codeSize < 12)
                {
                    codeSize++;
                }
            };
            emit(256);
            // Empty input still codes a single index 0 between the clear and end codes.
            int prefix = indices.Length > 0 ? indices[0] : 0;
            for (int i = 1; i < indices.Length; i++)
            {
                int key = prefix << 8 | indices[i];
                int found;
                if (table.TryGetValue(key, out found))
                {
                    prefix = found;
                    continue;
                }
                emit(prefix);
                if (next < 4096)
                {
                    table[key] = next++;
                }
                else
                {
                    // At 4096 entries the table is full; the clear code, sent at the current
                    // width, makes the decoder reset along with it.
                    emit(256);
                    table.Clear();
                    next = 258;
                    codeSize = 9;
                }
                prefix = indices[i];
            }
            emit(prefix);
            emit(257);
            // Flushes the last partial byte.
            if (bitCount > 0)
            {
                output.WriteByte((byte)bits);
            }
            return output.ToArray();
        }
    }
}
