namespace Tomato.Modularity
{
    /// <summary>
    /// Where a module is in its start: not started, starting (its dependencies first), or started.
    /// </summary>
    public enum ModuleState
    {
        NotStarted,
        Initializing,
        Initialized
    }
}
