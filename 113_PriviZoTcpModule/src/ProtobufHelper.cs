/*
 * Converts protobuf-net messages to and from byte arrays and reads the length header of a received
 * packet. Serialize and DeSerialize work for any contract type, such as TransferData, and keep no
 * state between calls. GetProtobufLen turns a four-byte header, taken through BitHelper.GetBytes,
 * into a host-order integer.
 */
using PriviZo.MobileControl;
using System;
using System.IO;
using System.Net;
using UnityEngine;

namespace PriviZo.TcpModule 
{
    public class ProtobufHelper
    {
        /// <summary>
        /// 数据转数组（序列化）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static byte[] Serialize<T>(T t)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize<T>(ms, t);
                byte[] data = new byte[ms.Length];
                // The serializer leaves the position at the end of the stream, so it must be
                // rewound before Read; otherwise no bytes are copied and data stays all zeros.
                ms.Position = 0;
                ms.Read(data, 0, data.Length);
                return data;
            }
        }

        /// <summary>
        /// 数组转数据（反序列化）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="content"></param>
        /// <returns></returns>
        public static T DeSerialize<T>(byte[] content)
        {
            // The stream reads straight from content, and a null array throws on content.Length
            // before any parsing starts.
            using (MemoryStream ms = new MemoryStream(content, 0, content.Length))
            {
                T value = ProtoBuf.Serializer.Deserialize<T>(ms);

                ms.Flush();

                ms.Close();

                return value;
            }
        }

        /// <summary>
        /// 获取协议包的长度
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int GetProtobufLen(byte[] data)
        {
            int len = 0;
            // A result of 0 means no usable header: the input is null or has fewer than four
            // bytes.
            if (data == null || data.Length < 4)
            {
                return len;
            }

            Debug.Log(string.Format("## Uni Output Alex ## cls;ProtobufHelper func:GetProtobufLen head bytes : {0} {1} {2} {3} !! ",
                data[0], data[1], data[2], data[3]));

            byte[] tmp = BitHelper.GetBytes(0, 4, data);

            len = BitConverter.ToInt32(tmp, 0);

            // BitConverter reads in host order, and this swaps the bytes on little-endian hosts.
            // If tmp holds 00 00 01 00, the value is 65536 before this line and 256 after it.
            len = IPAddress.NetworkToHostOrder(len);

            return len;
        }

    }

} // PriviZo.TcpModule 
