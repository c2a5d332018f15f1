using UnityEngine;

namespace JsonConfig
{
    /// <summary>
    /// 鞋绑点数据
    /// </summary>
    public class ShoeBindData
    {
        /// <summary>
        /// 绑点编号
        /// </summary>
        public int bindIndex { get; set; }
        /// <summary>
        /// 绑点所在模型包后缀
        /// </summary>
        public string postfix { get; set; }

        public ShoeBindData()
        {
        }
    }
}
