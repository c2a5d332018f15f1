namespace PelmeNo.utils
{
    /// <summary>
    /// Writes values to a byte stream; reads must follow the same order and types.
    /// </summary>
    public interface IDataOutput 
    {
        /// <summary>
        /// 向字节流写入数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        void write<T>(T value) where T : struct;
        /// <summary>
        /// A length of 0 is a default value; its meaning is left to the implementation.
        /// </summary>
        void write(byte[] bytes, int offset = 0, int length = 0); 
    }
}
