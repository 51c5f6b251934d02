/*
 * Closes the webservice view. While the view model's worker is busy it only requests cancellation
 * and returns, so a later Execute is needed to close. Otherwise it removes the first view in
 * "CPRegionName" and closes the child window; errors are logged.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice.Commands
{
    public class CloseWebserviceViewCommand : ICloseWebserviceViewCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IRegionManager _regionManager;
        private readonly IWebserviceViewModel _webViewModel;
        private readonly ICustomLogger _customLogger;

        public CloseWebserviceViewCommand(IContainerProvider containerProvider, IRegionManager rvr, IWebserviceViewModel webViewModel)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _webViewModel = webViewModel;
            // The logger is resolved from the container, not injected like the other dependencies.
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
                if (_webViewModel.SimpleBackgroundWorker != null)
                {
                    if (_webViewModel.SimpleBackgroundWorker.IsBusy)
                    {
                        // CancelAsync only sets CancellationPending; the worker must check it to
                        // stop.
                        _webViewModel.SimpleBackgroundWorker.CancelAsync();
                        return;
                    }
                }

                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    var regionWebserviceView = _regionManager.Regions["CPRegionName"];
                    if (regionWebserviceView.Views.Any())
                    {
                        // Only the first view is removed; any further views stay in the region.
                        regionWebserviceView.Remove(regionWebserviceView.Views.First());
                    }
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
