/*
 * Holds four int fields and four float fields in a plain value struct, grouped by matching
 * suffixes 0 to 3.
 */
namespace GPUTools.Common.Scripts.Tools.Compute
{
    /// <summary>
    /// 表示权重信息的结构体，包含多个索引和对应的权重值。
    /// </summary>
    public struct Weight
    {
        public int bi0;
        public int bi1;
        public int bi2;
        public int bi3;

        public float w0;
        public float w1;
        public float w2;
        public float w3;
    }
}
