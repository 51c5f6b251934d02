/*
 * Closes the authentication child window. The messages object is resolved from the container at
 * call time and its Advanced text is cleared. Then the first view in "CPRegionName" is removed if
 * that region is registered, and the window is closed. Any exception is logged through
 * LogExceptionMessage.
 */
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Core.Interface;
using System;
using System.Linq;

namespace BriraTix.Authentication.Commands
{
    internal class CloseAuthenticationCommand : ICloseAuthenticationCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public CloseAuthenticationCommand(
            IContainerProvider containerProvider,
            IRegionManager rvr,
            ICustomLogger customLogger
            )
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
        }

        public bool CanExecute(object user)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            try
            {
                // Clearing comes before the region and window steps, so the text resets even if
                // one of those steps fails.
                _containerProvider.Resolve<IMessages>().Advanced = String.Empty;
                // The guard keeps an unregistered region from throwing, so the child window is
                // still closed.
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    IRegion región = _regionManager.Regions["CPRegionName"];
                    // To avoid duplicates we will remove existing content
                    if (región.Views.Any())
                    {
                        región.Remove(región.Views.First());
                    }
                }
                // Closing happens after the view removal, so the region is empty when the window
                // goes away.
                _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
            }
            catch(Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
