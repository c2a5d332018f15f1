/*
 * Defines the protobuf-net message that wraps a payload for transfer. It holds the raw bytes plus
 * fields saying whether they are protobuf data, their type, the split packet count and index, a
 * CRC of the assembled data and a creation timestamp. Each property is backed by a private field
 * and carries a fixed wire tag from 1 to 7. Peers stay compatible only while those numbers and
 * types are unchanged.
 */
using System;

using ProtoBuf;

namespace PriviZo.TcpModule
{
	[Serializable, ProtoContract(Name = @"TransferData")]
    
	public class TransferData : IExtensible
    {
        private byte[] _Data = default(byte[]);

		/// <summary>
		/// Tag 1 is written as length-prefixed bytes, and a null array is left out of the output.
		/// </summary>
		[ProtoMember(1, IsRequired = false, Name = @"_Data", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
		public byte[] Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        private uint _IsProtoData = new uint();

		/// <summary>
		/// TwosComplement writes the uint as a plain varint, with no zigzag step.
		/// </summary>
		[ProtoMember(2, IsRequired = false, Name = @"IsProtoData", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
		public uint IsProtoData
        {
            get { return _IsProtoData; }
            set { _IsProtoData = value; }
        }

        private uint _ProtoDataType = new uint();

		[ProtoMember(3, IsRequired = false, Name = @"ProtoDataType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
		public uint ProtoDataType
        {
            get { return _ProtoDataType; }
            set { _ProtoDataType = value; }
        }

		/// <summary>
		/// The initializer matches DefaultValue of 1, so a count of 1 is not written and a reader
		/// still gets 1 back from the initializer; a count of 0 differs from the default and is
		/// sent.
		/// </summary>
		private uint _PacketCount = 1u;
        /// <summary>
        /// //总包数
        /// </summary>
        /// <returns></returns>
		[ProtoMember(4, IsRequired = false, Name = @"PacketCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue((uint)1)]
		public uint PacketCount
        {
            get { return _PacketCount; }
            set { _PacketCount = value; }
        }

		/// <summary>
		/// The same rule as PacketCount applies: an index of 1 is left off the wire and restored by
		/// this initializer.
		/// </summary>
		private uint _PacketIndex = 1u;
        /// <summary>
        /// //大包序号
        /// </summary>
        /// <returns></returns>
		[ProtoMember(5, IsRequired = false, Name = @"PacketIndex", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue((uint)1)]
		public uint PacketIndex
        {
            get { return _PacketIndex; }
            set { _PacketIndex = value; }
        }

		private ulong _DataCRC = ulong.MinValue;
        /// <summary>
        /// //组装包的CRC值
        /// </summary>
        /// <returns></returns>
		[ProtoMember(6, IsRequired = false, Name = @"DataCRC", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(ulong))]
		public ulong DataCRC
        {
            get { return _DataCRC; }
            set { _DataCRC = value; }
        }
		
		private ulong _TimeStamp = ulong.MinValue;
        /// <summary>
        /// //组装包的创建时间。用于超时机制检测中  对于没有相应的的包能够抛弃。
        /// </summary>
        /// <returns></returns>
		[ProtoMember(7, IsRequired = false, Name = @"TimeStamp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(ulong))]
		public ulong TimeStamp
        {
            get { return _TimeStamp; }
            set { _TimeStamp = value; }
        }

        public TransferData()
        {
        }
        
        /// <summary>
        /// Holds fields read from the wire that match no known tag, so protobuf-net can write them
        /// back when the object is serialized again. It is created lazily only when createIfMissing
        /// is true.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
