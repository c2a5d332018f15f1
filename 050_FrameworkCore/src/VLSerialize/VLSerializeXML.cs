namespace FrameworkCore.VLSerialize
{
    /// <summary>
    /// Reports XML only; every conversion falls back to the VLSerializeBase defaults.
    /// </summary>
    class VLSerializeXML : VLSerializeBase
    {
        public override VLSerializeType GetSerializeType()
        {
            return VLSerializeType.XML;
        }
    }
}
