using System.Collections.Generic;

namespace FrameworkCore.VLSerialize
{
    /// <summary>
    /// One node of serialised data: values by key, arrays of objects by key, and the node's own value.
    /// </summary>
    public interface IVLSerializeNode
    {
        object GetValue();

        T GetValue<T>(string keyValue);

        List<T> GetValueArray<T>(string strKeyValue, params string[] jdFieldNames);

        bool AddValue<T>(string strKeyValue, T objValue);

        bool AddValueArray<T>(string strKeyValue, T objValue, params string[] jdFieldNames);
    }
}
