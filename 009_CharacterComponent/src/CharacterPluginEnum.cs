namespace CharacterComponent
{
    /// <summary>
    /// Which character plug-in builds a character: 1.5 (an asset bundle) or 2 (the HD avatar module).
    /// </summary>
    public enum CharacterPluginEnum
    {
        CHARACTERPLUGIN_1_5,
        CHARACTERPLUGIN_2,
        /// <summary>The AI presenter's (080) other character kinds: the "super assistant" (MHQ), NetEase's, rigged and Unity 3DP 2 characters.</summary>
        MHQPlugin,
        NeteaseVCloudPlugin,
        RiggedCharacter,
        Unity_3DP_2
    }
}
