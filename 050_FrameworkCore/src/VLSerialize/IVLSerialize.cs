namespace FrameworkCore.VLSerialize
{
    /// <summary>
    /// A serializer of one form: objects to and from data, and data to and from files and text.
    /// </summary>
    public interface IVLSerialize
    {
        VLSerializeType GetSerializeType();

        T DataToObject<T>(object data);

        void DataToObjectOverWrite(object obj, object data);

        object Object2Data(object tObject);

        IVLSerializeNode File2Data(string strFilePath);

        bool Data2File(IVLSerializeNode pSerializeData, string strFilePath);

        IVLSerializeNode String2Data(string strContent);
    }
}
