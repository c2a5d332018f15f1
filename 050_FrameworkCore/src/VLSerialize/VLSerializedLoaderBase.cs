/*
 * Base loader that forwards serialization to a JSON serializer created in its constructor. Each
 * virtual method passes its arguments through unchanged. With the JSON serializer, the serialized
 * form is therefore a JSON string, and DeSerialize and DeSerializeOverWrite expect one.
 */
namespace FrameworkCore.VLSerialize
{
    /// <summary>
    ///     序列化、反序列化加载器基类
    /// </summary>
    public class VLSerializedLoaderBase
    {
        /// <summary>
        ///     序列化协议
        /// </summary>
        protected IVLSerialize m_pVLSerialize;

        public VLSerializedLoaderBase()
        {
            // Always JSON here; subclasses can replace this protected field to use another format.
            m_pVLSerialize = VLSerializeProxy.CreateSerializeTools(VLSerializeType.JSON);
        }

        /// <summary>
        ///     数据反序列化
        /// </summary>
        public virtual T DeSerialize<T>(object data)
        {
            if (m_pVLSerialize != null)
            {
                return m_pVLSerialize.DataToObject<T>(data);
            }
            return default(T);
        }

        /// <summary>
        ///     数据序列化
        ///     序列化之后 可传递
        /// </summary>
        public virtual object Serialize(object classInstance)
        {
            if (m_pVLSerialize != null)
            {
                return m_pVLSerialize.Object2Data(classInstance);
            }
            return null;
        }

        /// <summary>
        ///     数据反序列化到指定对象中
        /// </summary>
        public virtual void DeSerializeOverWrite(object classInstance, object data)
        {
            if (m_pVLSerialize != null)
            {
                m_pVLSerialize.DataToObjectOverWrite(classInstance, data);
            }
        }
    }
}
