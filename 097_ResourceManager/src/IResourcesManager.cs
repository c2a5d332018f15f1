namespace ResourceManager
{
    /// <summary>
    /// A resource library front end (ResourcesManager and its subclasses).
    /// </summary>
    public interface IResourcesManager
    {
    }
}
