/*
 * Closes an admin child window: it takes the first view out of the region named "CPRegionName" if
 * that region exists and holds any view, then resolves IShowChildWindow from the container to
 * close the window, logging any exception instead of letting it escape.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BriraTix.Barcode.Commands
{
    public class AdminSUCloseUpdateBarcodeCommand : IAdminSUCloseUpdateBarcodeCommand, ICommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public AdminSUCloseUpdateBarcodeCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
        }

        public bool CanExecute(object param)
        {
            // The command is always executable, and this class never raises CanExecuteChanged.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    IRegion region = _regionManager.Regions["CPRegionName"];
                    if (region.Views.Any())
                    {
                        // Only the first view is removed; any further views stay in the region.
                        region.Remove(region.Views.First());
                    }
                }

                // This runs even when the region is missing or empty.
                _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
                return;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
