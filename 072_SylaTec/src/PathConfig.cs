namespace SylaTec
{
    /// <summary>
    /// Folders under StreamingAssets the editor loads its views from.
    /// </summary>
    public static class PathConfig
    {
        /// <summary> 菜单栏的资源包目录（与编辑器其它窗口的资源包同在插件目录下） </summary>
        public const string menuBarAssetsDir = "ThirdPlugins/" + PluginsDefine.PluginName + "/";
    }
}
