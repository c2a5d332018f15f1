using UnityEngine;
using PriviZo.DataProvider;
using Newtonsoft.Json;

namespace EffectBackGround
{
    /// <summary>
    /// 背景演示数据类
    /// </summary>
    public static class EffectStyleData
    {

        // 特效数据配置文件
        public const string EffectBackDataConfigFile = "Res/EffectBack/EffectBackDataConfig.json";

        // 分类配置文件
        public const string ClassificationFile = "Res/EffectBack/ClassificationConfig.json";

    }

}
