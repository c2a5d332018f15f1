using UnityEngine;

namespace ShoeCore
{
    public class ConfigPathUtility
    {
        public static readonly string ShoePartConfig = Application.streamingAssetsPath + "/ShoeEditor/Configs/ShoePartConfig.json";
        public static readonly string ShoeBindConfig = Application.streamingAssetsPath + "/ShoeEditor/Configs/ShoeBindConfig.json";
        public static readonly string ShoePackageConfig = Application.streamingAssetsPath + "/ShoeEditor/Configs/ShoePackageConfig.json";

        public static string[] configPaths = new[] {ShoePartConfig, ShoeBindConfig, ShoePackageConfig};
    }
}
