// The project's own type of the program's container as DependencyInjection.Container gives it out.
namespace Autofac
{
    /// <summary>
    /// Autofac's resolve calls (Resolve, ResolveKeyed, IsRegisteredWithKey) work on it; Resolve is
    /// also its own member, for files that call it without importing Autofac.
    /// </summary>
    public interface IContainerEx : IComponentContext
    {
        T Resolve<T>();
    }
}
