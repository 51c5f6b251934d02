/*
 * Closes the download dialog by removing the first view from the "CPRegionName" region and then
 * closing the child window. Exceptions are logged and swallowed, so the caller gets no sign of
 * failure.
 */
using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice.Commands
{
    internal class WebserviceDownloadCloseCommand: IWebserviceDownloadCloseCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        public WebserviceDownloadCloseCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        public bool CanExecute(object x)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object x)
        {
            try
            {
                // The Prism region indexer throws when no region has this name, which skips the
                // close call below and goes straight to the log.
                var region = _regionManager.Regions["CPRegionName"];
                    
                // Only the first view is removed; an empty region is left as it is.
                if (region.Views.Any())
                {
                    region.Remove(region.Views.First());
                }
                    
                _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
            
        }
    }
}
