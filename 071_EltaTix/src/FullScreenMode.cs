namespace EltaTix
{
    /// <summary>
    /// A video item's play mode as its data keeps it (076 ItemDataVideo.FullScreenMode): 0 full
    /// screen, 1 in its window.
    /// </summary>
    public enum FullScreenMode
    {
        FullSceen = 0,
        Normal = 1,
        Window = 1,
    }
}
