namespace Tomato.Modularity
{
    /// <summary>
    /// A module of the program: found by its [Module] attribute and started once, by Initialize.
    /// </summary>
    public interface IModule
    {
        void Initialize(object parameter);
    }
}
