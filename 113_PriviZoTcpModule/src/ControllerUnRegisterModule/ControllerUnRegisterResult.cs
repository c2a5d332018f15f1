/*
 * Protobuf contract ControllerUnRegisterResult holding one required unsigned result code, which
 * protobuf-net serializes as field number 1.
 */
using System;
using ProtoBuf;

namespace PriviZo.TcpModule.ControllerUnRegisterModule
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "ControllerUnRegisterResult")]
    public class  ControllerUnRegisterResult : ProtoBuf.IExtensible
    {
        private uint _ResultCode;

        public ControllerUnRegisterResult()
        {
        }

        /// <summary>
        /// IsRequired makes protobuf-net write the field even when the code is 0, so a zero result
        /// still appears on the wire.
        /// </summary>
        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = "ResultCode", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint ResultCode
        {
            set
            {
                _ResultCode = value;
            }
            get
            {
                return this._ResultCode;
            }
        }
     
        private IExtension extensionObject;

        /// <summary>
        /// When createIfMissing is true the extension store is created on first use; it holds
        /// fields this contract does not declare.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
