/*
 * Protobuf contract PPTShellSync that carries a required pair of strings, key at field 1 and value
 * at field 2. Undeclared fields are kept in extension storage, so they survive a read followed by
 * a write.
 */
using System;
using ProtoBuf;

namespace PriviZo.TcpModule.PPTShellSyncModule
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "PPTShellSync")]
    public class  PPTShellSync : ProtoBuf.IExtensible
    {
        private string _key;
        private string _value;

        public PPTShellSync()
        {
        }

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

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = "value", DataFormat = ProtoBuf.DataFormat.Default)]
        public string value
        {
            set
            {
                // Inside this setter, value is the implicit setter parameter, not the property of
                // the same name, so _value receives the incoming string.
                _value = value;
            }
            get
            {
                return this._value;
            }
        }

        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
