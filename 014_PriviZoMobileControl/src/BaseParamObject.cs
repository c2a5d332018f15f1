using Newtonsoft.Json;

namespace PriviZo.MobileControl
{
    /// <summary>
    /// 基类
    /// </summary>
    public abstract class BaseParamObject
    {
        /// <summary>
        /// 重写ToString函数
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Every subclass serializes itself here, so ToString output is the JSON sent over the
            // wire, not a debug string.
            return JsonConvert.SerializeObject(this);
        }
    }
}
