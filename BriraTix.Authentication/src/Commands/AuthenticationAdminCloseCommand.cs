/*
 * Closes the admin sign-in screen. Execute clears the Advanced selector, removes the first view
 * from the region named CPRegionName, and asks the resolved IShowChildWindow to close the child
 * window. An exception in the region step skips the window close and is only logged.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;

namespace BriraTix.Authentication.Commands
{
    internal class AuthenticationAdminCloseCommand : IAuthenticationAdminCloseCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IMessages _sisMsg;
        private readonly IContainerProvider _containerProvider;

        public AuthenticationAdminCloseCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger, IMessages messages)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
            _sisMsg = messages;
        }

        public bool CanExecute(object user) => true;

        public event EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            try
            {
                _sisMsg.Advanced = string.Empty;
                // The name check keeps the lookup from running against a region that does not
                // exist. Only the first view is removed, so if the region holds two views, one
                // stays.
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    IRegion region = _regionManager.Regions["CPRegionName"];
                    if (region.Views.Any())
                    {
                        region.Remove(region.Views.First());
                    }
                }
                var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                showChildWindow.CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
