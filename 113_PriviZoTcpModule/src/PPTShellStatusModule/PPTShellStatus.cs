/*
 * Protobuf contract PPTShellStatus with the same shape as ControllerStatus: one required uint
 * StatusCode at field 1, written as a varint, plus extension storage for undeclared fields.
 */
using System;
using ProtoBuf;

namespace PriviZo.TcpModule.PPTShellStatusModule
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "PPTShellStatus")]
    public class  PPTShellStatus : ProtoBuf.IExtensible
    {
        private uint _StatusCode;

        public PPTShellStatus()
        {
        }

        /// <summary>
        /// Because the field is required, a StatusCode of 0 is still serialized rather than left
        /// out.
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
