namespace PriviZo.ThreeDChart
{
    /// <summary>
    /// 图表组件
    /// </summary>
    public class Chart3DComponent
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="assetBundlePath">图表ab文件路径</param>
        public static void Initialize(string assetBundlePath)
        {
            // Only stores the path in the shared ChartConfig. Nothing is loaded here.
            SingletonBase<ChartConfig>.Instance.AssetbundlePath = assetBundlePath;
        }
    }
}
