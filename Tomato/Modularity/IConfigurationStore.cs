namespace Tomato.Modularity
{
    /// <summary>
    /// A store of module configuration that a catalog may be given; the static catalog reads none.
    /// </summary>
    public interface IConfigurationStore
    {
    }
}
