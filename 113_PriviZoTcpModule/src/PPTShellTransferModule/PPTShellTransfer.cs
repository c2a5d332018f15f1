/*
 * Two protobuf contracts for a transfer exchange. PPTShellTransfer carries a required Encrypt
 * value, an optional byte payload and an optional event id, and PPTShellTransferAck answers with a
 * required error code and an optional timeout message. Both keep fields they do not declare
 * through IExtensible, so a message that is read and written again keeps what its peer added. The
 * field numbers are the wire identity and must stay fixed.
 */
using System;
using ProtoBuf;

namespace PriviZo.TcpModule.PPTShellTransferModule
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "PPTShellTransfer")]
    public class  PPTShellTransfer : ProtoBuf.IExtensible
    {
        private uint _Encrypt;
        /// <summary>
        /// Data starts as null, which matches its declared default, so a message built without a
        /// payload leaves out field 2.
        /// </summary>
        private byte[] _Data = null;
        /// <summary>
        /// EventId starts at 0, which matches its declared default, so it is left off the wire
        /// unless it is set to another value.
        /// </summary>
        private uint _EventId = 0;

        public PPTShellTransfer()
        {
        }

        /// <summary>
        /// Required, so Encrypt is always written, including when its value is 0.
        /// </summary>
        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = "Encrypt", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint Encrypt
        {
            set
            {
                _Encrypt = value;
            }
            get
            {
                return this._Encrypt;
            }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = false, Name = "Data", DataFormat = ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public byte[] Data
        {
            set
            {
                _Data = value;
            }
            get
            {
                return this._Data;
            }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = false, Name = "EventId", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue( 0L )]
        public uint EventId
        {
            set
            {
                _EventId = value;
            }
            get
            {
                return this._EventId;
            }
        }

        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "PPTShellTransferAck")]
    public class PPTShellTransferAck : ProtoBuf.IExtensible
    {
        private uint _ErrorCode;
        /// <summary>
        /// This starting value matches the DefaultValue attribute, so an ack whose message is never
        /// set leaves out field 2.
        /// </summary>
        private string _TimeOutOfAckMessage = "";

        public PPTShellTransferAck()
        {
        }

        /// <summary>
        /// Required, so an ErrorCode of 0 is still sent.
        /// </summary>
        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = "ErrorCode", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint ErrorCode
        {
            set
            {
                _ErrorCode = value;
            }
            get
            {
                return this._ErrorCode;
            }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = false, Name = "TimeOutOfAckMessage", DataFormat = ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string TimeOutOfAckMessage
        {
            set
            {
                _TimeOutOfAckMessage = value;
            }
            get
            {
                return this._TimeOutOfAckMessage;
            }
        }

        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
