/*
 * Protobuf contract ControllerStatus with one required unsigned status code. Fields read from the
 * wire that it does not declare go into an extension object, so they survive a read followed by a
 * write.
 */
using System;
using ProtoBuf;

namespace PriviZo.TcpModule.ControllerStatusModule
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "ControllerStatus")]
    public class ControllerStatus : ProtoBuf.IExtensible
    {
        private uint _StatusCode;

        public ControllerStatus()
        {
        }

        /// <summary>
        /// TwosComplement on a uint gives a plain varint, so small codes take one byte; a
        /// StatusCode of 5 is written as the single value byte 0x05 after the field key.
        /// </summary>
        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = "StatusCode", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint StatusCode
        {
            set
            {
                _StatusCode = value;
            }
            get
            {
                return this._StatusCode;
            }
        }
     
        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
