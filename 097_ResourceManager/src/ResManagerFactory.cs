/// <summary>
/// Creates a new instance of any ResourcesManager subclass that has a parameterless constructor.
/// </summary>
public class ResManagerFactory 
{
    public static T CreateResourceManager<T>() where T : ResourceManager.ResourcesManager, new()
    {
        return new T();
    }
}
