namespace PriviZo.ActionComponent
{
    /// <summary>
    /// The kind of resource an action parameter refers to, as the parameter tables of TypeConfig list them.
    /// </summary>
    public enum ResType
    {
        NONE,
        BEGIN,
        EditorObject,
        Earth_SURFACE,
        SKY,
        ENV,
        AVATAR_PART,
        AVATAR_CONFIG_FILE,
        EFFECT,
        RES,
        MOVIE,
        AUDIO,
        TEXTURE,
    }
}
