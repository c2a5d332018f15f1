namespace Tomato.Modularity
{
    /// <summary>
    /// When a module starts: as the bootstrapper runs, or when it is loaded by name.
    /// </summary>
    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }
}
