namespace PelmeNo.utils
{
    /// <summary>
    /// Reads values back from a byte stream in the order they were written.
    /// </summary>
    public interface IDataInput 
    {
        /// <summary>
        /// 从字节流读取数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T read<T>() where T : struct;
        /// <summary>
        /// A length of 0 is a default value; its meaning is left to the implementation.
        /// </summary>
        void read(byte[] bytes, int offset = 0, int length = 0); 
    }
}
