/*
 * Opens the barcode editor in a child window. It initializes the window through IShowChildWindow
 * with 210 and 380, where the super-user variant passes 0 and 0. It then swaps the "CPRegionName"
 * region's content for a container-resolved AdminUpdateBarcode and pops the window up.
 */
using BriraTix.Barcode.View;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;

namespace BriraTix.Barcode.Commands
{
    public class AdminUpdateBarcodeCommand : IAdminUpdateBarcodeCommand
    {
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private ICustomLogger _customLogger;

        public AdminUpdateBarcodeCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
        }
        public bool CanExecute(object param) => true;
        public event EventHandler CanExecuteChanged;
        public void Execute(object param)
        {
            try
            {
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
                var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                showChildWindow.InitializeChildWindow(_containerProvider, 210, 380, true, WindowStyle.SingleBorderWindow);
                // The region is indexed without a name check, so a missing region throws and is
                // logged, leaving the initialized window unshown.
                var regionContentRegion = _regionManager.Regions["CPRegionName"];
                var adminBarcodeView = _containerProvider.Resolve<AdminUpdateBarcode>();

                if (regionContentRegion.Views.Any())
                {
                    regionContentRegion.Remove(regionContentRegion.Views.First());
                }

                regionContentRegion.Add(adminBarcodeView);
                // The window is popped up only after the new view has been added, so it opens with
                // its content in place.
                showChildWindow.PopupChildWindow(false);
            }
            catch (System.Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
