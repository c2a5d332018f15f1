namespace PriviZo.Update
{
    /// <summary>
    /// The updater options the editor sets: the language of the updater's own windows.
    /// </summary>
    public enum OptionType
    {
        NET_UPDATE_CURRENT_LANG
    }
}
