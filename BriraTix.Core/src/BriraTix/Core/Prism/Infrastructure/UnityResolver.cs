/*
 * Obtains T from the injected Unity container each time Resolve is called, so creation waits until
 * it is actually needed.
 */
using BriraTix.Core.Interface;
using Microsoft.Practices.Unity;

namespace BriraTix.Core.Prism.Infrastructure
{
    public class UnityResolver<T>: IResolver<T>
    {
        private readonly IUnityContainer _container;
        public UnityResolver(IUnityContainer container)
        {
            _container = container;
        }

        public T Resolve()
        {
            return _container.Resolve<T>();
        }
    }
}
