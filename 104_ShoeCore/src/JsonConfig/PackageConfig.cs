using UnityEngine;

namespace JsonConfig
{
    /// <summary>
    /// 工程文件配置对象
    /// </summary>
    public class PackageConfig
    {
        /// <summary>
        /// 登录环境
        /// </summary>
        public int LoginEnvironment { get; set; }
        /// <summary>
        /// 资源状态
        /// </summary>
        public int ResStatus { get; set; }
        /// <summary>
        /// 模型根节点模型的AB名称
        /// </summary>
        public string ModelRootID { get; set; }
        /// <summary>
        /// 鞋编辑器资源的AB名称
        /// </summary>
        public string ShoeEdiorID { get; set; }
        /// <summary>
        /// 鞋部件资源的AB名称
        /// </summary>
        public string ShoePartsID { get; set; }
        /// <summary>
        /// 鞋成品资源的AB名称
        /// </summary>
        public string ShoeProductsID { get; set; }
        /// <summary>
        /// 材质资源的AB名称
        /// </summary>
        public string MaterialCateID { get; set; }
        /// <summary>
        /// 贴图资源的AB名称
        /// </summary>
        public string TextureCateID { get; set; }
        /// <summary>
        /// 自定义贴图资源的AB名称
        /// </summary>
        public string CustomTextureID { get; set; }
        /// <summary>
        /// 装饰资源包来源
        /// </summary>
        public string DecoratorID { get; set; }
        /// <summary>
        /// 动作资源的动作范围
        /// </summary>
        public int[] AnimRange { get; set; }

        public PackageConfig()
        {
        }
    }
}
