namespace Tomato.Modularity
{
    /// <summary>
    /// Starts modules: Run starts the WhenAvailable ones, LoadModule one module by its name.
    /// </summary>
    public interface IModuleManager
    {
        void Run();

        void LoadModule(string moduleName, object parameter);
    }
}
