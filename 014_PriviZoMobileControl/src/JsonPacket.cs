using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriviZo.MobileControl
{
    /// <summary>
    /// Json数据包
    /// </summary>
    public class JsonPacket : BaseParamObject
    {
        /// <summary>
        /// 数据包类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 数据包内容
        /// </summary>
        public object param { get; set; }
    }
}
