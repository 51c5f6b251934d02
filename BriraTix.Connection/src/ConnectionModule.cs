/*
 * Registers the connection services with the Prism container. The connection model, serial class
 * and codes file are singletons, so every resolve of ICodesFile shares one CodesFile_14 and its
 * lists. The status view and view model get a new instance per resolve. After setup, the status
 * view is added to the footer region, but only when a region with that name exists.
 */
using BriraTix.Connection.Model;
using BriraTix.Connection.ViewModel;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace BriraTix.Connection
{
    public class ConnectionModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IConnectionModel, ConnectionModel>();
            containerRegistry.RegisterSingleton<ConnectionModule>();
            containerRegistry.RegisterSingleton<ISerialClass, SerialClass_BS14>();
            containerRegistry.RegisterSingleton<ICodesFile, CodesFile_14>();
            containerRegistry.Register<IConnectionStatusViewModel, ConnectionStatusViewModel>();
            containerRegistry.Register<IConnectionStatusView, Views.ConnectionStatusView>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            var regionManager = containerProvider.Resolve<IRegionManager>();
            if (regionManager.Regions.ContainsRegionWithName("FooterContentRegionName"))
            {
                var menuRegion = regionManager.Regions["FooterContentRegionName"];
                var connectionStatusViewModel = containerProvider.Resolve<IConnectionStatusViewModel>();
                menuRegion.Add(connectionStatusViewModel.View);
            }
        }
    }
    
}
