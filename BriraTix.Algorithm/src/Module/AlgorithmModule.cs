/*
 * Registers one shared Algorithms object as the IAlgorithms implementation when this Prism module
 * loads, building it with a logger taken from the global container.
 */
using BriraTix.Algorithm.Model;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Modularity;

namespace BriraTix.Algorithm.Module
{
    [Prism.Modularity.Module(ModuleName ="AlgorithmModule")]
    public class AlgorithmModule : IModule
    {
        #region Implementation of IModule

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // ICustomLogger is resolved here, during registration, so it must already be
            // resolvable from ContainerLocator before this module's RegisterTypes runs.
            containerRegistry.RegisterInstance(typeof(IAlgorithms), new Algorithms(ContainerLocator.Container.Resolve<ICustomLogger>()));
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        #endregion
    }
}
