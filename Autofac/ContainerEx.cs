// The project's own view of one Autofac container as an IContainerEx.
using System.Collections.Generic;
using Autofac.Core;

namespace Autofac
{
    /// <summary>
    /// Resolves through the container it wraps, so registrations added to that container later
    /// (ContainerBuilder.Update) are seen too.
    /// </summary>
    internal class ContainerEx : IContainerEx
    {
        private readonly IContainer mContainer;

        public ContainerEx(IContainer container)
        {
            mContainer = container;
        }

        public IComponentRegistry ComponentRegistry
        {
            get { return mContainer.ComponentRegistry; }
        }

        public object ResolveComponent(IComponentRegistration registration, IEnumerable<Parameter> parameters)
        {
            return mContainer.ResolveComponent(registration, parameters);
        }

        public T Resolve<T>()
        {
            return mContainer.Resolve<T>();
        }
    }
}
