namespace CharacterComponent
{
    /// <summary>
    /// Which character plug-in builds a character: 1.5 (an asset bundle) or 2 (the HD avatar module).
    /// </summary>
    public enum CharacterPluginEnum
    {
        CHARACTERPLUGIN_1_5,
        CHARACTERPLUGIN_2
    }
}
