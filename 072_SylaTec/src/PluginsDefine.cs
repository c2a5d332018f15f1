namespace SylaTec
{
    /// <summary>
    /// The editor's plug-in name: its bundles are under StreamingAssets/ThirdPlugins/&lt;PluginName&gt;.
    /// </summary>
    public static class PluginsDefine
    {
        public const string PluginName = "3DPPTEditor";
    }
}
