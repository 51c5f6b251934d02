// Stands in for the Prism library (not served here): Prism.Unity's container extension, which maps
// the Prism.Ioc registrations onto the Unity container.
using System;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity
{
    public class UnityContainerExtension : IContainerExtension
    {
        public UnityContainerExtension() : this(new UnityContainer())
        {
        }

        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
            // Classes take the container itself through their constructors under any of its three names.
            Instance.RegisterInstance<IContainerExtension>(this);
            Instance.RegisterInstance<IContainerProvider>(this);
            Instance.RegisterInstance<IContainerRegistry>(this);
        }

        public IUnityContainer Instance { get; }

        /// <summary>
        /// Resolve hands back whatever the Unity container throws, unchanged, whereas Prism's own
        /// extension wraps a failed resolve in a ContainerResolutionException.
        /// </summary>
        public object Resolve(Type type) => Instance.Resolve(type);

        public object Resolve(Type type, string name) => Instance.Resolve(type, name);

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance, string name)
        {
            Instance.RegisterInstance(type, name, instance);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterSingleton(from, to);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod)
        {
            Instance.RegisterFactory(type, _ => factoryMethod(), new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            Instance.RegisterFactory(type, _ => factoryMethod(this), new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.RegisterType(from, to);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Instance.RegisterType(from, to, name);
            return this;
        }

        public IContainerRegistry Register(Type type, Func<object> factoryMethod)
        {
            Instance.RegisterFactory(type, _ => factoryMethod());
            return this;
        }
    }
}
