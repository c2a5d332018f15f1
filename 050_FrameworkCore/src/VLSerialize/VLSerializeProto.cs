/*
 * Serializer reporting PROTO; all other members come from VLSerializeBase's defaults.
 */
namespace FrameworkCore.VLSerialize
{
    class VLSerializeProto : VLSerializeBase
    {

        public override VLSerializeType GetSerializeType()
        {
            return VLSerializeType.PROTO;
        }
    }
}
