/*
 * Static helpers for slicing, searching, appending and bit-setting on byte arrays and ints, with
 * no shared state. GetBytes, AddBytes and ApendBytes answer bad arguments with null, and
 * GetByteIndex answers them with -1, rather than throwing.
 */
using System;

namespace PriviZo.MobileControl
{
    /// <summary>
    /// 比特功能
    /// </summary>
    public class BitHelper
    {
        /// <summary>
        /// 截取startIndex到endIndex之间的字节
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="srcData"></param>
        /// <returns></returns>
        public static byte[] GetBytes(int startIndex, int endIndex, byte[] srcData)
        {
            byte[] data = null;
            if (srcData == null || startIndex < 0)
                return data;
            // The range is half-open, so endIndex itself is excluded: (2, 5) asks for indexes 2, 3
            // and 4.
            int byteCount = endIndex - startIndex;
            if (byteCount <= 0)
                return data;
            data = new byte[byteCount];
            for (int i = 0, j = startIndex; j < startIndex + byteCount; ++j)
            {
                // Reading past the source stops early and the rest of the result stays zero:
                // GetBytes(2, 5, a four-byte array) copies indexes 2 and 3 and returns three
                // bytes, the last of them 0.
                if (j >= srcData.Length)
                    break;
                data[i] = srcData[j];
                ++i;
            }
            return data;
        }

        /// <summary>
        /// 查询byte[]中某个byte的数组下标
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="b"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int GetByteIndex(int startIndex, byte b, byte[] data)
        {
            int index = -1;
            if (data == null)
                return index;

            // A startIndex equal to data.Length passes this check, runs no loop iterations and
            // returns -1.
            if (startIndex > data.Length || startIndex < 0)
                return index;
            for (int i = startIndex; i < data.Length; ++i)
            {
                if (data[i] == b)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// 填充byte
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="srcData"></param>
        /// <param name="dstData"></param>
        public static byte[] CopyBytes(int startIndex, int endIndex, byte[] srcData, byte[] dstData)
        {
            if (srcData == null || dstData == null)
                return dstData;
            byte[] data = new byte[dstData.Length];
            // data now refers to dstData itself, so the loop below writes into the caller's array,
            // and that same array is returned.
            data = dstData;
            int byteCount = endIndex - startIndex;
            if (byteCount <= 0)
                return data;
            // srcData is read from index 0 while dstData is written from startIndex, so
            // srcData[0..byteCount) lands at dstData[startIndex..endIndex); there are no bounds
            // checks, and an index past either array throws IndexOutOfRangeException.
            for (int i = 0, j = startIndex; j < startIndex + byteCount; ++j, ++i)
            {
                data[j] = srcData[i];
            }

            return data;
        }

        /// <summary>
        /// 设置索引位对应的值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int SetBitValue(int value, ushort index, bool bitValue = true)
        {
            // Example: value 5 (binary 101) with index 1 gives flag 2, so setting returns 7 and
            // clearing returns 5 unchanged; clearing index 0 returns 4.
            var flag = 1 << index;
            return bitValue ? (value | flag) : (value & ~flag);
        }

        /// <summary>
        /// 扩充count个b
        /// </summary>
        /// <param name="srcData"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static byte[] AddBytes(byte[] srcData, int count, byte b)
        {
            byte[] data = null;
            // A count of zero or less returns null, not a copy of srcData.
            if (srcData == null || count <= 0)
                return data;
            data = new byte[srcData.Length + count];
            Array.Copy(srcData, data, srcData.Length);
            for (int i = srcData.Length; i < data.Length; ++i)
            {
                data[i] = b;
            }

            return data;
        }

        /// <summary>
        /// 拼接字节
        /// </summary>
        /// <param name="srcData"></param>
        /// <param name="appendData"></param>
        /// <returns></returns>
        public static byte[] ApendBytes(byte[] srcData, byte[] appendData, int len)
        {
            byte[] data = null;

            if (srcData == null || appendData == null)
                return data;

            // len, not appendData.Length, decides how many bytes are appended; len must lie
            // between 0 and appendData.Length, because a larger len runs past appendData and
            // throws.
            data = new byte[len + srcData.Length];
            Array.Copy(srcData, data, srcData.Length);
            int j = 0;
            for (int i = srcData.Length; i < len + srcData.Length; ++i, ++j)
            {
                data[i] = appendData[j];
            }

            return data;
        }
    }
}
