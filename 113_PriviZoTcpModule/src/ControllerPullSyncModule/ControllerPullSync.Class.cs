/*
 * Protobuf contract named ControllerPullSync that carries one required string key. protobuf-net
 * reads and writes it, and any fields it does not declare are kept through IExtensible.
 */
using System;
using ProtoBuf;


namespace PriviZo.TcpModule.ControllerPullSyncModule
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "ControllerPullSync")]
    public class  ControllerPullSync : ProtoBuf.IExtensible
    {
        private string _key;

        public ControllerPullSync()
        {
        }

        /// <summary>
        /// Field number 1 is the key's identity on the wire, so peers using this contract depend on
        /// it staying 1.
        /// </summary>
        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = "key", DataFormat = ProtoBuf.DataFormat.Default)]
        public string key
        {
            set
            {
                _key = value;
            }
            get
            {
                return this._key;
            }
        } 
        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
