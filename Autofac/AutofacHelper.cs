// The project's own way of adding a ready object to the program's container after it is built.
namespace Autofac
{
    public static class AutofacHelper
    {
        /// <summary>
        /// Registers the instance as T in DependencyInjection.Container; later resolves of T, and
        /// of classes whose constructors take T, get it.
        /// </summary>
        public static void Update<T>(T instance) where T : class
        {
            ContainerBuilder builder = new ContainerBuilder();
            builder.RegisterInstance(instance).As<T>();
            builder.Update(DependencyInjection.Container.ComponentRegistry);
        }
    }
}
