using System.Collections.Generic;
using UnityEngine;

namespace JsonConfig
{
    /// <summary>
    /// 鞋部件数据
    /// </summary>
    public class ShoePartData
    {
        /// <summary>
        /// 此部件编号
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 此部件AssetBundle名
        /// </summary>
        public string ndrid { get; set; }
        /// <summary>
        /// 此部件所属类型
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 此部件的显示名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 当此部件为BlendShape时应添加的后缀
        /// </summary>
        public string postfix { get; set; }
        /// <summary>
        /// 当此部件为单个部件时，默认加载的部件名
        /// </summary>
        public string defaultRes { get; set; }
        /// <summary>
        /// 改变此部件时，播放的动画名称
        /// </summary>
        public List<string> morphAnimName { get; set; }

        public ShoePartData()
        {
        }
    }
}
