/*
 * Converts between raw bytes and one protocol package. The layout that Serialize writes is a
 * 4-byte total length, a 4-byte first order, a 4-byte second order, an optional 4-byte third
 * order, then OrderExData and the JSON bytes. All integers are in BitConverter's machine byte
 * order. Parse reads the same fields back and marks the package invalid instead of throwing on a
 * bad size.
 */
using PriviZo.MobileControl;
using System;
using System.Text;

using UnityEngine;

namespace PriviZo.TcpModule
{   
    public class UniTcpPackage
    {
        
        /// <summary>
        /// Total byte count read from the first four bytes, which UniTcpPackageManager compares
        /// with the bytes received.
        /// </summary>
        public int PackageSize = 0;
        public int FirstOrder = 0;
        public int SecondOrder = 0;
        public int ThirdOrder = 0;
        public byte[] OrderExData = null;
        public byte[] JsonData = null;
        public byte[] Data = null;
        /// <summary>
        /// Parse sets this false when the size bytes pass CheckNewVersion or the size is out of
        /// range, and the later fields are then left unset.
        /// </summary>
        public bool isPackageValid = true; // 用户回传包反序列化序列化的状态

        public void Parse(byte[] data, int msgLen)
        {
            byte[] packageSizeBuffer = BitHelper.GetBytes(0, 4, data);
           
            if(SocketHelper.CheckNewVersion(packageSizeBuffer))
            {
                isPackageValid = false;
                return;
            }

            PackageSize = BitConverter.ToInt32(packageSizeBuffer, 0);
            // Negative sizes and sizes above 8192 are rejected.
            if(PackageSize < 0 || PackageSize > 8192)
            {
                isPackageValid = false;
                return;
            }

            byte[] firstOrder = BitHelper.GetBytes(4, 8, data);
            FirstOrder = BitConverter.ToInt32(firstOrder, 0);
            byte[] secondOrder = BitHelper.GetBytes(8, 12, data);
            SecondOrder = BitConverter.ToInt32(secondOrder, 0);

            // index marks where the JSON bytes begin. The third order is read only when that is at
            // least 16, so a 12-byte head leaves ThirdOrder at 0.
            int index = BitHelper.GetByteIndex(12, 123, data);

            if(index >= 16)
            {
                byte[] thirdOrder = BitHelper.GetBytes(12, 16, data);
                ThirdOrder = BitConverter.ToInt32(thirdOrder, 0);                
            }
            
            Debug.Log($"## Uni ## {FirstOrder} {SecondOrder} {ThirdOrder}  ");
            int jsonLength = JsonHelper.GetJsonLength(index, data);            
            OrderExData = BitHelper.GetBytes(16, index, data);
            JsonData = BitHelper.GetBytes(index, jsonLength + 1, data);
            // Binary data stops at the smaller of the bytes received and the stated size. Example:
            // msgLen 100 with PackageSize 80 ends Data at 80, which leaves the next package's
            // bytes out.
            int binaryLength = msgLen < PackageSize ? msgLen : PackageSize;
            Data = BitHelper.GetBytes(jsonLength + 2, binaryLength, data);
        }

        public byte[] Serialize()
        {
            byte[] FirstOrderByte = System.BitConverter.GetBytes(FirstOrder);            
            byte[] SecondOrderByte = System.BitConverter.GetBytes(SecondOrder);            
            byte[] ThirdOrderByte = System.BitConverter.GetBytes(ThirdOrder);

            // 1. 组建数据包
            int jsonLen = JsonData == null ? 0 : JsonData.Length;
            int orderExDataLen = OrderExData == null ? 0 : OrderExData.Length;
            int firstLen = FirstOrderByte.Length;
            int secondLen = SecondOrderByte.Length;
            // When ThirdOrder is 0, its field is left out and the head is 12 bytes instead of 16.
            int thirdLen = ThirdOrder == 0 ? 0 : 4;
            int headLen = firstLen + secondLen + thirdLen + 4;
            

            // Example: ThirdOrder 1, 4 bytes of OrderExData and 50 of JSON give a headLen of 16
            // and a totalLen of 70. totalLen is also written as the first field.
            int totalLen = headLen + jsonLen + orderExDataLen;
            byte[] sData = new byte[totalLen];

            byte[] allLen = System.BitConverter.GetBytes(totalLen);
            // package data
            // total length 4 bytes
            sData = BitHelper.CopyBytes(0, 4, allLen, sData);
            sData = BitHelper.CopyBytes(4, 8, FirstOrderByte, sData);
            sData = BitHelper.CopyBytes(8, 12, SecondOrderByte, sData);
            // With a 12-byte head this range is empty, so no third-order bytes are written.
            sData = BitHelper.CopyBytes(12, headLen, ThirdOrderByte, sData);
            
            // OrderExData, when present, goes before the JSON. Without it, the JSON follows the
            // head directly, except when totalLen is 16, a bare head with no payload.
            if(orderExDataLen != 0)
            {
                sData = BitHelper.CopyBytes(headLen, headLen + orderExDataLen, OrderExData, sData);
                sData = BitHelper.CopyBytes(headLen + orderExDataLen, totalLen, JsonData, sData);
            }else if(totalLen != 16)
            {
                sData = BitHelper.CopyBytes(headLen, totalLen, JsonData, sData);
            }            
            return sData;
        }

               
    }
}
