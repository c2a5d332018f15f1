/*
 * Environment selector, resource status code and category IDs, which NDR_CategoryUtility exposes
 * as static getters once InitNDRConfig has been called.
 */
namespace ResourceManager
{
    public class NDRConfig
    {
        public int LoginEnvironment {get; set;} //生产环境0 fit 模拟生产 1 fat环境 2

        /// <summary>
        /// Converted to ResLifeCycleStatus by numeric value in NDR_CategoryUtility.ResStatus.
        /// </summary>
        public int ResStatus{ get; set; }
        public string ModelRootID { get;set; }

        public string EdiorID {get; set;}  //资源编辑器上显示 所有的根目录
        public string PartsID { get; set; }

        public string ProductsID { get; set; } 
        public string MaterialCateID { get; set; }
        public string TextureCateID { get; set; }
        public string CustomTextureID { get; set; }
        public string DecoratorID { get; set; }
    }
}
