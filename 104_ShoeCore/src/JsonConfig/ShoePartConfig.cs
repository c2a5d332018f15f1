using System.Collections.Generic;
using UnityEngine;

namespace JsonConfig
{
    /// <summary>
    /// 鞋部件配置对象
    /// </summary>
    public class ShoePartConfig
    {
        /// <summary>
        /// 鞋部件列表
        /// </summary>
        public List<ShoePartData> shoeDatas { get; set; }

        /// <summary>
        /// Public parameterless constructor lets the JSON reader create the object.
        /// </summary>
        public ShoePartConfig()
        {
        }
    }
    /// <summary>
    /// 鞋绑点配置对象
    /// </summary>
    public class ShoeBindConfig
    {
        /// <summary>
        /// 鞋绑点列表
        /// </summary>
        public List<ShoeBindData> shoeBindDatas { get; set; }
        
        public ShoeBindConfig()
        {
        }
    }
}
