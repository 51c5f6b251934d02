/*
 * Removes the first view from the region named "CPRegionName" when that region exists and holds a
 * view. It then resolves IShowChildWindow from the Prism container and asks it to close the child
 * window. Any exception from either step is logged and swallowed.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;

namespace BriraTix.Barcode.Commands
{
    public class AdminCloseUpdateBarcodeCommand: IAdminCloseUpdateBarcodeCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public AdminCloseUpdateBarcodeCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger) 
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            this._customLogger = customLogger;
        }

        public bool CanExecute(object? param)
        {
            return true;
        }
        public event EventHandler? CanExecuteChanged;

        public void Execute(object? param)
        {
            try
            {
                // The name check keeps a missing region from throwing out of the indexer; the
                // child window is closed whether or not a view was removed.
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    IRegion cpregion = _regionManager.Regions["CPRegionName"];
                    if (cpregion.Views.Any())
                    {
                        // Only the first view is removed; any further views stay in the region.
                        cpregion.Remove(cpregion.Views.First());
                    }
                }
                // Resolved on each call rather than injected, and the container itself is passed
                // on to CloseChildWindow.
                _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
