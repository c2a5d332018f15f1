/*
 * Default serializer that subclasses override selectively. The object conversions return default
 * values or do nothing. The file, string and parse methods throw NotImplementedException, so a
 * subclass that overrides only GetSerializeType, as the XML and PROTO ones do, throws on those
 * calls.
 */
namespace FrameworkCore.VLSerialize
{
    class VLSerializeBase : IVLSerialize
    {

        public virtual VLSerializeType GetSerializeType()
        {
            return VLSerializeType.NONE;
        }

        public virtual T DataToObject<T>(object data)
        {
            return default(T);
        }

        public virtual void DataToObjectOverWrite(object obj, object data)
        {

        }

        public virtual object Object2Data(object tObject)
        {
            return null;
        }

        public virtual IVLSerializeNode File2Data(string strFilePath)
        {
            throw new System.NotImplementedException();
        }

        public virtual bool Data2File(IVLSerializeNode pSerializeData, string strFilePath)
        {
            throw new System.NotImplementedException();
        }

        public virtual IVLSerializeNode String2Data(string strContent)
        {
            throw new System.NotImplementedException();
        }

        public virtual T ParseString2Object<T>(string strContext)
        {
            throw new System.NotImplementedException();
        }

        public virtual object ParseStringOverwrite(string strContext, object pOverWrite)
        {
            throw new System.NotImplementedException();
        }

        public virtual string ParseObject2String(object objContext)
        {
            throw new System.NotImplementedException();
        }
    }
}
